namespace nsoftware.InEBank {
using System;
using System.Runtime.InteropServices;
using App.Banking;
using System.ComponentModel;

	/// <summary>
	/// The client routing capabilities, in the order of the engine's client routing names.
	/// </summary>
	public enum FiprofileClientRoutings {
		/// <summary>
		/// The numbers follow declaration order from 0 to match the engine's names. Adding a name
		/// anywhere but the end renumbers the ones after it.
		/// </summary>
		crNone = 0,
		crService,
		crMsgSet
	}

  // ******************************************************************************
  // FiprofileExtraValues class
  // ******************************************************************************
	internal sealed class FiprofileExtraValues : ComponentLicenseProvider {
		/// <summary>
		/// This number must stay equal to the one passed to ShowAbout in AboutFiprofileTypeEditor.
		/// </summary>
		public FiprofileExtraValues() : base(43) { }

		/// <summary>
		/// The cast throws InvalidCastException for any instance that is not a Fiprofile.
		/// </summary>
		protected override void KeepKey(object instance, string key) {
			((Fiprofile)instance).RuntimeLicense = key;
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
