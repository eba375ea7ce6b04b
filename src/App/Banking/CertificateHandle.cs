using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace App.Banking {
	/*
	 * The engine's certificate: where it lives (store type, store, store password), which one it is
	 * (subject, "*" for the first), and what was read from there (encoding, issuer, expiry).
	 * Store types: 0 user store, 1 system store, 2 PFX file, 6 PEM file, 8 certificate file,
	 * 9 certificate data, 10 SSH public key data, 13 SSH public key file, 14 PPK file.
	 * For 0 and 1 the store is the store's name; for 2, 6, 8, 13 and 14 the file's path; for 9 and
	 * 10 the data itself. Building a handle reads its source, so a bad path or password throws.
	 */
	internal class CertificateHandle {
		private int storeType;
		private byte[] store;
		private string storePassword;
		private string subject;
		private string issuer = "";
		private string expires = "";
		private string privateKey = "";
		private byte[] encoded = new byte[0];
		private X509Certificate2 certificate;

		public CertificateHandle(int storeType, string store, string storePassword, string subject) : this(storeType, CertificateConverter.TextToBytes(store), storePassword, subject) { }

		public CertificateHandle(int storeType, byte[] store, string storePassword, string subject) {
			this.storeType = storeType;
			this.store = store ?? new byte[0];
			this.storePassword = storePassword ?? "";
			this.subject = subject ?? "";
			Load();
		}

		/* A certificate file (DER or PEM). */
		public CertificateHandle(string path) : this(8, path, "", "*") { }

		/* An encoded certificate (DER, PEM, or base64 text). */
		public CertificateHandle(byte[] data) : this(9, data, "", "*") { }

		public int GetStoreType() { return storeType; }
		public byte[] GetStore() { return store; }
		public string GetStorePassword() { return storePassword; }
		public string GetSubject() { return subject; }
		public string GetIssuer() { return issuer; }
		/* The expiry, as "dd-MMM-yyyy HH:mm:ss". */
		public string GetExpiry() { return expires; }
		/* The encoded certificate as base64 text, or an SSH key's text. */
		public byte[] GetEncoded() { return encoded; }
		/* The PEM-encoded private key a PEM or PPK file holds, else "". */
		public string GetPrivateKey() { return privateKey; }

		/* The certificate this handle denotes, with its private key where the source holds one. */
		internal X509Certificate2 GetCertificate() {
			if (certificate == null) throw new EngineException(280, "No X.509 certificate in this store type: " + storeType);
			return certificate;
		}

		private void Load() {
			string location = CertificateConverter.BytesToText(store);
			try {
				switch (storeType) {
				case 0:
				case 1:
				case 2:
					Use(Find(CertificateSource.Read(storeType, location, storePassword, OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly)));
					break;
				case 6:
					string pem = File.ReadAllText(location);
					privateKey = PemBlock(pem, "PRIVATE KEY");
					string cert = PemBlock(pem, "CERTIFICATE");
					if (cert.Length > 0) Use(new X509Certificate2(Encoding.ASCII.GetBytes(cert)));
					else if (privateKey.Length == 0) throw new EngineException(280, "No certificate or key in " + location);
					break;
				case 8:
					Use(new X509Certificate2(ToDer(File.ReadAllBytes(location))));
					break;
				case 9:
					Use(new X509Certificate2(ToDer(store)));
					break;
				case 10:
					encoded = store;
					break;
				case 13:
					encoded = File.ReadAllBytes(location);
					break;
				case 14:
					privateKey = File.ReadAllText(location);
					break;
				default:
					throw new EngineException(280, "Unknown certificate store type: " + storeType);
				}
			} catch (EngineException) {
				throw;
			} catch (Exception ex) {
				throw new EngineException(280, "Cannot open certificate store '" + location + "': " + ex.Message, ex);
			}
		}

		/* The certificate of the given subject in a collection, or the first for "*". */
		private X509Certificate2 Find(X509Certificate2Collection certificates) {
			foreach (X509Certificate2 candidate in certificates) {
				if (subject == "*" || CertificateConverter.SameSubject(subject, candidate.Subject)) return candidate;
			}
			throw new EngineException(281, "Certificate not found: " + subject);
		}

		private void Use(X509Certificate2 found) {
			certificate = found;
			if (subject == "*") subject = found.Subject;
			issuer = found.Issuer;
			expires = found.NotAfter.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
			encoded = Encoding.ASCII.GetBytes(Convert.ToBase64String(found.RawData));
		}

		/* The first "-----BEGIN ...<kind>-----" block of a PEM text, armour included, or "". */
		private static string PemBlock(string pem, string kind) {
			int start = pem.IndexOf("-----BEGIN ");
			while (start >= 0) {
				int close = pem.IndexOf("-----", start + 11);
				if (close < 0) break;
				string label = pem.Substring(start + 11, close - start - 11);
				string end = "-----END " + label + "-----";
				int stop = pem.IndexOf(end, close);
				if (stop < 0) break;
				if (label.EndsWith(kind)) return pem.Substring(start, stop + end.Length - start);
				start = pem.IndexOf("-----BEGIN ", stop);
			}
			return "";
		}

		/* PEM or base64 text to DER; other bytes are taken as DER. */
		private static byte[] ToDer(byte[] data) {
			string text;
			try {
				text = new UTF8Encoding(false, true).GetString(data).Trim();
			} catch (ArgumentException) {
				return data;
			}
			string block = PemBlock(text, "CERTIFICATE");
			if (block.Length > 0) {
				int body = block.IndexOf("-----", 11) + 5;
				text = block.Substring(body, block.LastIndexOf("-----END") - body);
			}
			try {
				return Convert.FromBase64String(text);
			} catch (FormatException) {
				return data;
			}
		}
	}
}
