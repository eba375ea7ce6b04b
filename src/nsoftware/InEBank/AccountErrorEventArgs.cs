namespace nsoftware.InEBank {
using System;
using System.ComponentModel;
using nsoftware.InEBank;
public class AccountErrorEventArgs : EventArgs {
  internal String Charset = null;
internal int _ErrorCode=0;
public AccountErrorEventArgs() {
}
public int ErrorCode {
get {
  return _ErrorCode;
  }
}
internal String _Description=null;
public String Description {
get {
  return _Description;
  }
}
}
}
