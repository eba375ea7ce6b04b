/*
 * Wraps an account-information engine (AccountInfoRequest) as a Windows Forms designer component.
 * The constructor creates the engine, seeds its defaults and checks a license. Properties forward
 * to the engine's getters and setters, and the operation methods call the engine after a one-time
 * runtime key check. The Fire methods build event argument objects and raise the matching event,
 * marshalling onto the InvokeThrough control when another thread is calling. A handler exception
 * is wrapped as an engine error, raised through OnError (except from FireError) and reported to
 * the engine. The file also holds the license provider LicenseManager uses for this type, the
 * About editor and the argument classes for status and error events.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.InEBank {
/// <summary>
///   Specifies and reports information required for a connection to a financial institution.
/// </summary>
/// <remarks>
///   <para>
///   Account enables you to connect with financial institutions in order to retrieve an account's
///   balance, transactions, and more in a standardized way.
///   </para>
/// </remarks>
[DefaultEvent("OnSSLStatus")]
[LicenseProviderAttribute(typeof(AccountExtraValues))]
public class Account : System.ComponentModel.Component, App.Banking.IAccountComponent, App.Banking.IConfigurable {
  /// <summary>
  /// Engine that holds every setting and does the work; every property and operation below forwards
  /// to it. It is created once in the constructor, receiving this component and syncObj.
  /// </summary>
  private App.Banking.AccountInfoRequest obj;
  /// <summary>
  /// Shared with the engine at construction, and locked by each Fire method while it waits for a
  /// marshalled handler to finish.
  /// </summary>
  private Object syncObj; // For thread synchronization.
  /// <summary>
  /// Null until passed to the constructor, assigned through RuntimeLicense, or fetched lazily by
  /// that property's getter.
  /// </summary>
  string rtk;                // The runtime key
  /// <summary>
  /// License returned by LicenseManager.Validate on the default constructor path; MyDispose
  /// disposes it and clears it.
  /// </summary>
  private License lob;

  /// <summary>
  /// Static so every instance locks and unlocks LicenseManager with the same key object;
  /// UnlockContext must receive the object that LockContext was given.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// True once a key has been validated, or from the start on Unix-like systems; when false, the
  /// first operation call validates rtk and sets it.
  /// </summary>
  private bool rtk_pass = false;

  static object GetHttpContextBase() { return null; }
  static object httpCtx = null;
  /// <summary>
  /// Returns httpCtx when set, else GetHttpContextBase(); any exception from either becomes null,
  /// which sends the constructor to the default license path.
  /// </summary>
  static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch { return null; }
  }

  public Account() : this(null, null) {}
  public Account(String rtk) : this(null, rtk) {}
  public Account(IContainer container) : this(container, null) {}
  /// <summary>
  /// All constructors end here. The container registration comes first, so the component is already
  /// in its container if licensing later throws.
  /// </summary>
  public Account(IContainer container, String rtk) {
    if (container != null)
      container.Add(this);

    // An EngineException from any setter skips the remaining defaults but does not stop
    // construction; the licensing below still runs.
    try {
      syncObj = new Object();
      obj = new App.Banking.AccountInfoRequest(this, syncObj);
      // These seed values (empty strings, version "102", timeout 60) match the DefaultValue
      // attributes on the properties, which the designer compares against to decide what to
      // serialize, so change both together.
      obj.SetFiId( "");
      obj.SetFiOrganization( "");
      obj.SetRequestUrl( "");
      obj.SetLastUpdate( "");
      obj.SetAccessKey( "");
      obj.SetAppId( "");
      obj.SetAppVersion( "");
      obj.SetUserPass( "");
      obj.SetUserId( "");
      obj.SetOfxVersion( "102");
      obj.SetTimeout( 60);
    } catch (App.Banking.EngineException) {}

	// Licensing takes one of three routes: Unix-like systems skip checks, an explicit key is
	// validated at once, otherwise LicenseManager validates through AccountExtraValues.
	if (App.Banking.IEngineAccess.IsUnixLike()) {
		rtk_pass = true;
	} else {
		if (null != rtk) {
		  this.rtk = rtk;

        // If Validate throws, the exception leaves the constructor before rtk_pass is set.
        App.Banking.RuntimeKeyStore.Validate( 25, typeof(Account), rtk);
	    rtk_pass = true;
		} else if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
          // Serializes the swap of the process-wide CurrentContext, so two instances constructing
          // at once cannot restore each other's contexts.
          lock (typeof(LicenseManager)) {
            LicenseContext currlctx = LicenseManager.CurrentContext;
            try {
              try {
                // A RuntimeLicenseContext is swapped in and locked so other code cannot replace it
                // during Validate. Validation exceptions are ignored, so construction succeeds
                // whether or not a license is granted.
                LicenseManager.CurrentContext = new App.Banking.RuntimeLicenseContext();
                LicenseManager.LockContext(licenseManagerLock);
                LicenseManager.Validate(typeof(Account), this);
              } catch (Exception) {
              }
            } finally {
             // Unlocking must come before restoring: LicenseManager refuses to change
             // CurrentContext while it is locked, so reversing these two lines would throw and
             // leave the swapped context in place.
             LicenseManager.UnlockContext(licenseManagerLock);
             LicenseManager.CurrentContext = currlctx;
            }
        }
      } else {
		  // LicenseManager asks AccountExtraValues (named by the class attribute) for a license
		  // and throws LicenseException when it gets null. The returned license is kept so it can
		  // be disposed with the component.
		  lob = LicenseManager.Validate(typeof(Account), this);
	  }
  }
  }

  /// <summary>
  /// lob is cleared after disposal, so a second Dispose call does not dispose the license again.
  /// </summary>
  private void MyDispose() {
    if (null != lob) {
      lob.Dispose();
      lob = null;
    }

    if (obj != null)
      obj.Dispose();
  }

  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("Account")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  public string RuntimeLicense {
      get {
	  // A cached non-empty key is returned as is. Otherwise the key store is asked and its answer
	  // cached, with exceptions and the error code ignored. The getter never returns null, only ""
	  // when no key exists.
	  if (rtk != null && rtk.Length > 0) return rtk;
	  try {
        int ec = 0;
        rtk = App.Banking.RuntimeKeyStore.GetKey( 25, typeof(Account), ref ec);
	  } catch (Exception) {}
	  return rtk != null ? rtk : "";
    }
    // Setting "abc" stores it. Setting null or "" is ignored and keeps the previous key. Setting
    // "-" is first stored and then cleared to null, so the next read fetches from the key store
    // again.
    set {
      if ((value != null) && (value.Length > 0)) rtk = value;
      if (value == "-") rtk = null;
    }
  }


  /// <summary>
  /// MyDispose runs whatever the disposing flag is. The finally block makes sure base.Dispose,
  /// which removes the component from its container and raises Disposed, runs even if disposing the
  /// engine throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }

  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("E-Banking Integrator V4 - www.nsoftware.com")]
  [Editor(typeof(AboutAccountTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [ParenthesizePropertyName(true)]
  public String About {
   // Always the same fixed text; assignments are discarded.
   get { return "E-Banking Integrator V4 [Build 6083]"; }
   set {}
  }

  // ----- Begin event dispatch methods -----



  [Description("Fired to indicate changes in connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus;
  /// <summary>
  /// Every handler receives this component as sender.
  /// </summary>
  public delegate void OnConnectionStatusHandler(Object sender, AccountConnectionStatusEventArgs e);

  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(Object sender, AccountErrorEventArgs e);

  [Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
  public delegate void OnSSLServerAuthenticationHandler(Object sender, AccountSSLServerAuthenticationEventArgs e);

  [Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus;
  public delegate void OnSSLStatusHandler(Object sender, AccountSSLStatusEventArgs e);
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  public Control InvokeThrough { 
    // When set, a Fire method called on a thread other than the control's own posts the handler to
    // that control's thread. When null, handlers run on the calling thread.
    get { return invoker; } 
    set { invoker = value; } 
  }

  private Control invoker;
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public object SyncRoot {
    // Read and stored by the engine; nothing in this class locks on it.
    get { return obj.GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    // Nothing is built when no handler is subscribed. Charset is copied from the engine at the
    // moment the event is raised.
    if (OnConnectionStatus != null) {
      AccountConnectionStatusEventArgs e = new AccountConnectionStatusEventArgs();

      e.Charset = obj.GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        // InvokeRequired is true only when the current thread did not create the control's handle.
        // The handler is then posted with BeginInvoke, and this thread holds syncObj while it
        // polls for completion.
        if ((invoker != null) && (invoker.InvokeRequired)) {
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnConnectionStatus, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Banking.ThreadWaiter.Wait(syncObj, 10); // Give other threads time to run.
            }
            // Completes the marshalled call once the handler has finished.
            invoker.EndInvoke(ar);
          }
        } else {
          OnConnectionStatus(this, e);
        }
      } catch (Exception ex) {
        // Any handler exception is wrapped with code -1 and its message after a fixed prefix.
        // OnError is raised directly on this thread, not through InvokeThrough, and then the
        // engine is told through ReportError. If the OnError handler itself throws, that exception
        // escapes and ReportError is skipped.
        App.Banking.EngineException cex = new App.Banking.EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          AccountErrorEventArgs eea = new AccountErrorEventArgs();
          eea._ErrorCode = cex.GetCode();
          eea._Description = cex.GetDescription();
          OnError(this, eea);
        }
        obj.ReportError(cex);
      }

    }

  }

  /// <summary>
  /// Follows the same raise and marshal pattern as FireConnectionStatus.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      AccountErrorEventArgs e = new AccountErrorEventArgs();

      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if ((invoker != null) && (invoker.InvokeRequired)) {
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Banking.ThreadWaiter.Wait(syncObj, 10); // Give other threads time to run.
            }
            invoker.EndInvoke(ar);
          }
        } else {
          OnError(this, e);
        }
      } catch (Exception ex) {
        // Only the engine is told here; raising OnError again would call the handler that just
        // threw.
        App.Banking.EngineException cex = new App.Banking.EngineException(ex, -1, "External application error: " + ex.Message);
        obj.ReportError(cex);
      }

    }

  }

  /// <summary>
  /// accept is a one-element array that carries the accept decision in and out. A null or empty
  /// array throws before any handler runs.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      AccountSSLServerAuthenticationEventArgs e = new AccountSSLServerAuthenticationEventArgs();

      e.Charset = obj.GetCharset();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // The args start with the caller's current decision.
      e._Accept = accept[0];
      try {
        if ((invoker != null) && (invoker.InvokeRequired)) {
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Banking.ThreadWaiter.Wait(syncObj, 10); // Give other threads time to run.
            }
            invoker.EndInvoke(ar);
          }
        } else {
          OnSSLServerAuthentication(this, e);
        }
      } catch (Exception ex) {
        App.Banking.EngineException cex = new App.Banking.EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          AccountErrorEventArgs eea = new AccountErrorEventArgs();
          eea._ErrorCode = cex.GetCode();
          eea._Description = cex.GetDescription();
          OnError(this, eea);
        }
        obj.ReportError(cex);
      }
      // Written back after the try/catch, so the caller gets e._Accept even when the handler
      // threw. With no subscriber, accept[0] is left untouched.
      accept[0] = e._Accept;
    }

  }

  /// <summary>
  /// Same pattern as FireConnectionStatus, carrying only a message.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      AccountSSLStatusEventArgs e = new AccountSSLStatusEventArgs();

      e.Charset = obj.GetCharset();
      e._Message = message;
      try {
        if ((invoker != null) && (invoker.InvokeRequired)) {
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Banking.ThreadWaiter.Wait(syncObj, 10); // Give other threads time to run.
            }
            invoker.EndInvoke(ar);
          }
        } else {
          OnSSLStatus(this, e);
        }
      } catch (Exception ex) {
        App.Banking.EngineException cex = new App.Banking.EngineException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          AccountErrorEventArgs eea = new AccountErrorEventArgs();
          eea._ErrorCode = cex.GetCode();
          eea._Description = cex.GetDescription();
          OnError(this, eea);
        }
        obj.ReportError(cex);
      }

    }

  }


  // ----- End event dispatch methods -----





  // ----- Begin property accessors -----



  [Description("A list of accounts the currently logged on user has with the FI.")]
  [Category("Account")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public AccountDetailList Accounts {
    // Each read builds a new AccountDetailList over the engine's data. Failures surface as
    // InEBankException, unlike the InEBankAccountException thrown by the other properties.
    get {
      try {
        return new AccountDetailList(obj.GetAccounts(), true);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankException(ex);
      }
    }
  }


  /// <summary>
  /// Found by the designer through the ShouldSerialize naming convention. Firewall content is
  /// written whenever the engine reports settings, and each call builds a new wrapper.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() { return this.Firewall != null; }

  [Description("A set of properties related to firewall access.")]
  [Category("Account")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  public Firewall Firewall {
    get {
      try {
        App.Banking.FirewallSettings ret = obj.GetFirewall();
        // Null only when the engine returns none. Otherwise the wrapper holds the returned
        // FirewallSettings object itself, so edits through it go to that object.
        return (ret==null) ? null : new Firewall(ret);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        // Null is passed through; otherwise the engine receives the wrapper's inner
        // FirewallSettings.
        obj.SetFirewall( ((value != null) ? value.Unwrap() : null));
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() { return this.SSLAcceptServerCert != null; }

  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [Category("Account")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [Browsable(true)]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        App.Banking.CertificateHandle ret = obj.GetAcceptServerCert();
        // Null when the engine has no certificate to accept; otherwise a new Certificate around
        // the engine's handle.
        return (ret==null) ? null : new Certificate(ret);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        // Hands the engine the wrapped certificate handle, or null to clear it.
        obj.SetAcceptServerCert( ((value != null) ? value.Unwrap() : null));
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() { return this.SSLCert != null; }

  [Description("The certificate to be used during SSL negotiation.")]
  [Category("Account")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [Browsable(true)]
  public Certificate SSLCert {
    get {
      try {
        App.Banking.CertificateHandle ret = obj.GetClientCert();
        // Client certificate used for the SSL handshake, wrapped the same way as
        // SSLAcceptServerCert.
        return (ret==null) ? null : new Certificate(ret);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetClientCert( ((value != null) ? value.Unwrap() : null));
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  /// <summary>
  /// Always false: this value is reported by the last connection, so it is never written into
  /// designer code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() { return false; }

  [Description("The server certificate for the last established connection.")]
  [Category("Account")]
  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Certificate SSLServerCert {
    get {
      try {
        App.Banking.CertificateHandle ret = obj.GetServerCert();
        // Null until the engine holds a server certificate.
        return (ret==null) ? null : new Certificate(ret);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("Financial institution identifier.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string FIId {
    // Like every string property here, both accessors call the engine directly and rethrow
    // EngineException as InEBankAccountException.
    get {
      try {
        return obj.GetFiId();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetFiId(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("Financial institution organization name.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string FIOrganization {
    get {
      try {
        return obj.GetFiOrganization();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetFiOrganization(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("Financial institution URL.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string FIUrl {
    get {
      try {
        // Backed by the engine's request URL.
        return obj.GetRequestUrl();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetRequestUrl(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("Date and time of last update to account information on the server.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string LastUpdate {
    get {
      try {
        return obj.GetLastUpdate();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetLastUpdate(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("Access key value received after a MFA authentication in a previous signon.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string OFXAccessKey {
    get {
      try {
        // Stored in the engine like the other sign-on values; this wrapper does no validation.
        return obj.GetAccessKey();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetAccessKey(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("OFX application identifier.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string OFXAppId {
    get {
      try {
        return obj.GetAppId();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetAppId(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("OFX application version.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string OFXAppVersion {
    get {
      try {
        return obj.GetAppVersion();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetAppVersion(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("User's password.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string OFXPassword {
    get {
      try {
        return obj.GetUserPass();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetUserPass(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("The current OFX request aggregate.")]
  [Category("Account")]
  [DefaultValue("")]
  [ReadOnly(true)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OFXRequest {
    get {
      try {
        // Read-only view of the engine's request body.
        return obj.GetRequestBody();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("The current OFX response aggregate.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OFXResponse {
    get {
      try {
        return obj.GetResponseBody();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        // Assigned text goes to the engine's ReceiveResponse rather than into a field; reading it
        // back asks the engine for its response body.
        obj.ReceiveResponse(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("User's id.")]
  [Category("Account")]
  [DefaultValue("")]
  [Browsable(true)]
  public string OFXUser {
    get {
      try {
        return obj.GetUserId();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetUserId(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("OFX API version.")]
  [Category("Account")]
  [DefaultValue("102")]
  [Browsable(true)]
  public string OFXVersion {
    get {
      try {
        // Kept as a string; the default "102" must match the constructor seed.
        return obj.GetOfxVersion();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        obj.SetOfxVersion(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }

  [Description("A timeout for the component.")]
  [Category("Account")]
  [DefaultValue(60)]
  [Browsable(true)]
  public int Timeout {
    get {
      try {
        return obj.GetTimeout();
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
    set {
      try {
        // This wrapper does no range check; any rejection by the engine surfaces as
        // InEBankAccountException.
        obj.SetTimeout(value);
      } catch (App.Banking.EngineException ex) {
        throw new InEBankAccountException(ex);
      }
    }
  }


  // ----- End property accessors -----

  public string Config(string configurationString) {
    // Lazy key check that opens all five operation methods. If Validate throws, rtk_pass stays
    // false and the next call tries again.
    if (!rtk_pass) {
        App.Banking.RuntimeKeyStore.Validate(25, typeof(Account), rtk);
        rtk_pass = true;
    }
    // An exact, case-sensitive match on "NodeID" is answered from NodeIdentity without asking the
    // engine.
    if (configurationString == "NodeID") {
      return App.Banking.NodeIdentity.GetNodeId();
    }
    try {
      // Any other setting string goes to the engine's Config.
      return obj.Config(configurationString);
    } catch (App.Banking.EngineException ex) {
      throw new InEBankAccountException(ex);
    }
  }
  public void GetInfo() {
    if (!rtk_pass) {
        App.Banking.RuntimeKeyStore.Validate(25, typeof(Account), rtk);
        rtk_pass = true;
    }
    try {
      // Failures surface as InEBankAccountException, as in every operation here.
      obj.GetAccountInfo();
    } catch (App.Banking.EngineException ex) {
      throw new InEBankAccountException(ex);
    }
  }
  public void ReadOFXDataFile(string fileName) {
    if (!rtk_pass) {
        App.Banking.RuntimeKeyStore.Validate(25, typeof(Account), rtk);
        rtk_pass = true;
    }
    try {
      // Passes the file name to the engine's ProcessRawResponse.
      obj.ProcessRawResponse(fileName);
    } catch (App.Banking.EngineException ex) {
      throw new InEBankAccountException(ex);
    }
  }
  public void Reset() {
    if (!rtk_pass) {
        App.Banking.RuntimeKeyStore.Validate(25, typeof(Account), rtk);
        rtk_pass = true;
    }
    try {
      // Delegates entirely to the engine's Reset.
      obj.Reset();
    } catch (App.Banking.EngineException ex) {
      throw new InEBankAccountException(ex);
    }
  }
  public void WriteOFXDataFile(string fileName) {
    if (!rtk_pass) {
        App.Banking.RuntimeKeyStore.Validate(25, typeof(Account), rtk);
        rtk_pass = true;
    }
    try {
      // Passes the file name to the engine's WriteOfxFile.
      obj.WriteOfxFile(fileName);
    } catch (App.Banking.EngineException ex) {
      throw new InEBankAccountException(ex);
    }
  }

}






/// <summary>
///   This class provides LicenseProvider extended functionality.  Used in internal implementation only.
/// </summary>
sealed class AccountExtraValues : LicenseProvider {
  /// <summary>
  /// At runtime, a saved key is wrapped and returned. On the other paths, a key from the key store
  /// is saved into the context, and an empty LicenseBlob is returned.
  /// </summary>
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
        int ec = 0;
        App.Banking.LicenseBlob lL = null;

        // A null license makes LicenseManager.Validate throw LicenseException.
        if (null == context) return null;
	if (context.UsageMode == LicenseUsageMode.Runtime) {
	  string myL = null;
	  try {
		// Security and URI errors are ignored, leaving myL null so execution falls through to the
		// key store path.
		myL = context.GetSavedLicenseKey(type, null);
	  } catch (System.Security.SecurityException) {
	  } catch (System.UriFormatException) {
	  }
          if (myL != null) {
		// The key's bytes in the default encoding plus a trailing zero character; for example "AB"
		// becomes three bytes.
		lL = new App.Banking.LicenseBlob(Encoding.Default.GetBytes(myL + "\x00"));
      		// Assumes the instance is an Account. Any other type throws InvalidCastException, and
      		// null throws NullReferenceException.
      		Account aCtrl = (Account) instance;
      		// Stores the saved key on the component, so later operation calls validate with it.
      		aCtrl.RuntimeLicense = myL;
          }
          if (lL != null)
	     return lL;
	}
        if (lL == null) {
	  string RL = null;
          try {
            // Errors from the key store are ignored, and so is ec.
            RL = App.Banking.RuntimeKeyStore.GetKey( 25, type, ref ec);
          } catch (Exception) {}
          if (RL != null) {
	    // A design-time context records the key so it can be embedded in the built application;
	    // the base LicenseContext ignores it.
	    context.SetSavedLicenseKey(type, RL);
	  }
        }
	// Every path reaching here returns a non-null license with no key data.
	return new App.Banking.LicenseBlob(null);
  }

}

[ComVisible(false)]
public class AboutAccountTypeEditor : App.Banking.ComponentTypeEditor {
  public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
    // Delegates to the inherited ShowAbout and returns its result.
    return ShowAbout(25, context, provider, value);
  }
}








/// <summary>
/// Public read-only properties over internal fields that FireConnectionStatus fills before raising
/// the event.
/// </summary>
public class AccountConnectionStatusEventArgs : EventArgs {
/// <summary> 
///   A detailed connection status message.
/// </summary>
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }
  internal string _ConnectionEvent = null;
/// <summary> 
///   Connection-specific code.
/// </summary>
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal int _StatusCode = 0;
/// <summary> 
///   A detailed connection status message.
/// </summary>
  public string Description {
    get { return _Description; }
  }
  internal string _Description = null;
  /// <summary>
  /// Set from the engine's charset but not exposed through any public property.
  /// </summary>
  internal string Charset = null;
}






/// <summary>
/// Filled by FireError, or by other Fire methods' catch blocks, which use code -1 for handler
/// exceptions.
/// </summary>
public class AccountErrorEventArgs : EventArgs {
/// <summary> 
///   All Account -related errors, including server errors, will be reported here. Or during
///   connection, an error may return zero for error code. In such a case consult the <see cref="nsoftware.InEBank.Account.OnConnectionStatusHandler">OnConnectionStatus</see>
///   event.
/// </summary>
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  /// <summary>
  /// Stays 0 unless the raising code sets it.
  /// </summary>
  internal int _ErrorCode = 0;
/// <summary> 
///   The server's error or response message when available. Error messages generated by the
///   component will also be reported here.
/// </summary>
  public string Description {
    get { return _Description; }
  }
  internal string _Description = null;
  internal string Charset = null;
}

}
