/*
 * Two event argument classes, one for connection status and one for errors, shaped like Account's.
 * Their public properties are read-only, and the internal backing fields and Charset are filled by
 * code in this assembly before the event is raised.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace nsoftware.InEBank {
public class BankstatementConnectionStatusEventArgs : EventArgs {
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }
  internal string _ConnectionEvent = null;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal int _StatusCode = 0;
  public string Description {
    get { return _Description; }
  }
  internal string _Description = null;
  internal string Charset = null;
}

public class BankstatementErrorEventArgs : EventArgs {
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  internal int _ErrorCode = 0;
  public string Description {
    get { return _Description; }
  }
  internal string _Description = null;
  internal string Charset = null;
}

}
