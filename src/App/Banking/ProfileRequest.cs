/*
 * Downloads a financial institution's profile. WriteRequestTransactions fills a profile request
 * template with a nonce, a client routing keyword and a date. ReadResponseMessages copies the
 * institution's name, address and contact fields, then builds a MessageSetInfo for each listed
 * message set and a PasswordRules for each sign-on entry. Tax form flags are read when their
 * message set appears. ProcessMfaChallengeRequest sends the same request with MFA answers turned
 * on and requires at least one challenge answer. Events are forwarded only when the owner
 * implements IProfileComponent.
 */
namespace App.Banking {
    /// <summary>
    /// The Profile class downloads the Service Provider (Financial Institution) Profile.
    /// </summary>
    internal sealed class ProfileRequest : OfxConnection  {
        
        /// <summary>
        /// Index into ClientRoutingValues; SetClientRouting keeps it between 0 and 2 to match that
        /// array's three entries.
        /// </summary>
        private int clientRouting;
        
        private static string[] CharacterTypes;
        
        /// <summary>
        /// Indexed by clientRouting when the request is written: 0 sends NONE, 1 SERVICE and 2
        /// MSGSET.
        /// </summary>
        private static string[] ClientRoutingValues;
        
        private static string[] SecurityTypes;
        
        private EscapedTemplate template = new EscapedTemplate();
        
        internal MfaPhrase MfaPhrases = new MfaPhrase();
        
        private TextBuffer requestDate = new TextBuffer();
        
        private TextBuffer address1 = new TextBuffer();
        
        private TextBuffer address2 = new TextBuffer();
        
        private TextBuffer address3 = new TextBuffer();
        
        private TextBuffer city = new TextBuffer();
        
        private TextBuffer country = new TextBuffer();
        
        private TextBuffer postalCode = new TextBuffer();
        
        private TextBuffer state = new TextBuffer();
        
        private TextBuffer csPhone = new TextBuffer();
        
        private TextBuffer email = new TextBuffer();
        
        private TextBuffer url = new TextBuffer();
        
        private TextBuffer tsPhone = new TextBuffer();
        
        private TextBuffer fiName = new TextBuffer();
        
        private TextBuffer profileUpdate = new TextBuffer();
        
        private TextBuffer tax1099Download = new TextBuffer();
        
        private TextBuffer extended1099B = new TextBuffer();
        
        private TextBuffer taxYearSupported = new TextBuffer();
        
        private IProfileComponent component = null;
        
        private TextBuffer profileUpdateText = new TextBuffer();
        
        private TextBuffer profileDateText = new TextBuffer();
        
        private ItemList messageSets = new ItemList();
        
        private ItemList signonInfos = new ItemList();
        
        static ProfileRequest() {
            string[] values = new string[4];
            values[0] = "ALPHAONLY";
            values[1] = "NUMERICONLY";
            values[2] = "ALPHAORNUMERIC";
            values[3] = "ALPHAANDNUMERIC";
            CharacterTypes = values;
            values = new string[3];
            values[0] = "NONE";
            values[1] = "SERVICE";
            values[2] = "MSGSET";
            ClientRoutingValues = values;
            values = new string[2];
            values[0] = "NONE";
            values[1] = "TYPE 1";
            SecurityTypes = values;
        }
        
        /// <summary>
        /// Creates a new ProfileRequest object.
        /// </summary>
        public ProfileRequest(object owner, object context) : base(owner, context) {
            if ((owner is IProfileComponent)) {
                this.component = ((IProfileComponent)(owner));
            }
            this.clientRouting = 0;
            // ResetProfile restores the same default date, and so does WriteRequestTransactions
            // when the date is empty, so a written request always carries a DTPROFUP value.
            this.requestDate.SetText("20000101120000.000[+0:GMT]");
            try {
                this.Initialize();
            }
            catch (EngineException ex) {
                this.ReportError(ex);
            }
        }

