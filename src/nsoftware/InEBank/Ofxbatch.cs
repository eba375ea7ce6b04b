/*
 * Exposes an OFX batch engine as a Windows Forms component. Its public properties and methods
 * forward to a private OfxConnection and turn the engine's EngineException into InEBank
 * exceptions. The engine receives this component and a shared lock when it is built. The Fire
 * methods raise the four events, either directly or marshalled onto a Control's thread. The
 * constructor sets engine defaults and then resolves licensing; paths that leave rtk_pass false
 * make the first call to Config, PostRequest, ReadOFXDataFile, Reset or WriteOFXDataFile register
 * rtk once. OfxbatchExtraValues supplies the license that LicenseManager.Validate checks, and at
 * runtime it copies a saved key back into RuntimeLicense.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using App.Banking;

namespace nsoftware.InEBank
{
    /// <summary>
    /// LicenseManager.Validate(typeof(Ofxbatch), ...) reads this attribute to pick
    /// OfxbatchExtraValues as the license provider, and a designer opens OnSSLStatus as the default
    /// event.
    /// </summary>
    [LicenseProvider(typeof(OfxbatchExtraValues))]
    [DefaultEvent("OnSSLStatus")]
    public class Ofxbatch : Component, IOfxbatchComponent, IConfigurable
    {
        /// <summary>
        /// Engine that holds every setting and does the work; all properties and operations below
        /// forward to it, and MyDispose disposes it along with the component.
        /// </summary>
        private OfxConnection obj;
        /// <summary>
        /// Lock object created before the engine and handed to it, so the component and the engine
        /// share it; Fire methods hold it while they wait for a marshalled handler.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key, taken from the constructor argument, the RuntimeLicense setter, or
        /// OfxbatchExtraValues at runtime; the RuntimeLicense getter fills it lazily from
        /// RuntimeKeyStore.
        /// </summary>
        private string rtk;
        /// <summary>
        /// License kept only from the constructor's last licensing branch; MyDispose disposes and
        /// clears it.
        /// </summary>
        private License lob;
        /// <summary>
        /// Backing delegates for the four events; add and remove change them under the instance
        /// lock, and the Fire methods read them to decide whether to build event arguments at all.
        /// </summary>
        private OnConnectionStatusHandler connectionStatusHandler;
        private OnErrorHandler errorHandler;
        private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;
        private OnSSLStatusHandler sslStatusHandler;
        /// <summary>
        /// Control whose thread runs event handlers when InvokeRequired is true; null means
        /// handlers run on the calling thread.
        /// </summary>
        private Control invoker;

        private static object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// Any exception from the lookup becomes null, so the constructor's branch test cannot
        /// throw here.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// All constructors chain to the (container, rtk) overload, passing null for whatever was
        /// not supplied.
        /// </summary>
        public Ofxbatch() : this(null, null)
        {
        }

        public Ofxbatch(string rtk) : this(null, rtk)
        {
        }

        public Ofxbatch(IContainer container) : this(container, null)
        {
        }

        /// <summary>
        /// True once a key has been accepted or registered; while false, the next public operation
        /// calls RuntimeKeyStore.Register with the current rtk and sets this to true, so
        /// registration happens at most once per instance.
        /// </summary>
        private bool rtk_pass = false;

        public Ofxbatch(IContainer container, string rtk)
        {
            // Joining the container first means disposing the container later also disposes this
            // component.
            if (container != null)
            {
                container.Add(this);
            }

            try
            {
                syncObj = new object();
                // The engine gets this component and the shared lock, so its callbacks and the
                // Fire methods synchronize on the same object.
                obj = new OfxConnection(this, syncObj);
                // These defaults (empty strings and a timeout of 60) match the DefaultValue
                // attributes below, so the designer treats untouched properties as default and
                // does not serialize them.
                obj.SetFiId("");
                obj.SetFiOrganization("");
                obj.SetRequestUrl("");
                obj.SetAppId("");
                obj.SetAppVersion("");
                obj.SetUserPass("");
                obj.SetUserId("");
                obj.SetTimeout(60);
            }
            catch (EngineException)
            {
            }

            // Licensing is checked in a fixed order: a global licensed state, then an explicit
            // key, then a web runtime context, then ordinary LicenseManager validation; only the
            // first two set rtk_pass.
            if (IEngineAccess.IsLicensed())
            {
                rtk_pass = true;
            }
            else if (rtk != null)
            {
                // Storing and registering the key at once lets later operations skip the lazy
                // registration step.
                this.rtk = rtk;
                RuntimeKeyStore.Register(32, typeof(Ofxbatch), rtk);
                rtk_pass = true;
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                // This branch validates under a temporary RuntimeLicenseContext; the global lock
                // plus LockContext stop other code from swapping CurrentContext meanwhile, and the
                // finally block restores the caller's context even if Validate throws. Its result
                // and exceptions are dropped, so lob stays null and rtk_pass stays false.
                lock (typeof(LicenseManager))
                {
                    LicenseContext savedContext = LicenseManager.CurrentContext;
                    try
                    {
                        try
                        {
                            LicenseManager.CurrentContext = new RuntimeLicenseContext();
                            // UnlockContext must be given the same static key object, which the
                            // finally block does.
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(Ofxbatch), this);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedContext;
                    }
                }
            }
            else
            {
                // Validate throws LicenseException if the provider gives no license;
                // OfxbatchExtraValues returns null only when the context is null.
                lob = LicenseManager.Validate(typeof(Ofxbatch), this);
            }
        }

        /// <summary>
        /// Releases the license before the engine; each is checked for null first, so a component
        /// whose setup failed part way can still be disposed.
        /// </summary>
        private void MyDispose()
        {
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("OFXBatch")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense
        {
            get
            {
                // A non-empty cached key wins; otherwise the key store is read once per call until
                // a non-empty key is cached.
                if (rtk != null && rtk.Length > 0) return rtk;
                try
                {
                    int keyLength = 0;
                    // Read failures are ignored, leaving rtk as it was (null or empty).
                    rtk = RuntimeKeyStore.ReadKey(32, typeof(Ofxbatch), ref keyLength);
                }
                catch (Exception)
                {
                }
                // Never returns null, so designer serialization always gets a string.
                return rtk ?? "";
            }
            set
            {
                // Null or empty input leaves rtk unchanged. For "-" the length test passes and rtk
                // becomes "-", then the next line resets it to null, so the getter reads the key
                // store again.
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The finally block makes base.Dispose run even if releasing the license or engine
                // throws, so the container still removes the component.
                MyDispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutOfxbatchTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("E-Banking Integrator V4 - www.vendor.example")]
        [ParenthesizePropertyName(true)]
        public string About
        {
            // Always returns the fixed string; the empty setter lets the property grid show an
            // editable entry that opens AboutOfxbatchTypeEditor without storing anything.
            get { return "E-Banking Integrator V4 [Build 6083]"; }
            set { }
        }

        [Description("Fired to indicate changes in connection state.")]
        public event OnConnectionStatusHandler OnConnectionStatus
        {
            // Synchronized add and remove lock on the instance, so concurrent subscribers cannot
            // lose each other's handlers while the delegate is being combined.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { connectionStatusHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { connectionStatusHandler -= value; }
        }

        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { errorHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { errorHandler -= value; }
        }

        [Description("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sslServerAuthenticationHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sslServerAuthenticationHandler -= value; }
        }

        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sslStatusHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sslStatusHandler -= value; }
        }

        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue((string)null)]
        [Browsable(true)]
        public Control InvokeThrough
        {
            // Read each time an event fires, so changing it takes effect from the next event.
            get { return invoker; }
            set { invoker = value; }
        }

        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            // Both directions go to the engine; setting it changes the engine's lock object, while
            // the syncObj field used by the Fire methods keeps the object created in the
            // constructor.
            get { return obj.GetSyncRoot(); }
            set { ((ISyncRootSetter)obj).SetSyncRoot(value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
        {
            // With no subscriber the method returns before building arguments, so no handler
            // exceptions and no error reporting can occur.
            if (connectionStatusHandler == null) return;

            OfxbatchConnectionStatusEventArgs args = new OfxbatchConnectionStatusEventArgs();
            // Charset comes from the engine so the argument object can convert its string fields
            // consistently.
            args.Charset = obj.GetCharset();
            args._ConnectionEvent = connectionEvent;
            args._StatusCode = statusCode;
            args._Description = description;
            try
            {
                // Marshals only when a Control is set and the caller is on another thread;
                // otherwise the handler runs inline.
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (syncObj)
                    {
                        // BeginInvoke queues the handler on the Control's thread; the loop then
                        // polls IsCompleted, calling ThreadWaiter.Wait on syncObj with 10 between
                        // checks, so this method does not return until the handler has finished.
                        IAsyncResult result = invoker.BeginInvoke(connectionStatusHandler, new object[] { this, args });
                        while (!result.IsCompleted)
                        {
                            ThreadWaiter.Wait(syncObj, 10);
                        }
                        // EndInvoke rethrows any exception the handler raised on the UI thread,
                        // which sends it to the catch below just as an inline failure would.
                        invoker.EndInvoke(result);
                    }
                }
                else
                {
                    connectionStatusHandler(this, args);
                }
            }
            catch (Exception ex)
            {
                // Any handler failure is wrapped with code -1 and the message prefixed, so it can
                // be told apart from engine errors.
                EngineException error = new EngineException(ex, -1, "External application error: " + ex.Message);
                // The error event is raised inline here, not through invoker, and an exception
                // thrown by that handler escapes this method.
                if (errorHandler != null)
                {
                    OfxbatchErrorEventArgs errorArgs = new OfxbatchErrorEventArgs();
                    errorArgs._ErrorCode = error.GetCode();
                    errorArgs._Description = error.GetDescription();
                    errorHandler(this, errorArgs);
                }
                // The engine is told about the handler failure in every case, whether or not an
                // error subscriber exists.
                obj.ReportError(error);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // Same marshalling pattern as FireConnectionStatus.
            if (errorHandler == null) return;

            OfxbatchErrorEventArgs args = new OfxbatchErrorEventArgs();
            args.Charset = obj.GetCharset();
            args._ErrorCode = errorCode;
            args._Description = description;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (syncObj)
                    {
                        IAsyncResult result = invoker.BeginInvoke(errorHandler, new object[] { this, args });
                        while (!result.IsCompleted)
                        {
                            ThreadWaiter.Wait(syncObj, 10);
                        }
                        invoker.EndInvoke(result);
                    }
                }
                else
                {
                    errorHandler(this, args);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other Fire methods, a failing error handler is not re-raised through
                // OnError; the failure goes only to the engine, so it cannot loop back into
                // itself.
                EngineException error = new EngineException(ex, -1, "External application error: " + ex.Message);
                obj.ReportError(error);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (sslServerAuthenticationHandler == null) return;

            OfxbatchSSLServerAuthenticationEventArgs args = new OfxbatchSSLServerAuthenticationEventArgs();
            args.Charset = obj.GetCharset();
            args._CertEncodedB = certEncoded;
            args._CertSubject = certSubject;
            args._CertIssuer = certIssuer;
            args._Status = status;
            // accept is a one-element in/out array: element 0 seeds args.Accept, and the handler's
            // final choice is written back to it.
            args._Accept = accept[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (syncObj)
                    {
                        IAsyncResult result = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] { this, args });
                        while (!result.IsCompleted)
                        {
                            ThreadWaiter.Wait(syncObj, 10);
                        }
                        invoker.EndInvoke(result);
                    }
                }
                else
                {
                    sslServerAuthenticationHandler(this, args);
                }
            }
            catch (Exception ex)
            {
                EngineException error = new EngineException(ex, -1, "External application error: " + ex.Message);
                if (errorHandler != null)
                {
                    OfxbatchErrorEventArgs errorArgs = new OfxbatchErrorEventArgs();
                    errorArgs._ErrorCode = error.GetCode();
                    errorArgs._Description = error.GetDescription();
                    errorHandler(this, errorArgs);
                }
                obj.ReportError(error);
            }
            // This runs after the try/catch, so the value is written back even when the handler
            // threw. Example: accept[0] is false, the handler sets Accept to true and then throws;
            // the error is reported and accept[0] still becomes true.
            accept[0] = args._Accept;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message)
        {
            // Same marshalling and error path as FireConnectionStatus, with only the message
            // passed.
            if (sslStatusHandler == null) return;

            OfxbatchSSLStatusEventArgs args = new OfxbatchSSLStatusEventArgs();
            args.Charset = obj.GetCharset();
            args._Message = message;
            try
            {
                if (invoker != null && invoker.InvokeRequired)
                {
                    lock (syncObj)
                    {
                        IAsyncResult result = invoker.BeginInvoke(sslStatusHandler, new object[] { this, args });
                        while (!result.IsCompleted)
                        {
                            ThreadWaiter.Wait(syncObj, 10);
                        }
                        invoker.EndInvoke(result);
                    }
                }
                else
                {
                    sslStatusHandler(this, args);
                }
            }
            catch (Exception ex)
            {
                EngineException error = new EngineException(ex, -1, "External application error: " + ex.Message);
                if (errorHandler != null)
                {
                    OfxbatchErrorEventArgs errorArgs = new OfxbatchErrorEventArgs();
                    errorArgs._ErrorCode = error.GetCode();
                    errorArgs._Description = error.GetDescription();
                    errorHandler(this, errorArgs);
                }
                obj.ReportError(error);
            }
        }

        [Category("OFXBatch")]
        [Description("A set of properties related to firewall access.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        public Firewall Firewall
        {
            // Each read builds a new Firewall wrapper around the engine's settings, or returns
            // null when the engine has none.
            get
            {
                try
                {
                    FirewallSettings settings = obj.GetFirewall();
                    return settings != null ? new Firewall(settings) : null;
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    // Null passes through to the engine; otherwise the wrapper's underlying
                    // settings object is handed over.
                    obj.SetFirewall(value != null ? value.Unwrap() : null);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall()
        {
            // The designer persists Firewall only when the engine reports settings; this reads the
            // getter, which can throw.
            return this.Firewall != null;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("OFXBatch")]
        [Description("A list of items (requests/response pairs) that make up the current OFX batch.")]
        public OFXBatchItemList OFXBatchItems
        {
            get
            {
                try
                {
                    // Each read wraps the engine's current transaction list in a new
                    // OFXBatchItemList.
                    return new OFXBatchItemList(obj.GetTransactions(), false);
                }
                catch (EngineException ex)
                {
                    // Engine errors from this property surface as InEBankException, not
                    // InEBankOfxbatchException.
                    throw new InEBankException(ex);
                }
            }
        }

        [Description("A set of properties related to proxy access.")]
        [Category("OFXBatch")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Proxy Proxy
        {
            get
            {
                try
                {
                    // Same pattern as Firewall: a new wrapper per read, and null when the engine
                    // has no proxy settings.
                    IProxySettings settings = obj.GetProxy();
                    return settings != null ? new Proxy(settings) : null;
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetProxy(value != null ? value.Unwrap() : null);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy()
        {
            // Persists Proxy only when the getter returns a wrapper.
            return this.Proxy != null;
        }

        [Browsable(true)]
        [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
        [Category("OFXBatch")]
        public Certificate SSLAcceptServerCert
        {
            get
            {
                try
                {
                    // Certificate the engine accepts without normal validation; null when none is
                    // set, and a new Certificate wrapper on each read.
                    CertificateHandle handle = obj.GetAcceptServerCert();
                    return handle != null ? new Certificate(handle) : null;
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetAcceptServerCert(value != null ? value.Unwrap() : null);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert()
        {
            // Persists the accepted certificate only when one is set.
            return SSLAcceptServerCert != null;
        }

        [Description("The certificate to be used during SSL negotiation.")]
        [Category("OFXBatch")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        public Certificate SSLCert
        {
            get
            {
                try
                {
                    // Client certificate sent during the handshake; null when none is set.
                    CertificateHandle handle = obj.GetClientCert();
                    return handle != null ? new Certificate(handle) : null;
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetClientCert(value != null ? value.Unwrap() : null);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert()
        {
            // Persists the client certificate only when one is set.
            return SSLCert != null;
        }

        [Category("OFXBatch")]
        [Browsable(true)]
        [Description("The server certificate for the last established connection.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Certificate SSLServerCert
        {
            get
            {
                try
                {
                    // Read-only view of the certificate the engine kept from its last connection;
                    // null before any connection.
                    CertificateHandle handle = obj.GetServerCert();
                    return handle != null ? new Certificate(handle) : null;
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert()
        {
            // Never persisted, since the value comes only from a live connection.
            return false;
        }

        [DefaultValue("")]
        [Browsable(true)]
        [Category("OFXBatch")]
        [Description("Financial institution identifier.")]
        public string FIId
        {
            get
            {
                try
                {
                    return obj.GetFiId();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetFiId(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [Description("Financial institution organization name.")]
        [Browsable(true)]
        [Category("OFXBatch")]
        [DefaultValue("")]
        public string FIOrganization
        {
            get
            {
                try
                {
                    return obj.GetFiOrganization();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetFiOrganization(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [Category("OFXBatch")]
        [Description("Financial institution URL.")]
        public string FIUrl
        {
            get
            {
                try
                {
                    // FIUrl maps to the engine's request URL, the endpoint PostRequest sends to.
                    return obj.GetRequestUrl();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetRequestUrl(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [Browsable(true)]
        [Description("OFX application identifier.")]
        [DefaultValue("")]
        [Category("OFXBatch")]
        public string OFXAppId
        {
            get
            {
                try
                {
                    return obj.GetAppId();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetAppId(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [Browsable(true)]
        [Category("OFXBatch")]
        [Description("OFX application version.")]
        [DefaultValue("")]
        public string OFXAppVersion
        {
            get
            {
                try
                {
                    return obj.GetAppVersion();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetAppVersion(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [Browsable(true)]
        [DefaultValue("")]
        [Description("User's password.")]
        [Category("OFXBatch")]
        public string OFXPassword
        {
            get
            {
                try
                {
                    return obj.GetUserPass();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetUserPass(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [Description("User's id.")]
        [Browsable(true)]
        [Category("OFXBatch")]
        [DefaultValue("")]
        public string OFXUser
        {
            get
            {
                try
                {
                    return obj.GetUserId();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetUserId(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        [Browsable(true)]
        [Category("OFXBatch")]
        [Description("A timeout for the component.")]
        [DefaultValue(60)]
        public int Timeout
        {
            get
            {
                try
                {
                    // The getter reads through the ITimeoutSettings interface, while the setter
                    // calls the engine directly.
                    return ((ITimeoutSettings)obj).GetTimeout();
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetTimeout(value);
                }
                catch (EngineException ex)
                {
                    throw new InEBankOfxbatchException(ex);
                }
            }
        }

        public string Config(string configurationString)
        {
            // One-time lazy registration, repeated identically in each public operation below.
            if (!rtk_pass)
            {
                RuntimeKeyStore.Register(32, typeof(Ofxbatch), rtk);
                rtk_pass = true;
            }
            // Exact, case-sensitive match: "NodeID" is answered locally without the engine, while
            // "nodeid" or any other string goes to obj.Config.
            if (configurationString == "NodeID")
            {
                return NodeIdentity.GetNodeId();
            }
            try
            {
                return obj.Config(configurationString);
            }
            catch (EngineException ex)
            {
                throw new InEBankOfxbatchException(ex);
            }
        }

        public void PostRequest()
        {
            if (!rtk_pass)
            {
                RuntimeKeyStore.Register(32, typeof(Ofxbatch), rtk);
                rtk_pass = true;
            }
            try
            {
                // Sends the batch through the engine; errors come back as
                // InEBankOfxbatchException.
                obj.SendRequest();
            }
            catch (EngineException ex)
            {
                throw new InEBankOfxbatchException(ex);
            }
        }

        public void ReadOFXDataFile(string fileName)
        {
            if (!rtk_pass)
            {
                RuntimeKeyStore.Register(32, typeof(Ofxbatch), rtk);
                rtk_pass = true;
            }
            try
            {
                // Loads a response from the named file through the engine instead of from a
                // network request.
                obj.ProcessRawResponse(fileName);
            }
            catch (EngineException ex)
            {
                throw new InEBankOfxbatchException(ex);
            }
        }

        public void Reset()
        {
            if (!rtk_pass)
            {
                RuntimeKeyStore.Register(32, typeof(Ofxbatch), rtk);
                rtk_pass = true;
            }
            try
            {
                // Delegates to the engine's Reset; nothing is cleared at the component level.
                obj.Reset();
            }
            catch (EngineException ex)
            {
                throw new InEBankOfxbatchException(ex);
            }
        }

        public void WriteOFXDataFile(string fileName)
        {
            if (!rtk_pass)
            {
                RuntimeKeyStore.Register(32, typeof(Ofxbatch), rtk);
                rtk_pass = true;
            }
            try
            {
                // Writes the engine's OFX data to the named file.
                obj.WriteOfxFile(fileName);
            }
            catch (EngineException ex)
            {
                throw new InEBankOfxbatchException(ex);
            }
        }

        /// <summary>
        /// Static key shared by all instances for LockContext and UnlockContext, so every Ofxbatch
        /// locks and unlocks the license context with the same object.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Consulted first by GetHttpContext before the base lookup.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Every event handler receives the component as sender plus a typed argument object.
        /// </summary>
        public delegate void OnConnectionStatusHandler(object sender, OfxbatchConnectionStatusEventArgs e);
        public delegate void OnErrorHandler(object sender, OfxbatchErrorEventArgs e);
        public delegate void OnSSLServerAuthenticationHandler(object sender, OfxbatchSSLServerAuthenticationEventArgs e);
        public delegate void OnSSLStatusHandler(object sender, OfxbatchSSLStatusEventArgs e);
    }

    /// <summary>
    /// License provider named by the attribute on Ofxbatch.
    /// </summary>
    internal sealed class OfxbatchExtraValues : LicenseProvider
    {
        /// <summary>
        /// Returns null only for a null context; every other path returns a LicenseBlob, so
        /// validation through this provider succeeds once a context exists.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int keyLength = 0;
            LicenseBlob license = null;
            string key;

            if (context == null)
            {
                return null;
            }

            // In runtime mode a key saved at design time is preferred over the key store.
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                key = null;
                try
                {
                    // Security and URI format failures while reading the saved key are ignored and
                    // treated as no key.
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch (SecurityException)
                {
                }
                catch (UriFormatException)
                {
                }
                if (key != null)
                {
                    // The blob holds the key's bytes in the system default encoding plus a
                    // trailing NUL byte. Example: key "AB" yields 3 bytes, 'A', 'B', 0.
                    license = new LicenseBlob(Encoding.Default.GetBytes(key + "\0"));
                    Ofxbatch component = (Ofxbatch)instance;
                    // Pushes the saved key into the component so the lazy registration in its
                    // operations uses it; the cast requires the validated instance to be an
                    // Ofxbatch.
                    component.RuntimeLicense = key;
                }
                if (license != null)
                {
                    return license;
                }
            }

            // Reached at design time, or at runtime when no saved key was found.
            key = null;
            try
            {
                key = RuntimeKeyStore.ReadKey(32, type, ref keyLength);
            }
            catch (Exception)
            {
            }
            if (key != null)
            {
                // Saving the key in the context lets a later runtime context return it from
                // GetSavedLicenseKey.
                context.SetSavedLicenseKey(type, key);
            }
            // Returned whether or not a key was found.
            return new LicenseBlob(null);
        }

        public OfxbatchExtraValues()
        {
        }
    }

    [ComVisible(false)]
    public class AboutOfxbatchTypeEditor : ComponentTypeEditor
    {
        /// <summary>
        /// Opens the about dialog through the base editor helper and returns whatever that helper
        /// returns as the property value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return ShowAbout(32, context, provider, value);
        }

        public AboutOfxbatchTypeEditor()
        {
        }
    }
}
