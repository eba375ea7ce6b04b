/*
 * Provides the license provider named on Ccstatement's LicenseProvider attribute, which the
 * constructor's LicenseManager.Validate calls consult, and the About property's editor, which
 * passes 12 to ShowAbout, the same number Ccstatement gives RuntimeKeyStore.
 */
namespace nsoftware.InEBank {
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using nsoftware.InEBank;
	using App.Banking;

	#pragma warning disable CS1591

	#region CcstatementExtraValues
	public class CcstatementExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context,Type type,object instance,bool allowExceptions) {
			// Returns null only when no instance is given and RuntimeKeyStore.x is non-null with
			// length above zero; any instance, or a null or empty x, yields a new LL.
			return instance == null && !(RuntimeKeyStore.x == null || RuntimeKeyStore.x.Length <= 0) ? null : new LL(instance);
		}
	}
	#endregion

	#region AboutCcstatementTypeEditor
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCcstatementTypeEditor : ComponentTypeEditor {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return ShowAbout(12, context, provider, value);
		}
	}
	#endregion
}
