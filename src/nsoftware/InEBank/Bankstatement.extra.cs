namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.ComponentModel;

	/// <summary>
	/// The types of bank account, in the order of the engine's account type names.
	/// </summary>
	public enum BankstatementAccountTypes {
		/// <summary>
		/// The values are the engine's positions, starting at 0 in declaration order. Inserting or
		/// reordering a name shifts every number after it.
		/// </summary>
		atChecking = 0,
		atSavings,
		atMoneyMarket,
		atCreditLine
	}

  // ******************************************************************************
  // BankstatementExtraValues class
  // ******************************************************************************
	internal sealed class BankstatementExtraValues : ComponentLicenseProvider {
		/// <summary>
		/// This number must stay equal to the one passed to ShowAbout in
		/// AboutBankstatementTypeEditor.
		/// </summary>
		public BankstatementExtraValues() : base(11) { }

		/// <summary>
		/// The cast throws InvalidCastException for any instance that is not a Bankstatement.
		/// </summary>
		protected override void KeepKey(object instance, string key) {
			((Bankstatement)instance).RuntimeLicense = key;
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
