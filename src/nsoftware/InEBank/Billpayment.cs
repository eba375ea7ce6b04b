/*
 * Wraps an OFX bill-payment engine as a designer-friendly component. Each public property and
 * method forwards to the engine held in obj and rethrows any EngineException as a component-level
 * exception. The engine reports results back through the Fire* methods. Each builds an event-args
 * object and raises the matching event, either directly or marshalled through the InvokeThrough
 * control, and routes handler exceptions to OnError and back to the engine. A license check runs
 * in the constructor; if that does not set rtk_pass, it runs again before the first method call,
 * and syncObj is shared between the engine and the event-marshalling waits.
 */
namespace nsoftware.InEBank {
	using System;
	using System.Threading;
	using System.ComponentModel;
	using System.Windows.Forms;

	using App.Banking;


	/// <summary>
	///   The Billpayment component.
	/// </summary>
	[DefaultEvent("OnSyncPayments")]
	[LicenseProviderAttribute(typeof(nsoftware.InEBank.BillpaymentExtraValues))]
	public class Billpayment : System.ComponentModel.Component, IBillpaymentHost, IConfigurable {
		/// <summary>
		/// Engine that receives every property read, property write and method call. It is created
		/// in the constructor with this component as its host, so the engine's callbacks arrive at
		/// the Fire* methods below.
		/// </summary>
		private OfxBillpaymentEngine obj;
		/// <summary>
		/// Lock object handed to the engine at construction and held by every Fire* method while it
		/// waits for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key. It is set by the string constructor or the RuntimeLicense setter,
		/// or loaded lazily by the RuntimeLicense getter, and is passed to RuntimeKeyStore.Validate
		/// on the first method call when rtk_pass is still false.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Static token passed to both LicenseManager.LockContext and UnlockContext; the unlock
		/// only matches when it is given the same instance that was used to lock.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Not assigned anywhere in this class, so GetHttpContext falls through to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns null, which together with the null httpCtx makes GetHttpContext return null
		/// here.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception from the lookup is turned into null, so the constructor simply skips the
		/// server-licensing branch instead of failing.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Mandatory constructor.
		/// </summary>
		public Billpayment()
			: this(null, null)
		{
		}

		/// <summary>
		/// Creates the component with the given runtime license key.
		/// </summary>
		public Billpayment(String rtk)
			: this(null, rtk)
		{
		}

		/// <summary>
		/// Passing a designer container registers the component in it, so disposing the container
		/// also disposes this component.
		/// </summary>
		public Billpayment(System.ComponentModel.IContainer container)
			: this(container, null)
		{
		}

