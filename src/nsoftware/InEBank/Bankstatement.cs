/*
 * Wraps a StatementRequest engine object in a designer-friendly component. It exposes the engine's
 * request settings and downloaded statement data as properties and its actions as methods. The
 * constructor seeds the engine with empty or default values, then settles licensing; each public
 * method repeats a one-time runtime-key activation if that did not succeed. Properties and methods
 * forward to the engine and rethrow EngineException as the component's own exception types. The
 * public Fire methods raise the four events, marshalling them through an optional Control and
 * feeding handler failures back to the engine through ReportError.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

using App.Banking;

namespace nsoftware.InEBank {

	/// <summary>
	/// OnSSLStatus is the event a designer selects by default. The license provider named here is
	/// what LicenseManager.Validate consults in the constructor's final branch.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(nsoftware.InEBank.BankstatementExtraValues))]
	public class Bankstatement : System.ComponentModel.Component, IBankstatementComponent, IConfigurable {
		/// <summary>
		/// Passed to LicenseManager.LockContext and UnlockContext so the swapped license context
		/// cannot be replaced by other code while validation runs. It is static, so every instance
		/// uses the same key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Each shorter constructor delegates to the two-argument one, passing null for whatever it
		/// omits. A null rtk means no explicit runtime key was supplied.
		/// </summary>
		public Bankstatement() : this(null, null) {
		}

		public Bankstatement(string rtk) : this(null, rtk) {
		}

		public Bankstatement(IContainer container) : this(container, null) { }

		/// <summary>
		/// Static slot consulted first by GetHttpContext; when it holds null, the lookup falls
		/// through to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception during the lookup is swallowed and turned into null, so the constructor's
		/// branch test cannot throw from here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Becomes true once licensing succeeds in the constructor or through a later activation.
		/// Every public method checks it and activates the runtime key at most once per instance.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// The component joins the container before the engine exists, so a designer container
		/// tracks it even if later steps fail.
		/// </summary>
		public Bankstatement(IContainer container, string rtk)  {
			if (container != null) {
				container.Add(this);
			}

			try {
				// syncObj is created before the engine because the same object is handed to
				// StatementRequest and later locked by every Fire method.
				this.syncObj = new object();
				// The engine receives this component as well as the lock object.
				this.obj = new StatementRequest(this, this.syncObj);
				// Each setter below gives the engine a known starting value that matches the
				// DefaultValue attribute on the corresponding property. For example, OFXVersion
				// starts at "102" and Timeout at 60.
				obj.SetAccountNumber("");
				obj.SetAccountType(0);
				obj.SetBankId("");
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
				obj.SetOfxVersion("102");
				obj.SetStartDate("");
				obj.SetTimeout(60);
			} catch (EngineException) {
			}
			// Licensing is tried in a fixed order: an installation check first, then an explicit
			// runtime key, then runtime validation when GetHttpContext is non-null, and finally
			// standard LicenseManager validation.
			if (IEngineAccess.CheckInstall()) {
				rtk_pass = true;
			} else if (!(rtk == null))  {
				// The explicit key is stored for later RuntimeLicense reads and activated
				// immediately, so the methods never need to activate again.
				this.rtk = rtk;
				RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
				rtk_pass = true; 
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Validation runs with a temporary RuntimeLicenseContext. The finally block
				// unlocks and restores the caller's original context even if validation throws.
				// Any failure is swallowed and leaves rtk_pass false, so the first method call
				// performs activation instead.
				lock (typeof(LicenseManager)) {
					LicenseContext tempLic = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(nsoftware.InEBank.Bankstatement), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = tempLic;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// and that exception escapes the constructor. On success, the returned License is
				// kept in lob so MyDispose can release it.
				lob = LicenseManager.Validate(typeof(nsoftware.InEBank.Bankstatement), this);
			}
		}

		/// <summary>
		/// Releases the License first, then the engine. lob is set to null so a second call cannot
		/// dispose it again.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// Runtime key supplied through the constructor or the RuntimeLicense setter, or fetched
		/// lazily by the RuntimeLicense getter. A null value is also passed on to
		/// RuntimeKeyStore.Activate by the methods.
		/// </summary>
		string rtk;

		[Browsable(false)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty. Otherwise it asks RuntimeKeyStore,
			// ignoring both the error code and any exception, and returns "" rather than null. For
			// example, with rtk null and a failing store, the result is "".
			get {
				if (!(rtk == null) && rtk.Length > 0) return rtk;
				try {
					int err = 0;
					rtk = RuntimeKeyStore.GetLicense(11, (typeof(nsoftware.InEBank.Bankstatement)), ref err);
				} catch (Exception) {
				}
				return rtk ?? "";
			}
			// Null or empty values leave the key unchanged. The string "-" first passes the length
			// check and is stored, then the second test resets rtk to null, so "-" clears the key.
			set {
				if ((!(value == null) && value.Length > 0)) rtk = value;
				if ((value == "-")) rtk = null;
			}
		}

		#region Destructor

		/// <summary>
		/// The finally block ensures base.Dispose still runs if releasing the license or the engine
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				this.MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		/// <summary>
		/// Filled only by the constructor's final licensing branch; it stays null on every other
		/// path.
		/// </summary>
		private License lob; 

		#region AboutDialog Property

		[Editor(typeof(nsoftware.InEBank.AboutBankstatementTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[DefaultValue(@"E-Banking Integrator V4 - www.ebank-vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter always returns fixed text, and the setter discards whatever is assigned.
			get { return "E-Banking Integrator V4 [Build 6083]"; }
			set { }
		}
		#endregion

		#region Events

		/// <summary>
		/// Each event gets its own delegate type, taking the component as sender and a dedicated
		/// argument class.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, nsoftware.InEBank.BankstatementConnectionStatusEventArgs e);

		public delegate void OnErrorHandler(object sender, nsoftware.InEBank.BankstatementErrorEventArgs e);

		public delegate void OnSSLServerAuthenticationHandler(object sender, nsoftware.InEBank.BankstatementSSLServerAuthenticationEventArgs e);

		public delegate void OnSSLStatusHandler(object sender, nsoftware.InEBank.BankstatementSSLStatusEventArgs e);

		/// <summary>
		/// Fired to indicate changes in connection state.
		/// </summary>
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		#endregion

		#region Internal implementation

        #region Attributes
		/// <summary>
		/// The engine behind every property, method and event argument. It is created once in the
		/// constructor and disposed in MyDispose.
		/// </summary>
		private StatementRequest obj;
        /// <summary>
        /// Locked by the Fire methods for the whole time they wait on a marshalled handler. This
        /// serializes marshalled events from different threads.
        /// </summary>
        private object syncObj;

        /// <summary>
        /// Backing field for InvokeThrough. When it is null, handlers run on whichever thread calls
        /// a Fire method.
        /// </summary>
        Control invoker;

        [DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
        public Control InvokeThrough {
            // When this holds a Control and the caller is not on that Control's thread, the Fire
            // methods post handlers with BeginInvoke and block until they finish.
            get {
                return invoker;
            }
            set {
                invoker = value;
            }
        }

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Passes through to the engine's own sync root, which is separate from the private
			// syncObj used for event marshalling.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
        #endregion

        #region Event wrappers
		/// <summary>
		/// Handlers run only when at least one is subscribed. The argument object carries the
		/// engine's current charset alongside the raw values.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            if (OnConnectionStatus != null) {
                BankstatementConnectionStatusEventArgs e = new BankstatementConnectionStatusEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) { // invoke if a control is assigned, and we're on a different thread
                        lock (syncObj) {
                            // The caller holds syncObj and polls IsCompleted, calling
                            // ThreadWaiter.Wait on syncObj with 10 between checks. EndInvoke then
                            // completes the call, so an exception from the handler still reaches
                            // the catch block.
                            IAsyncResult iar = invoker.BeginInvoke(OnConnectionStatus, new Object[2] { this, e });
                            while (!iar.IsCompleted) {
                                ThreadWaiter.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(iar);
                        }
                    } else {
                        OnConnectionStatus(this, e);
                    }
                } catch (Exception ex) {
                    // Any failure is wrapped with code -1. OnError is then raised directly on the
                    // current thread, without marshalling, and the same error is reported to the
                    // engine whether or not anyone handles OnError.
                    EngineException fe = new EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        BankstatementErrorEventArgs ee = new BankstatementErrorEventArgs();
                        ee._ErrorCode = fe.GetCode();
                        ee._Description = fe.GetDescription();
                        OnError(this, ee);
                    }
                    obj.ReportError(fe);
                }
            }
        }
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                BankstatementErrorEventArgs e = new BankstatementErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) { // invoke if a control is assigned, and we're on a different thread
                        lock (syncObj) {
                            IAsyncResult iar = invoker.BeginInvoke(OnError, new Object[2] { this, e });
                            while (!iar.IsCompleted) {
                                ThreadWaiter.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(iar);
                        }
                    } else {
                        OnError(this, e);
                    }
                } catch (Exception ex) {
                    EngineException fe = new EngineException(ex, -1, "External application error: " + ex.Message);
                    // The error goes to the engine with code -1 and a message built from the
                    // handler's exception.
                    obj.ReportError(fe);
                }
            }
        }
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLServerAuthentication != null) {
                BankstatementSSLServerAuthenticationEventArgs e = new BankstatementSSLServerAuthenticationEventArgs();
                e.Charset = obj.GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // Handlers start from the caller's current decision and may overwrite e._Accept.
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) { // invoke if a control is assigned, and we're on a different thread
                        lock (syncObj) {
                            IAsyncResult iar = invoker.BeginInvoke(OnSSLServerAuthentication, new Object[2] { this, e });
                            while (!iar.IsCompleted) {
                                ThreadWaiter.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(iar);
                        }
                    } else {
                        OnSSLServerAuthentication(this, e);
                    }
                } catch (Exception ex) {
                    EngineException fe = new EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        BankstatementErrorEventArgs ee = new BankstatementErrorEventArgs();
                        ee._ErrorCode = fe.GetCode();
                        ee._Description = fe.GetDescription();
                        OnError(this, ee);
                    }
                    obj.ReportError(fe);
                }
                // The possibly changed decision is copied back even when a handler threw. It
                // therefore keeps whatever value was last set before the failure.
                accept[0] = e._Accept;
            }
        }
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (OnSSLStatus != null) {
                BankstatementSSLStatusEventArgs e = new BankstatementSSLStatusEventArgs();
                e.Charset = obj.GetCharset();
                e._Message = message;
                try {
                    if (invoker != null && invoker.InvokeRequired) { // invoke if a control is assigned, and we're on a different thread
                        lock (syncObj) {
                            IAsyncResult iar = invoker.BeginInvoke(OnSSLStatus, new Object[2] { this, e });
                            while (!iar.IsCompleted) {
                                ThreadWaiter.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(iar);
                        }
                    } else {
                        OnSSLStatus(this, e);
                    }
                } catch (Exception ex) {
                    EngineException fe = new EngineException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        BankstatementErrorEventArgs ee = new BankstatementErrorEventArgs();
                        ee._ErrorCode = fe.GetCode();
                        ee._Description = fe.GetDescription();
                        OnError(this, ee);
                    }
                    obj.ReportError(fe);
                }
            }
        }
        #endregion
		#endregion

		#region Properties

		/// <summary>
		/// Each read builds a new list over the engine's current closing entries. Failures surface
		/// as InEBankException rather than the Bankstatement-specific type the scalar properties
		/// use.
		/// </summary>
		[Category("BankStatement")]
		[Description("A list of bank statement closing information for the date range ( StartDate and EndDate ) selected.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public nsoftware.InEBank.ClosingDetailList ClosingDetails {
			get {
                try {
					return new nsoftware.InEBank.ClosingDetailList(obj.GetClosingEntries(), true);
                } catch (EngineException e) {
                    throw new nsoftware.InEBank.InEBankException(e);
                }
			}
		}

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Browsable(true)]
		[Category("BankStatement")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public nsoftware.InEBank.Firewall Firewall {
			// Each read wraps the engine's FirewallSettings in a new Firewall, and a null from the
			// engine is returned as null. The setter unwraps the value, and assigning null passes
			// null to the engine.
			get {
                try {
                    FirewallSettings val = obj.GetFirewall();
                    return val != null ? new nsoftware.InEBank.Firewall(val) : null;
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetFirewall(value != null ? value.Unwrap() : null);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}
		/// <summary>
		/// The designer serializes Firewall only when the getter returns non-null. Because this
		/// calls the getter, an engine error here throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()  { return (Firewall == null) ? false : true; }

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[Category("BankStatement")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public nsoftware.InEBank.Certificate SSLAcceptServerCert {
			// The certificate set here is given to the engine as the server certificate to accept,
			// using the same wrap and unwrap pattern as Firewall.
			get {
                try {
                    CertificateHandle val = obj.GetAcceptServerCert();
                    return val != null ? new nsoftware.InEBank.Certificate(val) : null;
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetAcceptServerCert(value != null ? value.Unwrap() : null);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}
		/// <summary>
		/// Serialized only when a certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()  { return (SSLAcceptServerCert == null) ? false : true; }

		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[Browsable(true)]
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("BankStatement")]
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public nsoftware.InEBank.Certificate SSLCert {
			// Reads and writes the engine's client certificate. A null passes through in both
			// directions.
			get {
                try {
                    CertificateHandle val = obj.GetClientCert();
                    return val != null ? new nsoftware.InEBank.Certificate(val) : null;
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetClientCert(value != null ? value.Unwrap() : null);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}
		/// <summary>
		/// Serialized only when a client certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()  { return (SSLCert == null) ? false : true; }

		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[Category("BankStatement")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public nsoftware.InEBank.Certificate SSLServerCert {
			// Read-only view of the server certificate the engine currently holds; it is null when
			// the engine has none.
			get {
                try {
                    CertificateHandle val = obj.GetServerCert();
                    return val != null ? new nsoftware.InEBank.Certificate(val) : null;
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}
		/// <summary>
		/// Always false, so this read-only certificate never enters designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()  { return false; }

		/// <summary>
		/// Like ClosingDetails, each read builds a new list over the engine's current transactions
		/// and rethrows engine errors as InEBankException.
		/// </summary>
		[Category("BankStatement")]
		[Description("A list of transactions in a bank statement for the date range ( StartDate and EndDate ) selected.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public nsoftware.InEBank.TransactionDetailList Transactions {
			get {
                try {
					return new nsoftware.InEBank.TransactionDetailList(obj.GetTransactions(), true);
                } catch (EngineException e) {
                    throw new nsoftware.InEBank.InEBankException(e);
                }
			}
		}

		/// <summary>
		/// The account number used for the next statement download.
		/// </summary>
		[Browsable(true)]
		[Description("The account number used for the next statement download.")]
		[Category("BankStatement")]
		[DefaultValue("")]
		public string AccountId {
			// Backed by the engine's account number, which the constructor seeds with an empty
			// string.
			get {
                try {
                    return obj.GetAccountNumber();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetAccountNumber(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}
		  
		/// <summary>
		/// Indicates the type of bank account.
		/// </summary>
		[Browsable(true)]
		[Description("Indicates the type of bank account.")]
		[Category("BankStatement")]
		[DefaultValue(nsoftware.InEBank.BankstatementAccountTypes.atChecking)]
		public nsoftware.InEBank.BankstatementAccountTypes AccountType {
			// The engine's integer is cast to the enum with no range check, so a value matching no
			// enum member comes back as an unnamed enum value. The setter passes the enum's
			// integer to the engine.
			get {
                try {
                    return (nsoftware.InEBank.BankstatementAccountTypes)obj.GetAccountType();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetAccountType((int)value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Amount of the available balance.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Amount of the available balance.")]
		[Category("BankStatement")]
		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string AvailableBalance {
			// A read-only string taken from the engine; it has no setter.
			get {
                try {
                    return obj.GetAvailableBalance();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Date of the available balance.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("Date of the available balance.")]
		[ReadOnly(true)]
		public string AvailableBalanceDate {
			// A read-only date string taken straight from the engine.
			get {
                try {
                    return obj.GetAvailableBalanceDate();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Number that identifies the bank.
		/// </summary>
		[DefaultValue("")]
		[Category("BankStatement")]
		[Browsable(true)]
		[Description("Number that identifies the bank.")]
		public string BankId {
			// Forwarded to the engine's bank identifier, which the constructor seeds with "".
			get {
                try {
                    return obj.GetBankId();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetBankId(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}
		
		/// <summary>
		/// Read-only and hidden from serialization. It returns whatever currency string the engine
		/// currently reports.
		/// </summary>
		[Description("Default currency code for this statement.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Browsable(true)]
		public string CurrencyCode {
			get {
                try {
                    return obj.GetCurrency();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// End date of statement requested.
		/// </summary>
		[Browsable(true)]
		[Description("End date of statement requested.")]
		[Category("BankStatement")]
		[DefaultValue("")]
		public string EndDate {
			// The getter reads the engine's formatted end date, while the setter stores the
			// assigned string through SetEndDate. The value read back therefore comes from the
			// engine's formatting rather than echoing the assignment.
			get {
                try {
                    return obj.GetEndDateFormatted();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetEndDate(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Financial institution identifier.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("Financial institution identifier.")]
		public string FIId {
			// Forwarded to the engine's institution identifier, seeded with "".
			get {
                try {
                    return obj.GetFiId();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetFiId(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Financial institution organization name.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("Financial institution organization name.")]
		public string FIOrganization {
			// Forwarded to the engine's institution organization, seeded with "".
			get {
                try {
                    return obj.GetFiOrganization();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetFiOrganization(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Financial institution URL.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("Financial institution URL.")]
		public string FIUrl {
			// Backed by the engine's request URL, seeded with "".
			get {
                try {
                    return obj.GetRequestUrl();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetRequestUrl(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Filename and location to save the image content of a transaction or statement.
		/// </summary>
		[Browsable(true)]
		[Description("Filename and location to save the image content of a transaction or statement.")]
		[DefaultValue("")]
		[Category("BankStatement")]
		public string ImageFileName {
			// Stored in the engine through its pending-text accessors, not a dedicated file-name
			// field.
			get {
                try {
                    return obj.GetPendingText();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetPendingText(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Whether the server has to return data for bank transactions or closing statements images.
		/// </summary>
		[Browsable(true)]
		[Category("BankStatement")]
		[Description("Whether the server has to return data for bank transactions or closing statements images.")]
		[DefaultValue(false)]
		public bool IncludeImages {
			// A simple flag on the engine, seeded false to match its DefaultValue.
			get {
                try {
                    return obj.IsIncludeImages();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetIncludeImages(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Amount of the ledger balance.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("Amount of the ledger balance.")]
		public string LedgerBalance {
			// A read-only balance string taken from the engine.
			get {
                try {
                    return obj.GetLedgerBalance();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Date of the ledger balance.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("Date of the ledger balance.")]
		public string LedgerBalanceDate {
			// A read-only date string taken from the engine.
			get {
                try {
                    return obj.GetLedgerBalanceDate();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Access key value received after a MFA authentication in a previous signon.
		/// </summary>
		[DefaultValue("")]
		[Description("Access key value received after a MFA authentication in a previous signon.")]
		[Category("BankStatement")]
		[Browsable(true)]
		public string OFXAccessKey {
			// Forwarded to the engine's access key, seeded with "".
			get {
                try {
                    return obj.GetAccessKey();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetAccessKey(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// OFX application identifier.
		/// </summary>
		[Description("OFX application identifier.")]
		[Category("BankStatement")]
		[DefaultValue("")]
		[Browsable(true)]
		public string OFXAppId {
			// Forwarded to the engine's application identifier, seeded with "".
			get {
                try {
                    return obj.GetAppId();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetAppId(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// OFX application version.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("BankStatement")]
		[Description("OFX application version.")]
		public string OFXAppVersion {
			// Forwarded to the engine's application version, seeded with "".
			get {
                try {
                    return obj.GetAppVersion();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetAppVersion(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// User's password.
		/// </summary>
		[DefaultValue("")]
		[Description("User's password.")]
		[Browsable(true)]
		[Category("BankStatement")]
		public string OFXPassword {
			// The getter returns the stored password as a plain string, exactly as held by the
			// engine.
			get {
                try {
                    return obj.GetUserPass();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetUserPass(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// The current OFX request aggregate.
		/// </summary>
		[Description("The current OFX request aggregate.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("BankStatement")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OFXRequest {
			// Read-only. It returns the request body the engine currently holds.
			get {
                try {
                    return obj.GetRequestBody();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// The current OFX response aggregate.
		/// </summary>
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("BankStatement")]
		[Browsable(false)]
		[Description("The current OFX response aggregate.")]
		public string OFXResponse {
			// The getter returns the engine's response body. Assigning does more than store text:
			// the value goes to ReceiveResponse, so setting this property hands a response to the
			// engine to process, and engine errors are rethrown.
			get {
                try {
                    return obj.GetResponseBody();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.ReceiveResponse(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// User's id.
		/// </summary>
		[Browsable(true)]
		[Description("User's id.")]
		[DefaultValue("")]
		[Category("BankStatement")]
		public string OFXUser {
			// Forwarded to the engine's user identifier, seeded with "".
			get {
                try {
                    return obj.GetUserId();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetUserId(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// OFX API version.
		/// </summary>
		[DefaultValue("102")]
		[Browsable(true)]
		[Category("BankStatement")]
		[Description("OFX API version.")]
		public string OFXVersion {
			// Forwarded to the engine as a string; the constructor seeds "102" to match the
			// DefaultValue.
			get {
                try {
                    return obj.GetOfxVersion();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetOfxVersion(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// Start date of requested transaction list.
		/// </summary>
		[Category("BankStatement")]
		[Description("Start date of requested transaction list.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string StartDate {
			// Unlike EndDate, the getter reads the raw start date, so it mirrors the setter's
			// accessor pair.
			get {
                try {
                    return obj.GetStartDate();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetStartDate(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}

		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[Category("BankStatement")]
		[Browsable(true)]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout {
			// A plain integer forwarded to the engine, seeded with 60.
			get {
                try {
                    return obj.GetTimeout();
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
			set {
				try {
					obj.SetTimeout(value);
                } catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBankstatementException(e);
                }
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Get value of a configuration setting.
		/// </summary>
		/// <param name="configurationString"> Configuration string being queried.</param>
		public string Config(string configurationString) {
            // Activation runs only if the constructor did not settle licensing. It sits outside
            // the try, so an activation failure propagates unwrapped and leaves rtk_pass false for
            // the next call. A null rtk is passed on as is.
            if (!rtk_pass) {
                RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
                rtk_pass = true;
            }
			// Only the exact, case-sensitive key "NodeID" is answered locally from NodeIdentity.
			// Every other key goes to the engine.
			if (   configurationString == "NodeID") 
				return NodeIdentity.GetNodeId();

			try {
				return obj.Config(configurationString);
            } catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBankstatementException(e);
            }
		}

		/// <summary>
		/// Request a Closing and retrieve the results.
		/// </summary>
		public void GetClosingInfo() {
			// Uses the same one-time activation guard as Config before asking the engine to
			// prepare the closing request.
			if (!rtk_pass) {
				RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
				rtk_pass = true;
			}
			try {
			   // Calls the engine's PrepareClosing; any EngineException comes back wrapped in
			   // InEBankBankstatementException.
			   obj.PrepareClosing();
            } catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBankstatementException(e);
            }
		}

		/// <summary>
		/// Obtains an statement image.
		/// </summary>
		/// <param name="imageRef"> Specifies the reference to the image.</param>
		/// <param name="imageRefType"> Specifies the type of the reference to use.</param>
		public byte[] GetImage(string imageRef, string imageRefType) {
			// The returned bytes come directly from the engine's DownloadImage for the given
			// reference and reference type.
			if (!rtk_pass) {
				RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DownloadImage(imageRef, imageRefType);
            } catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBankstatementException(e);
            }
		}

		/// <summary>
		/// Requests a Statement.
		/// </summary>
		public void GetStatement() {
			// Guarded by the same one-time activation.
			if (!rtk_pass) {
				RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
				rtk_pass = true;
			}
			try {
			   // Calls the engine's PrepareStatement.
			   obj.PrepareStatement();
            } catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBankstatementException(e);
            }
		}

		/// <summary>
		/// Reads data from a file and loads the configuration settings.
		/// </summary>
		/// <param name="fileName"> Name of the file that you'd like to read from.</param>
		public void ReadOFXDataFile(string fileName) {
			// The file name goes to the engine's ProcessRawResponse, which processes the file as a
			// raw response.
			if (!rtk_pass) {
				RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
				rtk_pass = true;
			}
			try {
			   obj.ProcessRawResponse(fileName);
            } catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBankstatementException(e);
            }
		}

		/// <summary>
		/// Resets the component.
		/// </summary>
		public void Reset() {
			// Activation is checked even before a reset. Only the engine is reset; InvokeThrough,
			// the runtime key and rtk_pass keep their values.
			if (!rtk_pass) {
				RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
				rtk_pass = true;
			}
			try {
			   obj.Reset();
            } catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBankstatementException(e);
            }
		}

		/// <summary>
		/// Saves to a file configuration settings setup after a data request.
		/// </summary>
		/// <param name="fileName"> File name of the file where the configuration data is saved.</param>
		public void WriteOFXDataFile(string fileName) {
			// The file name goes to the engine's WriteOfxFile. Engine errors are rethrown as
			// InEBankBankstatementException, like every other method.
			if (!rtk_pass) {
				RuntimeKeyStore.Activate(11, (typeof(nsoftware.InEBank.Bankstatement)), rtk);
				rtk_pass = true;
			}
			try {
			   obj.WriteOfxFile(fileName);
            } catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBankstatementException(e);
            }
		}
		#endregion
	}
}
