using System;
using System.Text;

namespace App.Banking {
	/* The text of a certificate's encoding, read in the component's charset. */
	internal static class CertificateDecoder {
		/* Bytes to text in the charset (UTF-8 when none is set); no bytes give "". */
		public static string Decode(byte[] encoded, string charset) {
			if (encoded == null) return "";
			Encoding encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
			return encoding.GetString(encoded);
		}

	}
}