        /// <summary>
        /// The client record type in the client routing header.
        /// </summary>
        public int SetClientRouting(int value) {
            // Example: 3 or -1 throws code 432 and leaves the previous value in place.
            if (((value < 0) 
                        || (value >= 3))) {
                throw new EngineException(432, "ClientRouting must be a valid value.");
            }
            this.clientRouting = value;
            return 0;
        }
        
        /// <summary>
        /// The download begin date for retrieving the profile.
        /// </summary>
        public int SetRequestDateTime(string value) {
            // The ParseDate result is ignored, and 0 is always returned.
            this.ParseDate(this.requestDate, value);
            return 0;
        }
        
        /// <summary>
        /// The client record type in the client routing header.
        /// </summary>
        public int GetClientRouting() {
            return this.clientRouting;
        }
        
        /// <summary>
        /// First address line of financial institution.
        /// </summary>
        public string GetAddress1() {
            return this.address1.GetText();
        }
        
        /// <summary>
        /// Second address line of financial institution.
        /// </summary>
        public string GetAddress2() {
            return this.address2.GetText();
        }
        
        /// <summary>
        /// Third address line of financial institution.
        /// </summary>
        public string GetAddress3() {
            return this.address3.GetText();
        }
        
        /// <summary>
        /// City of financial institution.
        /// </summary>
        public string GetCity() {
            return this.city.GetText();
        }
        
        /// <summary>
        /// Country of financial institution.
        /// </summary>
        public string GetCountry() {
            return this.country.GetText();
        }
        
        /// <summary>
        /// Postal code of financial institution.
        /// </summary>
        public string GetPostalCode() {
            return this.postalCode.GetText();
        }
        
        /// <summary>
        /// State/province of financial institution.
        /// </summary>
        public string GetState() {
            return this.state.GetText();
        }
        
        /// <summary>
        /// Customer service phone number.
        /// </summary>
        public string GetCsPhone() {
            return this.csPhone.GetText();
        }
        
        /// <summary>
        /// Email address of financial institution.
        /// </summary>
        public string GetEmail() {
            return this.email.GetText();
        }
        
        /// <summary>
        /// URL of financial institution.
        /// </summary>
        public string GetUrl() {
            return this.url.GetText();
        }
        
        /// <summary>
        /// Technical support phone number of financial institution.
        /// </summary>
        public string GetTsPhone() {
            return this.tsPhone.GetText();
        }
        
        /// <summary>
        /// Financial institution name.
        /// </summary>
        public string GetFinancialInstitutionName() {
            return this.fiName.GetText();
        }
        
        /// <summary>
        /// The last time that a change was made to the financial institution's profile.
        /// </summary>
        public string GetProfileUpdateText() {
            return this.FormatDateText(this.profileUpdateText, this.profileUpdate.GetText());
        }
        
        /// <summary>
        /// The last time the profile information was retrieved for the current User ID.
        /// </summary>
        public string GetProfileDateDisplay() {
            // Prefers the profile update date from the response; before a response, or when the
            // response had none, the request date is formatted instead.
            if ((this.profileUpdate.GetLength() > 0)) {
                return this.FormatDateText(this.profileDateText, this.profileUpdate.GetText());
            }
            return this.FormatDateText(this.profileDateText, this.requestDate.GetText());
        }
        
        /// <summary>
        /// Supported message sets, populated after a parse.
        /// </summary>
        public ItemList GetMessageSets() {
            return this.messageSets;
        }

        /// <summary>
        /// Sign-on information, populated after a parse.
        /// </summary>
        public ItemList GetSignonInfos() {
            return this.signonInfos;
        }
        
        public ItemList GetChallenges() {
            // ChallengeAnswers belongs to the base connection; this method only exposes it.
            return this.ChallengeAnswers;
        }

        private int Initialize() {
            return this.ResetProfile();
        }
        