		/// <summary>
		/// Becomes true once a license check has passed. Every public method tests it and, while it
		/// is false, validates the runtime key before doing any work.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// All other constructors end here. The order is: join the container, build and configure
		/// the engine, then run the license check. A failing check therefore throws only after the
		/// engine already exists.
		/// </summary>
		public Billpayment(System.ComponentModel.IContainer container, String rtk)
		{
			if (container != null)
				container.Add(this);

			// The defaults written into the engine (empty strings, OFX version "102", timeout 60)
			// match the DefaultValue attributes on the corresponding properties. Because of this
			// match, the designer treats untouched properties as unchanged and does not serialize
			// them.
			try {
				syncObj = new Object();
				obj = new OfxBillpaymentEngine(this, syncObj); 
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
			}
			catch (EngineException e) {
			}
			// The license sources are tried in order: an already-licensed state, then an explicit
			// runtime key, then a server-side check, then the standard LicenseManager check. Only
			// the first two set rtk_pass here.
			if (IEngineAccess.IsLicensed()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				// If Validate throws, the exception leaves the constructor and rtk_pass stays
				// false. Otherwise the key is kept in rtk and later calls skip validation.
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) { // for licensing on the server
				// LicenseManager.CurrentContext is process-wide. Locking on the LicenseManager
				// type serializes this swap-validate-restore sequence across threads.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					// The original context is saved so that the finally block can restore it
					// whether or not validation throws.
					System.ComponentModel.LicenseContext originalContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext stops other code from replacing CurrentContext while
						// Validate runs against the RuntimeLicenseContext installed just above.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.InEBank.Billpayment), this);
					}
					catch (Exception e) {}
					finally {
						// Unlock comes before the restore, because setting CurrentContext while it
						// is locked under a different token is rejected by LicenseManager.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = originalContext;
					}
				}
			}
			else 
				lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.InEBank.Billpayment), this);
		}

		/// <summary>
		/// Releases the license first, then the engine. lob is set to null so that a second dispose
		/// does not dispose the same License again.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			} 
			if (obj != null)
				 obj.Dispose();
		}

		/// <summary>
		/// Getter: when rtk is null or empty, tries to load a key from the key store. It returns ""
		/// rather than null if nothing could be loaded. Setter: ignores null and empty values; the
		/// value "-" clears the stored key.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("BillPayment")]
		public string RuntimeLicense {
			get {
				if ((rtk == null || !(rtk.Length > 0))) {
					try {
						int ret_code = 0;
						// If Load throws, the exception is swallowed and rtk keeps its previous
						// null or empty value, so the getter returns "".
						rtk = RuntimeKeyStore.Load(21, typeof(nsoftware.InEBank.Billpayment), ref ret_code);
					} catch (Exception e) {
					}
					return (rtk == null) ? "" : rtk;
				}
				else
					return rtk;
			}
			set {
				if (value != null && value.Length > 0)
					rtk = value;
				// "-" also passes the length check above, so it is first stored and then cleared
				// to null here. For example, after setting "-", the next get goes back to the key
				// store because rtk is null.
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// The License class.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// MyDispose runs inside try so that base.Dispose, which removes the component from its
		/// container and raises Disposed, still runs if releasing the license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Information about the component.
		/// Click to visit the product web page.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[DefaultValue("E-Banking Integrator V4 - www.vendor.example")]
		[Editor(typeof(nsoftware.InEBank.AboutBillpaymentTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns a fixed product string. The empty setter lets the designer show the property
			// with its editor while any assigned value is discarded.
			get { return "E-Banking Integrator V4 [Build 6083]"; }
			set {}
		}

		/// <summary>
		/// Fired to indicate changes in connection state.
		/// </summary>
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		/// <summary>
		/// Each event has its own nested delegate type. Its event-args class carries the values
		/// that the matching Fire* method copies in from the engine.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, BillpaymentConnectionStatusEventArgs e);

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, BillpaymentErrorEventArgs e);

		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, BillpaymentSSLServerAuthenticationEventArgs e);

		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, BillpaymentSSLStatusEventArgs e);

		/// <summary>
		/// Fired for each payee included in the synchronization response.
		/// </summary>
		[Description("Fired for each payee included in the synchronization response.")]
		public event OnSyncPayeesHandler OnSyncPayees;
		public delegate void OnSyncPayeesHandler(object sender, BillpaymentSyncPayeesEventArgs e);

		/// <summary>
		/// Fired for each payment transaction included in the synchronization response.
		/// </summary>
		[Description("Fired for each payment transaction included in the synchronization response.")]
		public event OnSyncPaymentsHandler OnSyncPayments;
		public delegate void OnSyncPaymentsHandler(object sender, BillpaymentSyncPaymentsEventArgs e);

		/// <summary>
		/// Control used to marshal event handlers onto its thread. Null means handlers run on
		/// whatever thread the engine calls from.
		/// </summary>
		private Control invoker;

		/// <summary>
		/// Events are marshalled only when this is set and InvokeRequired is true, meaning the
		/// engine is calling from a thread other than the control's.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public Control InvokeThrough {
			get { return invoker; }           
			set { invoker = value; }
		}

		/// <summary>
		/// Reads and writes go straight to the engine. The Fire* methods lock the syncObj field,
		/// not the value exposed here.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		/// Called by the engine to raise the OnConnectionStatus event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if(OnConnectionStatus != null) {
				BillpaymentConnectionStatusEventArgs e = new BillpaymentConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					// BeginInvoke queues the handler on the control's thread. The loop then waits
					// on syncObj in slices of up to 10 ms until the call completes. EndInvoke
					// rethrows any handler exception on this thread, where the catch below picks
					// it up.
					if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired) {
						lock (syncObj) 
						{
							IAsyncResult ar = this.InvokeThrough.BeginInvoke(this.OnConnectionStatus, new object[] {this,e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							this.InvokeThrough.EndInvoke(ar);
						}
					}
					else
						this.OnConnectionStatus(this,e);
				} catch (Exception _ex) {
					// A handler exception is wrapped with code -1 and an "External application
					// error: " prefix. It is offered to OnError, called directly rather than
					// marshalled, and then passed to the engine through ReportError.
					EngineException ex = new EngineException(_ex, -1, "External application error: " + _ex.Message);
					if(this.OnError != null) {
						BillpaymentErrorEventArgs err_args = new BillpaymentErrorEventArgs();
						err_args._ErrorCode = ex.GetCode();
						err_args._Description = ex.GetDescription();
						this.OnError(this, err_args);
					}
					obj.ReportError(ex);
				}
			}
		}

		/// <summary>
		/// Called by the engine to raise the OnError event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// The catch below reports only to the engine and does not raise OnError, so a throwing
			// OnError handler cannot re-enter itself.
			if(OnError != null) {
				BillpaymentErrorEventArgs e = new BillpaymentErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired) {
						lock (syncObj) 
						{
							IAsyncResult ar = this.InvokeThrough.BeginInvoke(this.OnError, new object[] {this,e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							this.InvokeThrough.EndInvoke(ar);
						}
					}
					else
						this.OnError(this,e);
				} catch (Exception _ex) {
					EngineException ex = new EngineException(_ex, -1, "External application error: " + _ex.Message);
					obj.ReportError(ex);
				}
			}
		}

		/// <summary>
		/// accept is a one-element array used as an in/out flag. The handler sees accept[0] as the
		/// initial Accept value and may change it. For example, if the engine passes {false} and
		/// the handler sets Accept to true, accept[0] is true when this returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, 
			string certIssuer, string status, bool[] accept) {
			if(OnSSLServerAuthentication != null) {
				BillpaymentSSLServerAuthenticationEventArgs e = new BillpaymentSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Only element 0 is read. An empty array throws IndexOutOfRangeException here,
				// before any handler runs.
				e._Accept = accept[0];

				try {
					if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired) {
						lock (syncObj) 
						{
							IAsyncResult ar = this.InvokeThrough.BeginInvoke(this.OnSSLServerAuthentication, new object[] {this,e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							this.InvokeThrough.EndInvoke(ar);
						}
					}
					else
						this.OnSSLServerAuthentication(this,e);
				} catch (Exception _ex) {
					EngineException ex = new EngineException(_ex, -1, "External application error: " + _ex.Message);
					if(this.OnError != null) {
						BillpaymentErrorEventArgs err_args = new BillpaymentErrorEventArgs();
						err_args._ErrorCode = ex.GetCode();
						err_args._Description = ex.GetDescription();
						this.OnError(this, err_args);
					}
					obj.ReportError(ex);
				}
				// Written back after the try/catch, so a handler that changed Accept and then
				// threw still has its choice returned to the engine.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if(OnSSLStatus != null) {
				BillpaymentSSLStatusEventArgs e = new BillpaymentSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;

				try {
					if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired) {
						lock (syncObj) 
						{
							IAsyncResult ar = this.InvokeThrough.BeginInvoke(this.OnSSLStatus, new object[] {this,e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							this.InvokeThrough.EndInvoke(ar);
						}
					}
					else
						this.OnSSLStatus(this,e);
				} catch (Exception _ex) {
					EngineException ex = new EngineException(_ex, -1, "External application error: " + _ex.Message);
					if(this.OnError != null) {
						BillpaymentErrorEventArgs err_args = new BillpaymentErrorEventArgs();
						err_args._ErrorCode = ex.GetCode();
						err_args._Description = ex.GetDescription();
						this.OnError(this, err_args);
					}
					obj.ReportError(ex);
				}
			}
		}

		/// <summary>
		/// Called once per payee record in a synchronization response. Every field arrives as a
		/// string and is copied into the args unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSyncPayees(string payeeAggregate, string payeeTxType, string payeeId, string payeeIdScope, string payeeListId, string payeeAccount, string payeeName, string payeeAddr1, string payeeAddr2, string payeeAddr3, string payeeCity, string payeeState, string payeePostalCode, string payeeCountry, string payeePhone) {
			if(OnSyncPayees != null) {
				BillpaymentSyncPayeesEventArgs e = new BillpaymentSyncPayeesEventArgs();
				e.Charset = obj.GetCharset();
				e._PayeeAggregate = payeeAggregate;
				e._PayeeTxType = payeeTxType;
				e._PayeeId = payeeId;
				e._PayeeIdScope = payeeIdScope;
				e._PayeeListId = payeeListId;
				e._PayeeAccount = payeeAccount;
				e._PayeeName = payeeName;
				e._PayeeAddr1 = payeeAddr1;
				e._PayeeAddr2 = payeeAddr2;
				e._PayeeAddr3 = payeeAddr3;
				e._PayeeCity = payeeCity;
				e._PayeeState = payeeState;
				e._PayeePostalCode = payeePostalCode;
				e._PayeeCountry = payeeCountry;
				e._PayeePhone = payeePhone;

				try {
					if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired) {
						lock (syncObj) 
						{
							IAsyncResult ar = this.InvokeThrough.BeginInvoke(this.OnSyncPayees, new object[] {this,e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							this.InvokeThrough.EndInvoke(ar);
						}
					}
					else
						this.OnSyncPayees(this,e);
				} catch (Exception _ex) {
					EngineException ex = new EngineException(_ex, -1, "External application error: " + _ex.Message);
					if(this.OnError != null) {
						BillpaymentErrorEventArgs err_args = new BillpaymentErrorEventArgs();
						err_args._ErrorCode = ex.GetCode();
						err_args._Description = ex.GetDescription();
						this.OnError(this, err_args);
					}
					obj.ReportError(ex);
				}
			}
		}

		/// <summary>
		/// Called once per payment record. The amount and date stay strings exactly as the engine
		/// supplied them; no parsing or formatting happens here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSyncPayments(string paymentAggregate, string paymentTxType, string paymentId, string payeeId, string payeeListId, string payeeAccount, string payeeAggregate, string paymentAmount, string fromAccountId, string paymentStatus, string paymentDate) {
			if(OnSyncPayments != null) {
				BillpaymentSyncPaymentsEventArgs e = new BillpaymentSyncPaymentsEventArgs();
				e.Charset = obj.GetCharset();
				e._PaymentAggregate = paymentAggregate;
				e._PaymentTxType = paymentTxType;
				e._PaymentId = paymentId;
				e._PayeeId = payeeId;
				e._PayeeListId = payeeListId;
				e._PayeeAccount = payeeAccount;
				e._PayeeAggregate = payeeAggregate;
				e._PaymentAmount = paymentAmount;
				e._FromAccountId = fromAccountId;
				e._PaymentStatus = paymentStatus;
				e._PaymentDate = paymentDate;

				try {
					if (this.InvokeThrough != null && this.InvokeThrough.InvokeRequired) {
						lock (syncObj) 
						{
							IAsyncResult ar = this.InvokeThrough.BeginInvoke(this.OnSyncPayments, new object[] {this,e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							this.InvokeThrough.EndInvoke(ar);
						}
					}
					else
						this.OnSyncPayments(this,e);
				} catch (Exception _ex) {
					EngineException ex = new EngineException(_ex, -1, "External application error: " + _ex.Message);
					if(this.OnError != null) {
						BillpaymentErrorEventArgs err_args = new BillpaymentErrorEventArgs();
						err_args._ErrorCode = ex.GetCode();
						err_args._Description = ex.GetDescription();
						this.OnError(this, err_args);
					}
					obj.ReportError(ex);
				}
			}
		}

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			// Each get wraps the engine's current FirewallSettings in a new Firewall object, and
			// null stays null. The setter unwraps the given Firewall back to engine settings, or
			// passes null.
			get {
				try {
					FirewallSettings objectValue = obj.GetFirewall();
					return objectValue == null ? null : new Firewall(objectValue);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetFirewall(value == null ? null : value.Unwrap());
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// The designer finds ShouldSerialize&lt;Name&gt; methods by reflection, including private
		/// ones. Firewall is written to designer code only when the engine returns non-null
		/// settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{
			return Firewall != null;
		}

		/// <summary>
		/// Identifies the payee to be added, modified or paid to.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("Identifies the payee to be added, modified or paid to.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PayeeDetail Payee {
			// Same wrapping as Firewall: every get builds a new PayeeDetail around the engine's
			// Payee, and the setter unwraps the value or passes null.
			get {
				try {
					App.Banking.Payee objectValue = obj.GetPayee();
					return objectValue == null ? null : new PayeeDetail(objectValue);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetPayee(value == null ? null : value.Unwrap());
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Payee is serialized by the designer only while the engine holds a payee.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePayee()
		{
			return Payee != null;
		}

		/// <summary>
		/// Identifies the payment to be scheduled or modified.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(false)]
		[Description("Identifies the payment to be scheduled or modified.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PaymentDetail Payment {
			// Hidden from the property grid and from designer serialization. It wraps the engine's
			// BillPayment in a new PaymentDetail on each get.
			get {
				try {
					BillPayment objectValue = obj.GetPayment();
					return objectValue == null ? null : new PaymentDetail(objectValue);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetPayment(value == null ? null : value.Unwrap());
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Kept for the designer's ShouldSerialize convention. Serialization visibility is Hidden
		/// on the property itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePayment()
		{
			return Payment != null;
		}

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLAcceptServerCert {
			// Wraps the engine's accepted-server-certificate handle in a new Certificate on each
			// get. Assigning null clears it in the engine.
			get {
				try {
					CertificateHandle objectValue = obj.GetAcceptServerCert();
					return objectValue == null ? null : new Certificate(objectValue);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Serialized only when an accepted server certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()
		{
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert {
			// Client certificate presented during SSL negotiation. It is stored in the engine as
			// an unwrapped handle and rewrapped on each get.
			get {
				try {
					CertificateHandle objectValue = obj.GetClientCert();
					return objectValue == null ? null : new Certificate(objectValue);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetClientCert(value == null ? null : value.Unwrap());
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Serialized only when a client certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{
			return SSLCert != null;
		}

		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
			// Read-only, with no setter. The value comes from the engine's most recent connection.
			get {
				try {
					CertificateHandle objectValue = obj.GetServerCert();
					return objectValue == null ? null : new Certificate(objectValue);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()
		{
			// Always false: the server certificate is produced by a connection and must not be
			// written into designer code.
			return false;
		}

		/// <summary>
		/// A list of payees being synchronized.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(false)]
		[Description("A list of payees being synchronized.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PayeeDetailList SyncPayees {
			// Builds a new PayeeDetailList over the engine's list on each get. Engine errors here
			// become InEBankException rather than the billpayment-specific exception used
			// elsewhere.
			get {
				try {
					return new PayeeDetailList(obj.GetSyncPayees(), true);
				} catch (EngineException ex) {
					throw new InEBankException(ex);
				}
			}
		}

		/// <summary>
		/// A list of bill payments being synchronized.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(false)]
		[Description("A list of bill payments being synchronized.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PaymentDetailList SyncPayments {
			// Builds a new PaymentDetailList on each get and translates errors the same way as
			// SyncPayees.
			get {
				try {
					return new PaymentDetailList(obj.GetSyncPayments(), true);
				} catch (EngineException ex) {
					throw new InEBankException(ex);
				}
			}
		}

		/// <summary>
		/// Financial institution identifier.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("Financial institution identifier.")]
		[DefaultValue("")]
		public string FIId {
			// Passes straight through to the engine. The constructor's default of "" matches
			// DefaultValue("").
			get {
				try {
					return obj.GetFiId();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetFiId(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Financial institution organization name.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("Financial institution organization name.")]
		[DefaultValue("")]
		public string FIOrganization {
			get {
				try {
					return obj.GetFiOrganization();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetFiOrganization(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Financial institution URL.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("Financial institution URL.")]
		[DefaultValue("")]
		public string FIUrl {
			// Stored by the engine as its request URL, which is the endpoint requests are sent to.
			get {
				try {
					return obj.GetRequestUrl();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetRequestUrl(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Whether the token in the synchronization request is older.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(false)]
		[Description("Whether the token in the synchronization request is older.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool LostSync {
			// Read-only, with no setter here; the value is read from the engine on each get.
			get {
				try {
					return obj.GetLostSync();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Access key value received after a MFA authentication in a previous signon.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("Access key value received after a MFA authentication in a previous signon.")]
		[DefaultValue("")]
		public string OFXAccessKey {
			// Stored in the engine and initialised to "" by the constructor.
			get {
				try {
					return obj.GetAccessKey();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetAccessKey(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// OFX application identifier.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("OFX application identifier.")]
		[DefaultValue("")]
		public string OFXAppId {
			get {
				try {
					return obj.GetAppId();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetAppId(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// OFX application version.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("OFX application version.")]
		[DefaultValue("")]
		public string OFXAppVersion {
			get {
				try {
					return obj.GetAppVersion();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetAppVersion(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// User's password.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("User's password.")]
		[DefaultValue("")]
		public string OFXPassword {
			// Held by the engine and returned as-is by the getter.
			get {
				try {
					return obj.GetUserPass();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetUserPass(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// The current OFX request aggregate.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(false)]
		[Description("The current OFX request aggregate.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OFXRequest {
			// Read-only view of the engine's current request body.
			get {
				try {
					return obj.GetRequestBody();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// The current OFX response aggregate.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(false)]
		[Description("The current OFX response aggregate.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OFXResponse {
			// The getter returns the engine's stored response body.
			get {
				try {
					return obj.GetResponseBody();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			// Assigning text does not simply store it. The text is handed to the engine's
			// ReceiveResponse, so setting this property processes it as a response.
			set {
				try {
					obj.ReceiveResponse(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// User's id.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("User's id.")]
		[DefaultValue("")]
		public string OFXUser {
			get {
				try {
					return obj.GetUserId();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetUserId(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// OFX API version.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("OFX API version.")]
		[DefaultValue("102")]
		public string OFXVersion {
			// Default "102" matches the value the constructor writes into the engine.
			get {
				try {
					return obj.GetOfxVersion();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetOfxVersion(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[Category("BillPayment")]
		[Browsable(true)]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout {
			// Default 60 matches the constructor's SetTimeout(60).
			get {
				try {
					return obj.GetTimeout();
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Add a new payee.
		/// </summary>
		public void AddPayee() {
			// Runs only while no earlier check has passed. On success, rtk_pass is set so later
			// calls skip validation. If Validate throws, the flag stays false and the next call
			// tries again.
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// The engine performs the add using the payee currently set through the Payee
				// property.
				obj.AddPayee();
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Cancel a pending payment.
		/// </summary>
		public void CancelPayment(string paymentId) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// The payment id is passed to the engine unchanged.
				obj.CancelPayment(paymentId);
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		///   Configures the component or a specific connection.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			// The exact, case-sensitive string "NodeID" is answered locally from NodeIdentity
			// without reaching the engine.
			if (configurationString == "NodeID") 
         return NodeIdentity.GetNodeId();
			else {
				try {
					// Every other configuration string goes to the engine, and its reply is
					// returned as-is.
					return obj.Config(configurationString);
				} catch (EngineException ex) {
					throw new InEBankBillpaymentException(ex);
				}
			}
		}

		/// <summary>
		/// Delete an existing payee.
		/// </summary>
		public void DeletePayee(string listId) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// The list id identifies which payee the engine deletes.
				obj.DeletePayee(listId);
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Fetch the payment service response status.
		/// </summary>
		public void GetStatus(string paymentId) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// Returns nothing itself; only the payment id goes to the engine.
				obj.GetStatus(paymentId);
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Modify an existing payee.
		/// </summary>
		public void ModifyPayee(string payeeListId) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// The engine modifies the payee identified by payeeListId.
				obj.ModifyPayee(payeeListId);
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Modify a pending payment.
		/// </summary>
		public void ModifyPayment(string paymentId) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// The engine modifies the pending payment identified by paymentId.
				obj.ModifyPayment(paymentId);
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Pays a single payee.
		/// </summary>
		public void PayBill() {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// The engine issues the payment request and receives no arguments from this
				// method.
				obj.PayBill();
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Reset component.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// Forwards the reset to the engine after the license check.
				obj.Reset();
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Synchronize the payee list with an institution.
		/// </summary>
		public string SynchronizePayees(string token) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// The token is passed to the engine and the engine's string reply is returned
				// unchanged. Per-payee results arrive through OnSyncPayees during this call.
				return obj.SynchronizePayees(token);
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}

		/// <summary>
		/// Synchronize the bill payment history list with an institution.
		/// </summary>
		public string SynchronizePayments(string token) {
			if (!rtk_pass) {
				RuntimeKeyStore.Validate(21, typeof(nsoftware.InEBank.Billpayment), rtk);
				rtk_pass = true;
			}
			try {
				// Same flow as SynchronizePayees, except that per-payment results are raised
				// through OnSyncPayments.
				return obj.SynchronizePayments(token);
			} catch (EngineException ex) {
				throw new InEBankBillpaymentException(ex);
			}
		}
	}
}
