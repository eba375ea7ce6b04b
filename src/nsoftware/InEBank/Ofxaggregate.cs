/*
 * Wraps an engine object that holds one OFX aggregate as text and lets callers move through its
 * elements by XPath. Each property and method forwards to that engine object and rethrows
 * EngineException as an InEBank exception. The constructor primes the engine with an empty
 * aggregate and an empty XPath, then settles licensing in one of four ways. If licensing was not
 * settled then, Config and HasXPath register the runtime key on their first call. Dispose releases
 * the license and then the engine object.
 */
namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security;

  // ******************************************************************************
  // OfxaggregateExtraValues class
  // ******************************************************************************
	internal sealed class OfxaggregateExtraValues : System.ComponentModel.LicenseProvider {
		/// <summary>
		/// Follows the same steps as the loan statement provider but uses key id 30 and casts the
		/// instance to Ofxaggregate. The cast is needed so that RuntimeLicense can be set on that
		/// instance.
		/// </summary>
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, 
 object instance, bool allowExceptions) {
			if (null == context) return null;
			
 byte[] lic = null;
			string rtk;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				rtk = null;
				try {
					rtk = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException e) {
				} catch (UriFormatException e) {
				}

				if (rtk != null) {
					lic = Encoding.Default.GetBytes(rtk + ((char)0));
					Ofxaggregate obj = (Ofxaggregate)instance;
	  			obj.RuntimeLicense = rtk;
				}
				if (lic != null) {
					return new LicenseBlob(lic);
				}
			}
			
			if (lic == null) {
				rtk = null;
				int fr = 0;
				try {
  					rtk = RuntimeKeyStore.Retrieve(30, type, ref fr);
				} catch (System.Exception e) {				
				}
				
				if (rtk != null) {
					context.SetSavedLicenseKey(type, rtk);
				}
			}
			return new LicenseBlob(null);
		}
	}

  // ******************************************************************************
  // AboutOfxaggregateTypeEditor class
  // ******************************************************************************

[ComVisible(false)]
  public class AboutOfxaggregateTypeEditor: ComponentTypeEditor {
   /// <summary>
   /// Shows the About information for id 30, the same id that the license code uses.
   /// </summary>
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, 
    object value) { return base.ShowAbout(30, context, provider, value); } 
  } //end AboutOfxaggregateTypeEditor



  // ******************************************************************************
  // Ofxaggregate class
  // ******************************************************************************

[DefaultEvent("OnXText")]
[LicenseProvider(typeof(OfxaggregateExtraValues))]
public class Ofxaggregate : System.ComponentModel.Component,IAggregateComponent {

	/// <summary>
	/// This is the engine object that every property and method forwards to. It is created in the
	/// constructor and disposed in MyDispose.
	/// </summary>
	private SignonRequest obj;
	/// <summary>
	/// This lock object is passed to the engine when the engine is created. The SyncRoot setter can
	/// replace it through the engine.
	/// </summary>
	private object syncObj;
	private string rtk;
	/// <summary>
	/// Holds the license returned by LicenseManager.Validate on the plain validation path.
	/// MyDispose disposes it.
	/// </summary>
	private System.ComponentModel.License lob;
	private System.Windows.Forms.Control invoker;

  // ************************************
  // Constructors and destructors
  // ************************************
	public Ofxaggregate() : this(null, null) {}
	public Ofxaggregate(string rtk) : this(null, rtk) {}
	public Ofxaggregate(System.ComponentModel.IContainer container) : this(container, null) {}
	
