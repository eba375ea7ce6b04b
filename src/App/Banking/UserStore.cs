using System;

namespace App.Banking {
	/*
	 * The account whose user stores the selector lists. Stores open under the account this process
	 * runs as, so only that account can be chosen; another user is refused.
	 */
	internal class UserStore {
		private string user = Environment.UserName;

		/* Chooses the account; the password is not needed for the process's own account. */
		public void SetUser(string user, string password) {
			string name = user ?? "";
			int slash = name.LastIndexOf('\\');
			if (slash >= 0) name = name.Substring(slash + 1);
			if (!CertificateConverter.SameSubject(name, Environment.UserName)) {
				throw new EngineException(282, "The stores of user '" + user + "' cannot be opened: this process runs as '" + Environment.UserName + "'.");
			}
			this.user = name;
		}

		/* Back to the process's own account. */
		public void ResetUser() {
			user = Environment.UserName;
		}
	}
}
