using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace App.Banking {
	/* The editor of a component's About property: it shows the About text in a modal dialog box. */
	public class ComponentTypeEditor : UITypeEditor {
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}

		/* Shows the About text (the property's value) and returns the value unchanged. The dialog
		   goes through the designer's IUIService when the host offers one. */
		protected object ShowAbout(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) {
			string text = value == null ? "" : value.ToString();
			string caption = "About";
			if (context != null && context.Instance != null) {
				caption = "About " + context.Instance.GetType().Name;
			}
			IUIService ui = provider == null ? null : (IUIService)provider.GetService(typeof(IUIService));
			if (ui != null) {
				ui.ShowMessage(text, caption);
			} else {
				MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return value;
		}
	}
}
