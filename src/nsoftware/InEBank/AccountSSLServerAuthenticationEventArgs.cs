/*
 * Carries a server certificate's details to an event handler, which can set Accept; the other
 * values are read-only to handlers and are filled through internal fields.
 */
namespace nsoftware.InEBank {
using System;
using App.Banking;
using nsoftware.InEBank;
public class AccountSSLServerAuthenticationEventArgs : EventArgs {
  internal String Charset = null;
public AccountSSLServerAuthenticationEventArgs() {
}
internal byte[] _CertEncodedB=null;
public byte[] CertEncodedB {
get {
  return _CertEncodedB;
  }
}
/// <summary>
/// Decoded on every read from the raw bytes and Charset through CertificateDecoder, so no decoded
/// copy is stored.
/// </summary>
public String CertEncoded {
  get {
byte[] encoded;
String charset;
String text;

  encoded=CertEncodedB;
  charset=Charset;
  text=App.Banking.CertificateDecoder.Decode(encoded, charset);
  return text;
  }
}
internal String _CertSubject=null;
public String CertSubject {
get {
  return _CertSubject;
  }
}
internal String _CertIssuer=null;
public String CertIssuer {
get {
  return _CertIssuer;
  }
}
internal String _Status=null;
public String Status {
get {
  return _Status;
  }
}
internal bool _Accept=false;
public bool Accept {
get {
  return _Accept;
  }
set {
  _Accept = value;
  }
}
}
}
