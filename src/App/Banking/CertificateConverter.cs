using System;
using System.Text;

namespace App.Banking {
	/* Text and bytes of certificate fields: store names, paths, encodings and subjects. */
	internal static class CertificateConverter {
		/* Bytes to text (UTF-8); null gives "". */
		public static string BytesToText(byte[] data) {
			if (data == null) return "";
			return Encoding.UTF8.GetString(data);
		}

		/* Text to bytes (UTF-8); null gives none. */
		public static byte[] TextToBytes(string text) {
			if (text == null) return null;
			return Encoding.UTF8.GetBytes(text);
		}

		/* Two subjects name the same certificate: equal, case aside. */
		public static bool SameSubject(string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}
}
