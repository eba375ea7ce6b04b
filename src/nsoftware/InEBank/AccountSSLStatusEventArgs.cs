/*
 * Carries one status message to handlers, read-only outside the assembly and filled through
 * _Message.
 */
namespace nsoftware.InEBank {
using System;
using nsoftware.InEBank;
public class AccountSSLStatusEventArgs : EventArgs {
  internal String Charset = null;
internal String _Message=null;
public AccountSSLStatusEventArgs() {
}
public String Message {
get {
  return _Message;
  }
}
}
}
