using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using App.Banking;
using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	/* A PFX file holding a certificate with its key, made with openssl. */
	public abstract class PfxFile : IDisposable {
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "inebank-cert-" + Guid.NewGuid().ToString("N"));
		public string Pfx { get { return Path.Combine(Dir, "cert.pfx"); } }

		protected PfxFile(string subject, string password) {
			Directory.CreateDirectory(Dir);
			// -nodes leaves k.pem unencrypted, so the pkcs12 step reads it without a pass phrase.
			// Two days is enough for one run.
			OpenSsl("req -x509 -newkey rsa:2048 -nodes -subj \"/" + subject + "\" -keyout k.pem -out c.pem -days 2");
			/* Mono reads PFX files of the older ciphers (3DES, SHA-1 MAC), not openssl 3's defaults. */
			OpenSsl("pkcs12 -export -in c.pem -inkey k.pem -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out cert.pfx -passout pass:" + password);
		}

		private void OpenSsl(string arguments) {
			ProcessStartInfo start = new ProcessStartInfo("openssl", arguments);
			start.WorkingDirectory = Dir;
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			using (Process process = Process.Start(start)) {
				// Standard error is read to its end before WaitForExit, so a full pipe cannot
				// leave openssl waiting.
				string errors = process.StandardError.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0) throw new InvalidOperationException("openssl " + arguments + ": " + errors);
			}
		}

		public void Dispose() {
			// A file still held open leaves the folder behind and does not fail the test run.
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}

	/* The client's certificate. */
	public class PfxFixture : PfxFile {
		public const string Password = "pfx-secret";
		public const string ClientSubject = "CN=InEBank Test Client";
		public PfxFixture() : base(ClientSubject, Password) { }
	}

	/* The selector with its private parts in reach, as a person's clicks would reach them. */
	internal class SelectorDriver {
		public readonly CertificateSelectorForm Form;
		public SelectorDriver(CertificateSelectorForm form) { Form = form; }

		public T Field<T>(string name) {
			// Reaches non-public instance fields by name. A renamed field makes GetField return
			// null, and the read throws.
			return (T)typeof(CertificateSelectorForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
		}

		public object Call(string name, params object[] args) {
			try {
				return typeof(CertificateSelectorForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, args);
			} catch (TargetInvocationException ex) {
				// Rethrows the form's own exception, so tests can assert on its type.
				throw ex.InnerException;
			}
		}

		/* Clicks the row of the given subject in the PFX list. */
		public void Choose(string subject) {
			ListView list = Field<ListView>("PfxCertificateList");
			// Selects only the matching row, then runs the click handler as a click on it would.
			foreach (ListViewItem item in list.Items) item.Selected = item.Text == subject;
			Call("OnCertificateClick", list, EventArgs.Empty);
		}
	}

	/* Shows the editor's dialog without blocking, lets the test act on it, then closes it with OK. */
	internal class EditorService : IServiceProvider, IWindowsFormsEditorService {
		private readonly Action<SelectorDriver> act;
		public EditorService(Action<SelectorDriver> act) { this.act = act; }
		public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
		public DialogResult ShowDialog(Form dialog) {
			// Show, not ShowDialog, keeps the test on this thread. DoEvents lets the form load and
			// fill its controls before act runs.
			dialog.Show();
			Application.DoEvents();
			act(new SelectorDriver((CertificateSelectorForm)dialog));
			dialog.Hide();
			// Always OK, so the editor returns whatever the form holds as chosen.
			return DialogResult.OK;
		}
		public void CloseDropDown() { }
		public void DropDownControl(Control control) { }
	}

	public class CertificateTests : IClassFixture<PfxFixture>, IClassFixture<ServerPfx> {
		private readonly PfxFixture pfx;
		private readonly ServerPfx serverPfx;
		public CertificateTests(PfxFixture pfx, ServerPfx serverPfx) { this.pfx = pfx; this.serverPfx = serverPfx; }

		[Fact]
		public void EditorListsThePfxCertificateReturnsItWhenChosenAndReopensOnIt() {
			string[] listed = null;
			/* No certificate yet: open the PFX file on its tab, as its Open button does, and pick the row. */
			object edited = new CertificateUITypeEditor().EditValue(null, new EditorService(driver => {
				driver.Field<TabControl>("MainTabControl").SelectedTab = driver.Field<TabPage>("PfxTab");
				driver.Field<TextBox>("PfxPathText").Text = pfx.Pfx;
				driver.Field<TextBox>("PfxPasswordText").Text = PfxFixture.Password;
				// Store type 2 is the PFX type these tests use throughout.
				driver.Call("OpenStore", 2, pfx.Pfx, PfxFixture.Password);
				driver.Call("ListCertificates", driver.Field<ListView>("PfxCertificateList"));
				ListView list = driver.Field<ListView>("PfxCertificateList");
				listed = new string[list.Items.Count];
				// Each row as "text / second column". For this self-signed certificate, both read
				// the client's subject.
				for (int i = 0; i < listed.Length; i++) listed[i] = list.Items[i].Text + " / " + list.Items[i].SubItems[1].Text;
				driver.Choose(PfxFixture.ClientSubject);
			}), null);

			Assert.Equal(new[] { PfxFixture.ClientSubject + " / " + PfxFixture.ClientSubject }, listed);
			Certificate chosen = Assert.IsType<Certificate>(edited);
			Assert.Equal(PfxFixture.ClientSubject, chosen.Subject);
			Assert.Equal(2, chosen.StoreType);
			Assert.Equal(pfx.Pfx, chosen.Store);
			Assert.Equal(PfxFixture.Password, chosen.StorePassword);
			Assert.True(chosen.Unwrap().GetCertificate().HasPrivateKey);
			Assert.Equal(Convert.ToBase64String(chosen.Unwrap().GetCertificate().RawData), chosen.Encoded);

			/* Editing it again reopens the PFX tab with it selected. */
			string tab = null;
			int selected = 0;
			Certificate again = (Certificate)new CertificateUITypeEditor().EditValue(null, new EditorService(driver => {
				tab = driver.Field<TabControl>("MainTabControl").SelectedTab.Name;
				selected = driver.Field<ListView>("PfxCertificateList").SelectedItems.Count;
			}), chosen);
			Assert.Equal("PfxTab", tab);
			Assert.Equal(1, selected);
			Assert.Equal(chosen.Encoded, again.Encoded);
		}

		[Fact]
		public void EditorReopensAUserStoreCertificateInItsOwnStore() {
			// Built from RawData, so only the public certificate, without its key, goes into the
			// user's CA store.
			X509Certificate2 added = new X509Certificate2(new X509Certificate2(pfx.Pfx, PfxFixture.Password).RawData);
			X509Store store = new X509Store("CA", StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadWrite);
			store.Add(added);
			try {
				Certificate saved = new Certificate(0, "CA", "", PfxFixture.ClientSubject);
				string shown = null;
				Certificate again = (Certificate)new CertificateUITypeEditor().EditValue(null, new EditorService(driver => {
					shown = (string)driver.Field<ComboBox>("UserStoreCombo").SelectedItem;
				}), saved);
				Assert.Equal("CA", shown);
				Assert.Equal("CA", again.Store);
				Assert.Equal(saved.Encoded, again.Encoded);
			} finally {
				store.Remove(added);
				store.Close();
			}
		}

		[Fact]
		public void AWrongPfxPasswordIsRefusedAndAskedForAgain() {
			// A wrong password fails in the constructor, before any certificate is chosen.
			Assert.Throws<InEBankException>(() => new Certificate(2, pfx.Pfx, "wrong", PfxFixture.ClientSubject));

			using (CertificateSelectorForm form = new CertificateSelectorForm()) {
				SelectorDriver driver = new SelectorDriver(form);
				form.Show();
				driver.Field<TextBox>("PfxPathText").Text = pfx.Pfx;
				driver.Field<TextBox>("PfxPasswordText").Text = "wrong";
				Assert.Throws<EngineException>(() => driver.Call("OpenStore", 2, pfx.Pfx, "wrong"));

				/* The prompt is answered twice: a wrong password keeps it open, the right one lists the file. */
				string[] answers = { "still wrong", PfxFixture.Password };
				int prompts = 0;
				// The prompt is modal, so a WinForms timer, running on the same message loop,
				// fills it in every 50 ms. prompts picks the next answer.
				Timer timer = new Timer();
				timer.Interval = 50;
				timer.Tick += (sender, e) => {
					foreach (Form open in Application.OpenForms) {
						// Visible skips a prompt already answered but not yet gone from OpenForms.
						if (open is PasswordPromptDialog && open.Visible) {
							foreach (Control control in open.Controls) {
								if (control is TextBox) control.Text = answers[prompts];
							}
							prompts++;
							// Setting DialogResult closes the modal prompt.
							open.DialogResult = DialogResult.OK;
							return;
						}
					}
				};
				timer.Start();
				driver.Call("PromptForPfxPassword");
				timer.Stop();

				Assert.Equal(2, prompts);
				Assert.Equal(PfxFixture.Password, driver.Field<TextBox>("PfxPasswordText").Text);
				Assert.Equal(PfxFixture.ClientSubject, driver.Field<ListView>("PfxCertificateList").Items[0].Text);
			}
		}
	
		[Fact]
		public void SSLCertFromAPfxFileIsSentOverHttpsToTheStandIn() {
			using (OfxServer.Server server = StandIn.Start(serverPfx.Pfx, ServerPfx.Password)) {
				Account account = StandIn.SignOn(new Account(), server.Url);
				account.SSLCert = new Certificate(2, pfx.Pfx, PfxFixture.Password, PfxFixture.ClientSubject);
				// The server's own certificate is given as accepted, so the exchange can go ahead
				// over TLS.
				account.SSLAcceptServerCert = new Certificate(2, serverPfx.Pfx, ServerPfx.Password, "*");
				List<string> status = new List<string>();
				account.OnSSLStatus += (sender, e) => status.Add(e.Message);
				try {
					account.GetInfo();
				} catch (InEBankException) when (account.OFXResponse.Length > 0) {
				}
				Assert.Contains("Sending client certificate: " + PfxFixture.ClientSubject, status);
				Assert.Contains("<OFX>", account.OFXResponse);
				Assert.Equal(ServerPfx.Subject, account.SSLServerCert.Subject);
			}
		}
	}
}
