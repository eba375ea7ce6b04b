using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace App.Banking {
	/*
	 * Opens a certificate store (store types as CertificateHandle's: 0 user store, 1 system store,
	 * 2 PFX file) and enumerates its store names or its certificates through an ICertificateCallback.
	 */
	internal class CertificateSource {
		/* The standard store names, as a system lists them. */
		private static readonly string[] storeNames = { "My", "AddressBook", "AuthRoot", "CA", "Disallowed", "Root", "TrustedPeople", "TrustedPublisher" };

		private ICertificateCallback callback;
		private object owner;
		private int storeType;
		private byte[] store;
		private string storePassword = "";
		private X509Certificate2Collection certificates = new X509Certificate2Collection();

		public CertificateSource(ICertificateCallback callback, object owner) {
			this.callback = callback;
			this.owner = owner;
		}

		public int GetStoreType() { return storeType; }
		public void SetStoreType(int storeType) { this.storeType = storeType; }
		public byte[] GetStore() { return store; }
		public string GetStorePassword() { return storePassword; }
		public void SetStorePassword(string storePassword) { this.storePassword = storePassword ?? ""; }

		/* The certificates of a user (0) or system (1) store, opened with the flags given, or of a PFX file (2). */
		internal static X509Certificate2Collection Read(int storeType, string location, string password, OpenFlags flags) {
			X509Certificate2Collection found = new X509Certificate2Collection();
			if (storeType == 2) {
				found.Import(File.ReadAllBytes(location), password, X509KeyStorageFlags.Exportable);
				return found;
			}
			X509Store x509Store = new X509Store(location, storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
			x509Store.Open(flags);
			try {
				found.AddRange(x509Store.Certificates);
			} finally {
				x509Store.Close();
			}
			return found;
		}

		/* Opens the store and reads its certificates; a missing store or a wrong password throws. */
		public void OpenStore(byte[] store) {
			this.store = store;
			string location = CertificateConverter.BytesToText(store);
			X509Certificate2Collection found;
			try {
				if (storeType < 0 || storeType > 2) throw new EngineException(280, "Unknown certificate store type: " + storeType);
				found = Read(storeType, location, storePassword, OpenFlags.ReadOnly);
			} catch (EngineException) {
				throw;
			} catch (Exception ex) {
				certificates = new X509Certificate2Collection();
				throw new EngineException(280, "Cannot open certificate store '" + location + "': " + ex.Message, ex);
			}
			certificates = found;
		}

		/* The user's store names. */
		public void ListUserStores() { ListStores(); }
		/* The system's store names. */
		public void ListSystemStores() { ListStores(); }

		private void ListStores() {
			foreach (string name in storeNames) callback.OnStoreName(name);
		}

		/* Each certificate of the open store. */
		public void ListCertificates() {
			foreach (X509Certificate2 certificate in certificates) {
				callback.OnCertificate(certificate.RawData, certificate.Subject, certificate.Issuer, certificate.SerialNumber, certificate.HasPrivateKey);
			}
		}

		/* The pick: the source now stands where the picked certificate lives. */
		public void UsePicked(CertificateHandle picked) {
			if (picked == null) return;
			storeType = picked.GetStoreType();
			store = picked.GetStore();
			storePassword = picked.GetStorePassword();
		}
	}
}
