namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.ComponentModel;

  // ******************************************************************************
  // BillpaymentExtraValues class
  // ******************************************************************************
	internal sealed class BillpaymentExtraValues : ComponentLicenseProvider {
		/// <summary>
		/// This number must stay equal to the one passed to ShowAbout in
		/// AboutBillpaymentTypeEditor.
		/// </summary>
		public BillpaymentExtraValues() : base(21) { }

		/// <summary>
		/// The cast throws InvalidCastException for any instance that is not a Billpayment.
		/// </summary>
		protected override void KeepKey(object instance, string key) {
			((Billpayment)instance).RuntimeLicense = key;
		}
	}

  // ******************************************************************************
  // AboutBillpaymentTypeEditor class
  // ******************************************************************************

[ComVisible(false)]
  public class AboutBillpaymentTypeEditor: ComponentTypeEditor {
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, 
    object value) { return base.ShowAbout(21, context, provider, value); } 
  } //end AboutBillpaymentTypeEditor

} // end namespace