	/// <summary>
	/// Set once key handling is settled, so that Config and HasXPath register the key at most once
	/// per instance.
	/// </summary>
	bool rtk_pass = false;
	public Ofxaggregate(System.ComponentModel.IContainer container, string rtk)
	{
		if (container != null) container.Add(this);
		try {
			syncObj = new object();
			// The empty Submit and empty XPath give the engine an initial state before any
			// property is read. An EngineException from this setup is ignored.
			obj = new SignonRequest(this, syncObj);
			obj.Submit("");
			obj.SetXPath("");
		} catch(EngineException e) {}

		// The branches are checked in order. A core runtime needs no key. An explicit key is
		// registered under id 30. An HTTP runtime validates under a temporary context. Everything
		// else goes through normal validation.
		if (IEngineAccess.IsCoreRuntime()) {
			rtk_pass = true;
		} else if(rtk != null) {
			this.rtk = rtk;
			RuntimeKeyStore.Register(30, typeof(Ofxaggregate), rtk);
			rtk_pass = true;
		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			lock(typeof(LicenseManager)) {
				LicenseContext context = LicenseManager.CurrentContext;
				try {
					LicenseManager.CurrentContext = new RuntimeLicenseContext();
					LicenseManager.LockContext(licenseManagerLock);
					LicenseManager.Validate(typeof(Ofxaggregate), this);
				} catch (Exception e) {
				} finally {
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = context;
				}
			}
		} else {

			// Validate calls OfxaggregateExtraValues.GetLicense through the LicenseProvider
			// attribute. It throws LicenseException if that provider returns no license.
			lob = LicenseManager.Validate(typeof(Ofxaggregate), this);
		}
	}
	
	/// <summary>
	/// Disposes the license first and clears it, so a second call does not dispose it again. The
	/// engine object is disposed after that.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) obj.Dispose();
	}


[Category("OFXAggregate")]
[DefaultValue("")]
[Description("Runtime license key (derived automatically from the development license).")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// A cached non-empty key is returned as is. Otherwise the key is fetched from the store
		// under id 30 and cached, and "" is returned if none is found.
		get {
			if (rtk != null && (rtk).Length > 0) return rtk;

			try {
				int errorCode = 0;
				rtk = RuntimeKeyStore.Retrieve(30, typeof(Ofxaggregate), ref errorCode);
			} catch (System.Exception e) {				
			}
			return (rtk == null ? "" : rtk);
		}
		// Null and empty values are ignored. Setting "-" first stores "-" and then clears the key,
		// so the next get fetches the key from the store again.
		set { if (value != null && value.Length > 0) rtk = value;
 		if (value == "-") rtk = null;
		}
	}

  // ************************************
  // Methods
  // ************************************

  protected override void Dispose(bool disposing) {
   // The finally block makes sure base.Dispose still runs if MyDispose throws.
   try { MyDispose(); } finally { base.Dispose( disposing );} }


  // Properties

[DefaultValue("E-Banking Integrator V4 - www.nsoftware.example")]
[Description("Information about the component. Click to visit the product web page.")]
[ParenthesizePropertyName(true)] 
[Editor(typeof(AboutOfxaggregateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))] 
  public string About {
   // The value is fixed, and the setter discards whatever it is given.
   get { return "E-Banking Integrator V4 [Build 6083]";}
   set {}
  } //end propertyAbout ------------

  // Properties - Runtime
[Description("If set to a valid Control, all event calls are synchronized through it.")]
[Browsable(true)]
[DefaultValue(null)]
  public System.Windows.Forms.Control InvokeThrough {
   get {return invoker;} 
   set {invoker = value;}
  }  // end property InvokeThrough --------------

[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Description("Gets or sets an object that can be used to synchronize access to this component.")]
[Browsable(false)]   
  public object SyncRoot {
   // Both the getter and the setter go through the engine object rather than the syncObj field.
   get { return obj.GetSyncRoot();}
   set { obj.SetSyncRoot(value);}
  }


  // Properties - Runtime - Ofxaggregate
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[Browsable(false)]
[Description("Collection of namespaces in the current namespace stack.")]
[Category("OFXAggregate")]
  public XMLNamespaceList Namespaces {
   // Each read builds a new list from the engine. Errors are wrapped in the general
   // InEBankException, not the Ofxaggregate-specific one.
   get { try { return new XMLNamespaceList(obj.GetNamespaces(),true); }
          catch(EngineException e) { throw new InEBankException(e);} }
  }


