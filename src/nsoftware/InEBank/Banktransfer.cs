/*
 * Wraps a TransferConnector engine as a Windows Forms designer component. Properties pass values
 * straight to the connector's getters and setters and rethrow EngineException as the component's
 * own exception types. Each operation method first makes sure a license or runtime key check has
 * passed, then delegates to the connector. The connector calls back into the public Fire* methods.
 * Each one builds an event-args object, copies in the connector's charset, and raises the matching
 * event, either directly or marshalled through the InvokeThrough control while holding the shared
 * sync object. The constructor creates the connector and sets its defaults, so it must run before
 * anything else; Dispose releases the license object and the connector.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using App.Banking;

namespace nsoftware.InEBank{
	[LicenseProvider(typeof(BanktransferExtraValues))]
	[DefaultEvent("OnSyncTransfers")]
	public class Banktransfer : System.ComponentModel.Component, IBanktransferComponent, IConfigurable {
	/// <summary>
	/// Engine that every property and method delegates to. It is created in the constructor and
	/// given this component, so it can call the Fire* methods back.
	/// </summary>
	TransferConnector obj;
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Lock object passed to the connector at construction. The Fire* methods hold it while they
	/// wait for a marshalled handler to finish.
	/// </summary>
	private Object syncObj;
		
		/// <summary>
		/// Static context object; it is null unless assigned elsewhere.
		/// </summary>
		private static object httpCtx = null;
		private static Object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns httpCtx when it is set and otherwise the base lookup. The catch turns any
		/// failure into null, which the constructor reads as no context.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}
		
		public delegate void OnConnectionStatusHandler(Object sender,BanktransferConnectionStatusEventArgs e);
		public delegate void OnErrorHandler(Object sender,BanktransferErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(Object sender,BanktransferSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(Object sender,BanktransferSSLStatusEventArgs e);
		public delegate void OnSyncTransfersHandler(Object sender,BanktransferSyncTransfersEventArgs e);
		
		/// <summary>
		/// The public constructors all chain to the (container, rtk) constructor, passing null for
		/// the part not given.
		/// </summary>
		public Banktransfer(): this(null, null) { }

		public Banktransfer(string rtk): this(null, rtk) { }

		public Banktransfer(System.ComponentModel.IContainer container): this(container, null) { }

		/// <summary>
		/// Becomes true once a license or key check has passed. While it is false, each operation
		/// method validates rtk before doing its work.
		/// </summary>
		private bool rtk_pass = false;

		public Banktransfer(IContainer container, string rtk) {
			// Adding the component to the container lets the container dispose it along with its
			// other components.
			if (container != null) container.Add(this);
			// Gives the connector empty identity and endpoint strings, OFX version "102" and a
			// timeout of 60. These match the DefaultValue attributes below, so the designer
			// serializes only values that differ.
			try {
				syncObj = new object();
				obj = new TransferConnector(this, syncObj);
				obj.SetFiId("");
				obj.SetFiOrganization("");
				obj.SetRequestUrl("");
				obj.SetAccessKey("");
				obj.SetAppId("");
				obj.SetAppVersion("");
				obj.SetUserPass("");
				obj.SetUserId("");
				obj.SetOfxVersion("102");
				obj.SetTimeout(60);
			} catch (EngineException e) {
			}
			// Checks run in this order: the engine-wide license, then an explicit runtime key,
			// then (when there is a context and the usage mode is Runtime) a LicenseManager check
			// under a temporary context, and finally a plain LicenseManager check. Only the first
			// two branches set rtk_pass.
			if (IEngineAccess.IsLicensed()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				// The key is stored before validation. If Validate throws, construction fails with
				// rtk already set.
				this.rtk = rtk;
				RuntimeKeyStore.Validate(24, typeof(Banktransfer), rtk);
				rtk_pass = true;
			}
			else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)){
				// Locking on the LicenseManager type serializes this swap of the process-wide
				// CurrentContext with other code that locks on the same type.
				lock (typeof (System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext savedLicenseCtx = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// A RuntimeLicenseContext is installed and then locked with
						// licenseManagerLock, so no other code can replace it while Validate runs.
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();

						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof (Banktransfer), this);
					}
					catch(Exception e) {}
					finally {
						// Unlocks first and then restores the saved context, so the global
						// LicenseManager state is the same whether Validate succeeded or threw.
						// The License from this branch is not kept in lob.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = savedLicenseCtx;
					}
				}
			}
			else
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Banktransfer), this);
		}
		
		/// <summary>
		/// Disposes and clears the license first, so a second call skips it, then disposes the
		/// connector.
		/// </summary>
		private void MyDispose() {
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		[Category("BankTransfer")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Browsable(false)]
		public string RuntimeLicense {
			// Returns the stored key when it is non-empty. Otherwise it asks RuntimeKeyStore for
			// one, ignores any exception, caches the result, and returns "" when no key is found.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int err = 0;
					rtk = RuntimeKeyStore.GetKey(24, typeof(Banktransfer), ref err);
				} catch (Exception e) { }
				if (rtk == null)
					return ""; //No RuntimeLicenseKey available.
				return rtk;
			}
			// A null or empty value leaves the key unchanged. "-" clears it, so the next get
			// fetches a key again. Any other value replaces it.
			set {
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}
		/// <summary>
		/// License returned by the final constructor branch; it stays null when any other branch
		/// ran.
		/// </summary>
		private System.ComponentModel.License lob;
		private string rtk;
		/// <summary>
		/// The try/finally makes base.Dispose run even if releasing the license or the connector
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutBanktransferTypeEditor), typeof(UITypeEditor))]
		[DefaultValue("E-Banking Integrator V4 - www.vendor.example")]
		public string About {
			// Fixed text. The empty setter lets the designer show the property with its editor
			// without the value ever changing.
			get {
				return "E-Banking Integrator V4 [Build 6083]";
			}
			
			set {}
		}
		/// <summary> Fired to indicate changes in connection state. </summary>
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		/// <summary> Information about errors during data delivery. </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary> Fired after the server presents its certificate to the client. </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary> Shows the progress of the secure connection. </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		/// <summary> Fired for each intrabank transfer transaction included in the synchronization response. </summary>
		[Description("Fired for each intrabank transfer transaction included in the synchronization response.")]
		public event OnSyncTransfersHandler OnSyncTransfers;
		/// <summary>
		/// When set to a control whose InvokeRequired is true, the Fire* methods run handlers on
		/// that control's thread.
		/// </summary>
		private Control invoker = null;
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot {
			// Passes straight through to the connector. The setter does not change the syncObj
			// field used by the Fire* methods.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			// No event-args object is built when no handler is attached.
			if (OnConnectionStatus != null) {
				BanktransferConnectionStatusEventArgs e = new BanktransferConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// The handler is queued with BeginInvoke, and this thread polls every 10 ms
					// through ThreadWaiter on syncObj until it completes. EndInvoke then rethrows
					// any exception the handler raised, so the catch below covers both paths.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnConnectionStatus, this, e);
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						OnConnectionStatus(this, e);
					}
				} catch(Exception ex) {
					// A handler exception becomes code -1 with an "External application error"
					// prefix. OnError is then raised directly on this thread, not marshalled, and
					// the error is also reported to the connector.
					EngineException err = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						BanktransferErrorEventArgs errArg = new BanktransferErrorEventArgs();
						errArg._ErrorCode = err.GetCode();
						errArg._Description = err.GetDescription();
						OnError(this, errArg);
					}
					obj.ReportError(err);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// The same dispatch as the other Fire* methods. A failing OnError handler is reported
			// only to the connector, never through OnError again, so the error cannot recurse.
			if (OnError != null) {
				BanktransferErrorEventArgs e = new BanktransferErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnError, this, e);
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						OnError(this, e);
					}
				} catch(Exception ex) {
					EngineException err = new EngineException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(err);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool [] accept)
		{
			if (OnSSLServerAuthentication != null) {
				BanktransferSSLServerAuthenticationEventArgs e = new BanktransferSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnSSLServerAuthentication, this, e);
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch(Exception ex) {
					EngineException err = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						BanktransferErrorEventArgs errArg = new BanktransferErrorEventArgs();
						errArg._ErrorCode = err.GetCode();
						errArg._Description = err.GetDescription();
						OnError(this, errArg);
					}
					obj.ReportError(err);
				}
				// Copied back even after a handler exception, so a handler that set Accept and
				// then threw still has its choice used.
				accept[0] = e._Accept;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null) {
				BanktransferSSLStatusEventArgs e = new BanktransferSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnSSLStatus, this, e);
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						OnSSLStatus(this, e);
					}
				} catch(Exception ex) {
					EngineException err = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						BanktransferErrorEventArgs errArg = new BanktransferErrorEventArgs();
						errArg._ErrorCode = err.GetCode();
						errArg._Description = err.GetDescription();
						OnError(this, errArg);
					}
					obj.ReportError(err);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSyncTransfers(string transferAggregate, string transferTxType, string transferId, string transferAmount, string fromAccountId, string toAccountId, string transferStatus, string transferDatePosted)
		{
			// Called once per transfer in a synchronization response. Every value arrives as a
			// string and is passed on unchanged.
			if (OnSyncTransfers != null) {
				BanktransferSyncTransfersEventArgs e = new BanktransferSyncTransfersEventArgs();
				e.Charset = obj.GetCharset();
				e._TransferAggregate = transferAggregate;
				e._TransferTxType = transferTxType;
				e._TransferId = transferId;
				e._TransferAmount = transferAmount;
				e._FromAccountId = fromAccountId;
				e._ToAccountId = toAccountId;
				e._TransferStatus = transferStatus;
				e._TransferDatePosted = transferDatePosted;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r = invoker.BeginInvoke(OnSyncTransfers, this, e);
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						OnSyncTransfers(this, e);
					}
				} catch(Exception ex) {
					EngineException err = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						BanktransferErrorEventArgs errArg = new BanktransferErrorEventArgs();
						errArg._ErrorCode = err.GetCode();
						errArg._Description = err.GetDescription();
						OnError(this, errArg);
					}
					obj.ReportError(err);
				}
			}
		}
		
		
		[Category("BankTransfer")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public nsoftware.InEBank.Firewall Firewall {
			get {
				try {
					FirewallSettings sc;
					sc = obj.GetFirewall();
					// Each get wraps the connector's settings in a new Firewall object. A null
					// value passes through unchanged in both directions.
					return sc != null ? new nsoftware.InEBank.Firewall(sc) : null;
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetFirewall(value != null ? value.Unwrap() : null);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
		}
		/// <summary>
		/// The designer writes Firewall only when it is non-null. The check calls the getter and
		/// therefore the connector.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return Firewall != null ? true : false;
		}

		[Category("BankTransfer")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(UITypeEditor))]
		public nsoftware.InEBank.Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateHandle sc;
					sc = obj.GetAcceptServerCert();
					// Same wrapping as Firewall: a new Certificate on each read, with null meaning
					// no accepted certificate is set.
					return sc != null ? new nsoftware.InEBank.Certificate(sc) : null;
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetAcceptServerCert(value != null ? value.Unwrap() : null);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null ? true : false;
		}
		
		[Category("BankTransfer")]
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(UITypeEditor))]
		public nsoftware.InEBank.Certificate SSLCert {
			get {
				try {
					CertificateHandle sc;
					sc = obj.GetClientCert();
					return sc != null ? new nsoftware.InEBank.Certificate(sc) : null;
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					// Setting null hands null to the connector, which clears the client
					// certificate.
					obj.SetClientCert(value != null ? value.Unwrap() : null);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null ? true : false;
		}
		
		[Category("BankTransfer")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public nsoftware.InEBank.Certificate SSLServerCert {
			get {
				try {
					CertificateHandle sc;
					sc = obj.GetServerCert();
					return sc != null ? new nsoftware.InEBank.Certificate(sc) : null;
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Never serialized, because it only reflects the last connection.
			return false;
		}
		
		
		[Category("BankTransfer")]
		[Description("A list of bank transfers being synchronized.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public nsoftware.InEBank.TransferDetailList SyncTransfers {
			get {
				try {
					// Each read builds a new list over the connector's synced transfers. Failures
					// here are wrapped as InEBankException, not InEBankBanktransferException.
					return new nsoftware.InEBank.TransferDetailList(obj.GetSyncedTransfers(), true);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankException(e);
				}
			}
		}
		
		[Category("BankTransfer")]
		[Description("Identifies the bank transfer to be initiated or modified.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public nsoftware.InEBank.TransferDetail Transfer {
			get {
				try {
					TransferRequest sc;
					sc = obj.GetTransfer();
					// A new wrapper on each read; changes made to a returned object reach the
					// connector only if that wrapper shares its TransferRequest.
					return sc != null ? new nsoftware.InEBank.TransferDetail(sc) : null;
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetTransfer(value != null ? value.Unwrap() : null);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTransfer() {
			return Transfer != null ? true : false;
		}
		
		[Description("Financial institution identifier.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("")]
		public string FIId {
			get {
				try {
					return obj.GetFiId();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetFiId(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("Financial institution organization name.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("")]
		public string FIOrganization {
			get {
				try {
					return obj.GetFiOrganization();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetFiOrganization(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("Financial institution URL.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("")]
		public string FIUrl {
			get {
				try {
					// FIUrl reads and writes the connector's request URL.
					return obj.GetRequestUrl();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetRequestUrl(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("Whether the token in the synchronization request is older.")]
		[Category("BankTransfer")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		public bool LostSync {
			get {
				try {
					// Read-only; the value comes from the connector's state.
					return obj.IsLostSync();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
		}
		
		[Category("BankTransfer")]
		[Description("Access key value received after a MFA authentication in a previous signon.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXAccessKey {
			get {
				try {
					return obj.GetAccessKey();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetAccessKey(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("OFX application identifier.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXAppId {
			get {
				try {
					return obj.GetAppId();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetAppId(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("OFX application version.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXAppVersion {
			get {
				try {
					return obj.GetAppVersion();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetAppVersion(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("User's password.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXPassword {
			get {
				try {
					return obj.GetUserPass();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetUserPass(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Category("BankTransfer")]
		[Description("The current OFX request aggregate.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string OFXRequest {
			get {
				try {
					// Returns the connector's request body; the component has no setter for it.
					return obj.GetRequestBody();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
		}
		
		[Category("BankTransfer")]
		[Description("The current OFX response aggregate.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string OFXResponse {
			get {
				try {
					return obj.GetResponseBody();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					// Assigning a value does not just store it; the text is handed to the
					// connector's ReceiveResponse.
					obj.ReceiveResponse(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("User's id.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXUser {
			get {
				try {
					return obj.GetUserId();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					obj.SetUserId(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("OFX API version.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue("102")]
		public string OFXVersion {
			get {
				try {
					return obj.GetOfxVersion();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					// Any value is passed on as is; "102" is only the default set in the
					// constructor.
					obj.SetOfxVersion(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		[Description("A timeout for the component.")]
		[Category("BankTransfer")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					return obj.GetTimeout();
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			set {
				try {
					// No range check here; any validation of the value is left to the connector.
					obj.SetTimeout(value);
				} catch (EngineException e) {
					throw new nsoftware.InEBank.InEBankBanktransferException(e);
				}
			}
			
		}
		
		public void CancelTransfer(string transferId)
		{
			// If no check has passed yet, rtk is validated here. A failure propagates as thrown,
			// without being wrapped, and success makes later calls skip this step. The other
			// operation methods do the same.
			if (!rtk_pass){
				RuntimeKeyStore.Validate(24, typeof(Banktransfer), rtk);
				rtk_pass = true;
			}
			try {
				obj.CancelTransfer(transferId);
			} catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBanktransferException(e);
			}
		}
		
		public string Config(string configurationString)
		{
			if (!rtk_pass){
				RuntimeKeyStore.Validate(24, typeof(Banktransfer), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered from NodeIdentity and never reaches the connector; every other
			// string goes to the connector.
			if (configurationString == "NodeID")
				return NodeIdentity.GetNodeId();
			try {
				return obj.Config(configurationString);
			} catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBanktransferException(e);
			}
		}
		
		public void ModifyTransfer(string transferId)
		{
			if (!rtk_pass){
				RuntimeKeyStore.Validate(24, typeof(Banktransfer), rtk);
				rtk_pass = true;
			}
			try {
				obj.ModifyTransfer(transferId);
			} catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBanktransferException(e);
			}
		}
		
		public void Reset()
		{
			if (!rtk_pass){
				RuntimeKeyStore.Validate(24, typeof(Banktransfer), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBanktransferException(e);
			}
		}
		
		public string SynchronizeTransfers(string token)
		{
			if (!rtk_pass){
				RuntimeKeyStore.Validate(24, typeof(Banktransfer), rtk);
				rtk_pass = true;
			}
			try {
				// Returns whatever string the connector's SynchronizeTransfer gives back for the
				// token.
				return obj.SynchronizeTransfer(token);
			} catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBanktransferException(e);
			}
		}
		
		public void TransferFunds()
		{
			if (!rtk_pass){
				RuntimeKeyStore.Validate(24, typeof(Banktransfer), rtk);
				rtk_pass = true;
			}
			try {
				// TransferFunds maps to the connector's AddTransfer.
				obj.AddTransfer();
			} catch (EngineException e) {
				throw new nsoftware.InEBank.InEBankBanktransferException(e);
			}
		}
	}
}
