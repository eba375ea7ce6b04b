namespace App.Banking {
	/* What a CertificateSource reports while it enumerates. */
	internal interface ICertificateCallback {
		/* A certificate, with a status code and its index. */
		void OnCertificate(byte[] data, string subject, string issuer, string serialNumber, int code, int index);
		/* A certificate of the open store; hasPrivateKey tells whether its key is there too. */
		void OnCertificate(byte[] data, string subject, string issuer, string serialNumber, bool hasPrivateKey);
		/* A status text with its code and index. */
		void OnStatus(string text, int code, string description, int index);
		/* An error. */
		void OnError(int code, string description);
		/* The name of a store. */
		void OnStoreName(string storeName);
	}
}
