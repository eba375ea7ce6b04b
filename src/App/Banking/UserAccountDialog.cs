using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace App.Banking {
	/* Asks for the user account (name and password) whose stores the selector lists. */
	internal class UserAccountDialog : PromptDialog {
		protected Label UserLabel;
		protected TextBox UserText;
		protected Label PasswordLabel;
		protected TextBox PasswordText;
		private ResourceManager resources;

		public UserAccountDialog() {
			UserLabel = new Label();
			UserText = new TextBox();
			PasswordLabel = new Label();
			PasswordText = new TextBox();
			SuspendLayout();
			UserLabel.Location = new Point( 12, 15 );
			UserLabel.Size = new Size( 80, 18 );
			UserLabel.Text = "User:";
			UserText.Location = new Point( 96, 12 );
			UserText.Size = new Size( 192, 20 );
			UserText.TabIndex = 0;
			PasswordLabel.Location = new Point( 12, 41 );
			PasswordLabel.Size = new Size( 80, 18 );
			PasswordLabel.Text = "Password:";
			PasswordText.Location = new Point( 96, 38 );
			PasswordText.Size = new Size( 192, 20 );
			PasswordText.UseSystemPasswordChar = true;
			PasswordText.TabIndex = 1;
			Controls.Add( UserLabel );
			Controls.Add( UserText );
			Controls.Add( PasswordLabel );
			Controls.Add( PasswordText );
			AddButtons( 68, 2, "UserAccountDialog", "User Account" );
			ResumeLayout( false );
			PerformLayout();
		}

		/* The selector's resources, kept with the dialog. */
		public void SetResources( ResourceManager resources ) {
			this.resources = resources;
		}

		/* The user entered. */
		public string GetUser() {
			return UserText.Text;
		}

		/* The password entered. */
		public string GetPassword() {
			return PasswordText.Text;
		}
	}
}
