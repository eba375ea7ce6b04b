namespace App.Banking {
	/* What a CertificateSource reports while it enumerates. */
	internal interface ICertificateCallback {
		/* A certificate, with a status code and its index. */
		void s(byte[] data, string subject, string issuer, string serialNumber, int code, int index);
		/* A certificate of the open store; hasPrivateKey tells whether its key is there too. */
		void s(byte[] data, string subject, string issuer, string serialNumber, bool hasPrivateKey);
		/* A status text with its code and index. */
		void s(string text, int code, string description, int index);
		/* An error. */
		void s(int code, string description);
		/* The name of a store. */
		void s(string storeName);
	}
}
