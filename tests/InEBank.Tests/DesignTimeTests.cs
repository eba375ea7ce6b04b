using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	public class DesignTimeTests {
		/* A designer's UI service that keeps the message it is asked to show. */
		private class DesignerUI : IUIService, IServiceProvider {
			public string Shown, Caption;
			public object GetService(Type type) { return type == typeof(IUIService) ? this : null; }
			public void ShowMessage(string message, string caption) { Shown = message; Caption = caption; }
			public void ShowMessage(string message) { ShowMessage(message, null); }
			public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { ShowMessage(message, caption); return DialogResult.OK; }
			public bool CanShowComponentEditor(object component) { return false; }
			public IWin32Window GetDialogOwnerWindow() { return null; }
			public void SetUIDirty() { }
			public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
			public DialogResult ShowDialog(Form form) { return DialogResult.Cancel; }
			public void ShowError(string message) { }
			public void ShowError(Exception ex) { }
			public void ShowError(Exception ex, string message) { }
			public bool ShowToolWindow(Guid toolWindow) { return false; }
			public IDictionary Styles { get { return new Hashtable(); } }
		}

		private class Context : ITypeDescriptorContext {
			private readonly object instance;
			public Context(object instance) { this.instance = instance; }
			public IContainer Container { get { return null; } }
			public object Instance { get { return instance; } }
			public PropertyDescriptor PropertyDescriptor { get { return null; } }
			public object GetService(Type type) { return null; }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
		}

		[Fact]
		public void TheAboutEditorShowsTheComponentsAboutText() {
			Bankstatement component = new Bankstatement();
			UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetProperties(component)["About"].GetEditor(typeof(UITypeEditor));
			DesignerUI ui = new DesignerUI();
			Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(new Context(component)));
			Assert.Equal(component.About, editor.EditValue(new Context(component), ui, component.About));
			Assert.Equal(component.About, ui.Shown);
			Assert.Equal("About Bankstatement", ui.Caption);
		}

		[Fact]
		public void APropertyGridExpandsTheFirewallIntoItsFields() {
			Firewall firewall = new Firewall("1", "127.0.0.1", 8080, "user", "secret");
			TypeConverter converter = TypeDescriptor.GetConverter(firewall);
			Assert.IsType<FirewallFieldConverter>(converter);
			Assert.True(converter.GetPropertiesSupported());
			PropertyDescriptorCollection fields = converter.GetProperties(firewall);
			Assert.Equal("127.0.0.1", fields["FirewallHost"].GetValue(firewall));
			Assert.Equal(8080, fields["FirewallPort"].GetValue(firewall));
			fields["FirewallType"].SetValue(firewall, "2");
			Assert.Equal("2", firewall.FirewallType);
		}
	}
}
