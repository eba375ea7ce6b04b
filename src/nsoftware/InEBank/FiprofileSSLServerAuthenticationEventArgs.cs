using System;
using App.Banking;
namespace nsoftware.InEBank{
	/// <summary>
	/// Handlers set Accept to true to accept the server; it starts false, so the server stays
	/// rejected unless a handler accepts it.
	/// </summary>
	public class FiprofileSSLServerAuthenticationEventArgs : EventArgs{

		internal string Charset = null;

		public byte[] CertEncodedB {
			get {
				return _CertEncodedB;
			}
		}
		internal byte[] _CertEncodedB = null;


		public string CertEncoded {
			// Decodes the raw bytes on every read using Charset, so a null CertEncodedB reaches
			// the decoder as null.
			get { return CertificateDecoder.Decode(CertEncodedB, Charset); }
		}

		public string CertSubject {
			get {
				return _CertSubject;
			}
		}
		internal string _CertSubject = null;


		public string CertIssuer {
			get {
				return _CertIssuer;
			}
		}
		internal string _CertIssuer = null;


		public string Status {
			get {
				return _Status;
			}
		}
		internal string _Status = null;


		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
		internal bool _Accept = false;

	}
}
