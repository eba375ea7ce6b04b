namespace App.Banking {
internal sealed class AccountProfile : OfxFieldHelpers {
public AccountProfile() {
languageCode.c();
fiOrganization.c();
fiId.c();
bankId.c();
userId.c();
userPassword.c();
appId.c();
appVersion.c();
country.c("US");
accountNumber.c();
messageSetVersion.c();
clientUid.c();
clientPreference.c();
}
public string GetLanguageCode() {

return languageCode.T();
}
public string GetFiOrganization() {

return fiOrganization.T();
}
public string GetFiId() {

return fiId.T();
}
public string GetBankId() {

return bankId.T();
}
public string GetUserId() {

return userId.T();
}
public string GetUserPassword() {

return userPassword.T();
}
public string GetAppId() {

return appId.T();
}
public string GetAppVersion() {

return appVersion.T();
}
public string GetCountry() {

return country.T();
}
public string GetAccountNumber() {

return accountNumber.T();
}
public string GetMessageSetVersion() {

return messageSetVersion.T();
}
public string GetClientUid() {

return clientUid.T();
}
public string GetClientPreference() {

return clientPreference.T();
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