[Category("OFXAggregate")]
[Browsable(false)]
[Description("Collection of child elements of the current element.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public XMLElementList XChildren {
   get { try { return new XMLElementList(obj.GetChildren(),true); }
          catch(EngineException e) { throw new InEBankException(e);} }
  }




[DefaultValue("")]
[Browsable(true)]
[Description("The full text of the current aggregate.")]
[Category("OFXAggregate")]
  public string Aggregate {
   get { try { return  obj.GetValue(); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }
   // Setting the property submits the text to the engine, replacing the aggregate that the XPath
   // properties read.
   set { try { obj.Submit(value); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e); } }
  }






[Category("XPath")]
[Browsable(true)]
[ReadOnly(true)]
[Description("The name of the current element.")]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string XElement {
   get { try { return  obj.GetElement(); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }
  }

[ReadOnly(true)]
[Browsable(true)]
[Category("XPath")]
[Description("The namespace of the current element.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[DefaultValue("")]
  public string XNamespace {
   get { try { return  obj.GetNamespace(); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }
  }

[Category("XPath")]
[Description("The parent of the current element.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Browsable(true)]
[DefaultValue("")]
  public string XParent {
   get { try { return  obj.GetParent(); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }
  }

[Browsable(true)]
[Description("Provides a way to point to a specific element in the document.")]
[DefaultValue("")]
[Category("XPath")]
  public string XPath {
   get { try { return  obj.GetXPath(); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }
   // The read-only X properties describe the element that this path points to.
   set { try { obj.SetXPath(value); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e); } }
  }

[Category("XPath")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Description("The prefix of the current element.")]
[DefaultValue("")]
[ReadOnly(true)]
[Browsable(true)]
  public string XPrefix {
   get { try { return  obj.GetPrefix(); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }
  }

[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(true)]
[DefaultValue("")]
[Category("XPath")]
[ReadOnly(true)]
[Description("The text of the current element.")]
  public string XText {
   get { try { return  obj.GetText(); }
          catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }
  }






  // Methods

public string Config(string configurationString) {
  // This registers the key once if the constructor did not settle licensing. Because rtk can still
  // be null here, null may be what gets registered.
  if (!rtk_pass) {
      RuntimeKeyStore.Register(30, typeof(Ofxaggregate), rtk);
      rtk_pass = true;
  }

  // Only the exact, case-sensitive string "NodeID" is answered locally. Every other string is
  // passed on to the engine.
  if (configurationString == "NodeID")
      return NodeIdentity.Compute();

  try { return obj.Config(configurationString);}
  catch(EngineException __ex__) { 
    throw new InEBankOfxaggregateException(__ex__);} }





  public bool HasXPath(string XPath) {

      if (!rtk_pass) {
          RuntimeKeyStore.Register(30, typeof(Ofxaggregate), rtk);
          rtk_pass = true;
      }


    // Reports whether the engine finds the given path. Errors become InEBankOfxaggregateException.
    try { return obj.IsSet(XPath); }
    catch(EngineException e) { throw new InEBankOfxaggregateException(e);} }

private static object GetHttpContextBase() {
  return null;
  
}

/// <summary>
/// Returns httpCtx if it is set, and falls back to GetHttpContextBase otherwise. Any exception
/// gives null.
/// </summary>
private static object GetHttpContext() {
  try {
    return httpCtx != null ? httpCtx : GetHttpContextBase();
  } catch {
  }
  return null;
}


/// <summary>
/// LockContext and UnlockContext must both receive this same object for the context lock to be
/// released.
/// </summary>
private static readonly object licenseManagerLock = new object();
	private static object httpCtx = null;
} // end Ofxaggregate
} // end namespace
