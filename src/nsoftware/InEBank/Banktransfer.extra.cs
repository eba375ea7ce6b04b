namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.ComponentModel;

  // ******************************************************************************
  // BanktransferExtraValues class
  // ******************************************************************************
	internal sealed class BanktransferExtraValues : ComponentLicenseProvider {
		/// <summary>
		/// This number must stay equal to the one passed to ShowAbout in
		/// AboutBanktransferTypeEditor.
		/// </summary>
		public BanktransferExtraValues() : base(24) { }

		/// <summary>
		/// The cast throws InvalidCastException for any instance that is not a Banktransfer.
		/// </summary>
		protected override void KeepKey(object instance, string key) {
			((Banktransfer)instance).RuntimeLicense = key;
		}
	}

  // ******************************************************************************
  // AboutBanktransferTypeEditor class
  // ******************************************************************************

[ComVisible(false)]
  public class AboutBanktransferTypeEditor: ComponentTypeEditor {
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, 
    object value) { return base.ShowAbout(24, context, provider, value); } 
  } //end AboutBanktransferTypeEditor

} // end namespace
