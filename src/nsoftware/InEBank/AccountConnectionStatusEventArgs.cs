namespace nsoftware.InEBank {
using System;
using System.ComponentModel;
using nsoftware.InEBank;
public class AccountConnectionStatusEventArgs : EventArgs {
  internal String Charset = null;
internal String _ConnectionEvent=null;
public AccountConnectionStatusEventArgs() {
}
public String ConnectionEvent {
get {
  return _ConnectionEvent;
  }
}
internal int _StatusCode=0;
public int StatusCode {
get {
  return _StatusCode;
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
