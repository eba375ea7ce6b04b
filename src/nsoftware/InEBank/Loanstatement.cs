/*
 * Wraps a loan-statement request engine object (obj) as a designer-visible component: each public
 * property forwards to one getter or setter on that object and rethrows engine failures as a
 * component exception. The constructor builds the engine with this component and a shared sync
 * object, seeds its defaults, then validates a license by one of several routes and records in
 * rtk_pass whether a runtime key is already registered. Each public method first registers the
 * runtime key if no route did so, then calls the engine to submit a statement or closing request,
 * download an image, read or write an OFX file, reset, or configure. The Fire methods raise the
 * matching event either inline or marshalled through the InvokeThrough control, and they turn
 * handler exceptions into OnError and ReportError calls. Dispose releases the license object and
 * then the engine.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using App.Banking;

namespace nsoftware.InEBank {
  /// <summary>
  /// The designer generates a handler for OnSSLStatus by default. LicenseProvider names the type
  /// that LicenseManager.Validate consults in the constructor.
  /// </summary>
  [DefaultEvent("OnSSLStatus")]
  [LicenseProvider(typeof(nsoftware.InEBank.LoanstatementExtraValues))]
  public class Loanstatement : System.ComponentModel.Component, ILoanstatementComponent, IConfigurable {
    /// <summary>
    /// Token passed to LicenseManager.LockContext and UnlockContext, so the swapped license context
    /// stays fixed until this class unlocks it again.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("LoanStatement")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // Returns the cached key when it is non-empty. Otherwise it asks RuntimeKeyStore to decrypt
      // one for this type, and any failure there is swallowed.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int start = 0;
          // start is passed by reference, but its value after the call is not read.
          rtk = RuntimeKeyStore.Decrypt(14, typeof(Loanstatement), ref start);
        } catch (Exception) {
        }
        // Never returns null. A missing or failed lookup yields an empty string.
        return (rtk == null ? "" : rtk);
      }
      // A null or empty value leaves the current key in place.
      set {
        if (value != null && value.Length > 0) rtk = value;
        // A "-" value is first stored by the line above and then cleared here. The next read of
        // the getter therefore goes back to RuntimeKeyStore.
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// MyDispose runs inside try, so base.Dispose still runs if releasing the license or the engine
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    #region "Properties"
    [DefaultValue("E-Banking Integrator V4 - www.nsoftware.com")]
    [Editor(typeof(AboutLoanstatementTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      // The getter always returns this fixed text, and the setter discards whatever is assigned.
      get {return "E-Banking Integrator V4 [Build 6083]"; }
      set {}
    }


    #endregion
    #region "Events"
    /// <summary>
    /// Each event handler receives this component as sender, with an args object that the matching
    /// Fire method fills in.
    /// </summary>
    public delegate void OnConnectionStatusHandler(object sender, LoanstatementConnectionStatusEventArgs e);
    [Description("Fired to indicate changes in connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;

    public delegate void OnErrorHandler(object sender, LoanstatementErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    public delegate void OnSSLServerAuthenticationHandler(object sender, LoanstatementSSLServerAuthenticationEventArgs e);
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    public delegate void OnSSLStatusHandler(object sender, LoanstatementSSLStatusEventArgs e);
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;

    #endregion
    #region "Methods"
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
         [DefaultValue(null)]
         public System.Windows.Forms.Control InvokeThrough {
                 // When this is a control and an event fires on a thread other than the control's
                 // thread, the Fire methods marshal the handler onto that control and block until
                 // it finishes. When it is null, handlers run on the calling thread.
                 get { return invoker; }
                 set { invoker = value; }
         }

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
         [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
         public object SyncRoot {
                 // The sync root is read from and stored on the engine object, not in a field of
                 // this class.
                 get { return obj.GetSyncRoot(); }
                 set { obj.SetSyncRoot(value); }
         }

    // component-specific events
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
        LoanstatementConnectionStatusEventArgs e = new LoanstatementConnectionStatusEventArgs();
        // The args carry the engine's current charset alongside the raw values.
        e.Charset = obj.GetCharset();

        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;

        try {
          // InvokeRequired is true only off the control's thread. In every other case the handler
          // runs inline.
          if (invoker != null && invoker.InvokeRequired)
          {
              // Block while the event is being invoked through the provided control.
              lock (syncObj)
              {
                  // BeginInvoke queues the handler on the control's thread. The loop below then
                  // polls every 10 ms through ThreadWaiter.Wait on syncObj, the same object handed
                  // to the engine at construction.
                  IAsyncResult iar = invoker.BeginInvoke(OnConnectionStatus, new object[] { this, e });
                  while (!iar.IsCompleted)
                  {
                      ThreadWaiter.Wait(syncObj, 10);
                  }
                  // EndInvoke rethrows an exception raised by the marshalled handler, so it
                  // reaches the catch below just like an inline failure.
                  invoker.EndInvoke(iar);
              }
          }
          else
          {
              OnConnectionStatus(this, e);
          }
        } catch (Exception ex) {
          // Every handler exception becomes an engine error with code -1. For example, a handler
          // that throws "boom" gives the description "External application error: boom".
          EngineException exAsync = new EngineException(ex, -1, "External application error: " + ex.Message);

          if (OnError != null) {
            LoanstatementErrorEventArgs error = new LoanstatementErrorEventArgs();
            error._ErrorCode = exAsync.GetCode();
            error._Description = exAsync.GetDescription();

            // OnError is raised directly on the current thread here, not through InvokeThrough.
            OnError(this, error);
          }

          // The wrapped error is also passed to the engine, whether or not an OnError handler
          // exists.
          obj.ReportError(exAsync);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        LoanstatementErrorEventArgs e = new LoanstatementErrorEventArgs();
        e.Charset = obj.GetCharset();

        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          if (invoker != null && invoker.InvokeRequired)
          {
              // Block while the event is being invoked through the provided control.
              lock (syncObj)
              {
                  IAsyncResult iar = invoker.BeginInvoke(OnError, new object[] { this, e });
                  while (!iar.IsCompleted)
                  {
                      ThreadWaiter.Wait(syncObj, 10);
                  }
                  invoker.EndInvoke(iar);
              }
          }
          else
          {
              OnError(this, e);
          }
        } catch (Exception ex) {
          // If the OnError handler itself throws, OnError is not raised again. The failure goes
          // only to ReportError.
          EngineException exAsync = new EngineException(ex, -1, "External application error: " + ex.Message);
          obj.ReportError(exAsync);
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte [] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        LoanstatementSSLServerAuthenticationEventArgs e = new LoanstatementSSLServerAuthenticationEventArgs();
        e.Charset = obj.GetCharset();

        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // For example, if accept[0] is false and the handler sets Accept to true, the caller finds
        // true in accept[0] once this method returns.
        e._Accept = accept[0];

        try {
          if (invoker != null && invoker.InvokeRequired)
          {
              // Block while the event is being invoked through the provided control.
              lock (syncObj)
              {
                  IAsyncResult iar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e });
                  while (!iar.IsCompleted)
                  {
                      ThreadWaiter.Wait(syncObj, 10);
                  }
                  invoker.EndInvoke(iar);
              }
          }
          else
          {
              OnSSLServerAuthentication(this, e);
          }
        } catch (Exception ex) {
          EngineException exAsync = new EngineException(ex, -1, "External application error: " + ex.Message);

          if (OnError != null) {
            LoanstatementErrorEventArgs error = new LoanstatementErrorEventArgs();
            error._ErrorCode = exAsync.GetCode();
            error._Description = exAsync.GetDescription();

            OnError(this, error);
          }

          obj.ReportError(exAsync);
        }

        // This copy runs after the catch, so the handler's choice is written back even when the
        // handler threw.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        LoanstatementSSLStatusEventArgs e = new LoanstatementSSLStatusEventArgs();
        e.Charset = obj.GetCharset();

        e._Message = message;

        try {
          if (invoker != null && invoker.InvokeRequired)
          {
              // Block while the event is being invoked through the provided control.
              lock (syncObj)
              {
                  IAsyncResult iar = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e });
                  while (!iar.IsCompleted)
                  {
                      ThreadWaiter.Wait(syncObj, 10);
                  }
                  invoker.EndInvoke(iar);
              }
          }
          else
          {
              OnSSLStatus(this, e);
          }
        } catch (Exception ex) {
          EngineException exAsync = new EngineException(ex, -1, "External application error: " + ex.Message);

          if (OnError != null) {
            LoanstatementErrorEventArgs error = new LoanstatementErrorEventArgs();
            error._ErrorCode = exAsync.GetCode();
            error._Description = exAsync.GetDescription();

            OnError(this, error);
          }

          obj.ReportError(exAsync);
        }
      }
    }

    #endregion
    #region "Constructors"
    /// <summary>
    /// Static and volatile, so every instance and thread reads the same current value.
    /// </summary>
    private static volatile System.Object httpCtx = null;

    /// <summary>
    /// Returns httpCtx when it is set and otherwise the result of GetHttpContextBase. Any exception
    /// yields null.
    /// </summary>
    private static Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    /// <summary>
    /// Always returns null, so GetHttpContext returns null whenever httpCtx is null.
    /// </summary>
    private static Object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// All the constructors chain into the two-argument form with null for any container or key
    /// they omit.
    /// </summary>
    public Loanstatement() : this(null, null) {}

    public Loanstatement(string rtk) : this(null, rtk) {}

    public Loanstatement(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    /// Order matters: the engine must exist before license validation, because Config and the other
    /// methods rely on obj, and validation receives this fully built instance.
    /// </summary>
    public Loanstatement(System.ComponentModel.IContainer container, string rtk) {
      
      // Handle storing component in the form's designer generated components collection
      if (container != null)
        container.Add(this);
      
      // An EngineException from building or seeding the engine is swallowed, so construction still
      // reaches the license check.
      try {
        // Initialize event sync object
        syncObj = new System.Object();

        // The engine gets this component and the same syncObj that the Fire methods wait on.
        obj = new LoanStatementRequest(this, syncObj);
        obj.SetAccountId("");
        obj.SetAccountType(0);
        obj.SetEndDate("");
        obj.SetFiId("");
        obj.SetFiOrganization("");
        obj.SetRequestUrl("");
        obj.SetPendingText("");
        obj.SetIncludeImages(false);
        obj.SetAccessKey("");
        obj.SetAppId("");
        obj.SetAppVersion("");
        obj.SetUserPass("");
        obj.SetUserId("");
        // The "102" and 60 seeds equal the DefaultValue attributes on OFXVersion and Timeout, so
        // the designer treats a fresh component's values as defaults.
        obj.SetOfxVersion("102");
        obj.SetDateStart("");
        obj.SetTimeout(60);
      } catch (EngineException) {
      }
      
      // Validate license
      if (IEngineAccess.IsLicenseValid()) 
        rtk_pass = true;
      else if (rtk != null) 
      {        
        // still not valid but key passed explicitly
        this.rtk = rtk;
        // A key passed explicitly is registered for this type. rtk_pass is then set, so the public
        // methods skip their own registration.
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      } 
      else if (GetHttpContext() == null || LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Runtime) 
      {
        // not Runtime mode or Web, check from current location
        lock (typeof(LicenseManager)) 
        {          
          // The current context is saved because the next lines replace the process-wide
          // LicenseManager.CurrentContext.
          LicenseContext currentContext = LicenseManager.CurrentContext;
          try
          {
            // Validation runs under a RuntimeLicenseContext, and the context is locked so it
            // cannot be replaced until the finally block unlocks it.
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // In this branch the returned license is not kept and a failure is swallowed. rtk_pass
            // stays false, so the first public method call registers rtk.
            LicenseManager.Validate(typeof(Loanstatement), this);
          }
          catch (Exception)
          {
            //Catch exception here to save current LicenseContext
          }
          finally
          {
            // The unlock must come before the restore, because LicenseManager refuses to change
            // CurrentContext while the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currentContext;
          } 
        }
      } 
      else 
      {
        // Reached only when an HTTP context exists and the usage mode is Runtime. The license is
        // kept for MyDispose, and a LicenseException from Validate propagates out of the
        // constructor.
        lob = LicenseManager.Validate(typeof(Loanstatement), this);
      }
    }
  #endregion
    #region "Fields"
    /// <summary>
    /// The engine that every property and method forwards to. It is created once in the
    /// constructor.
    /// </summary>
    LoanStatementRequest obj;
    /// <summary>
    /// Shared with the engine and used as the wait object when events are marshalled through
    /// invoker.
    /// </summary>
    private System.Object syncObj;
    /// <summary>
    /// Runtime key, set from the constructor argument or the RuntimeLicense setter.
    /// </summary>
    string rtk;
    /// <summary>
    /// True once a key has been registered or a license was already valid. The public methods
    /// register rtk lazily while it is false.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Set only by the runtime validation branch of the constructor, and released in MyDispose.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Backing field for InvokeThrough. It is read by every Fire method.
    /// </summary>
    private System.Windows.Forms.Control invoker;
    #endregion
    #region "Private Methods"
    /// <summary>
    /// lob is nulled after disposal, so a second call does not dispose it again. obj is disposed on
    /// each call.
    /// </summary>
    void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }
      if (obj != null) obj.Dispose();
        }
        #endregion
    #region Firewall
    [Category("LoanStatement")]
    [Description("A set of properties related to firewall access.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public nsoftware.InEBank.Firewall Firewall
    {
      // Each read builds a new wrapper around the engine's firewall settings, so two reads never
      // return the same object. Null settings give null.
      get {
        try {
          FirewallSettings retVal = obj.GetFirewall();
          return (retVal == null) ? null : new nsoftware.InEBank.Firewall(retVal);
          }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          // A null value clears the settings on the engine. Otherwise the wrapper's underlying
          // settings are passed in.
          obj.SetFirewall(value == null ? null : value.Unwrap());
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }

    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    bool ShouldSerializeFirewall() {
      return (this.Firewall != null);
    }
    #endregion
    #region SSLAcceptServerCert
    [Category("LoanStatement")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public nsoftware.InEBank.Certificate SSLAcceptServerCert
    {
      // Reads the certificate the engine accepts without checks and wraps it in a new Certificate
      // on every read.
      get {
        try {
          CertificateHandle retVal = obj.GetAcceptServerCert();
          return (retVal == null) ? null : new nsoftware.InEBank.Certificate(retVal);
          }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }

    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    bool ShouldSerializeSSLAcceptServerCert() {
      // Serialized only when a certificate is set.
      return (SSLAcceptServerCert != null);
    }
    #endregion
    #region SSLCert
    [Category("LoanStatement")]
    [Description("The certificate to be used during SSL negotiation.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public nsoftware.InEBank.Certificate SSLCert
    {
      // Backed by the engine's client certificate, which is used during SSL negotiation.
      get {
        try {
          CertificateHandle retVal = obj.GetClientCert();
          return (retVal == null) ? null : new nsoftware.InEBank.Certificate(retVal);
          }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetClientCert(value == null ? null : value.Unwrap());
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }

    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    bool ShouldSerializeSSLCert() {
      return (SSLCert != null);
    }
    #endregion
    #region SSLServerCert
    [Category("LoanStatement")]
    [Description("The server certificate for the last established connection.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public nsoftware.InEBank.Certificate SSLServerCert
    {
      // Read-only. It wraps the certificate the engine reports for the last connection.
      get {
        try {
          CertificateHandle retVal = obj.GetServerCert();
          return (retVal == null) ? null : new nsoftware.InEBank.Certificate(retVal);
          }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }

    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    bool ShouldSerializeSSLServerCert() {
      // Always false, because this value comes from a connection and is never written out by the
      // designer.
      return false;
    }
    #endregion
    #region ClosingDetails
    /// <summary>
    /// A list of loan statement closing information for the date range ( StartDate and EndDate ) selected.
    /// </summary>
    [Category("LoanStatement")]
    [Description("A list of loan statement closing information for the date range ( StartDate and EndDate ) selected.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ClosingDetailList ClosingDetails
    { get {
      // A new list over the engine's closing list is built on every read. Unlike the scalar
      // properties, engine errors surface here as InEBankException.
      try { return new ClosingDetailList(obj.ClosingList(), true); }
      catch (EngineException ex) 
      { throw new InEBankException(ex); }
      }
    }
    #endregion
    #region Transactions
    /// <summary>
    /// A list of transactions in a bank statement for the date range ( StartDate and EndDate ) selected.
    /// </summary>
    [Category("LoanStatement")]
    [Description("A list of transactions in a bank statement for the date range ( StartDate and EndDate ) selected.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public TransactionDetailList Transactions
    { get {
      // A new list is built on every read, and engine errors surface as InEBankException, just as
      // in ClosingDetails.
      try { return new TransactionDetailList(obj.TransactionList(), true); }
      catch (EngineException ex) 
      { throw new InEBankException(ex); }
      }
    }
    #endregion
    #region Properties
    #region AccountId
    [Category("LoanStatement")]
    [Description("The account number used for the next statement download.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string AccountId
    {
      get {
        try {
          // Like every scalar property below, this passes the value straight to or from the
          // engine, and an EngineException is rethrown as InEBankLoanstatementException.
          return obj.GetAccountId();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetAccountId(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region AccountType
    [Category("LoanStatement")]
    [Description("Indicates the type of the loan account.")]
    [DefaultValue(LoanstatementAccountTypes.atAuto)]
    [Browsable(true)]
    public LoanstatementAccountTypes AccountType
    {
      get {
        try {
          // The engine's integer is cast straight to the enum, so an undefined number comes back
          // as an unnamed enum value rather than an error.
          return (LoanstatementAccountTypes)obj.AccountType();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          // The enum is passed to the engine as its underlying integer.
          obj.SetAccountType((int)value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region AvailableBalance
    [Category("LoanStatement")]
    [Description("Amount of the available balance.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public string AvailableBalance
    {
      get {
        try {
          // Read-only. The value is filled in by the engine and returned as a string.
          return obj.GetAvailableBalance();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region AvailableBalanceDate
    [Category("LoanStatement")]
    [Description("Date of the available balance.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public string AvailableBalanceDate
    {
      get {
        try {
          return obj.AvailableBalanceDate();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region CurrencyCode
    [Category("LoanStatement")]
    [Description("Default currency code for this statement.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public string CurrencyCode
    {
      get {
        try {
          // Backed by the engine's CurrencyDefault.
          return obj.CurrencyDefault();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region EndDate
    [Category("LoanStatement")]
    [Description("End date of statement requested.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string EndDate
    {
      get {
        try {
          return obj.GetEndDate();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          // The value is stored as a string and handed to the engine unchanged, with no parsing
          // here.
          obj.SetEndDate(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region FIId
    [Category("LoanStatement")]
    [Description("Financial institution identifier.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string FIId
    {
      get {
        try {
          return obj.GetFiId();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetFiId(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region FIOrganization
    [Category("LoanStatement")]
    [Description("Financial institution organization name.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string FIOrganization
    {
      get {
        try {
          return obj.GetFiOrganization();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetFiOrganization(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region FIUrl
    [Category("LoanStatement")]
    [Description("Financial institution URL.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string FIUrl
    {
      get {
        try {
          // Backed by the engine's request URL, the address that requests are sent to.
          return obj.GetRequestUrl();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetRequestUrl(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region ImageFileName
    [Category("LoanStatement")]
    [Description("Filename and location to save the image content of a transaction or statement.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ImageFileName
    {
      get {
        try {
          // Backed by the engine's PendingText accessor.
          return obj.GetPendingText();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetPendingText(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region IncludeImages
    [Category("LoanStatement")]
    [Description("Whether the server has to return data for bank transactions or closing statements images.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool IncludeImages
    {
      get {
        try {
          // Backed by the engine's IncludeImages flag, which the constructor seeds to false.
          return obj.IsIncludeImages();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetIncludeImages(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXAccessKey
    [Category("LoanStatement")]
    [Description("Access key value received after a MFA authentication in a previous signon.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string OFXAccessKey
    {
      get {
        try {
          return obj.GetAccessKey();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          // The value is handed to the engine unchanged.
          obj.SetAccessKey(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXAppId
    [Category("LoanStatement")]
    [Description("OFX application identifier.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string OFXAppId
    {
      get {
        try {
          return obj.GetAppId();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetAppId(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXAppVersion
    [Category("LoanStatement")]
    [Description("OFX application version.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string OFXAppVersion
    {
      get {
        try {
          return obj.GetAppVersion();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetAppVersion(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXPassword
    [Category("LoanStatement")]
    [Description("User's password.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string OFXPassword
    {
      get {
        try {
          return obj.GetUserPass();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        // The password is kept only on the engine and is returned in plain form by the getter.
        try {
          obj.SetUserPass(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXRequest
    [Category("LoanStatement")]
    [Description("The current OFX request aggregate.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string OFXRequest
    {
      get {
        try {
          // Read-only. It returns the engine's request body.
          return obj.GetRequestBody();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXResponse
    [Category("LoanStatement")]
    [Description("The current OFX response aggregate.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string OFXResponse
    {
      get {
        try {
          // Returns the engine's response body.
          return obj.GetResponseBody();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          // Assigning a value hands the text to the engine's ReceiveResponse rather than storing
          // it. A later read returns whatever GetResponseBody then reports.
          obj.ReceiveResponse(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXUser
    [Category("LoanStatement")]
    [Description("User's id.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string OFXUser
    {
      get {
        try {
          return obj.GetUserId();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetUserId(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region OFXVersion
    [Category("LoanStatement")]
    [Description("OFX API version.")]
    [DefaultValue("102")]
    [Browsable(true)]
    public string OFXVersion
    {
      get {
        try {
          return obj.GetOfxVersion();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          // Seeded to "102" by the constructor.
          obj.SetOfxVersion(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region PrincipalBalance
    [Category("LoanStatement")]
    [Description("Amount of the loan principal balance for the current statement.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public string PrincipalBalance
    {
      get {
        try {
          return obj.GetPrincipalBalance();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region PrincipalBalanceDate
    [Category("LoanStatement")]
    [Description("Date and time of the current loan principal balance.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public string PrincipalBalanceDate
    {
      get {
        try {
          // Backed by the engine's GetBalanceAsOf.
          return obj.GetBalanceAsOf();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region StartDate
    [Category("LoanStatement")]
    [Description("Start date of requested transaction list.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string StartDate
    {
      get {
        try {
          // Backed by the engine's DateStart, and paired with EndDate to set the range that
          // ClosingDetails and Transactions cover.
          return obj.DateStart();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          obj.SetDateStart(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region Timeout
    [Category("LoanStatement")]
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    [Browsable(true)]
    public int Timeout
    {
      get {
        try {
          return obj.GetTimeout();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
      set {
        try {
          // The value goes to the engine unchanged. This class applies no range check, and the
          // constructor seeds it to 60.
          obj.SetTimeout(value);
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region TotalPrincipalLTD
    [Category("LoanStatement")]
    [Description("Total principal paid loan to date.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public string TotalPrincipalLTD
    {
      get {
        try {
          // Read-only. The value comes from the engine's GetPrincipalLtd.
          return obj.GetPrincipalLtd();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #region TotalPrincipalYTD
    [Category("LoanStatement")]
    [Description("Total principal paid year to date.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    public string TotalPrincipalYTD
    {
      get {
        try {
          // Read-only. The value comes from the engine's GetPrincipalYtd.
          return obj.GetPrincipalYtd();
        }
        catch(EngineException ex) {
          throw new InEBankLoanstatementException(ex);
        }
      }
    }
    #endregion
    #endregion
    

    #region "Public/internal Methods"
    /// <summary>
    /// Like every method below, this first registers rtk once if no license route succeeded at
    /// construction, even when rtk is null.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass)
      {
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      }
      // Only the exact, case-sensitive string "NodeID" is answered here, from NodeIdentity,
      // without reaching the engine.
      if (configurationString == "NodeID")
      {
        return NodeIdentity.GetNodeId();
      }
      try {
        // Every other configuration string goes to the engine, and its reply is returned.
        return obj.Config(configurationString);
      }
      catch (EngineException ex) {
        throw new InEBankLoanstatementException(ex);
      }
    }
    /// <summary>
    /// Asks the engine to submit the closing request, after which ClosingDetails reads the engine's
    /// closing list.
    /// </summary>
    public void GetClosingInfo() {
      if (!rtk_pass)
      {
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      }
      try {
        obj.SubmitClosingRequest();
      }
      catch (EngineException ex) {
        throw new InEBankLoanstatementException(ex);
      }
    }
    /// <summary>
    /// Returns the bytes the engine downloads for the given image reference and reference type.
    /// </summary>
    public byte[] GetImage(string imageRef, string imageRefType) {
      if (!rtk_pass)
      {
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      }
      try {
        return obj.DownloadImage(imageRef, imageRefType);
      }
      catch (EngineException ex) {
        throw new InEBankLoanstatementException(ex);
      }
    }
    /// <summary>
    /// Asks the engine to submit the statement request. The balance properties and Transactions
    /// then read what the engine holds.
    /// </summary>
    public void GetStatement() {
      if (!rtk_pass)
      {
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      }
      try {
        obj.SubmitRequest();
      }
      catch (EngineException ex) {
        throw new InEBankLoanstatementException(ex);
      }
    }
    /// <summary>
    /// Has the engine process a stored raw response from fileName instead of contacting a server.
    /// </summary>
    public void ReadOFXDataFile(string fileName) {
      if (!rtk_pass)
      {
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      }
      try {
        // An EngineException here, such as one raised while processing the file, is rethrown as
        // InEBankLoanstatementException.
        obj.ProcessRawResponse(fileName);
      }
      catch (EngineException ex) {
        throw new InEBankLoanstatementException(ex);
      }
    }
    /// <summary>
    /// Asks the engine to reset. rtk and rtk_pass stay as they are, so the key is not registered
    /// again.
    /// </summary>
    public void Reset() {
      if (!rtk_pass)
      {
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      }
      try {
        obj.Reset();
      }
      catch (EngineException ex) {
        throw new InEBankLoanstatementException(ex);
      }
    }
    /// <summary>
    /// Asks the engine to write an OFX file to fileName.
    /// </summary>
    public void WriteOFXDataFile(string fileName) {
      if (!rtk_pass)
      {
        RuntimeKeyStore.RegisterKeyFromManaged(14, typeof(Loanstatement), rtk);
        rtk_pass = true;
      }
      try {
        obj.WriteOfxFile(fileName);
      }
      catch (EngineException ex) {
        throw new InEBankLoanstatementException(ex);
      }
    }

    #endregion
  }

}
