using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using nsoftware.InEBank;

using App.Banking;
namespace nsoftware.InEBank{
	/// <summary>
	/// Accept is the only writable member. The Fire method copies it back to the engine after the
	/// handler returns.
	/// </summary>
	public class BanktransferSSLServerAuthenticationEventArgs : System.EventArgs {
		
		
		public BanktransferSSLServerAuthenticationEventArgs() {}

		public BanktransferSSLServerAuthenticationEventArgs(
			byte[] certEncoded,
			string certSubject,
			string certIssuer,
			string status,
			bool accept)
		{
			this._CertEncodedB = certEncoded;
			this._CertSubject = certSubject;
			this._CertIssuer = certIssuer;
			this._Status = status;
			this._Accept = accept;
		}
		

		public byte[] _CertEncodedB;
		/// <summary> The encoded certificate purportedly belonging to the server.</summary>
		public byte[] CertEncodedB {
			// Returns a copy so handlers cannot change the bytes the engine holds; no bytes give null.
			get { return _CertEncodedB == null ? null : (byte[])_CertEncodedB.Clone(); }
		}
		
		public string CertEncoded { 
			get {
				// If Charset is set, the bytes are decoded with that encoding; otherwise they are
				// Base64. A null byte array gives null.
				return (_CertEncodedB != null) ? Charset != null ? System.Text.Encoding.GetEncoding(Charset).GetString(_CertEncodedB) : System.Convert.ToBase64String(_CertEncodedB) : null;
			}
		}


		public string _CertSubject;
		/// <summary> The subject of the server's certificate.</summary>
		public string CertSubject {
			get { return _CertSubject; }
		}

		public string _CertIssuer;
		/// <summary> The issuer of the server's certificate.</summary>
		public string CertIssuer {
			get { return _CertIssuer; }
		}

		public string _Status;
		/// <summary> Contains information about the status of the certificate, whether it
		/// is valid or not.</summary>
		public string Status {
			get { return _Status; }
		}

		/// <summary>
		/// Starts with the value supplied by the engine, and the handler's final value is written
		/// back.
		/// </summary>
		public bool _Accept;
		/// <summary> Indicates whether or not the certificate is to be accepted. Set this
		/// parameter to true to accept the certificate or false to
		/// reject it. The connection to the server is made only if the certificate
		/// is accepted. The default value is false, so the event must
		/// be handled in order to accept the certificate.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		public string Charset;
	}
}