        private int LoadTemplate() {
            // The ~0~, ~1~ and ~2~ markers are filled from parts in WriteRequestTransactions. The
            // version 1 template leaves leaf elements unclosed and the version 2 template closes
            // each one; any other version loads nothing, keeping whatever template was loaded
            // before.
            bool skip = !OfxVersion.StartsWith("1");
            if (!skip) {
                this.template.Load("<PROFTRNRQ>\r\n<TRNUID>~0~\r\n<PROFRQ>\r\n<CLIENTROUTING>~1~\r\n<DTPROFUP>~2~\r\n</PROFRQ>\r\n</PROFTRNRQ>\r\n");
            }
            else {
                skip = !OfxVersion.StartsWith("2");
                if (!skip) {
                    this.template.Load("<PROFTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<PROFRQ>\r\n<CLIENTROUTING>~1~</CLIENTROUTING>\r\n<DTPROFUP>~2~</DTPROFUP>\r\n</PROFRQ>\r\n</PROFTRNRQ>\r\n");
                }
            }
            return 0;
        }
        
        private int ResetProfile() {
            // Routing goes back to 0 (NONE) and the default date is restored before ClearRequest
            // resets the text fields and lists.
            this.SetClientRouting(0);
            this.requestDate.SetText("20000101120000.000[+0:GMT]");
            this.signonInfos.Clear();
            this.messageSets.Clear();
            this.ClearRequest();
            return 0;
        }
        
        public override int ClearRequest() {
            base.ClearRequest();
            this.address1.SetText("");
            this.address2.SetText("");
            this.address3.SetText("");
            this.city.SetText("");
            this.country.SetText("");
            this.postalCode.SetText("");
            this.state.SetText("");
            this.csPhone.SetText("");
            this.email.SetText("");
            this.url.SetText("");
            this.tsPhone.SetText("");
            this.fiName.SetText("");
            this.profileUpdate.SetText("");
            // The 1099 flags default to "N", so they read as not offered unless the response's tax
            // message set provides values.
            this.tax1099Download.SetText("N");
            this.extended1099B.SetText("N");
            this.taxYearSupported.SetText("");
            this.messageSets.Clear();
            this.signonInfos.Clear();
            return base.ClearRequest();
        }
        
        public override void Reset() {
            this.ResetProfile();
            base.Reset();
        }
        
        public override void WriteRequestTransactions(TextBuffer output, bool wrap) {
            this.LoadTemplate();
            string[] parts = new string[3];
            this.GenerateUuid(this.RandomNonce);
            parts[0] = this.RandomNonce.GetText();
            // The routing value indexes the static keyword array, and the range check in
            // SetClientRouting keeps the index within it.
            parts[1] = ProfileRequest.ClientRoutingValues[this.GetClientRouting()];
            // An empty request date is replaced by the default before it goes into slot 2.
            bool skip = !(this.requestDate.GetLength() == 0);
            if (!skip) {
                this.requestDate.SetText("20000101120000.000[+0:GMT]");
            }
            parts[2] = this.requestDate.GetText();
            skip = !wrap;
            if (!skip) {
                output.Append("");
            }
            this.template.Expand(output, parts, 3, false);
            skip = !wrap;
            if (!skip) {
                output.Append("");
            }
        }
        
        private void ValidateChallenges() {
            // Requires at least one question and answer pair; with none, the request fails with
            // code 2000 before anything is sent.
            if ((this.ChallengeAnswers.GetCount() == 0)) {
                throw new EngineException(2000, "Missing required MFA fields: Challenge QuestionId/Answer pairs are missing in the request.");
            }
        }
        
        public int ProcessProfileRequest() {
            return this.SendRequest();
        }
        
        public int ProcessMfaChallengeRequest() {
            // The MFA flag is set first; ValidateChallenges then decides whether the request is
            // sent.
            this.UseMfaAnswers = true;
            this.ValidateChallenges();
            return this.SendRequest();
        }
        
