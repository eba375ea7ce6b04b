using System.ComponentModel;

namespace nsoftware.InEBank {
  /// <summary>
  ///   The Certificate type: a certificate in a store (user or system), a PFX or PEM file, or
  ///   given by its encoding.
  /// </summary>
  /// <remarks>
  ///   StoreType is 0 for the user store, 1 for the system store, 2 for a PFX file, 6 for a PEM
  ///   file, 8 for a certificate file and 9 for certificate data. Subject "*" takes the store's first
  ///   certificate.
  /// </remarks>
  [Browsable(true)]
  [Category("Certificate")]
  [Description("The Certificate type.")]
  public class Certificate {
	private App.Banking.CertificateHandle objCertificate;

	/// <summary>
	/// Reads the certificate from its store at once: a missing store, a wrong password or an unknown
	/// subject throws InEBankException.
	/// </summary>
	public Certificate(int storeType, string store, string storePassword, string subject) {
	  try {
		objCertificate = new App.Banking.CertificateHandle(storeType, store, storePassword, subject);
	  } catch (App.Banking.EngineException ex) {
		throw new InEBankException(ex);
	  }
	}

	/// <summary>
	/// A certificate given by its encoding (DER, PEM, or base64 text).
	/// </summary>
	public Certificate(byte[] encoded) {
	  try {
		objCertificate = new App.Banking.CertificateHandle(encoded);
	  } catch (App.Banking.EngineException ex) {
		throw new InEBankException(ex);
	  }
	}

	/// <summary>
	/// Shares the engine's handle, not a copy.
	/// </summary>
	internal Certificate(App.Banking.CertificateHandle obj) {
	  objCertificate = obj;
	}

	internal App.Banking.CertificateHandle Unwrap() {
	  return objCertificate;
	}

	/// <summary>
	///   The certificate, base64-encoded; an empty string when there is none.
	/// </summary>
	[Description("The certificate (base64-encoded).")]
	public string Encoded {
	  get { return App.Banking.CertificateConverter.BytesToText(objCertificate.GetEncoded()); }
	}

	/// <summary>
	///   The subject of the certificate.
	/// </summary>
	[Description("The subject of the certificate.")]
	public string Subject {
	  get { return objCertificate.GetSubject(); }
	}

	/// <summary>
	///   The issuer of the certificate.
	/// </summary>
	[Description("The issuer of the certificate.")]
	public string Issuer {
	  get { return objCertificate.GetIssuer(); }
	}

	/// <summary>
	///   The type of the certificate's store.
	/// </summary>
	[Description("The type of the certificate's store.")]
	public int StoreType {
	  get { return objCertificate.GetStoreType(); }
	}

	/// <summary>
	///   The name of the certificate's store, or the path of its file.
	/// </summary>
	[Description("The name of the certificate's store, or the path of its file.")]
	public string Store {
	  get { return App.Banking.CertificateConverter.BytesToText(objCertificate.GetStore()); }
	}

	/// <summary>
	///   The password of the certificate's store.
	/// </summary>
	[Description("The password of the certificate's store.")]
	public string StorePassword {
	  get { return objCertificate.GetStorePassword(); }
	}

  }
}
