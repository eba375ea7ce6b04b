/*
 * Holds an account's connection settings as thirteen private text buffers, each read through its
 * own getter that returns the buffer's current text. The constructor clears every buffer and then
 * sets country to "US", and no member of this class writes the buffers after that.
 */
namespace App.Banking {
internal sealed class AccountProfile : OfxFieldHelpers {
/// <summary>
/// Field initializers run before this body, so every buffer already exists when it is cleared here.
/// </summary>
public AccountProfile() {
languageCode.Clear();
fiOrganization.Clear();
fiId.Clear();
bankId.Clear();
userId.Clear();
userPassword.Clear();
appId.Clear();
appVersion.Clear();
// Country is the only field given a starting value; all the others begin cleared.
country.SetText("US");
accountNumber.Clear();
messageSetVersion.Clear();
clientUid.Clear();
clientPreference.Clear();
}
public string GetLanguageCode() {

return languageCode.GetText();
}
public string GetFiOrganization() {

return fiOrganization.GetText();
}
public string GetFiId() {

return fiId.GetText();
}
public string GetBankId() {

return bankId.GetText();
}
public string GetUserId() {

return userId.GetText();
}
/// <summary>
/// The stored password text is returned as it is, with no masking.
/// </summary>
public string GetUserPassword() {

return userPassword.GetText();
}
public string GetAppId() {

return appId.GetText();
}
public string GetAppVersion() {

return appVersion.GetText();
}
public string GetCountry() {

return country.GetText();
}
public string GetAccountNumber() {

return accountNumber.GetText();
}
public string GetMessageSetVersion() {

return messageSetVersion.GetText();
}
public string GetClientUid() {

return clientUid.GetText();
}
public string GetClientPreference() {

return clientPreference.GetText();
}
private TextBuffer languageCode=new TextBuffer();
private TextBuffer fiOrganization=new TextBuffer();
private TextBuffer fiId=new TextBuffer();
private TextBuffer bankId=new TextBuffer();
private TextBuffer userId=new TextBuffer();
private TextBuffer userPassword=new TextBuffer();
private TextBuffer appId=new TextBuffer();
private TextBuffer appVersion=new TextBuffer();
private TextBuffer country=new TextBuffer();
private TextBuffer accountNumber=new TextBuffer();
private TextBuffer messageSetVersion=new TextBuffer();
private TextBuffer clientUid=new TextBuffer();
private TextBuffer clientPreference=new TextBuffer();
}
}
