/*
 * Carries the server certificate and status during server authentication for a batch operation.
 * The handler decides whether to accept the certificate.
 */
namespace nsoftware.InEBank {
  using System;
  using App.Banking;

  public class OfxbatchSSLServerAuthenticationEventArgs: EventArgs {

 internal string Charset = null; 

 public byte[] CertEncodedB {get { return _CertEncodedB; } } 
   internal byte[] _CertEncodedB = null;
 /// <summary>
 /// The raw certificate bytes are decoded with Charset on each read.
 /// </summary>
 public string CertEncoded {get { return CertificateDecoder.Decode(CertEncodedB, Charset); } } 
 public string CertSubject {get { return _CertSubject; } } 
   internal string _CertSubject = null;
 public string CertIssuer {get { return _CertIssuer; } } 
   internal string _CertIssuer = null;
 public string Status {get { return _Status; } } 
   internal string _Status = null;
 /// <summary>
 /// This is the only settable member. It starts as false unless internal code sets it.
 /// </summary>
 public bool Accept {
  set { _Accept = value; }
  get { return _Accept; }
 }
   internal bool _Accept = false;

   // end of class OfxbatchSSLServerAuthenticationEventArgs
   }
}
