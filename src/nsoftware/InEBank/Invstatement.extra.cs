namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.ComponentModel;

  // ******************************************************************************
  // InvstatementExtraValues class
  // ******************************************************************************
	internal sealed class InvstatementExtraValues : ComponentLicenseProvider {
		/// <summary>
		/// Passes 36 to the base provider. The About editor below passes the same number, so change
		/// both together.
		/// </summary>
		public InvstatementExtraValues() : base(36) { }

		/// <summary>
		/// The key found by the base provider is copied onto RuntimeLicense. The instance must be
		/// an Invstatement, or this cast throws.
		/// </summary>
		protected override void KeepKey(object instance, string key) {
			((Invstatement)instance).RuntimeLicense = key;
		}
	}

  // ******************************************************************************
  // AboutInvstatementTypeEditor class
  // ******************************************************************************

[ComVisible(false)]
  public class AboutInvstatementTypeEditor: ComponentTypeEditor {
   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, 
    object value) { return base.ShowAbout(36, context, provider, value); } 
  } //end AboutInvstatementTypeEditor

} // end namespace
