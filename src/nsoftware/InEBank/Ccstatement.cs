namespace nsoftware.InEBank {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing.Design;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Windows.Forms;
	using nsoftware.InEBank;
	using App.Banking;
	#pragma warning disable CS1591

	/// <summary>
	/// Handlers run either on the calling thread or, when InvokeThrough is set and needs
	/// marshaling, on that control's thread. Unhandled handler exceptions are reported through
	/// OnError and then passed to the engine.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(CcstatementExtraValues))]
	public class Ccstatement : System.ComponentModel.Component,ICcstatementComponent,IConfigurable {

		#region Event Handler Delegates
		public delegate void OnConnectionStatusHandler(object sender, CcstatementConnectionStatusEventArgs e);
		public delegate void OnErrorHandler(object sender, CcstatementErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, CcstatementSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, CcstatementSSLStatusEventArgs e);
		#endregion

		/// <summary>
		/// The engine object that does all the work. Every property and method below forwards to it
		/// and turns its EngineException into a component exception.
		/// </summary>
		private CreditCardStatementRequest obj;

		/// <summary>
		/// Shared with the engine at construction and locked while a marshaled event is waited on,
		/// so an event dispatch and other work that takes the same lock cannot interleave.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key supplied by the caller or taken from RuntimeKeyStore. Null means none has
		/// been set yet.
		/// </summary>
		private string rtk;
		private OnConnectionStatusHandler connectionStatusHandler;
		private OnErrorHandler errorHandler;
		private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;
		private OnSSLStatusHandler sslStatusHandler;
		/// <summary>
		/// Optional control used to marshal event calls to its thread. When it is null, handlers
		/// run on whatever thread raised the event.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		#region Constructors and Destructor
		/// <summary>
		/// Always returns null here, so GetHttpContext depends only on httpCtx.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any exception while probing is swallowed and treated as no context, so the constructor
		/// never fails at this step.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Never assigned in the code shown, so it stays null and GetHttpContext returns null.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// These overloads all chain to the (container, rtk) constructor, passing null for whatever
		/// is not given.
		/// </summary>
		public Ccstatement() : this(null,null) {}

		public Ccstatement(string rtk) : this(null,rtk) {}

		public Ccstatement(System.ComponentModel.IContainer container) : this(container,null) {}

		/// <summary>
		/// Set once a license path has run. Each public method checks it first and, if it is still
		/// false, registers the key before doing any work.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// The component is added to the container before the engine exists, so the container owns
		/// its disposal even if engine setup throws.
		/// </summary>
		public Ccstatement(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			// Engine setup errors are swallowed so the designer can still create the component.
			// Later calls then report the failure instead.
			try {
				syncObj = new object();
				// The engine gets this component as its event sink and the same sync object that
				// the Fire methods lock.
				obj = new CreditCardStatementRequest(this, syncObj);
				// Initialize internal properties
				obj.SetAccountId("");
				obj.ValidateEndDate("");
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
				// OFX version defaults to "102", which matches the OFXVersion DefaultValue
				// attribute. Keep the two in step.
				obj.SetOfxVersion("102");
				obj.ValidateStartDate("");
				// Starts Timeout at 60 seconds, which matches the DefaultValue(60) attribute on
				// Timeout.
				obj.SetTimeout(60);
			}
			catch(EngineException) {}
			// The license path is chosen in this order: an engine-level pass, then an explicit
			// runtime key, then a hosted runtime context, then the standard LicenseManager check.
			if (IEngineAccess.J()) {
				rtk_pass = true;
			}
			else
			{
				// An explicit key is stored and registered right away, so later method calls skip
				// the lazy registration.
				if (rtk!=null) {
					this.rtk = rtk;
					RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
					rtk_pass = true;
				}
				else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// Locking the LicenseManager type serializes the swap of the process-wide
					// CurrentContext with any other code that locks it in the same way.
					lock(typeof(LicenseManager)) {
						// Saved so that the finally block can restore the previous context
						// whatever Validate does.
						LicenseContext currentContext = LicenseManager.CurrentContext;
						try
						{
							// Set a special context to validate and check out the key.
							LicenseManager.CurrentContext = new RuntimeLicenseContext();
							// LockContext stops other code from replacing the context while
							// Validate runs. UnlockContext in the finally must use the same lock
							// object.
							LicenseManager.LockContext(licenseManagerLock);
							// Failures here are swallowed and the returned license is discarded,
							// so lob stays null on this path.
							LicenseManager.Validate(typeof(Ccstatement), this);
						}
						catch(System.Exception) { }
						finally
						{
							// Unlock the LicenseManager
							LicenseManager.UnlockContext(licenseManagerLock);
							// Restore to the default context.
							LicenseManager.CurrentContext = currentContext;
						}
					}
				}
				else
					lob = LicenseManager.Validate(typeof(Ccstatement), this);
			}
		}
		/// <summary>
		/// Releases the license before the engine. It is null-safe, so a second Dispose or a partly
		/// built instance does not throw.
		/// </summary>
		private void MyDispose() {
			// Cleared after disposal so that a repeated Dispose does not dispose the license
			// twice.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// Hidden from the property grid but persisted by the designer.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CCStatement")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)] public string RuntimeLicense {
			// A cached non-empty key wins. Otherwise a lookup is tried once per call, and any
			// failure there leaves rtk unchanged.
			get {
				// An empty string counts as not set and triggers a store lookup.
				if ((rtk != null && rtk.Length > 0)) return rtk;
				try {
					int iteration = 0;
					rtk = RuntimeKeyStore.q(12, typeof(Ccstatement), ref iteration);
				} catch(Exception) {}
				// Never returns null. An unresolved key reads as an empty string.
				return (rtk!=null)?rtk:"";
			}
			// Null and empty values are ignored, so they cannot clear a key. Only "-" clears it.
			set {
				if (value != null && (value.Length > 0)) rtk = value;
				// "-" is first stored by the line above and then cleared here, so the net result
				// is null.
				if (value == "-") rtk = null;
			}
		}

		private System.ComponentModel.License lob;
		#endregion

		#region Dispose
		/// <summary>
		/// MyDispose runs in try/finally so that the base Component always unregisters from its
		/// container, even if engine disposal throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try { MyDispose(); }
			finally { base.Dispose(disposing); }
		}
		#endregion

		#region Properties
		/// <summary>
		/// The fixed string is shown in the designer. The setter ignores writes so that serialized
		/// values do not fail to load.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("E-Banking Integrator V4 - www.component-vendor.example")]
		[Editor(typeof(nsoftware.InEBank.AboutCcstatementTypeEditor), typeof(UITypeEditor))]
		public string About {
			// The getter returns text that differs from the DefaultValue attribute, so the
			// designer treats this property as changed.
			get { return "E-Banking Integrator V4 [Build 6083]"; }
			// Writes are deliberately ignored.
			set { }
		}

		#endregion

		#region Events
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus {
			// Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
			// calls on one component do not lose delegates.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { connectionStatusHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { connectionStatusHandler -= value; }
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { errorHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { errorHandler -= value; }
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslServerAuthenticationHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslServerAuthenticationHandler -= value; }
		}

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslStatusHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslStatusHandler -= value; }
		}

		#endregion

		#region Event Invocation Methods

		/// <summary>Marshals events to the main thread through the given object.</summary>
		[Browsable(true), DefaultValue((string)null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			// A control with no handle is not marshaled to, because the Fire methods check
			// InvokeRequired.
			get { return invoker; } 
			set { invoker = value; }
		}
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The get and set go to the engine, so the lock object that callers see is the one the
			// engine holds.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
		/// <summary>Fires the OnConnectionStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (connectionStatusHandler != null) {
				CcstatementConnectionStatusEventArgs e = new CcstatementConnectionStatusEventArgs();
				// Every event args object carries the engine's current charset so that handlers
				// can interpret the strings.
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					// When marshaling, the caller blocks until the UI thread has run the handler,
					// so the event stays synchronous for the engine.
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult r;
						// The wait loop holds syncObj while ThreadWaiter waits on it in 10 ms
						// steps. The exact effect depends on that helper.
						lock (syncObj) {
							r = invoker.BeginInvoke(connectionStatusHandler, new object[] {this,e});
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							// EndInvoke rethrows any exception from the handler on the UI thread,
							// and the catch below then handles it.
							invoker.EndInvoke(r);
						}
					}
					else connectionStatusHandler(this,e);
				} catch (Exception ex) {
					EngineException se = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (errorHandler != null) {
						CcstatementErrorEventArgs ee = new CcstatementErrorEventArgs();
						ee._ErrorCode = se.GetCode();
						ee._Description = se.GetDescription();
						// OnError is called directly here, not through the invoker, so it may run
						// on the engine thread.
						errorHandler(this,ee);
					}
					obj.ReportError(se);
				}
			}
		}
		/// <summary>Fires the OnError event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (errorHandler != null) {
				CcstatementErrorEventArgs e = new CcstatementErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult r;
						lock (syncObj) {
							r = invoker.BeginInvoke(errorHandler, new object[] {this,e});
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else errorHandler(this,e);
				} catch (Exception ex) {
					EngineException se = new EngineException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(se);
				}
			}
			
		}

		/// <summary>Fires the OnSSLServerAuthentication event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (sslServerAuthenticationHandler != null) {
				CcstatementSSLServerAuthenticationEventArgs e = new CcstatementSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// The engine's provisional decision is the default, so a handler that does nothing
				// keeps it.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult r;
						lock (syncObj) {
							r = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] {this,e});
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else sslServerAuthenticationHandler(this,e);
				} catch (Exception ex) {
					EngineException se = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (errorHandler != null) {
						CcstatementErrorEventArgs ee = new CcstatementErrorEventArgs();
						ee._ErrorCode = se.GetCode();
						ee._Description = se.GetDescription();
						errorHandler(this,ee);
					}
					obj.ReportError(se);
				}
				// Written back even when the handler threw, so the last value the handler set is
				// kept.
				accept[0] = e._Accept;
			}
		}
		/// <summary>Fires the OnSSLStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (sslStatusHandler != null) {
				CcstatementSSLStatusEventArgs e = new CcstatementSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult r;
						lock (syncObj) {
							r = invoker.BeginInvoke(sslStatusHandler, new object[] {this,e});
							while (!r.IsCompleted) {
								ThreadWaiter.Wait(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else sslStatusHandler(this,e);
				} catch (Exception ex) {
					EngineException se = new EngineException(ex, -1, "External application error: " + ex.Message);
					if (errorHandler != null) {
						CcstatementErrorEventArgs ee = new CcstatementErrorEventArgs();
						ee._ErrorCode = se.GetCode();
						ee._Description = se.GetDescription();
						errorHandler(this,ee);
					}
					obj.ReportError(se);
				}
			}
		}

		#endregion
		
		#region Methods
		/// <summary>
		/// Every public method first makes sure a runtime key is registered, doing it lazily the
		/// first time if the constructor did not.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				// If no key was ever set, rtk may be null here. That null is what gets registered.
				RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the engine. Every other string goes
			// to the engine unchanged.
			if (configurationString == "NodeID") {
				return NodeIdentity.r();
			} else
			{
				try {
					return obj.Config(configurationString);
				}
				catch(EngineException e) { throw new InEBankCcstatementException(e); }
			}
			
		}
		///<summary>Retrieves closing statement information within the range specified in StartDate and EndDate and populates the ClosingDetails.</summary>
		public void GetClosingInfo() {
			if (!rtk_pass) {
				RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Engine errors come out as InEBankCcstatementException, so callers catch that
				// type and not EngineException.
				obj.ProcessStatementEndRequest();
			}
			catch(EngineException e) { throw new InEBankCcstatementException(e); }
		}
		///<summary>Retrieves an image for the specified Image Reference and populates the Image content.</summary>
		public byte[] GetImage(string imageRef, string imageRefType) {
			if (!rtk_pass) {
				RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Returns whatever the engine returns for the given reference and reference type.
				// No checks are made here.
				return obj.DownloadImage(imageRef, imageRefType);
			}
			catch(EngineException e) { throw new InEBankCcstatementException(e); }
		}
		///<summary>Retrieves the closing statement and transactions within the range specified in StartDate and EndDate and populates the Details collection accordingly.</summary>
		public void GetStatement() {
			if (!rtk_pass) {
				RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
				rtk_pass = true;
			}
			try {
				obj.ProcessStatementRequest();
			}
			catch(EngineException e) { throw new InEBankCcstatementException(e); }
		}
		///<summary>Reads an OFX file and parses the response.</summary>
		public void ReadOFXDataFile(string fileName) {
			if (!rtk_pass) {
				RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Parses a saved file in place of a network exchange and fills the same result
				// properties that GetStatement does.
				obj.ProcessRawResponse(fileName);
			}
			catch(EngineException e) { throw new InEBankCcstatementException(e); }
		}
		///<summary>Resets all the component properties and clears all the collections.</summary>
		public void Reset() {
			if (!rtk_pass) {
				RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
				rtk_pass = true;
			}
			try {
				// Goes to the engine. The wrapper's own fields, such as rtk, invoker and the
				// handlers, are left as they are.
				obj.Reset();
			}
			catch(EngineException e) { throw new InEBankCcstatementException(e); }
		}
		///<summary>Creates an OFX file with the latest request or response.</summary>
		public void WriteOFXDataFile(string fileName) {
			if (!rtk_pass) {
				RuntimeKeyStore.j(12, typeof(Ccstatement), rtk);
				rtk_pass = true;
			}
			try {
				obj.WriteOfxFile(fileName);
			}
			catch(EngineException e) { throw new InEBankCcstatementException(e); }
		}

		#endregion

		#region Configuration Properties

	    /* GetClosingInfo_begin_docs */
		///<summary>Closing details.</summary>
		/// Collection of information about the balances and settings of a credit card account.
	    /* GetClosingInfo_end_docs */
		[Category("CCStatement")]
		[Description("A list of credit card statement closing information for the date range ( StartDate and EndDate ) selected.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ClosingDetailList ClosingDetails
		{
			// Each read builds a new list wrapper, so the caller should not rely on reference
			// equality between reads.
			get {
				try {
					return new ClosingDetailList(obj.GetClosings(), true);
				}
				catch(EngineException e) {
					// Throws the general InEBankException type here, while most properties throw
					// InEBankCcstatementException.
					throw new InEBankException(e);
				}
			}
		}
		/* Firewall_begin_docs */
		///<summary>A set of properties related to firewall access.</summary>
		///This group of properties contains all information related to firewall access.
		/* Firewall_end_docs */
		[Category("CCStatement")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			// A null engine value becomes a null property, so "no firewall" is stored as null and
			// not as an empty object.
			get {
				try {
					FirewallSettings ret = obj.GetFirewall();
					return ret != null ? new Firewall( ret ) : null;
				}
				catch( EngineException ex ) {
					throw new InEBankCcstatementException( ex );
				}
			}
			set {
				try {
					// Null is passed through to the engine. Otherwise the wrapper is unwrapped
					// back to the engine's own type.
					obj.SetFirewall( (value == null) ? null : value.Unwrap() );
				}
				catch( EngineException ex ) {
					throw new InEBankCcstatementException( ex );
				}
			}
		}
    	/// <summary>Indicates whether the 'Firewall' property should be persisted at design-time.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
		    // Goes through the getter, so an engine error thrown here surfaces during designer
		    // serialization.
		    return (Firewall != null);
		}
		/* SSLAcceptServerCert_begin_docs */
		///<summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		/* SSLAcceptServerCert_end_docs */
		[Category("CCStatement")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// Each read wraps the engine handle in a new Certificate object.
					CertificateHandle ret = obj.GetAcceptServerCert();
					return ret != null ? new Certificate( ret ) : null;
				}
				catch( EngineException ex ) {
					throw new InEBankCcstatementException( ex );
				}
			}
			set {
				try {
					// Null clears the pinned certificate. Otherwise the wrapper must unwrap to a
					// CertificateHandle, or the cast throws.
					obj.SetAcceptServerCert( (value == null) ? null : value.Unwrap() );
				}
				catch( EngineException ex ) {
					throw new InEBankCcstatementException( ex );
				}
			}
		}
    	/// <summary>Indicates whether the 'SSLAcceptServerCert' property should be persisted at design-time.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
		    return (SSLAcceptServerCert != null);
		}
		/* SSLCert_begin_docs */
		///<summary>The certificate to be used during SSL negotiation.</summary>
		///
		/// This property may be set for servers that support SSL client authentication.  The property can be set to the desired client certificate.  This certificate must be signed by the server or a certificate authority trusted by the server in order to be successfully authenticated.
		/* SSLCert_end_docs */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CCStatement")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[Editor(typeof(nsoftware.InEBank.CertificateUITypeEditor), typeof(UITypeEditor))]
		public Certificate SSLCert {
			get {
				try {
					CertificateHandle ret = obj.GetClientCert();
					return ret != null ? new Certificate( ret ) : null;
				}
				catch( EngineException ex ) {
					throw new InEBankCcstatementException( ex );
				}
			}
			set {
				try {
					// Null removes the client certificate. Otherwise the handle is passed to the
					// engine.
					obj.SetClientCert( (value == null) ? null : value.Unwrap() );
				}
				catch( EngineException ex ) {
					throw new InEBankCcstatementException( ex );
				}
			}
		}
    	/// <summary>Indicates whether the 'SSLCert' property should be persisted at design-time.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
		    return (SSLCert != null);
		}
		/* SSLServerCert_begin_docs */
		///<summary>The server certificate for the last established connection.</summary>
		///At any time, SSLServerCert will return the last server {*Certificate} received ({%Cert Encoded%} is an empty string if no certificate was received).
		/* SSLServerCert_end_docs */
		[Browsable(true)]
		[Category("CCStatement")]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateHandle ret = obj.GetServerCert();
					return ret != null ? new Certificate( ret ) : null;
				}
				catch( EngineException ex ) {
					throw new InEBankCcstatementException( ex );
				}
			}
		}
    	/// <summary>Indicates whether the 'SSLServerCert' property should be persisted at design-time.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
		    // Always false, because the server certificate is received at runtime and must never
		    // be persisted.
		    return (false);
		}

	    /* GetStatement_begin_docs */
		///<summary>Transactions in statement.</summary>
		/// Collection of transactions in a credit card statement.
	    /* GetStatement_end_docs */
		[Category("CCStatement")]
		[Description("A list of transactions in a credit card statement for the date range ( StartDate and EndDate ) selected.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TransactionDetailList Transactions
		{
			get {
				try {
					// Each read builds a new list wrapper around engine state.
					return new TransactionDetailList(obj.GetTransactions(), true);
				}
				catch(EngineException e) {
					throw new InEBankException(e);
				}
			}
		}
		/* AvailableBalance_begin_docs */
		///<summary>Amount of the available balance.</summary>
		///
		/// This value is updated after a call to GetStatement.
		/* AvailableBalance_end_docs */
		[Category("CCStatement")]
		[Description("Amount of the available balance.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string AvailableBalance {
			get {
				try {
					return obj.GetAvailableBalance();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* AvailableBalanceDate_begin_docs */
		///<summary>Date of the available balance.</summary>
		///
		/// This value is updated after a call to GetStatement.
		/* AvailableBalanceDate_end_docs */
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CCStatement")]
		[Description("Date of the available balance.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string AvailableBalanceDate {
			get {
				try {
					return obj.GetAvailableBalanceDate();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* CardNumber_begin_docs */
		///<summary>Credit card number.</summary>
		///
		/// This might be required by the financial institution in order to identify the bank account.
		/* CardNumber_end_docs */
		[Category("CCStatement")]
		[Description("Credit card number.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string CardNumber {
			get {
				try {
					return obj.GetAccountId();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					// The getter and setter call differently named engine members, so a written
					// value may not read back the same.
					obj.SetAccountId( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* CurrencyCode_begin_docs */
		///<summary>Default currency code for this statement.</summary>
		///
		/// This property indicates the default currency for the information returned in this statement.
		/* CurrencyCode_end_docs */
		[Category("CCStatement")]
		[Description("Default currency code for this statement.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string CurrencyCode {
			get {
				try {
					return obj.GetCurrency();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* EndDate_begin_docs */
		///<summary>End date of statement requested.</summary>
		///
		/// The statement information included will be within the range specified in StartDate and EndDate. The format is either YYYYMMDD or YYYYMMDDHHMMSS
		/* EndDate_end_docs */
		[Category("CCStatement")]
		[Description("End date of statement requested.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string EndDate {
			get {
				try {
					return obj.GetEndDate();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					// The engine validates the text when it is set, so a badly formatted date is
					// rejected here with an exception.
					obj.ValidateEndDate( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* FIId_begin_docs */
		///<summary>Financial institution identifier.</summary>
		///
		/// Identifies the FI for for a site under a specific FI organization.
		/* FIId_end_docs */
		[Category("CCStatement")]
		[Description("Financial institution identifier.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string FIId {
			get {
				try {
					// The cast picks the OfxConnection form of this member on the engine.
					return obj.GetFiId();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetFiId( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* FIOrganization_begin_docs */
		///<summary>Financial institution organization name.</summary>
		///
		/// Identifies the FI/organization this site is a member of.
		/* FIOrganization_end_docs */
		[Browsable(true)]
		[Category("CCStatement")]
		[Description("Financial institution organization name.")]
		[DefaultValue("")]
		public string FIOrganization {
			get {
				try {
					return obj.GetFiOrganization();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetFiOrganization( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* FIUrl_begin_docs */
		///<summary>Financial institution URL.</summary>
		///
		/// Base OFX server URL for the FI.
		/* FIUrl_end_docs */
		[Category("CCStatement")]
		[Description("Financial institution URL.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string FIUrl {
			get {
				try {
					return obj.GetRequestUrl();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetRequestUrl( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* ImageFileName_begin_docs */
		///<summary>Filename and location to save the image content of a closing statement.</summary>
		///
		/// This property is used to indicate a filename to save the binary information of a closing statement included in the Image.Content field.
		/* ImageFileName_end_docs */
		[Category("CCStatement")]
		[Description("Filename and location to save the image content of a closing statement.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ImageFileName {
			get {
				try {
					return obj.GetPendingText();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetPendingText( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* IncludeImages_begin_docs */
		///<summary>Whether the server has to return data for closing statements images.</summary>
		///
		/// If this property is set to true, on statement close requests, the data for the images will be included if available. Otherwise, only image IDs are included.
		/* IncludeImages_end_docs */
		[Category("CCStatement")]
		[Description("Whether the server has to return data for closing statements images.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool IncludeImages {
			get {
				try {
					return obj.IsIncludeImages();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetIncludeImages( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* LedgerBalance_begin_docs */
		///<summary>Amount of the ledger balance.</summary>
		///
		/// This value is updated when GetStatement has been called
		/* LedgerBalance_end_docs */
		[Category("CCStatement")]
		[Description("Amount of the ledger balance.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string LedgerBalance {
			get {
				try {
					return obj.GetLedgerBalance();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* LedgerBalanceDate_begin_docs */
		///<summary>Date of the ledger balance.</summary>
		///
		/// The Ledger Balance date is updated after a call to GetStatement.
		/* LedgerBalanceDate_end_docs */
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CCStatement")]
		[Description("Date of the ledger balance.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string LedgerBalanceDate {
			get {
				try {
					return obj.GetLedgerBalanceDate();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXAccessKey_begin_docs */
		///<summary>Access key value received after a MFA authentication in a previous signon.</summary>
		///
		/// This value is returned to the client if the server requires further authentication (MFA) and sent by the client only in the OFXPassword property.
		/* OFXAccessKey_end_docs */
		[Category("CCStatement")]
		[Description("Access key value received after a MFA authentication in a previous signon.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXAccessKey {
			get {
				try {
					return obj.GetAccessKey();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetAccessKey( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXAppId_begin_docs */
		///<summary>OFX application identifier.</summary>
		///
		/// This identifier is required for some server implementations.
		/* OFXAppId_end_docs */
		[Category("CCStatement")]
		[Description("OFX application identifier.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXAppId {
			get {
				try {
					return obj.GetAppId();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetAppId( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXAppVersion_begin_docs */
		///<summary>OFX application version.</summary>
		///
		/// This value identifies the version of the OFX application to the server.
		/* OFXAppVersion_end_docs */
		[Category("CCStatement")]
		[Description("OFX application version.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXAppVersion {
			get {
				try {
					return obj.GetAppVersion();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetAppVersion( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXPassword_begin_docs */
		///<summary>User's password.</summary>
		///
		/// The user security code within the File Password (for some implementations).
		/* OFXPassword_end_docs */
		[Category("CCStatement")]
		[Description("User's password.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXPassword {
			get {
				try {
					return obj.GetUserPass();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetUserPass( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXRequest_begin_docs */
		///<summary>The current OFX request aggregate.</summary>
		///
		/// This property exposes the current OFX request aggregate (or part of it). The format of the OFX request is explained at Open Financial Exchange.
		/* OFXRequest_end_docs */
		[Browsable(false)]
		[Category("CCStatement")]
		[Description("The current OFX request aggregate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string OFXRequest {
			get {
				try {
					return obj.GetRequestBody();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXResponse_begin_docs */
		///<summary>The current OFX response aggregate.</summary>
		///
		/// This property exposes the current OFX response aggregate (or part of it). The format of the OFX request is explained at Open Financial Exchange.
		///
		/// Setting this property to a valid response allows the component to parse the transactions and statement information without actually communicating with the web server.
		/* OFXResponse_end_docs */
		[Category("CCStatement")]
		[Description("The current OFX response aggregate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		public string OFXResponse {
			get {
				try {
					return obj.GetResponseBody();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					// Assigning a response makes the engine parse it, so invalid text throws here
					// and not on a later read.
					obj.ReceiveResponse( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXUser_begin_docs */
		///<summary>User's id.</summary>
		///
		/// The user Id value within the File Password (for some implementations).
		/* OFXUser_end_docs */
		[Category("CCStatement")]
		[Description("User's id.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OFXUser {
			get {
				try {
					return obj.GetUserId();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetUserId( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* OFXVersion_begin_docs */
		///<summary>OFX API version.</summary>
		///
		/// Version of the OFX API. Currently the only version supported is '102'.
		/* OFXVersion_end_docs */
		[Category("CCStatement")]
		[Description("OFX API version.")]
		[Browsable(true)]
		[DefaultValue("102")]
		public string OFXVersion {
			get {
				try {
					return obj.GetOfxVersion();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					obj.SetOfxVersion( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* StartDate_begin_docs */
		///<summary>Start date of requested transaction list.</summary>
		///
		/// All transactions after this date-time will be requested for this account.
		///
		/// Format: YYYYMMDD or YYYYMMDDHHMMSS
		/* StartDate_end_docs */
		[Category("CCStatement")]
		[Description("Start date of requested transaction list.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string StartDate {
			get {
				try {
					return obj.GetStartDateText();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					// Validated when set, as EndDate is.
					obj.ValidateStartDate( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}
		/* Timeout_begin_docs */
		///<summary>A timeout for the component.</summary>
		/// 
		/// If {#Timeout#} is set to a positive value, the component gives the user control after {#Timeout#} seconds if an operation is still in progress.
		/// 
		/// If {#Timeout#} is set to 0, the component does not return control to the user until the operation is complete. If {#Timeout#} is set to -1 (infinite) the component will block indefinitely.
		///
		///The default value for {#Timeout#} is 60.
		///
		/* Timeout_end_docs */
		[Category("CCStatement")]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// Read through the ITimeoutSettings view of the engine. The default of 60
					// comes from the constructor.
					return obj.GetTimeout();
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
			set {
				try {
					// Passed straight to the engine. Zero and negative values keep whatever
					// meaning the engine gives them.
					obj.SetTimeout( value );
				}
				catch(EngineException e) {
					throw new InEBankCcstatementException(e);
				}
			}
		}

		#endregion
	}

	#region CcstatementConnectionStatusEventArgs
	
	///<summary>This event is fired when a client connects, disconnects, or when an error condition prevents a completed connection from being established to a server.</summary>
	public class CcstatementConnectionStatusEventArgs : EventArgs {
		/// <summary>
		/// Identifies the signaled event.
		/// </summary>
		public string _ConnectionEvent;
		/// <summary>
		/// StatusCode of the event.
		/// </summary>
		public int _StatusCode;

		/// <summary>
		/// Status description.
		/// </summary>
		public string _Description;

		/// <summary>
		/// The character set for strings returned in the event arguments.
		/// </summary>
		public string Charset;
	}
	
	#endregion
	#region CcstatementErrorEventArgs
	
	///<summary>This event is fired when information is available about errors during data delivery.</summary>
	public class CcstatementErrorEventArgs : EventArgs {
		/// <summary>
		/// ErrorCode is a numeric OFX error code.
		/// </summary>
		/// <remarks>
		/// The value of the ErrorCode parameter is a valid OFX error code. A list of possible values and their meanings is provided at the OFX Error Codes section.
		/// </remarks>
		public int _ErrorCode;

		/// <summary>
		/// A description of the error.
		/// </summary>
		/// <remarks>
		/// The value is a textual description of the error that was encountered.
		/// </remarks>
		public string _Description;

		/// <summary>
		/// The character set for strings returned in the event arguments.
		/// </summary>
		public string Charset;
	}
	
	#endregion
	#region CcstatementSSLServerAuthenticationEventArgs
	
	///<summary>This event is fired when the server presents its certificate to the client for validation.</summary>
	public class CcstatementSSLServerAuthenticationEventArgs : EventArgs {
		/// <summary>
		/// The encoded bytes of the server's certificate.</summary>
		public byte[] _CertEncodedB;

		/// <summary>
		/// Accept should typically be set to true if the server certificate is valid, and false otherwise.
		/// </summary>
		public bool _Accept;

		/// <summary>
		/// The subject of the server's certificate. This should be equal to the target server's address.
		/// </summary>
		public string _CertSubject;

		/// <summary>
		/// The issuer of the server's certificate.
		/// </summary>
		public string _CertIssuer;

		/// <summary>
		/// The auto-validation result for the server's certificate.
		/// </summary>
		public string _Status;

		/// <summary>
		/// The character set for strings returned in the event arguments.
		/// </summary>
		public string Charset;
	}
	
	#endregion
	#region CcstatementSSLStatusEventArgs
	
	///<summary>This event is fired to show changes in the status of the secure connection.</summary>
	public class CcstatementSSLStatusEventArgs : EventArgs {
		/// <summary>
		/// The secure connection status message.
		/// </summary>
		public string _Message;

		/// <summary>
		/// The character set for strings returned in the event arguments.
		/// </summary>
		public string Charset;
	}
	
	#endregion
}
