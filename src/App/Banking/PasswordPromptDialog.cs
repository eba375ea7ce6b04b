using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Banking {
	/* Asks for a password (a PFX file's, when the one given does not open it). */
	internal class PasswordPromptDialog : Form {
		protected Label PromptLabel;
		protected TextBox PasswordText;
		protected Button OkBtn;
		protected Button CancelBtn;

		public PasswordPromptDialog() {
			PromptLabel = new Label();
			PasswordText = new TextBox();
			OkBtn = new Button();
			CancelBtn = new Button();
			SuspendLayout();
			PromptLabel.Location = new Point( 12, 12 );
			PromptLabel.Size = new Size( 276, 18 );
			PromptLabel.Text = "The password is wrong. Enter the password:";
			PasswordText.Location = new Point( 12, 34 );
			PasswordText.Size = new Size( 276, 20 );
			PasswordText.UseSystemPasswordChar = true;
			PasswordText.TabIndex = 0;
			OkBtn.DialogResult = DialogResult.OK;
			OkBtn.Location = new Point( 132, 64 );
			OkBtn.Size = new Size( 75, 23 );
			OkBtn.Text = "OK";
			OkBtn.TabIndex = 1;
			CancelBtn.DialogResult = DialogResult.Cancel;
			CancelBtn.Location = new Point( 213, 64 );
			CancelBtn.Size = new Size( 75, 23 );
			CancelBtn.Text = "Cancel";
			CancelBtn.TabIndex = 2;
			AcceptButton = OkBtn;
			CancelButton = CancelBtn;
			ClientSize = new Size( 300, 98 );
			Controls.Add( PromptLabel );
			Controls.Add( PasswordText );
			Controls.Add( OkBtn );
			Controls.Add( CancelBtn );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "PasswordPromptDialog";
			Text = "Password";
			ResumeLayout( false );
			PerformLayout();
		}

		/* The password entered. */
		public string i() {
			return PasswordText.Text;
		}
	}
}
