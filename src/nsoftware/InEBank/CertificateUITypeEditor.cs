using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace nsoftware.InEBank {
  /// <summary>
  ///   The editor of the SSLCert and SSLAcceptServerCert properties: opens the certificate selector
  ///   on the current certificate and returns the one chosen.
  /// </summary>
  public class CertificateUITypeEditor : UITypeEditor {
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
	  return UITypeEditorEditStyle.Modal;
	}

	/// <summary>
	/// OK returns the chosen certificate (null when the selection was cleared); Cancel keeps the value.
	/// </summary>
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
	  IWindowsFormsEditorService service = null;
	  if (provider != null) service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
	  using (SelectorForm form = new SelectorForm()) {
		form.ShowCurrent((value as Certificate) == null ? null : ((Certificate)value).Unwrap());
		DialogResult result = (service != null) ? service.ShowDialog(form) : form.ShowDialog();
		if (result != DialogResult.OK) return value;
		App.Banking.CertificateHandle chosen = form.Chosen();
		return (chosen == null) ? null : new Certificate(chosen);
	  }
	}

	/* The selector, with its selection in reach. */
	private class SelectorForm : App.Banking.CertificateSelectorForm {
	  internal void ShowCurrent(App.Banking.CertificateHandle current) {
		ShowEntry(current);
	  }

	  internal App.Banking.CertificateHandle Chosen() {
		return GetSelectedEntry();
	  }
	}
  }
}
