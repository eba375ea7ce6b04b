namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.Text;
using System.ComponentModel;

	/// <summary>
	/// The client routing capabilities, in the order of the engine's client routing names.
	/// </summary>
	public enum FiprofileClientRoutings {
		crNone = 0,
		crService,
		crMsgSet
	}

  // ******************************************************************************
  // FiprofileExtraValues class
  // ******************************************************************************
	internal sealed class FiprofileExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			if (null == context) return null;

			byte[] lic = null;
			string rtk;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				rtk = null;
				try {
					rtk = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				} catch (UriFormatException) {
				}

				if (rtk != null) {
					lic = Encoding.Default.GetBytes(rtk + ((char)0));
					Fiprofile obj = (Fiprofile)instance;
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
					rtk = RuntimeKeyStore.Retrieve(43, type, ref fr);
				} catch (System.Exception) {
				}

				if (rtk != null) {
					context.SetSavedLicenseKey(type, rtk);
				}
			}
			return new LicenseBlob(null);
		}
	}

  // ******************************************************************************
  // AboutFiprofileTypeEditor class
  // ******************************************************************************

[ComVisible(false)]
  public class AboutFiprofileTypeEditor: ComponentTypeEditor {
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, 
    object value) { return base.ShowAbout(43, context, provider, value); } 
  } //end AboutFiprofileTypeEditor

} // end namespace
