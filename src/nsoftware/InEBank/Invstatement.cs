namespace nsoftware.InEBank {
using System;
using App.Banking;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Design;

	/// <summary>
	/// The InEBank Invstatement component is used to download and work with investment statements and account information.
	///
	/// <i>InvStatement</i> communicates with the server using the mechanism specified in <i>OFXVersion</i>.
	/// <i>InvStatement </i>delivers <i>OFX</i> transactions from the server in a parsed format for your application to use.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(InvstatementExtraValues))]
	public class Invstatement : System.ComponentModel.Component, IInvstatementComponent,
		IConfigurable
	{
		InvestmentStatementRequest obj;
		object syncObj;
		string rtk;
		System.ComponentModel.License license;

		static object GetHttpContextBase() {
		    	return null;
		}
		
		/// <summary>
		/// httpCtx is never assigned in this class and GetHttpContextBase always returns null, so
		/// this returns null and the runtime-context branch in the constructor is not taken.
		/// </summary>
		private static object GetHttpContext() {
		    try {
		    	return (httpCtx == null) ? GetHttpContextBase() : httpCtx;
		    } catch {
		        return null;
		    }
		}

		public Invstatement() : this(null, null)
		{
		}

		public Invstatement(string rtk) : this(null, rtk)
		{
		}

		public Invstatement(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		bool rtk_pass = false;

		public Invstatement(System.ComponentModel.IContainer container, string rtk)
		{
			if (container != null)
			{
				container.Add(this);
			}
			// The engine is seeded with empty strings and the include flags before any property
			// can be read. An EngineException here is dropped so that licensing below still runs,
			// which may leave obj only partly configured.
			try
			{
				syncObj = new object();
				obj = new InvestmentStatementRequest(this, syncObj);
				obj.SetAccountId("");
				obj.SetPositionsAsOf("");
				obj.SetBrokerId("");
				obj.SetDateEnd("");
				obj.SetFiId("");
				obj.SetFiOrganization("");
				obj.SetRequestUrl("");
				obj.SetPendingText("");
				obj.SetIncludeBalances(true);
				obj.SetIncludeImages(false);
				obj.SetIncludeOpenOrders(true);
				obj.SetIncludePositions(true);
				obj.SetIncludeTransactions(true);
				obj.SetAccessKey("");
				obj.SetAppId("");
				obj.SetAppVersion("");
				obj.SetUserPass("");
				obj.SetUserId("");
				obj.SetOfxVersion("102");
				obj.SetStartDate("");
				// The 60 matches the DefaultValue on Timeout, so a fresh component does not show
				// Timeout as changed.
				obj.SetTimeout(60);
			}
			catch (EngineException)
			{
			}
			// Only one of these paths sets rtk_pass here: engine access granted, an explicit
			// runtime key, or a LicenseManager check. When none passes, rtk_pass stays false and
			// each public method registers the key on first use.
			if (IEngineAccess.J())
			{
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				this.rtk = rtk;
			
				// An explicit key is registered straight away, and license stays null on this
				// path, so MyDispose has nothing to release.
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			else
			{
				// Under a web host at run time, validation runs with a fresh RuntimeLicenseContext
				// so the key comes from the runtime store and not from whatever context the host
				// has installed.
				if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime))
				{
					System.Type type = typeof(System.ComponentModel.LicenseManager);
					// LicenseManager.CurrentContext is process-wide, so locking on the
					// LicenseManager type keeps two constructors from swapping contexts under each
					// other.
					Monitor.Enter(type);
					try
					{
						System.ComponentModel.LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
						try
						{
							System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
							// LockContext stops other code from replacing CurrentContext until the
							// matching UnlockContext in the finally block, which must use the same
							// lock object.
							System.ComponentModel.LicenseManager.LockContext(nsoftware.InEBank.Invstatement.licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.InEBank.Invstatement), this);
						}
						catch (Exception)
						{
							//swallow exceptions that may arise due to bugs in the licensing infrastructure
						}
						finally
						{
							System.ComponentModel.LicenseManager.UnlockContext(nsoftware.InEBank.Invstatement.licenseManagerLock);
							// The saved context is put back even when validation throws, so the
							// host's own licensing is left as it was.
							System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
						}
					} finally {
						Monitor.Exit(type);
					}
				}
				else
				license = System.ComponentModel.LicenseManager.Validate(typeof(Invstatement), this);
			}
		}

		/// <summary>
		/// Releases the license before the engine. Each is checked for null because a constructor
		/// that failed early may have left either one unset.
		/// </summary>
		private void MyDispose()
		{
			if (license != null)
			{
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
			
		}

		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("InvStatement")]
		[Browsable(false)]
		public string RuntimeLicense {
			// An empty key counts as unset. The getter then asks the key store to make one and
			// keeps it in rtk, so later reads skip the store. A failure is dropped and shows as an
			// empty string.
			get {
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
				try {
					// generate and stash the runtime key for this component
					int isDesignTime = 0;
					rtk = RuntimeKeyStore.q(36, typeof(Invstatement), ref isDesignTime);
				} catch (System.Exception) {
				}
				return (rtk == null) ? "" : rtk;
			}
			// Null or empty is ignored so that designer serialization of the default "" does not
			// wipe a stored key. Only the literal "-" clears it.
			set {
				if ((value != null) && (value.Length > 0)) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}

		
		/// <summary>
		/// MyDispose sits in try/finally so base.Dispose still runs and the component leaves its
		/// container even if releasing the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		
		


		[DefaultValue("E-Banking Integrator V4 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutInvstatementTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		public string About {
			// The setter ignores its value, so About is display-only while still showing a custom
			// editor in the designer.
			get { return "E-Banking Integrator V4 [Build 6083]"; }
			set { }
		}

		//This delegate is called to indicate changes in connection state.
		public delegate void OnConnectionStatusHandler(object sender, InvstatementConnectionStatusEventArgs e);

		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		//This delegate is called to report information about errors during data delivery
		public delegate void OnErrorHandler(object sender, InvstatementErrorEventArgs e);

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		//This delegate is called after the server presents its certificate, enabling the user to decide whether to accept it
		public delegate void OnSSLServerAuthenticationHandler(object sender, InvstatementSSLServerAuthenticationEventArgs e);

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		//This delegate is used to indicate the progress of the secure connection
		public delegate void OnSSLStatusHandler(object sender, InvstatementSSLStatusEventArgs e);

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		private Control invoker;
	
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		
		public Control InvokeThrough { 
			get { return invoker; }
			set { invoker = value; }
		}

	
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// SyncRoot is kept by the engine, not in syncObj, so replacing it does not change the
			// object the event marshalling locks on.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null) {
				InvstatementConnectionStatusEventArgs e = new InvstatementConnectionStatusEventArgs();
				// Charset is copied from the engine so that string members of the event args
				// decode with the component's current encoding.
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try
				{
					// When InvokeThrough is set and the caller is not on its UI thread, the
					// handler is marshalled to that thread. This thread polls every 10 ms while
					// holding syncObj until the handler finishes, so events stay synchronous for
					// the engine.
					if (invoker != null && invoker.InvokeRequired) {
						// The handler runs on the UI thread while this thread holds syncObj. A
						// handler that waits on SyncRoot or calls back into the engine from that
						// thread may block until this poll ends.
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnConnectionStatus, new object[] {this, e});
							while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
							// EndInvoke rethrows any exception the handler raised on the UI
							// thread, so it reaches the catch below like a direct-call failure.
							invoker.EndInvoke(ar);
						}
					} else OnConnectionStatus(this, e);
				}

				catch (Exception ex) { InvestmentStatementRequest request = obj; EngineException e2 = new EngineException(ex, -1, "External application error: " + ex.Message); if (OnError != null) { InvstatementErrorEventArgs err = new InvstatementErrorEventArgs(); err._ErrorCode = e2.GetCode(); err._Description = e2.GetDescription(); OnError(this, err); } request.ReportError(e2); }

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// With no handler attached, nothing is raised and the error is not reported anywhere
			// else.
			if (OnError != null) {
				InvstatementErrorEventArgs e = new InvstatementErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				// A handler failure here is passed to the engine as error -1 but is not raised
				// through OnError again, which would recurse into this same handler.
				try
				{
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
							while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else OnError(this, e);
				}

				catch (Exception ex) { InvestmentStatementRequest request = obj; EngineException e2 = new EngineException(ex, -1, "External application error: " + ex.Message);request.ReportError(e2); }

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLServerAuthentication != null) {
				InvstatementSSLServerAuthenticationEventArgs e = new InvstatementSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Only the first element of accept is used. It carries the engine's current
				// verdict in and the handler's verdict back out.
				e._Accept = accept[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
							while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else OnSSLServerAuthentication(this, e);
				}

				catch (Exception ex) { InvestmentStatementRequest request = obj; EngineException e2 = new EngineException(ex, -1, "External application error: " + ex.Message); if (OnError != null) { InvstatementErrorEventArgs err = new InvstatementErrorEventArgs(); err._ErrorCode = e2.GetCode(); err._Description = e2.GetDescription(); OnError(this, err); } request.ReportError(e2); }

				// The verdict is written back even when the handler threw, so a handler that set
				// Accept before failing still has its choice kept.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null) {
				InvstatementSSLStatusEventArgs e = new InvstatementSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;

				try
				{
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
							while (!ar.IsCompleted) ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else OnSSLStatus(this, e);
				}

				catch (Exception ex) { InvestmentStatementRequest request = obj; EngineException e2 = new EngineException(ex, -1, "External application error: " + ex.Message); if (OnError != null) { InvstatementErrorEventArgs err = new InvstatementErrorEventArgs(); err._ErrorCode = e2.GetCode(); err._Description = e2.GetDescription(); OnError(this, err); } request.ReportError(e2); }

			}
		}

		/// <summary>	A list of balances in an investment statement for the date range ( StartDate and EndDate ) selected.	</summary>
		[Description("A list of balances in an investment statement for the date range ( StartDate and EndDate ) selected.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public BalanceDetailList Balances
		{
			get {
				try {
				// Each read wraps the engine's current list in a new wrapper object, so reading
				// the property twice gives two separate instances over the same data.
				return new BalanceDetailList(obj.BalanceList(), true);
			} catch (EngineException e) {
				// List properties throw InEBankException, while scalar properties throw
				// InEBankInvstatementException. Callers catching only one type will miss failures
				// from the other group.
				throw new InEBankException(e);
			} }
			
		}

		/// <summary>	A list of investment statement closing information for the date range ( StartDate and EndDate ) selected.	</summary>
		[Description("A list of investment statement closing information for the date range ( StartDate and EndDate ) selected.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public ClosingDetailList ClosingDetails
		{
			get {
				try {
				return new ClosingDetailList(obj.ClosingEntries(), true);
			} catch (EngineException e) {
				throw new InEBankException(e);
			} }
			
		}

		/// <summary>	A set of properties related to firewall access.	</summary>
		/// <remarks>	A set of properties related to firewall access.	
		/// 
		/// See the Firewall Type for details.	</remarks>
		[Description("A set of properties related to firewall access.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]		
		public Firewall Firewall
		{
			get {
				try {
				FirewallSettings retval = obj.GetFirewall();
				// A null engine handle becomes a null property, and ShouldSerializeFirewall relies
				// on this to skip serialization.
				return (retval == null) ? null : new Firewall(retval);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				// Null is passed to the engine unchanged, and setting null clears the firewall
				// settings held there.
				obj.SetFirewall((value == null) ? null : value.Unwrap());
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{
			// Reads the property, so an engine error while the designer serializes surfaces as an
			// InEBankInvstatementException.
			return Firewall != null;
		}
		

		/// <summary>	A list of open orders in an investment statement for the date range ( StartDate and EndDate ) selected.	</summary>
		[Description("A list of open orders in an investment statement for the date range ( StartDate and EndDate ) selected.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public OpenOrderDetailList OpenOrders
		{
			get {
				try {
				return new OpenOrderDetailList(obj.OpenOrderList(), true);
			} catch (EngineException e) {
				throw new InEBankException(e);
			} }
			
		}

		/// <summary>	A list of positions in an investment statement for the date range ( StartDate and EndDate ) selected.	</summary>
		[Description("A list of positions in an investment statement for the date range ( StartDate and EndDate ) selected.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public PositionDetailList Positions
		{
			get {
				try {
				return new PositionDetailList(obj.PositionList(), true);
			} catch (EngineException e) {
				throw new InEBankException(e);
			} }
			
		}

		/// <summary>	A list of securities in an investment statement for the date range ( StartDate and EndDate ) selected.	</summary>
		/// <remarks>	A list of securities in an investment statement for the date range ( StartDate and EndDate ) selected.	
		/// 
		/// See the SecurityDetail Type for details.</remarks>
		[Description("A list of securities in an investment statement for the date range ( StartDate and EndDate ) selected.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public SecurityDetailList Securities
		{
			get {
				try {
				return new SecurityDetailList(obj.AccountSummaries(), true);
			} catch (EngineException e) {
				throw new InEBankException(e);
			} }
			
		}

		/// <summary>	Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.	</summary>
		/// <remarks>	The intent of this property is to overcome an invalid server certificate. If a valid certificate is obtained by other means and supplied via this property, it will be accepted, without any other validation, as though the SSLServerAuthentication event handler was fired and its accept parameter set to true.	
		/// 
		/// See the Certificate Type for details.	</remarks>
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLAcceptServerCert
		{
			get {
				try {
				CertificateHandle retval = obj.GetAcceptServerCert();
				return (retval == null) ? null : new Certificate(retval);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				// Setting null removes the pinned certificate, and normal SSLServerAuthentication
				// handling applies again.
				obj.SetAcceptServerCert((value == null) ? null : value.Unwrap());
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()
		{
			return SSLAcceptServerCert != null;
		}
		

		/// <summary>	The certificate to be used during SSL negotiation.	</summary>
		/// <remarks>	The certificate to be used during SSL negotiation.	
		/// 
		/// See the Certificate Type for details.	</remarks>
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLCert
		{
			get {
				try {
				CertificateHandle retval = obj.GetClientCert();
				return (retval == null) ? null : new Certificate(retval);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetClientCert((value == null) ? null : value.Unwrap());
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{
			return SSLCert != null;
		}
		

		/// <summary>	The server certificate for the last established connection.	</summary>
		/// <remarks>	The server certificate for the last established connection.	
		/// 
		/// See the Certificate Type for details.	</remarks>
		[Description("The server certificate for the last established connection.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public Certificate SSLServerCert
		{
			get {
				try {
				CertificateHandle retval = obj.GetServerCert();
				return (retval == null) ? null : new Certificate(retval);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()
		{
			// The server certificate comes from the last connection, so it is never written into
			// designer code.
			return false;
		}
		

		/// <summary>	A list of transactions in an investment statement for the date range ( StartDate and EndDate ) selected.	</summary>
		[Description("A list of transactions in an investment statement for the date range ( StartDate and EndDate ) selected.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
		public InvTransactionDetailList Transactions
		{
			get {
				try {
				return new InvTransactionDetailList(obj.TransactionList(), true);
			} catch (EngineException e) {
				throw new InEBankException(e);
			} }
			
		}

		/// <summary>	The account number used for the next statement download.	</summary>
		[DefaultValue("")]
		[Description("The account number used for the next statement download.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string AccountId
		{
			get {
				try {
				return obj.AccountId();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetAccountId(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Date for returned list of positions.	</summary>
		[DefaultValue("")]
		[Description("Date for returned list of positions.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string AsOfDate
		{
			get {
				try {
				return obj.GetPositionsAsOf();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetPositionsAsOf(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Cash balance across all sub-accounts.	</summary>
		[DefaultValue("")]
		[Description("Cash balance across all sub-accounts.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string AvailableCash
		{
			get {
				try {
				return obj.AvailableCash();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Unique identifier for the FI.	</summary>
		[DefaultValue("")]
		[Description("Unique identifier for the FI.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string BrokerId
		{
			get {
				try {
				return obj.BrokerId();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetBrokerId(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Buying power.	</summary>
		[DefaultValue("")]
		[Description("Buying power.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string BuyingPower
		{
			get {
				try {
				return obj.BuyPower();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Default currency code for this statement.	</summary>
		[DefaultValue("")]
		[Description("Default currency code for this statement.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string CurrencyCode
		{
			get {
				try {
				return obj.GetCurrency();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	End date of requested transaction list.	</summary>
		[DefaultValue("")]
		[Description("End date of requested transaction list.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string EndDate
		{
			get {
				try {
				return obj.GetEndDate();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetDateEnd(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Financial institution identifier.	</summary>
		[DefaultValue("")]
		[Description("Financial institution identifier.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string FIId
		{
			get {
				try {
				return obj.GetFiId();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetFiId(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Financial institution organization name.	</summary>
		[DefaultValue("")]
		[Description("Financial institution organization name.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string FIOrganization
		{
			get {
				try {
				return obj.GetFiOrganization();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetFiOrganization(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Financial institution URL.	</summary>
		[DefaultValue("")]
		[Description("Financial institution URL.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string FIUrl
		{
			get {
				try {
				return obj.GetRequestUrl();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetRequestUrl(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Filename and location to save the image content of a transaction or statement.	</summary>
		[DefaultValue("")]
		[Description("Filename and location to save the image content of a transaction or statement.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string ImageFileName
		{
			get {
				try {
				return obj.GetPendingText();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetPendingText(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Specifies whether or not to include balances in the statement download.	</summary>
		[DefaultValue(true)]
		[Description("Specifies whether or not to include balances in the statement download.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public bool IncludeBalances
		{
			get {
				try {
				return obj.GetIncludeBalances();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetIncludeBalances(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Whether the server has to return data for bank transactions or closing statements images.	</summary>
		[DefaultValue(false)]
		[Description("Whether the server has to return data for bank transactions or closing statements images.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public bool IncludeImages
		{
			get {
				try {
				return obj.IsIncludeImages();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetIncludeImages(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Specifies whether or not to include open orders in the response.	</summary>
		[DefaultValue(true)]
		[Description("Specifies whether or not to include open orders in the response.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public bool IncludeOpenOrders
		{
			get {
				try {
				return obj.GetIncludeOpenOrders();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetIncludeOpenOrders(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Specifies whether or not to include positions in the statement download.	</summary>
		[DefaultValue(true)]
		[Description("Specifies whether or not to include positions in the statement download.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public bool IncludePositions
		{
			get {
				try {
				return obj.GetIncludePositions();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetIncludePositions(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Whether to include transactions in the statement download.	</summary>
		[DefaultValue(true)]
		[Description("Whether to include transactions in the statement download.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public bool IncludeTransactions
		{
			get {
				try {
				return obj.IncludeTransactions();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetIncludeTransactions(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Margin balance.	</summary>
		[DefaultValue("")]
		[Description("Margin balance.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string MarginBalance
		{
			get {
				try {
				return obj.MarginBalance();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Marketing information (at most one).	</summary>
		[DefaultValue("")]
		[Description("Marketing information (at most one).")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string MarketingInfo
		{
			get {
				try {
				return obj.GetMarketingInfo();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Access key value received after a MFA authentication in a previous signon.	</summary>
		[DefaultValue("")]
		[Description("Access key value received after a MFA authentication in a previous signon.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string OFXAccessKey
		{
			get {
				try {
				return obj.GetAccessKey();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetAccessKey(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	OFX application identifier.	</summary>
		[DefaultValue("")]
		[Description("OFX application identifier.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string OFXAppId
		{
			get {
				try {
				return obj.GetAppId();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetAppId(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	OFX application version.	</summary>
		[DefaultValue("")]
		[Description("OFX application version.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string OFXAppVersion
		{
			get {
				try {
				return obj.GetAppVersion();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetAppVersion(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	User's password.	</summary>
		[DefaultValue("")]
		[Description("User's password.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string OFXPassword
		{
			get {
				try {
				return obj.GetUserPass();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetUserPass(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	The current OFX request aggregate.	</summary>
		[DefaultValue("")]
		[Description("The current OFX request aggregate.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string OFXRequest
		{
			get {
				try {
				return obj.GetRequestBody();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	The current OFX response aggregate.	</summary>
		[DefaultValue("")]
		[Description("The current OFX response aggregate.")]
		[Category("InvStatement")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OFXResponse
		{
			get {
				try {
				return obj.GetResponseBody();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				// Assigning a response string makes the engine process it as if it came from the
				// server, so the list and balance properties then reflect that text.
				obj.ReceiveResponse(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	User's id.	</summary>
		[DefaultValue("")]
		[Description("User's id.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string OFXUser
		{
			get {
				try {
				return obj.GetUserId();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetUserId(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	OFX API version.	</summary>
		[DefaultValue("102")]
		[Description("OFX API version.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string OFXVersion
		{
			get {
				try {
				return obj.GetOfxVersion();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetOfxVersion(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Market value of all short positions.	</summary>
		[DefaultValue("")]
		[Description("Market value of all short positions.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string ShortBalance
		{
			get {
				try {
				return obj.ShortBalance();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Start date of requested transaction list.	</summary>
		[DefaultValue("")]
		[Description("Start date of requested transaction list.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public string StartDate
		{
			get {
				try {
				return obj.DateStart();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				obj.SetStartDate(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Date and time for the statement download.	</summary>
		[DefaultValue("")]
		[Description("Date and time for the statement download.")]
		[Category("InvStatement")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string StatementDate
		{
			get {
				try {
				return obj.StatementDate();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	A timeout for the component.	</summary>
		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		[Category("InvStatement")]
		[Browsable(true)]
		public int Timeout
		{
			get {
				try {
				return obj.GetTimeout();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
			set {
				try {
				// Writes through z, the same call the constructor uses to set 60, and reads back
				// through the ITimeoutSettings view.
				obj.SetTimeout(value);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }
		}

		/// <summary>	Sets or retrieves a configuration setting.	</summary>
		public string Config(string configurationString)
		{
			// Each public method registers the runtime key on first use when the constructor did
			// not. rtk may be null here, and the flag is set either way so this runs at most once
			// per instance.
			if (!rtk_pass) {
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the engine, so it cannot be set
			// through Config.
			if (configurationString == "NodeID") { return NodeIdentity.r();
		}
		 		try {
				// All other configuration strings go to the engine, and an engine failure is
				// rethrown as InEBankInvstatementException.
				return obj.Config(configurationString);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }

		/// <summary>	Allows the user to retrieve information contained in the Closings segment.	</summary>
		public void GetClosingInfo()
		{
			if (!rtk_pass) {
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Sends a closings request. Results are read afterwards through ClosingDetails.
				obj.SubmitClosingRequest();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }

		/// <summary>	Allows the user to request the image of a specific bank transaction or a statement closing.	</summary>
		/// <remarks>	<b>imageRef</b> must refer to an existing bank transaction or an existing closing statement.	
		/// 
		/// <b>imageRefType</b> is the type of the imageRef. Only <i>BTSAccountId </i>or<i> Closing </i>values are available.	</remarks>
		public byte[] GetImage(string imageRef, string imageRefType)
		{
			if (!rtk_pass) {
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Returns the image bytes directly. imageRefType is passed to the engine as given,
				// with no check here.
				return obj.DownloadImage(imageRef, imageRefType);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }

		/// <summary>	Downloads an investment statement from the OFX server using the component settings as input.	</summary>
		/// <remarks>	The current dates and transactions are available via the relevant investment statement object (e.g. positions or transactions) or read them at any time using the <i>OFXResponse</i> property.</remarks>
		public void GetStatement()
		{
			if (!rtk_pass) {
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Sends the request built from the current properties. After it returns, the list
				// and balance properties and OFXResponse hold the parsed reply.
				obj.SubmitRequest();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }

		/// <summary>	Reads data from a file into the component, useful for playback of previous or hard-coded responses.	</summary>
		public void ReadOFXDataFile(string fileName)
		{
			if (!rtk_pass) {
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Takes a file name, not content. The engine reads the file and parses it like a
				// server reply, with no network traffic.
				obj.ProcessRawResponse(fileName);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }

		/// <summary>		Resets the component to its initial state.	</summary>
		public void Reset()
		{
			if (!rtk_pass) {
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Engine state is reset, but rtk, rtk_pass, InvokeThrough and the attached event
				// handlers are kept on this wrapper.
				obj.Reset();
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }

		/// <summary>	Writes data from the component to file, useful for tracing communication issues.	</summary>
		public void WriteOFXDataFile(string fileName)
		{
			if (!rtk_pass) {
				RuntimeKeyStore.j(36, typeof(Invstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Writes the engine's current OFX data to the named file. Use ReadOFXDataFile to
				// replay it later.
				obj.WriteOfxFile(fileName);
			} catch (EngineException e) {
				throw new InEBankInvstatementException(e);
			} }


	}
}
