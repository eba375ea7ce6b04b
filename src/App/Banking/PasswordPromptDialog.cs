using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Banking {
	/* A small modal dialog of the selector: its fields, with OK and Cancel below them. */
	internal class PromptDialog : Form {
		protected Button OkBtn = new Button();
		protected Button CancelBtn = new Button();

		/* Adds OK and Cancel at top (after the fields' tab indexes) and sets the dialog's frame. */
		protected void AddButtons( int top, int tabIndex, string name, string text ) {
			OkBtn.DialogResult = DialogResult.OK;
			OkBtn.Location = new Point( 132, top );
			OkBtn.Size = new Size( 75, 23 );
			OkBtn.Text = "OK";
			OkBtn.TabIndex = tabIndex;
			CancelBtn.DialogResult = DialogResult.Cancel;
			CancelBtn.Location = new Point( 213, top );
			CancelBtn.Size = new Size( 75, 23 );
			CancelBtn.Text = "Cancel";
			CancelBtn.TabIndex = tabIndex + 1;
			AcceptButton = OkBtn;
			CancelButton = CancelBtn;
			ClientSize = new Size( 300, top + 34 );
			Controls.Add( OkBtn );
			Controls.Add( CancelBtn );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = name;
			Text = text;
		}
	}

	/* Asks for a password (a PFX file's, when the one given does not open it). */
	internal class PasswordPromptDialog : PromptDialog {
		protected Label PromptLabel;
		protected TextBox PasswordText;

		public PasswordPromptDialog() {
			PromptLabel = new Label();
			PasswordText = new TextBox();
			SuspendLayout();
			PromptLabel.Location = new Point( 12, 12 );
			PromptLabel.Size = new Size( 276, 18 );
			PromptLabel.Text = "The password is wrong. Enter the password:";
			PasswordText.Location = new Point( 12, 34 );
			PasswordText.Size = new Size( 276, 20 );
			PasswordText.UseSystemPasswordChar = true;
			PasswordText.TabIndex = 0;
			Controls.Add( PromptLabel );
			Controls.Add( PasswordText );
			AddButtons( 64, 1, "PasswordPromptDialog", "Password" );
			ResumeLayout( false );
			PerformLayout();
		}

		/* The password entered. */
		public string GetPassword() {
			return PasswordText.Text;
		}
	}
}
