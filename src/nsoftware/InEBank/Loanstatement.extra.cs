/*
 * Supplies the license provider, the About editor and the loan account type enum for the loan
 * statement component. GetLicense first tries a runtime license key saved in the license context.
 * If there is none, it fetches a key from the shared key store with id 14 and saves it into the
 * context. The About editor shows information for the same id 14.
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
  // LoanstatementExtraValues class
  // ******************************************************************************
	internal sealed class LoanstatementExtraValues : System.ComponentModel.LicenseProvider {
		/// <summary>
		/// Returns null only when the context is null. Every other path returns a LicenseBlob,
		/// which holds key bytes only when a saved runtime key was found.
		/// </summary>
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, 
 object instance, bool allowExceptions) {
			if (null == context) return null;
			
 byte[] lic = null;
			string rtk;

			// At runtime the key saved in the context wins, and the instance is handed that key.
			// Security and URI format failures while reading it leave rtk null.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				rtk = null;
				try {
					rtk = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException e) {
				} catch (UriFormatException e) {
				}

				if (rtk != null) {
					// The key is stored as bytes with one zero character appended. For a key "AB",
					// that is the encoded "AB" followed by a terminating zero.
					lic = Encoding.Default.GetBytes(rtk + ((char)0));
					Loanstatement obj = (Loanstatement)instance;
	  			obj.RuntimeLicense = rtk;
				}
				if (lic != null) {
					return new LicenseBlob(lic);
				}
			}
			
			// This runs at design time, or at runtime when no saved key was found. Any exception
			// from the store is ignored and leaves rtk null.
			if (lic == null) {
				rtk = null;
				int fr = 0;
				try {
  					rtk = RuntimeKeyStore.Retrieve(14, type, ref fr);
				} catch (System.Exception e) {				
				}
				
				if (rtk != null) {
					// Saving the key in the context makes it available to later GetSavedLicenseKey
					// calls for this type.
					context.SetSavedLicenseKey(type, rtk);
				}
			}
			// No key bytes are attached here, even when a key was just saved.
			return new LicenseBlob(null);
		}
	}

  // ******************************************************************************
  // AboutLoanstatementTypeEditor class
  // ******************************************************************************

[ComVisible(false)]
  public class AboutLoanstatementTypeEditor: ComponentTypeEditor {
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, 
    object value) { return base.ShowAbout(14, context, provider, value); } 
  } //end AboutLoanstatementTypeEditor

  // ******************************************************************************
  // LoanstatementAccountTypes enum
  // ******************************************************************************

  /// <summary>
  /// The types of loan account, in the order of the engine's loan account type names.
  /// </summary>
  public enum LoanstatementAccountTypes {
    /// <summary>
    /// The values count up from 0, so atHomeEquity is 8.
    /// </summary>
    atAuto = 0,
    atConsumer,
    atMortgage,
    atCommercial,
    atStudent,
    atMilitary,
    atSmallBusiness,
    atConstruction,
    atHomeEquity
  }

} // end namespace
