/*
 * Describes one bank transfer as text fields for two accounts, an amount, dates and server
 * identifiers, plus two integer account-type codes. It is filled either through its constructors
 * and setters or by ReadTransfer, which walks a parsed response with an OfxReader, records whether
 * the transfer was added, modified or cancelled, and keeps the given connection for later date
 * formatting. The date-text getters return empty text until ReadTransfer has stored that
 * connection.
 */
namespace App.Banking {
using System;
internal sealed class TransferRequest : OfxFieldHelpers, System.ICloneable {
  /// <summary>
  /// Maps exact account-type texts to codes 0 through 4, the range the type setters accept; any
  /// other text, including an empty one, returns 0, the same code as CHECKING.
  /// </summary>
  public static int ParseAccountType(string value) {
TextBuffer text;
bool notMatched;
text=new TextBuffer();
text.SetText(value);
notMatched=!text.EqualsExact("CHECKING");
if(!(notMatched)){
  return 0;
  }
notMatched=!text.EqualsExact("SAVINGS");
if(!(notMatched)){
  return 1;
  }
notMatched=!text.EqualsExact("MONEYMRKT");
if(!(notMatched)){
  return 2;
  }
notMatched=!text.EqualsExact("CREDITLINE");
if(!(notMatched)){
  return 3;
  }
notMatched=!text.EqualsExact("CREDITCARD");
if(!(notMatched)){
  return 4;
  }
  return 0;
}
/// <summary>
/// Only this constructor sets destinationAccountType to 1; the other constructors leave it at 0
/// unless they pass a value.
/// </summary>
public TransferRequest() {
transactionId.Clear();
amount.Clear();
currency.Clear();
sourceBankId.Clear();
sourceBranchId.Clear();
sourceAccountId.Clear();
sourceAccountKey.Clear();

originAccountType=0;
originBankId.Clear();
originBranchId.Clear();
originAccountId.Clear();
originAccountKey.Clear();

destinationAccountType=1;
serverTransactionId.Clear();
transferProcessCode.Clear();
dueDate.Clear();
dueDateBuffer.Clear();
postedDate.Clear();
postedDateBuffer.Clear();
transferDate.Clear();
transferDateBuffer.Clear();
processDate.Clear();
processDateBuffer.Clear();
actionCode.Clear();
}
/// <summary>
/// The owner is stored before anything is read because the due date is formatted through it during
/// the walk, so owner must not be null for an add or modify response.
/// </summary>
public void ReadTransfer(OfxReader reader, OfxConnection owner) {
bool notFound;
connection=owner;
// The transaction id is taken from the reader's current markup before the reader moves.
transactionId.SetText(reader.GetMarkup());
notFound=!reader.HasElement("INTRARS") && !reader.HasElement("INTRAMODRS") && !reader.HasElement("INTERRS") && !reader.HasElement("INTERMODRS");
if(!(notFound)){
  // Add responses set actionCode to ADDED and modify responses set it to MODIFIED; both then share
  // the same field reads.
  notFound=!reader.HasElement("INTRARS") && !reader.HasElement("INTERRS");
  if(!(notFound)){
    notFound=!reader.HasElement("INTRARS");
    if(!(notFound)){
      reader.MoveTo("INTRARS");
      }
    else {
      reader.MoveTo("INTERRS");
      }
    actionCode.SetText("ADDED");
    }
  else {
    notFound=!reader.HasElement("INTRAMODRS");
    if(!(notFound)){
      reader.MoveTo("INTRAMODRS");
      }
    else {
      reader.MoveTo("INTERMODRS");
      }
    actionCode.SetText("MODIFIED");
    }
  OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", serverTransactionId);
  OfxFieldHelpers.ReadField(reader, "DTPOSTED", postedDate, false);
  OfxFieldHelpers.ReadField(reader, "DTXFERPRJ", transferDate, false);
  OfxFieldHelpers.ReadField(reader, "CURDEF", currency, false);
  // Reads after this call follow the reader's new position, so reordering these moves changes
  // where each field name is looked up.
  reader.MoveTo("XFERINFO");
  OfxFieldHelpers.ReadRequiredField(reader, "TRNAMT", amount);
  OfxFieldHelpers.ReadField(reader, "DTDUE", dueDate, false);
  // The raw due date is replaced by its formatted form, so GetDueDate returns formatted text after
  // a read but otherwise whatever text SetDueDate was given.
  dueDate.SetText(connection.FormatDate(dueDateBuffer, dueDate));
  // A BANKACCTTO block fills the origin fields and destinationAccountType; a CCACCTTO block
  // supplies only ACCTID and ACCTKEY, so destinationAccountType keeps its earlier value.
  notFound=!reader.HasElement("BANKACCTTO");
  if(!(notFound)){
    reader.MoveTo("BANKACCTTO");
    OfxFieldHelpers.ReadRequiredField(reader, "BANKID", originBankId);
    OfxFieldHelpers.ReadField(reader, "BRANCHID", originBranchId, false);
    // accountTypeText is scratch space shared by both account blocks and is overwritten by the
    // second one.
    OfxFieldHelpers.ReadRequiredField(reader, "ACCTTYPE", accountTypeText);

    destinationAccountType=TransferRequest.ParseAccountType(accountTypeText.GetText());
    }
  else {
    reader.MoveTo("CCACCTTO");
    }
  OfxFieldHelpers.ReadRequiredField(reader, "ACCTID", originAccountId);
  OfxFieldHelpers.ReadField(reader, "ACCTKEY", originAccountKey, false);
  reader.MoveTo("..");
  // Both branches make the same MoveTo call; only the first also reads BANKID, BRANCHID and
  // ACCTTYPE into the source fields and originAccountType.
  notFound=!reader.HasElement("");
  if(!(notFound)){
    reader.MoveTo("");
    OfxFieldHelpers.ReadRequiredField(reader, "BANKID", sourceBankId);
    OfxFieldHelpers.ReadField(reader, "BRANCHID", sourceBranchId, false);
    OfxFieldHelpers.ReadRequiredField(reader, "ACCTTYPE", accountTypeText);

    originAccountType=TransferRequest.ParseAccountType(accountTypeText.GetText());
    }
  else {
    reader.MoveTo("");
    }
  OfxFieldHelpers.ReadRequiredField(reader, "ACCTID", sourceAccountId);
  OfxFieldHelpers.ReadField(reader, "ACCTKEY", sourceAccountKey, false);
  // Climbs two levels before the optional block holding XFERPRCCODE and DTXFERPRC.
  reader.MoveTo("../..");
  notFound=!reader.HasElement("");
  if(!(notFound)){
    reader.MoveTo("");
    OfxFieldHelpers.ReadField(reader, "XFERPRCCODE", transferProcessCode, false);
    OfxFieldHelpers.ReadField(reader, "DTXFERPRC", processDate, false);
    reader.MoveTo("..");
    }
  }
else {
  // Cancel responses set both actionCode and transferProcessCode to CANCELLED and read only
  // SRVRTID; a response matching none of the six names reads nothing.
  notFound=!reader.HasElement("INTRACANRS") && !reader.HasElement("INTERCANRS");
  if(!(notFound)){
    notFound=!reader.HasElement("INTRACANRS");
    if(!(notFound)){
      reader.MoveTo("INTRACANRS");
      }
    else {
      reader.MoveTo("INTERCANRS");
      }
    actionCode.SetText("CANCELLED");
    transferProcessCode.SetText("CANCELLED");
    OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", serverTransactionId);
    }
  }
// Every path ends with this one-level climb, including the path that matched no response name.
reader.MoveTo("..");
return;
}
/// <summary>
/// Null until ReadTransfer runs; the three date-text getters test it before formatting.
/// </summary>
private OfxConnection connection=null;
private TextBuffer sourceBankId=new TextBuffer();
private TextBuffer sourceBranchId=new TextBuffer();
private TextBuffer sourceAccountId=new TextBuffer();
private TextBuffer sourceAccountKey=new TextBuffer();
private TextBuffer originBankId=new TextBuffer();
private TextBuffer originBranchId=new TextBuffer();
private TextBuffer originAccountId=new TextBuffer();
private TextBuffer originAccountKey=new TextBuffer();
private TextBuffer amount=new TextBuffer();
private TextBuffer dueDate=new TextBuffer();
/// <summary>
/// Each date has its own output buffer for FormatDate, so formatting one date does not reuse
/// another date's buffer.
/// </summary>
private TextBuffer dueDateBuffer=new TextBuffer();
private TextBuffer postedDate=new TextBuffer();
private TextBuffer postedDateBuffer=new TextBuffer();
private TextBuffer transferDate=new TextBuffer();
private TextBuffer transferDateBuffer=new TextBuffer();
private TextBuffer processDate=new TextBuffer();
private TextBuffer processDateBuffer=new TextBuffer();
private TextBuffer transactionId=new TextBuffer();
/// <summary>
/// currency is written only by the constructor's clear and by the CURDEF read; no setter in this
/// class touches it.
/// </summary>
private TextBuffer currency=new TextBuffer();
private TextBuffer serverTransactionId=new TextBuffer();
private TextBuffer transferProcessCode=new TextBuffer();
/// <summary>
/// Set only by ReadTransfer, to ADDED, MODIFIED or CANCELLED, and cleared by the parameterless
/// constructor.
/// </summary>
private TextBuffer actionCode=new TextBuffer();
/// <summary>
/// Filled from the account block read after the BANKACCTTO or CCACCTTO block, while
/// destinationAccountType comes from BANKACCTTO.
/// </summary>
private int originAccountType;
private TextBuffer accountTypeText=new TextBuffer();
private int destinationAccountType;
/// <summary>
/// This overload and the next skip the parameterless constructor, so destinationAccountType stays 0
/// in both and the buffers are only those from the field initializers.
/// </summary>
public TransferRequest(string serverTransactionId) {
this.SetServerTransactionId(serverTransactionId);
}
public TransferRequest(string sourceBankId, string sourceAccountId, int originAccountType) {
SetSourceBankId(sourceBankId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
return;
}
/// <summary>
/// Overloads that take account types assign them through the setters, so a type outside 0 to 4
/// throws EngineException 202 during construction. Only this overload and the next take branch ids
/// and account keys.
/// </summary>
public TransferRequest(string sourceBankId, string sourceBranchId, string sourceAccountId, int originAccountType, string sourceAccountKey, string originBankId, string originBranchId, string originAccountId, int destinationAccountType, string originAccountKey, string amount, string dueDate) {
SetSourceBankId(sourceBankId);
SetSourceBranchId(sourceBranchId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetSourceAccountKey(sourceAccountKey);
SetOriginBankId(originBankId);
SetOriginBranchId(originBranchId);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetOriginAccountKey(originAccountKey);
SetAmount(amount);
SetDueDate(dueDate);
return;
}
/// <summary>
/// Same as the previous overload without a due date.
/// </summary>
public TransferRequest(string sourceBankId, string sourceBranchId, string sourceAccountId, int originAccountType, string sourceAccountKey, string originBankId, string originBranchId, string originAccountId, int destinationAccountType, string originAccountKey, string amount) {
SetSourceBankId(sourceBankId);
SetSourceBranchId(sourceBranchId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetSourceAccountKey(sourceAccountKey);
SetOriginBankId(originBankId);
SetOriginBranchId(originBranchId);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetOriginAccountKey(originAccountKey);
SetAmount(amount);
return;
}
/// <summary>
/// Takes a server transaction id along with the accounts; the next overload is the same without
/// originBankId.
/// </summary>
public TransferRequest(string serverTransactionId, string sourceBankId, string sourceAccountId, int originAccountType, string originBankId, string originAccountId, int destinationAccountType, string amount, string dueDate) {
SetServerTransactionId(serverTransactionId);
SetSourceBankId(sourceBankId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetOriginBankId(originBankId);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetAmount(amount);
SetDueDate(dueDate);
return;
}
public TransferRequest(string serverTransactionId, string sourceBankId, string sourceAccountId, int originAccountType, string originAccountId, int destinationAccountType, string amount, string dueDate) {
SetServerTransactionId(serverTransactionId);
SetSourceBankId(sourceBankId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetAmount(amount);
SetDueDate(dueDate);
return;
}
/// <summary>
/// Overloads from here on take no server transaction id; this one and the next take a due date, the
/// last two do not, and each pair differs only by originBankId.
/// </summary>
public TransferRequest(string sourceBankId, string sourceAccountId, int originAccountType, string originBankId, string originAccountId, int destinationAccountType, string amount, string dueDate) {
SetSourceBankId(sourceBankId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetOriginBankId(originBankId);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetAmount(amount);
SetDueDate(dueDate);
return;
}
public TransferRequest(string sourceBankId, string sourceAccountId, int originAccountType, string originAccountId, int destinationAccountType, string amount, string dueDate) {
SetSourceBankId(sourceBankId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetAmount(amount);
SetDueDate(dueDate);
return;
}
public TransferRequest(string sourceBankId, string sourceAccountId, int originAccountType, string originBankId, string originAccountId, int destinationAccountType, string amount) {
SetSourceBankId(sourceBankId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetOriginBankId(originBankId);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetAmount(amount);
return;
}
public TransferRequest(string sourceBankId, string sourceAccountId, int originAccountType, string originAccountId, int destinationAccountType, string amount) {
SetSourceBankId(sourceBankId);
SetSourceAccountId(sourceAccountId);
SetOriginAccountType(originAccountType);
SetOriginAccountId(originAccountId);
SetDestinationAccountType(destinationAccountType);
SetAmount(amount);
return;
}
/// <summary>
/// Each text setter replaces the stored text and returns 0 in every case.
/// </summary>
public int SetSourceBankId(string value) {

sourceBankId.SetText(value);
return 0;
}
public int SetSourceBranchId(string value) {

sourceBranchId.SetText(value);
return 0;
}
public int SetSourceAccountId(string value) {

sourceAccountId.SetText(value);
return 0;
}
public int SetSourceAccountKey(string value) {

sourceAccountKey.SetText(value);
return 0;
}
public int SetOriginBankId(string value) {

originBankId.SetText(value);
return 0;
}
public int SetOriginBranchId(string value) {

originBranchId.SetText(value);
return 0;
}
public int SetOriginAccountId(string value) {

originAccountId.SetText(value);
return 0;
}
public int SetOriginAccountKey(string value) {

originAccountKey.SetText(value);
return 0;
}
public int SetAmount(string value) {

amount.SetText(value);
return 0;
}
public int SetDueDate(string value) {

dueDate.SetText(value);
return 0;
}
public int SetServerTransactionId(string value) {

serverTransactionId.SetText(value);
return 0;
}
/// <summary>
/// A value outside 0 to 4 throws EngineException 202 and leaves the stored type unchanged.
/// </summary>
public void SetOriginAccountType(int value) {
bool invalid;
invalid=!(value >= 0 && value < 5);
if(!(invalid)){
  originAccountType=value;
  }
else {
  throw new EngineException(202, "Origin AccountType is invalid.");
  }
return;
}
/// <summary>
/// Checks the same 0 to 4 range as the origin setter and throws the same code with its own message.
/// </summary>
public void SetDestinationAccountType(int value) {
bool invalid;
invalid=!(value >= 0 && value < 5);
if(!(invalid)){
  destinationAccountType=value;
  }
else {
  throw new EngineException(202, "Destination AccountType is invalid.");
  }
return;
}
public string GetSourceBankId() {

return sourceBankId.GetText();
}
public string GetSourceBranchId() {

return sourceBranchId.GetText();
}
public string GetSourceAccountId() {

return sourceAccountId.GetText();
}
public int GetOriginAccountType() {

return originAccountType;
}
public string GetSourceAccountKey() {

return sourceAccountKey.GetText();
}
public string GetOriginBankId() {

return originBankId.GetText();
}
public string GetOriginBranchId() {

return originBranchId.GetText();
}
public string GetOriginAccountId() {

return originAccountId.GetText();
}
public int GetDestinationAccountType() {

return destinationAccountType;
}
public string GetOriginAccountKey() {

return originAccountKey.GetText();
}
public string GetAmount() {

return amount.GetText();
}
public string GetCurrency() {

return currency.GetText();
}
public string GetTransactionId() {

return transactionId.GetText();
}
public string GetServerTransactionId() {

return serverTransactionId.GetText();
}
public string GetTransferProcessCode() {

return transferProcessCode.GetText();
}
public string GetActionCode() {

return actionCode.GetText();
}
public string GetDueDate() {

return dueDate.GetText();
}
/// <summary>
/// Formats the stored raw date through the connection on each call, writing into this date's own
/// buffer.
/// </summary>
public string GetPostedDateText() {
string text;

if(connection==null){
  return "";
  }
text=connection.FormatDate(postedDateBuffer, postedDate);
return text;
}
public string GetProcessDateText() {
string text;

if(connection==null){
  return "";
  }
text=connection.FormatDate(processDateBuffer, processDate);
return text;
}
public string GetTransferDateText() {
string text;

if(connection==null){
  return "";
  }
text=connection.FormatDate(transferDateBuffer, transferDate);
return text;
}
}
}