        public override int ReadResponseMessages() {
            int result = 0;
            TextBuffer path;
            bool skip = !Document.HasElement("");
            if (!skip) {
                Document.MoveTo("");
            }
            skip = !(this.CompareText(Document.GetElementName(), "") == 0);
            if (!skip) {
                this.CheckStatus("");
            }
            else {
                this.CheckStatus("");
            }
            // Any server message text left after the status check stops parsing with code 508,
            // carrying that text.
            skip = (this.ServerMessages.GetLength() == 0);
            if (!skip) {
                throw new EngineException(508, this.ServerMessages.GetText());
            }
            // The first path descends into PROFRS, and each ../ path after it is relative to the
            // element the previous copy left the document on, so the order of these reads matters.
            this.CopyResponseValue(this.profileUpdate, Document, "PROFRS/DTPROFUP", true);
            this.CopyResponseValue(this.fiName, Document, "../FINAME", true);
            this.CopyResponseValue(this.address1, Document, "../ADDR1", true);
            this.CopyResponseValue(this.address2, Document, "../ADDR2", false);
            this.CopyResponseValue(this.address3, Document, "../ADDR3", false);
            this.CopyResponseValue(this.city, Document, "../CITY", true);
            this.CopyResponseValue(this.state, Document, "../STATE", true);
            this.CopyResponseValue(this.postalCode, Document, "../POSTALCODE", true);
            this.CopyResponseValue(this.country, Document, "../COUNTRY", true);
            this.CopyResponseValue(this.csPhone, Document, "../CSPHONE", false);
            this.CopyResponseValue(this.tsPhone, Document, "../TSPHONE", false);
            this.CopyResponseValue(this.url, Document, "../URL", false);
            this.CopyResponseValue(this.email, Document, "../EMAIL", false);
            Document.MoveTo("../MSGSETLIST/");
            path = new TextBuffer();
            // Message sets are numbered from one, with the position taken as the list count plus
            // one, so reading stops at the first missing position. Each MessageSetInfo is added
            // before it reads its own element, and the document steps back up afterwards.
            while (true) {
                path.SetText("[");
                path.AppendInt((this.messageSets.GetCount() + 1));
                path.Append("]");
                skip = !Document.HasElement(path.GetText());
                if (skip) {
                    break;
                }
                MessageSetInfo added = new MessageSetInfo();
                this.messageSets.Add(added);
                MessageSetInfo messageSet = ((MessageSetInfo)(this.messageSets.GetLast()));
                Document.MoveTo(path.GetText());
                messageSet.ReadMessageSet(Document);
                Document.MoveTo("..");
            }
            // The tax message set is optional; when it is absent, the 1099 flags keep their "N"
            // defaults and taxYearSupported stays empty.
            skip = !Document.HasElement("TAX1099MSGSET");
            if (!skip) {
                Document.MoveTo("TAX1099MSGSET");
                this.CopyResponseValue(this.tax1099Download, Document, "TAX1099DNLD", true);
                this.CopyResponseValue(this.extended1099B, Document, "../EXTD1099B", true);
                this.CopyResponseValue(this.taxYearSupported, Document, "../TAXYEARSUPPORTED", true);
                Document.MoveTo("../../..");
            }
            // Sign-on entries are read the same way as message sets, as SIGNONINFO[n] from 1 until
            // one is missing, and each is loaded into a PasswordRules.
            Document.MoveTo("../SIGNONINFOLIST");
            while (true) {
                path.SetText("SIGNONINFO[");
                path.AppendInt((this.signonInfos.GetCount() + 1));
                path.Append("]");
                skip = !Document.HasElement(path.GetText());
                if (skip) {
                    break;
                }
                PasswordRules added = new PasswordRules();
                this.signonInfos.Add(added);
                PasswordRules signonInfo = ((PasswordRules)(this.signonInfos.GetLast()));
                Document.MoveTo(path.GetText());
                signonInfo.Load(Document);
                Document.MoveTo("..");
            }
            return result;
        }
        
        /// <summary>
        /// Fires an event reporting the progress of a connection to or disconnection from the remote host.
        /// </summary>
        public override void OnConnectionStatus(string status, int code, string description, string detail) {
            if ((this.component != null)) {
                // Only status, code and description reach the component; detail is dropped.
                this.component.FireConnectionStatus(status, code, description);
            }
        }
        
        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        public override void RaiseError(int code, string message) {
            if ((this.component != null)) {
                // Without an IProfileComponent owner, errors are not forwarded anywhere from here.
                this.component.FireError(code, message);
            }
        }
    }
}
