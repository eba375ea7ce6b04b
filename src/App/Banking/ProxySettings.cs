namespace App.Banking {
	/* The HTTP proxy a connection sends through: its server and port, and the user and password
	   it asks for. An empty server means no proxy. */
	internal interface IProxySettings {
		string GetServer();
		void SetServer(string value);
		int GetPort();
		void SetPort(int value);
		string GetUser();
		void SetUser(string value);
		string GetPassword();
		void SetPassword(string value);
	}

	internal class ProxySettings : IProxySettings {
		private string server = "";
		private int port = 80;
		private string user = "";
		private string password = "";

		public string GetServer() { return server; }
		public void SetServer(string value) { server = value ?? ""; }
		public int GetPort() { return port; }
		public void SetPort(int value) { port = value; }
		public string GetUser() { return user; }
		public void SetUser(string value) { user = value ?? ""; }
		public string GetPassword() { return password; }
		public void SetPassword(string value) { password = value ?? ""; }
	}
}
