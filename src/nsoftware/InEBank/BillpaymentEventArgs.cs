using System;

namespace nsoftware.InEBank {
/// <summary>
/// All fields stay at their initial null or 0 until the dispatcher fills them; handlers can only
/// read.
/// </summary>
public class BillpaymentConnectionStatusEventArgs : EventArgs {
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
  /// <summary>
  /// Internal only; not exposed to handlers.
  /// </summary>
  internal string Charset = null;
}

/// <summary>
/// ErrorCode is 0 and Description null until the dispatcher fills them.
/// </summary>
public class BillpaymentErrorEventArgs : EventArgs {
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

/// <summary>
/// Status messages about the secure connection, given read-only to handlers.
/// </summary>
public class BillpaymentSSLStatusEventArgs : EventArgs {
  public string Message {
    get { return _Message; }
  }
  internal string _Message = null;
  internal string Charset = null;
}

/// <summary>
/// One record of a payee sync answer, as the engine read it; handlers can only read.
/// </summary>
public class BillpaymentSyncPayeesEventArgs : EventArgs {
  public string PayeeAggregate {
    get { return _PayeeAggregate; }
  }
  internal string _PayeeAggregate = null;
  public string PayeeTxType {
    get { return _PayeeTxType; }
  }
  internal string _PayeeTxType = null;
  public string PayeeId {
    get { return _PayeeId; }
  }
  internal string _PayeeId = null;
  public string PayeeIdScope {
    get { return _PayeeIdScope; }
  }
  internal string _PayeeIdScope = null;
  public string PayeeListId {
    get { return _PayeeListId; }
  }
  internal string _PayeeListId = null;
  public string PayeeAccount {
    get { return _PayeeAccount; }
  }
  internal string _PayeeAccount = null;
  public string PayeeName {
    get { return _PayeeName; }
  }
  internal string _PayeeName = null;
  public string PayeeAddr1 {
    get { return _PayeeAddr1; }
  }
  internal string _PayeeAddr1 = null;
  public string PayeeAddr2 {
    get { return _PayeeAddr2; }
  }
  internal string _PayeeAddr2 = null;
  public string PayeeAddr3 {
    get { return _PayeeAddr3; }
  }
  internal string _PayeeAddr3 = null;
  public string PayeeCity {
    get { return _PayeeCity; }
  }
  internal string _PayeeCity = null;
  public string PayeeState {
    get { return _PayeeState; }
  }
  internal string _PayeeState = null;
  public string PayeePostalCode {
    get { return _PayeePostalCode; }
  }
  internal string _PayeePostalCode = null;
  public string PayeeCountry {
    get { return _PayeeCountry; }
  }
  internal string _PayeeCountry = null;
  public string PayeePhone {
    get { return _PayeePhone; }
  }
  internal string _PayeePhone = null;
  internal string Charset = null;
}

/// <summary>
/// One record of a payment sync answer, as the engine read it; handlers can only read.
/// </summary>
public class BillpaymentSyncPaymentsEventArgs : EventArgs {
  public string PaymentAggregate {
    get { return _PaymentAggregate; }
  }
  internal string _PaymentAggregate = null;
  public string PaymentTxType {
    get { return _PaymentTxType; }
  }
  internal string _PaymentTxType = null;
  public string PaymentId {
    get { return _PaymentId; }
  }
  internal string _PaymentId = null;
  public string PayeeId {
    get { return _PayeeId; }
  }
  internal string _PayeeId = null;
  public string PayeeListId {
    get { return _PayeeListId; }
  }
  internal string _PayeeListId = null;
  public string PayeeAccount {
    get { return _PayeeAccount; }
  }
  internal string _PayeeAccount = null;
  public string PayeeAggregate {
    get { return _PayeeAggregate; }
  }
  internal string _PayeeAggregate = null;
  public string PaymentAmount {
    get { return _PaymentAmount; }
  }
  internal string _PaymentAmount = null;
  public string FromAccountId {
    get { return _FromAccountId; }
  }
  internal string _FromAccountId = null;
  public string PaymentStatus {
    get { return _PaymentStatus; }
  }
  internal string _PaymentStatus = null;
  public string PaymentDate {
    get { return _PaymentDate; }
  }
  internal string _PaymentDate = null;
  internal string Charset = null;
}

}
