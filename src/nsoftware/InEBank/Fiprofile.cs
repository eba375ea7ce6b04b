/*
 * Exposes a profile request to a financial institution as a designer-friendly component by
 * wrapping one ProfileRequest instance, obj, to which every property and method forwards. Engine
 * failures (EngineException) are rethrown as InEBankFiprofileException, or as InEBankException for
 * the three list properties. The constructor first loads default settings into obj and then
 * settles licensing, recording success in rtk_pass; each action method verifies the runtime key
 * lazily if that flag is still false. The public Fire methods build event arguments and raise
 * handlers either directly or marshalled through the InvokeThrough control. Failures inside
 * handlers are reported to OnError and obj.ReportError instead of propagating.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using App.Banking;
using System.Runtime.CompilerServices;
using System.Threading;

namespace nsoftware.InEBank
{
	/// <summary>The Fiprofile component can be used to request a financial institution profile from an OFX server.</summary>
	/// <remarks>
	///     <para>The Fiprofile component requests a Financial Institution's FI Profile and populates its properties with the response.</para>
	///     <para>To connect to a specific server, set the <see cref="FIUrl" /> property to the URL for the given Financial Institution and then call the <see cref="GetProfile" /> method. </para>
	/// </remarks>
	[LicenseProvider(typeof(nsoftware.InEBank.FiprofileExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Fiprofile : System.ComponentModel.Component, IProfileComponent, IConfigurable
	{
		public delegate void OnConnectionStatusHandler(object sender, FiprofileConnectionStatusEventArgs e);

		public delegate void OnErrorHandler(object sender, FiprofileErrorEventArgs e);

		public delegate void OnSSLServerAuthenticationHandler(object sender, FiprofileSSLServerAuthenticationEventArgs e);

		public delegate void OnSSLStatusHandler(object sender, FiprofileSSLStatusEventArgs e);

		/// <summary>
		/// The wrapped engine object, created in the constructor with this component and syncObj.
		/// Every property, event and method below dereferences it.
		/// </summary>
		ProfileRequest obj;

		//internal class fields
		private object syncObj;
		/// <summary>
		/// Runtime key text. It is set by the key constructor or the RuntimeLicense setter, filled
		/// lazily by the RuntimeLicense getter, and passed to RuntimeKeyStore.Verify by the action
		/// methods.
		/// </summary>
		string rtk;
		//design-time license
		System.ComponentModel.License lob;

		#region Event Handling Wiring

		/// <summary>
		/// Backing delegates for the four events. A null field means no subscribers, which is how
		/// each Fire method skips building arguments.
		/// </summary>
		private OnConnectionStatusHandler connectionStatusEvent;
		private OnErrorHandler errorEvent;
		private OnSSLServerAuthenticationHandler sslServerAuthenticationEvent;
		private OnSSLStatusHandler sslStatusEvent;

		#endregion

		/// <summary>
		/// Always yields null, so GetHttpContext's fallback never produces a context.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the base result (null). Any exception is
		/// swallowed as null. The constructor uses a non-null result to choose the
		/// runtime-license-context branch.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Overloads below chain to the container/key constructor, passing null for whatever is not
		/// supplied.
		/// </summary>
		public Fiprofile() : this(null, null) {}

		public Fiprofile(string rtk) : this(null, rtk) {}

		public Fiprofile(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    /// True once licensing has passed. The action methods test it, call RuntimeKeyStore.Verify with
    /// rtk once, and then set it so later calls skip the check.
    /// </summary>
    bool rtk_pass = false;

		/// <summary>
		/// Registering with the container first means disposing the container also disposes this
		/// component.
		/// </summary>
		public Fiprofile(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this);
			//instantiate the client side class
			try {
				// syncObj must exist before obj, because obj receives it at construction.
				syncObj = new object();
				obj = new ProfileRequest(this, syncObj);
				//set the default values of properties
				obj.SetClientRouting(0);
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
      } catch (EngineException)
			{}
      // There are three licensing paths: already runtime-licensed, an explicit key, or
      // LicenseManager validation. Only the first two set rtk_pass here. The others leave it
      // false, so the first action call verifies rtk.
      if (IEngineAccess.IsRuntimeLicensed()) {
        rtk_pass = true;
      }
      else {
        // An explicit key is stored first so RuntimeLicense and later Verify calls see it.
        // rtk_pass is set only if Verify returns normally.
        if (rtk != null) {
          this.rtk = rtk;
          RuntimeKeyStore.Verify(43, typeof(Fiprofile), rtk);
          rtk_pass = true;
        }
        else {
        // This branch needs both a non-null HTTP context and runtime usage mode. Given
        // GetHttpContext as written, that requires httpCtx to be set.
        if (GetHttpContext() != null
          && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)  {
        
          // Locking on the LicenseManager type serialises this temporary swap of the process-wide
          // CurrentContext against other instances doing the same.
          lock (typeof (LicenseManager)) {
            LicenseContext licenseContext = LicenseManager.CurrentContext;
            //validate the runtime license
            try {
              // A RuntimeLicenseContext is installed and locked with licenseManagerLock before
              // validating. Any validation exception is swallowed, so construction succeeds and
              // rtk_pass stays false.
              LicenseManager.CurrentContext = new RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof (Fiprofile), this);
            }
            catch (Exception) {
            }
            finally {
              // Unlocking must use the same key object passed to LockContext. The previous context
              // is restored even when validation throws.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = licenseContext;
            }
          }
        }
        else {
          // LicenseManager.Validate throws LicenseException when no valid license is found, so
          // construction fails on this path. A success result is kept in lob.
          lob = LicenseManager.Validate(typeof (Fiprofile), this);
        }
      }}}
		
		static object httpCtx = null;

		/// <summary>
		/// Static key shared by all instances for LockContext and UnlockContext, since the unlock
		/// must present the object that locked.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Releases the license first. It sets lob to null so a repeated call does not dispose the
		/// license again.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
      {
        obj.Dispose();
      }
		}

		/// <summary>
		/// Hidden from the property grid but serialized by the designer, so a key obtained at
		/// design time ends up in generated code.
		/// </summary>
		[DefaultValue("")]
    [Category("FIProfile")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
		public string RuntimeLicense {
			get {
				// When rtk is null or empty, the getter asks the key store for one, ignoring any
				// failure. It never returns null; with no key it returns "".
				if (rtk == null || rtk.Length <= 0) {
					try {
						int outlen = 0;
						rtk = RuntimeKeyStore.Retrieve(43, typeof(Fiprofile), ref outlen);
					}
					catch (Exception) {}
				}
				return ((rtk == null) ? "" : rtk);
			}
			// Null or empty values leave the current key in place, and "-" clears it. For example,
			// setting "-" first stores "-" (length 1), then the next check replaces it with null.
			set {
				if (value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// try/finally guarantees base.Dispose runs even if releasing the license or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				MyDispose();
			} 
			finally {
				base.Dispose(disposing);
			}
		}


		/// <summary>
		/// Read-only in effect: the getter returns fixed text and the empty setter lets designer
		/// serialization assign a value harmlessly.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutFiprofileTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("E-Banking Integrator V4 - www.nsoftware.example")]
		public string About { get { return "E-Banking Integrator V4 [Build 6083]"; } set { } }


		#region Events

		/// <summary>Fired to indicate changes in connection state.</summary>
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus
		{
			// Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
			// calls cannot lose a handler from the combined delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { connectionStatusEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { connectionStatusEvent -= value; }
		}

		/// <summary>
		/// Target control for event marshalling. Null, or a control whose InvokeRequired is false,
		/// means handlers run on the raising thread.
		/// </summary>
		private Control invoker;

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		/// <remarks>If set to a valid Control, all event calls are synchronized through it.</remarks>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return invoker; }
			set {
				invoker = value;
			}
		}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Passed straight through to obj. This component keeps no copy of its own.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}


		/// <summary>
		/// If there are no subscribers, it returns at once. The caller thread stays blocked until
		/// the handler finishes. When marshalled, it holds syncObj, starts BeginInvoke, polls
		/// IsCompleted with ThreadWaiter.Wait on syncObj between checks, and then calls EndInvoke.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (connectionStatusEvent != null) {
				FiprofileConnectionStatusEventArgs e = new FiprofileConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(connectionStatusEvent, new object[] {this, e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						this.connectionStatusEvent(this,e);
				}
				catch (Exception ex) {
					// A handler failure becomes an EngineException with code -1 and a prefixed
					// message. OnError is raised directly (not marshalled), then the failure goes
					// to obj.ReportError. Nothing is rethrown to the caller.
					EngineException err = new EngineException(ex, -1,"External application error: " + ex.Message);
					if (errorEvent != null)
					{
						FiprofileErrorEventArgs errArgs = new FiprofileErrorEventArgs();
						errArgs._ErrorCode = err.GetCode();
						errArgs._Description = err.GetDescription();
						errorEvent(this, errArgs);
					}
					obj.ReportError(err);
				}
			}
		}

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { errorEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { errorEvent -= value; }
		}


		/// <summary>
		/// Same marshalling as the other Fire methods. A failing OnError handler is sent only to
		/// obj.ReportError, without re-raising OnError, so the failing handler is not entered
		/// again.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (errorEvent != null) {
				FiprofileErrorEventArgs e = new FiprofileErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(errorEvent, new object[] {this, e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						this.errorEvent(this,e);
				}
				catch (Exception ex) {
					EngineException err = new EngineException(ex, -1,"External application error: " + ex.Message);
					obj.ReportError(err);
				}
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		/// <remarks>
		///     <para>The desired action should be assigned to the Accept parameter.</para>
		/// </remarks>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslServerAuthenticationEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslServerAuthenticationEvent -= value; }
		}


		/// <summary>
		/// accept is a one-element in/out array. accept[0] seeds the argument, and the handler's
		/// choice is copied back after the try/catch, even if the handler threw. With no
		/// subscribers, accept[0] is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (sslServerAuthenticationEvent != null) {
				FiprofileSSLServerAuthenticationEventArgs e = new FiprofileSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(sslServerAuthenticationEvent, new object[] {this, e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						this.sslServerAuthenticationEvent(this,e);
				}
				catch (Exception ex) {
					EngineException err = new EngineException(ex, -1,"External application error: " + ex.Message);
					if (errorEvent != null)
					{
						FiprofileErrorEventArgs errArgs = new FiprofileErrorEventArgs();
						errArgs._ErrorCode = err.GetCode();
						errArgs._Description = err.GetDescription();
						errorEvent(this, errArgs);
					}
					obj.ReportError(err);
				}
				// Runs after the catch block, so a decision set before a handler exception still
				// reaches the caller.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Shows the progress of the secure connection.</summary>
		/// <remarks>The OnSSLStatus event is fired to indicate changes in the secure connection.</remarks>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslStatusEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslStatusEvent -= value; }
		}


		/// <summary>
		/// Same direct-or-marshalled pattern as FireConnectionStatus, carrying only the message
		/// text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (sslStatusEvent != null) {
				FiprofileSSLStatusEventArgs e = new FiprofileSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(sslStatusEvent, new object[] {this, e});
							while (!ar.IsCompleted)
								ThreadWaiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						this.sslStatusEvent(this,e);
				}
				catch (Exception ex) {
					EngineException err = new EngineException(ex, -1,"External application error: " + ex.Message);
					if (errorEvent != null)
					{
						FiprofileErrorEventArgs errArgs = new FiprofileErrorEventArgs();
						errArgs._ErrorCode = err.GetCode();
						errArgs._Description = err.GetDescription();
						errorEvent(this, errArgs);
					}
					obj.ReportError(err);
				}
			}
		}

		#endregion

		/// <summary>
		/// Each read builds a new list wrapper over obj's current challenges. It uses false as the
		/// second argument, while MessageSets and SignOnDetails pass true.
		/// </summary>
		[Browsable(false)]
		[Category("FIProfile")]
		[Description("A list of MFA challenge question/answer pairs required for Multi-Factor Authentication.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ChallengeDetailList ChallengeQuestions {
			get {
				try {
					return new ChallengeDetailList(obj.GetChallenges(), false);
				}
				catch (EngineException ex) {
					throw new InEBankException(ex);
				}
			}
		}

		/// <summary>
		/// Null passes through in both directions. The getter wraps obj's settings in a new
		/// Firewall each time, and the setter hands obj the unwrapped settings.
		/// </summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					FirewallSettings ic = obj.GetFirewall();
					return ic == null ? null : new Firewall(ic);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
			set {
				try {
					obj.SetFirewall(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}

		/// <summary>
		/// Designer convention: the firewall is serialized only when non-null. Because it calls the
		/// getter, an engine error surfaces here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }


		[Browsable(false)]
		[Category("FIProfile")]
		[Description("A list of message sets supported by the current Financial Institution.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FIMessageSetList MessageSets {
			get {
				try {
					// A new wrapper is built on every read, so callers that iterate repeatedly
					// should keep one reference.
					return new FIMessageSetList(obj.GetMessageSets(), true);
				}
				catch (EngineException ex) {
					throw new InEBankException(ex);
				}
			}
		}

		[Browsable(false)]
		[Category("FIProfile")]
		[Description("A list of sign on details for the current Financial Institution.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SignOnDetailList SignOnDetails {
			get {
				try {
					return new SignOnDetailList(obj.GetSignonInfos(), true);
				}
				catch (EngineException ex) {
					throw new InEBankException(ex);
				}
			}
		}


		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLAcceptServerCert {
			// Null means no pinned certificate. Otherwise obj's handle is wrapped in a new
			// Certificate per read.
			get {
				try {
					CertificateHandle ic = obj.GetAcceptServerCert();
					return ic == null ? null : new Certificate(ic);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
			set {
				try {
					obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}

		/// <summary>
		/// Serialized only when a certificate is set, so a null value produces no designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert == null ? false : true; }


		/// <summary>The certificate to be used during SSL negotiation.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert {
			// Client certificate is wrapped and unwrapped the same way as SSLAcceptServerCert,
			// with null passing through.
			get {
				try {
					CertificateHandle ic = obj.GetClientCert();
					return ic == null ? null : new Certificate(ic);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
			set {
				try {
					obj.SetClientCert(value == null ? null : value.Unwrap());
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert == null ? false : true; }


		/// <summary>The server certificate for the last established connection.</summary>
		/// <remarks>
		///     <para>If the connection is successful, this property will contain the server certificate.  This can be inspected to determine the server's identity.</para>
		/// </remarks>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			// Read-only: it reflects what obj holds from the last connection and has no setter.
			get {
				try {
					CertificateHandle ic = obj.GetServerCert();
					return ic == null ? null : new Certificate(ic);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}

		/// <summary>
		/// Always false, because the server certificate comes from a connection rather than from
		/// design-time settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }


		/// <summary>Client routing capabilities of the Financial Institution.</summary>
		/// <remarks>
		/// <para>Valid values for this property are defined by the <see cref="FiprofileClientRoutings" /> type.</para>
		/// </remarks>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("Client routing capabilities of the Financial Institution.")]
		[DefaultValue(FiprofileClientRoutings.crNone)]
		public FiprofileClientRoutings ClientRouting {
			// obj stores the routing as an int. Both directions are plain casts with no range
			// check, so an undefined number round-trips as an undefined enum value.
			get {
				try {
					return (FiprofileClientRoutings)obj.GetClientRouting();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
			set {
				try {
					obj.SetClientRouting((int)value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Street address.</summary>
		[Category("FIProfile")]
		[Description("Street address.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIAddress1 {
			// Like the other read-only FI detail properties below, it has no setter and returns
			// whatever obj currently holds, so values reflect the last processed response.
			get {
				try {
					return obj.GetAddress1();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Street address.</summary>
		[Category("FIProfile")]
		[Description("Street address.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIAddress2 {
			get {
				try {
					return obj.GetAddress2();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Street address.</summary>
		[Category("FIProfile")]
		[Description("Street address.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIAddress3 {
			get {
				try {
					return obj.GetAddress3();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>City.</summary>
		[Category("FIProfile")]
		[Description("City.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FICity {
			get {
				try {
					return obj.GetCity();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Country.</summary>
		[Category("FIProfile")]
		[Description("Country.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FICountry {
			get {
				try {
					return obj.GetCountry();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Phone number for Customer Service.</summary>
		[Category("FIProfile")]
		[Description("Phone number for Customer Service.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FICustomerServicePhone {
			get {
				try {
					return obj.GetCsPhone();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Email address for contacting the Financial Institution.</summary>
		[Category("FIProfile")]
		[Description("Email address for contacting the Financial Institution.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIEmailAddress {
			get {
				try {
					return obj.GetEmail();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Home web page for general information about the Financial Institution.</summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("FIProfile")]
		[Description("Home web page for general information about the Financial Institution.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIHomePage {
			get {
				try {
					return obj.GetUrl();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Financial institution identifier.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("Financial institution identifier.")]
		[DefaultValue("")]
		public string FIId {
			// One of the few FI properties with a setter, since it is a request input as well as a
			// profile value.
			get {
				try {
					return obj.GetFiId();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetFiId(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Name.</summary>
		[Category("FIProfile")]
		[Description("Name.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIName {
			get {
				try {
					return obj.GetFinancialInstitutionName();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Financial institution organization name.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("Financial institution organization name.")]
		[DefaultValue("")]
		public string FIOrganization {
			// Writable request input, defaulted to "" in the constructor together with FIId.
			get {
				try {
					return obj.GetFiOrganization();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetFiOrganization(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Postal Code.</summary>
		[Category("FIProfile")]
		[Description("Postal Code.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIPostalCode {
			get {
				try {
					return obj.GetPostalCode();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		[Browsable(true)]
		[ReadOnly(true)]
		[Category("FIProfile")]
		[Description("The date the current profile was posted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIProfileDate {
			get {
				try {
					// Reads obj's update text, which is a different accessor from the one
					// LastUpdate's getter uses.
					return obj.GetProfileUpdateText();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>State.</summary>
		[Category("FIProfile")]
		[Description("State.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FIState {
			get {
				try {
					return obj.GetState();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Phone number for Technical Support.</summary>
		[Category("FIProfile")]
		[Description("Phone number for Technical Support.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string FITechSupportPhone {
			get {
				try {
					return obj.GetTsPhone();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Financial institution URL.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("Financial institution URL.")]
		[DefaultValue("")]
		public string FIUrl {
			// Server address the request is sent to. Set it before GetProfile, as the constructor
			// only defaults it to "".
			get {
				try {
					return obj.GetRequestUrl();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
			set { 
				try {
					obj.SetRequestUrl(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Date and time of the last profile update.</summary>
		[Category("FIProfile")]
		[Description("Date and time of the last profile update.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("20000101120000.000[+0:GMT]")]
		public string LastUpdate {
			// The getter reads GetProfileDateDisplay, but the setter writes through
			// SetRequestDateTime, so a value assigned here is not necessarily what reads back.
			get {
				try {
					return obj.GetProfileDateDisplay();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
			set { 
				try {
					obj.SetRequestDateTime(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		[Browsable(true)]
		[Category("FIProfile")]
		[Description("Access key value received after a MFA authentication in a previous signon.")]
		[DefaultValue("")]
		public string OFXAccessKey {
			// Forwarded unchanged to obj; defaulted to "" in the constructor.
			get {
				try {
					return obj.GetAccessKey();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetAccessKey(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>OFX application identifier.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("OFX application identifier.")]
		[DefaultValue("")]
		public string OFXAppId {
			get {
				try {
					return obj.GetAppId();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetAppId(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>OFX application version.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("OFX application version.")]
		[DefaultValue("")]
		public string OFXAppVersion {
			get {
				try {
					return obj.GetAppVersion();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetAppVersion(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>User's password.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("User's password.")]
		[DefaultValue("")]
		public string OFXPassword {
			// Stored in obj as given, and the getter returns it as plain text.
			get {
				try {
					return obj.GetUserPass();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetUserPass(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		[Browsable(false)]
		[Category("FIProfile")]
		[ReadOnly(true)]
		[Description("The current OFX request aggregate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string OFXRequest {
			// Read-only view of the request text obj holds, with no setter.
			get {
				try {
					return obj.GetRequestBody();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		[Category("FIProfile")]
		[Description("The current OFX response aggregate.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string OFXResponse {
			get {
				try {
					return obj.GetResponseBody();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			// Assigning passes the text to obj.ReceiveResponse rather than storing it, so setting
			// this property feeds a response into obj.
			set {
				try {
					obj.ReceiveResponse(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>User's id.</summary>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("User's id.")]
		[DefaultValue("")]
		public string OFXUser {
			get {
				try {
					return obj.GetUserId();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
			set {
				try {
					obj.SetUserId(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>OFX API version.</summary>
		/// <remarks>
		/// <para>The default value is "102".</para>
		/// </remarks>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("OFX API version.")]
		[DefaultValue("102")]
		public string OFXVersion {
			get {
				try {
					return obj.GetOfxVersion();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetOfxVersion(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>A timeout for the component.</summary>
		/// <remarks>
		/// <para>This property defines the amount of time a component will wait for a call to return. The default is 60 seconds.</para>
		/// </remarks>
		[Browsable(true)]
		[Category("FIProfile")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout {
			// No range check here; any int goes to obj, which decides whether it is valid.
			get {
				try {
					return obj.GetTimeout();
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}	
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch (EngineException ex) {
					throw new InEBankFiprofileException(ex);
				}
			}
		}


		/// <summary>Sets or retrieves the configuration setting.</summary>
		public String Config(String configurationString)
		{
			// Lazy licence check shared by all action methods. If Verify throws, rtk_pass stays
			// false, the action does not run, and the next call retries.
			if (!rtk_pass) {
				RuntimeKeyStore.Verify(43, typeof(nsoftware.InEBank.Fiprofile), rtk); rtk_pass = true;
			}
			// "NodeID" is answered locally from NodeIdentity and never reaches obj. Every other
			// setting string is forwarded.
			if (configurationString == "NodeID")
				return NodeIdentity.GetNodeId();
			try {
				return obj.Config(configurationString);
			}
			catch (EngineException ex) {
				throw new InEBankFiprofileException(ex);
			}
		}

		/// <summary>Requests the server profile from the URL supplied by the user.</summary>
		/// <remarks>
		/// <para>All required parameters should be set before calling this method.  The URL for the server should be specified using the FIUrl property.</para>
		/// </remarks>
		public void GetProfile()
		{
			// Same lazy verification as Config. Afterwards obj sends the profile request using the
			// properties set beforehand, such as FIUrl.
			if (!rtk_pass) {
				RuntimeKeyStore.Verify(43, typeof(nsoftware.InEBank.Fiprofile), rtk); rtk_pass = true;
			}
			try {
				obj.ProcessProfileRequest();
			} catch (EngineException ex) {
				throw new InEBankFiprofileException(ex);
			}
		}

		/// <summary>Reads data from an OFX formatted response in a file.</summary>
		public void ReadOFXDataFile(String fileName)
		{
			// The file name is passed to obj.ProcessRawResponse, and any engine error comes back
			// as InEBankFiprofileException.
			if (!rtk_pass) {
				RuntimeKeyStore.Verify(43, typeof(nsoftware.InEBank.Fiprofile), rtk); rtk_pass = true;
			}
			try {
				obj.ProcessRawResponse(fileName);
			} catch (EngineException ex) {
				throw new InEBankFiprofileException(ex);
			}
		}

		/// <summary>Request the challenge questions for a multi-factor authentication.</summary>
		public void RequestChallengeQuestions()
		{
			// Verifies the key lazily, then calls obj.SubmitChallenge; challenges are then read
			// through ChallengeQuestions.
			if (!rtk_pass) {
				RuntimeKeyStore.Verify(43, typeof(nsoftware.InEBank.Fiprofile), rtk); rtk_pass = true;
			}
			try {
				obj.SubmitChallenge();
			} catch (EngineException ex) {
				throw new InEBankFiprofileException(ex);
			}
		}

		/// <summary>Resets the user settings for the component.</summary>
		public void Reset()
		{
			// Even resetting requires the licence check to pass first.
			if (!rtk_pass) {
				RuntimeKeyStore.Verify(43, typeof(nsoftware.InEBank.Fiprofile), rtk); rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch (EngineException ex) {
				throw new InEBankFiprofileException(ex);
			}
		}

		/// <summary>Submit the answers for a multi-factor authentication.</summary>
		public void SendChallengeAnswers()
		{
			// Verifies the key lazily, then forwards to obj.ProcessMfaChallengeRequest.
			if (!rtk_pass) {
				RuntimeKeyStore.Verify(43, typeof(nsoftware.InEBank.Fiprofile), rtk); rtk_pass = true;
			}
			try {
				obj.ProcessMfaChallengeRequest();
			} catch (EngineException ex) {
				throw new InEBankFiprofileException(ex);
			}
		}

		/// <summary>Writes OFX formatted data to the specified data file.</summary>
		public void WriteOFXDataFile(String fileName)
		{
			// Verifies the key lazily, then writes through obj.WriteOfxFile using the given file
			// name.
			if (!rtk_pass) {
				RuntimeKeyStore.Verify(43, typeof(nsoftware.InEBank.Fiprofile), rtk); rtk_pass = true;
			}
			try {
				obj.WriteOfxFile(fileName);
			} catch (EngineException ex) {
				throw new InEBankFiprofileException(ex);
			}
		}
	}
}
