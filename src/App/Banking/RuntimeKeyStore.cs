using System;
using System.ComponentModel;
using System.Text;

namespace App.Banking {
	/* The runtime key store. It makes no key and accepts none: a key handed in is refused, and a
	   key asked for is not found. */
	internal static class RuntimeKeyStore {
		/* The key the store holds: none. */
		internal static string x = null;

		/* Checks a runtime key for a product; no key passes. */
		public static void Validate(int product, Type type, string key) {
			throw new nsoftware.InEBank.InEBankException("No licence is installed for " + (type != null ? type.Name : "this component") + ".");
		}

		public static void Activate(int product, Type type, string key) { Validate(product, type, key); }
		public static void j(int product, Type type, string key) { Validate(product, type, key); }
		public static void Verify(int product, Type type, string key) { Validate(product, type, key); }
		public static void Register(int product, Type type, string key) { Validate(product, type, key); }
		public static void RegisterKeyFromManaged(int product, Type type, string key) { Validate(product, type, key); }

		/* Reads the runtime key of a product: there is none. */
		public static string GetKey(int product, Type type, ref int code) {
			return null;
		}

		public static string GetLicense(int product, Type type, ref int code) { return GetKey(product, type, ref code); }
		public static string Load(int product, Type type, ref int code) { return GetKey(product, type, ref code); }
		public static string q(int product, Type type, ref int code) { return GetKey(product, type, ref code); }
		public static string Retrieve(int product, Type type, ref int code) { return GetKey(product, type, ref code); }
		public static string Decrypt(int product, Type type, ref int code) { return GetKey(product, type, ref code); }
		public static string ReadKey(int product, Type type, ref int code) { return GetKey(product, type, ref code); }
	}

	/* The licence provider of a component: at run time a key saved in the licence context is kept on the
	   component and handed on; otherwise the key store is asked (it finds none) and what it finds is saved.
	   An empty licence is returned rather than null, so this never makes validation fail by itself. */
	internal abstract class ComponentLicenseProvider : LicenseProvider {
		private int product;

		protected ComponentLicenseProvider(int product) {
			this.product = product;
		}

		/* Keeps a saved runtime key on the component as its RuntimeLicense. */
		protected abstract void KeepKey(object instance, string key);

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			if (null == context) return null;
			string rtk;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				rtk = null;
				try {
					rtk = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				} catch (UriFormatException) {
				}
				if (rtk != null) {
					KeepKey(instance, rtk);
					return new LicenseBlob(Encoding.Default.GetBytes(rtk + ((char)0)));
				}
			}
			rtk = null;
			int fr = 0;
			try {
				rtk = RuntimeKeyStore.GetKey(product, type, ref fr);
			} catch (System.Exception) {
			}
			if (rtk != null) {
				context.SetSavedLicenseKey(type, rtk);
			}
			return new LicenseBlob(null);
		}
	}

	/* A licence holding the bytes of a key (none when null). */
	internal sealed class LicenseBlob : License {
		private byte[] key;

		public LicenseBlob(byte[] key) {
			this.key = key;
		}

		public override string LicenseKey {
			get { return key == null ? null : Encoding.Default.GetString(key).TrimEnd('\0'); }
		}

		public override void Dispose() {
			key = null;
		}
	}

	/* The licence given for a component instance; it holds no key. */
	internal sealed class LL : License {
		private object instance;

		public LL(object instance) {
			this.instance = instance;
		}

		public override string LicenseKey {
			get { return null; }
		}

		public override void Dispose() {
			instance = null;
		}
	}

	/* The licence context a component validates in at run time; it holds no saved keys. */
	internal sealed class RuntimeLicenseContext : LicenseContext {
	}
}
