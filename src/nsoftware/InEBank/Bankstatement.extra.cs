namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.Text;
using System.ComponentModel;

	/// <summary>
	/// The types of bank account, in the order of the engine's account type names.
	/// </summary>
	public enum BankstatementAccountTypes {
		atChecking = 0,
		atSavings,
		atMoneyMarket,
		atCreditLine
	}

  // ******************************************************************************
  // BankstatementExtraValues class
  // ******************************************************************************
	internal sealed class BankstatementExtraValues : System.ComponentModel.LicenseProvider {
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
					Bankstatement obj = (Bankstatement)instance;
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
					rtk = RuntimeKeyStore.GetLicense(11, type, ref fr);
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
  // AboutBankstatementTypeEditor class
  // ******************************************************************************

[ComVisible(false)]
  public class AboutBankstatementTypeEditor: ComponentTypeEditor {
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, 
    object value) { return base.ShowAbout(11, context, provider, value); } 
  } //end AboutBankstatementTypeEditor

} // end namespace
