namespace App.Banking {
    
    /// <summary>
    /// The OFXSignonInfo class provides information pertaining to a particular message set that is supported by the server.
    /// </summary>
    internal sealed class MessageSetInfo : OfxFieldHelpers  {
        
        private TextBuffer messageSetKey = new TextBuffer();
        
        private TextBuffer language = new TextBuffer();
        
        private TextBuffer prefix = new TextBuffer();
        
        private TextBuffer responseFileError = new TextBuffer();
        
        private TextBuffer refreshSupported = new TextBuffer();
        
        private TextBuffer ofxSecurity = new TextBuffer();
        
        private TextBuffer spName = new TextBuffer();
        
        private TextBuffer signonRealm = new TextBuffer();
        
        private TextBuffer syncMode = new TextBuffer();
        
        private TextBuffer transportSecurity = new TextBuffer();
        
        private TextBuffer url = new TextBuffer();
        
        private TextBuffer version = new TextBuffer();
        
        private TextBuffer closingAvailable = new TextBuffer();
        
        private TextBuffer closingImageAvailable = new TextBuffer();
        
        private TextBuffer tranImageAvailable = new TextBuffer();
        
        public MessageSetInfo() {
        }
        
        /// <summary>
        /// Reads the message set values from the reader.
        /// </summary>
        public void ReadMessageSet(OfxReader reader) {
            TextBuffer path = new TextBuffer();
            this.messageSetKey.SetText(reader.GetMarkup());
            this.prefix.SetText(reader.GetElementName());
            path.SetText(this.prefix.GetText());
            path.Append("V1/MSGSETCORE");
            reader.MoveTo(path.GetText());
            OfxFieldHelpers.ReadRequiredField(reader, "VER", this.version);
            OfxFieldHelpers.ReadRequiredField(reader, "URL", this.url);
            OfxFieldHelpers.ReadRequiredField(reader, "TRANSPSEC", this.transportSecurity);
            OfxFieldHelpers.ReadRequiredField(reader, "SIGNONREALM", this.signonRealm);
            OfxFieldHelpers.ReadRequiredField(reader, "LANGUAGE", this.language);
            OfxFieldHelpers.ReadRequiredField(reader, "SYNCMODE", this.syncMode);
            OfxFieldHelpers.ReadRequiredField(reader, "RESPFILEER", this.responseFileError);
            OfxFieldHelpers.ReadField(reader, "SPNAME", this.spName, false);
            OfxFieldHelpers.ReadField(reader, "REFRESHSUPT", this.refreshSupported, false);
            OfxFieldHelpers.ReadRequiredField(reader, "OFXSEC", this.ofxSecurity);
            reader.MoveTo("..");
            OfxFieldHelpers.ReadField(reader, "CLOSINGAVAIL", this.closingAvailable, false);
            bool skip = !reader.HasElement("IMAGEPROF");
            if (!skip) {
                OfxFieldHelpers.ReadField(reader, "IMAGEPROF/CLOSINGIMGAVAIL", this.closingImageAvailable, false);
                OfxFieldHelpers.ReadField(reader, "TRANIMGAVAIL", this.tranImageAvailable, false);
                reader.MoveTo("..");
            }
            reader.MoveTo("..");
        }
        
        /// <summary>
        /// Message set.
        /// </summary>
        public string GetMessageSetKey() {
            return this.messageSetKey.GetText();
        }
        
        /// <summary>
        /// Language used.
        /// </summary>
        public string GetLanguage() {
            return this.language.GetText();
        }
        
        /// <summary>
        /// The message set name prefix.
        /// </summary>
        public string GetMessageSetPrefix() {
            return this.prefix.GetText();
        }
        
        /// <summary>
        /// OFX security type.
        /// </summary>
        public string GetOfxSecurity() {
            return this.ofxSecurity.GetText();
        }
        
        /// <summary>
        /// Service provider name.
        /// </summary>
        public string GetSpName() {
            return this.spName.GetText();
        }
        
        /// <summary>
        /// Authentication realm.
        /// </summary>
        public string GetSignonRealm() {
            return this.signonRealm.GetText();
        }
        
        /// <summary>
        /// Planned sign-on synchronization status.
        /// </summary>
        public string GetSyncMode() {
            return this.syncMode.GetText();
        }
        
        /// <summary>
        /// OnLine server URL.
        /// </summary>
        public string GetUrl() {
            return this.url.GetText();
        }
        
        /// <summary>
        /// Supported DTD version for message set.
        /// </summary>
        public string GetVersion() {
            return this.version.GetText();
        }
        
        /// <summary>
        /// Is sign-on response error file downloads supported?
        /// </summary>
        public bool IsResponseFileErrorEnabled() {
            return this.responseFileError.EqualsExact("Y");
        }
        
        /// <summary>
        /// Indicates whether a transaction refresh is supported.
        /// </summary>
        public bool IsRefreshSupported() {
            return this.refreshSupported.EqualsExact("Y");
        }
        
        /// <summary>
        /// Is this message set TransportSecurityLevel=SSL Required?
        /// </summary>
        public bool IsTransportSecure() {
            return this.transportSecurity.EqualsExact("Y");
        }
        
        /// <summary>
        /// Indicates whether the financial institution provides closing-balance available.
        /// </summary>
        public bool IsClosingAvailable() {
            return this.closingAvailable.EqualsExact("Y");
        }
        
        /// <summary>
        /// Indicates whether the financial institution provides closing statement images.
        /// </summary>
        public bool IsClosingImageAvailable() {
            return this.closingImageAvailable.EqualsExact("Y");
        }
        
        /// <summary>
        /// Indicates whether the financial institution provides transaction images.
        /// </summary>
        public bool IsTranImageAvailable() {
            return this.tranImageAvailable.EqualsExact("Y");
        }
    }
}
