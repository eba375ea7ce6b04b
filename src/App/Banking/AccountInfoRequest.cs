/*
 * Builds an account-information request or an enrollment request on top of OfxConnection, then
 * turns the reply into a list of AccountInfo records. GetAccountInfo selects the request type,
 * validates it and calls SendRequest from the base. The WriteRequestTransactions override fills a
 * template chosen by OFX version and request type. The ReadResponseMessages override reads the
 * update date and one AccountInfo per indexed ACCTINFO element. requestType, lastUpdate,
 * CustomerProfile, the template and the accounts list are instance state shared across these
 * steps. Status and error events go to the owner only when it implements IAccountComponent.
 */
using System;

namespace App.Banking {
	internal sealed class AccountInfoRequest : OfxConnection {
		// Class constructor

		public AccountInfoRequest(Object owner, Object context) : base(owner, context) {
			// Any other kind of owner leaves listener null, and the status and error overrides
			// then drop their events.
			if(owner is IAccountComponent) {
				listener = (IAccountComponent)owner;
			}

			// Errors raised during initialization go to ReportError instead of escaping, so
			// construction completes even if the reset fails.
			try {
				Initialize();
				return;
			} catch(EngineException e) {
				ReportError(e);
				return;
			}
		}

		// Methods

		/* Set the account update date. */
		public int SetLastUpdate(string date) {
			// ParseDate converts the text into lastUpdate, which WriteRequestTransactions sends as
			// the DTACCTUP value. This method always returns 0.
			ParseDate(lastUpdate, date);
			return 0;
		}

		/* Get the account update date. */
		public String GetLastUpdate() {
			// lastUpdateText serves as the output buffer for FormatDateText. The raw value stays
			// in lastUpdate.
			return FormatDateText(lastUpdateText, lastUpdate.GetText());
		}

		/* Get the profile request type. */
		private int GetRequestType() {
			return requestType;
		}

		/* Set the profile request type. */
		private void SetRequestType(int type) {
			// Only 0 (account information) and 1 (enrollment) are accepted. Any other value throws
			// EngineException 202 and leaves requestType unchanged.
			if(type < 0 || type >= 2) {
				throw new EngineException(202, "RequestType is invalid.");
			}
			requestType = type;
		}

		/* Get the list of account information. */
		public ItemList GetAccounts() {
			return accounts;
		}

		/* Set the enrollment information. */
		public void SetCustomerProfile(AccountProfile profile) {
			// This profile supplies values 2 to 14 for the enrollment template, and Validate
			// checks its fields.
			CustomerProfile = profile;
		}

		/* Initialize the instance. */
		private void Initialize() {
			// ResetRequest also empties the accounts list through ClearRequest. requestType is
			// then set to 0, so a new instance starts in account-information mode.
			ResetRequest();
			requestType = 0;
		}

		/* Create the profile request message. */
		private int PrepareTemplate() {
			// Only versions starting with 1 or 2 load a template. For any other version, or for a
			// request type outside 0 and 1, the template keeps whatever it last held. Tokens such
			// as ~0~ are filled by Expand from the values array at that index. Version 1 templates
			// leave leaf elements unclosed, while version 2 templates close every element.
			if(OfxVersion.StartsWith("1")) {
				if(requestType == 0) {
					template.Load("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
				}
				else if(requestType == 1) {
					template.Load("<ENROLLTRNRQ>\r\n<TRNUID>~0~\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~\r\n<MIDDLENAME>~3~\r\n<LASTNAME>~4~\r\n<ADDR1>~5~\r\n<ADDR2>~6~\r\n<CITY>~7~\r\n<STATE>~8~\r\n<POSTALCODE>~9~\r\n<COUNTRY>~10~\r\n<DAYPHONE>~11~\r\n<EVEPHONE>~12~\r\n<EMAIL>~13~\r\n<TAXID>123-456-7890\r\n<SECURITYNAME>~14~\r\n<DATEBIRTH>19530202\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
				}
			}
			else if(OfxVersion.StartsWith("2")) {
				if(requestType == 0) {
					template.Load("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~</DTACCTUP>\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
				}
				else if(requestType == 1) {
					template.Load("<ENROLLTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~</FIRSTNAME>\r\n<MIDDLENAME>~3~</MIDDLENAME>\r\n<LASTNAME>~4~</LASTNAME>\r\n<ADDR1>~5~</ADDR1>\r\n<ADDR2>~6~</ADDR2>\r\n<CITY>~7~</CITY>\r\n<STATE>~8~</STATE>\r\n<POSTALCODE>~9~</POSTALCODE>\r\n<COUNTRY>~10~</COUNTRY>\r\n<DAYPHONE>~11~</DAYPHONE>\r\n<EVEPHONE>~12~</EVEPHONE>\r\n<EMAIL>~13~</EMAIL>\r\n<TAXID>123-456-7890</TAXID>\r\n<SECURITYNAME>~14~</SECURITYNAME>\r\n<DATEBIRTH>19530202</DATEBIRTH>\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
				}
			}

			return 0;
		}

		/* Reset the request fields. */
		private int ResetRequest() {
			SetLastUpdate("");
			ClearRequest();

			return 0;
		}

		/* Clear this instance for reuse. */
		public override int ClearRequest() {
			accounts.Clear();
			return base.ClearRequest();
		}

		/* Clear this instance for reuse. */
		public override void Reset() {
			ResetRequest();
			base.Reset();
		}

		/* Validate the request information. */
		private void Validate() {
			// Only enrollment requests are checked. Each profile value is tested in turn, and the
			// first one of length 0 throws EngineException 2000, so a call reports at most one
			// missing field.
			if(GetRequestType() == 1) {
				if(GetTextLength(CustomerProfile.GetLanguageCode()) == 0) {
					throw new EngineException(2000, "Missing required field: First Name is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetFiId()) == 0) {
					throw new EngineException(2000, "Missing required field: Last Name is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetBankId()) == 0) {
					throw new EngineException(2000, "Missing required field: Address line 1 is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetUserPassword()) == 0) {
					throw new EngineException(2000, "Missing required field: City is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetAppId()) == 0) {
					throw new EngineException(2000, "Missing required field: State is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetAppVersion()) == 0) {
					throw new EngineException(2000, "Missing required field: Postal Code is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetCountry()) == 0) {
					throw new EngineException(2000, "Missing required field: Country is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetAccountNumber()) == 0) {
					throw new EngineException(2000, "Missing required field: Day Phone is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetMessageSetVersion()) == 0) {
					throw new EngineException(2000, "Missing required field: Evening Phone is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetClientPreference()) == 0) {
					throw new EngineException(2000, "Missing required field: Security Name is missing in the request.");
				}
				if(GetTextLength(CustomerProfile.GetClientUid()) == 0) {
					throw new EngineException(2000, "Missing required field: Email Address is missing in the request.");
				}
			}
		}

		/* Create the profile request. */
		public override void WriteRequestTransactions(TextBuffer request, bool wrap) {
			// The template is reloaded on every write, so a change to OfxVersion or to the request
			// type takes effect on the next message.
			PrepareTemplate();

			string[] values = new string[15];

			// A fresh UUID is generated into RandomNonce for each write and becomes the
			// transaction UID in token ~0~.
			GenerateUuid(RandomNonce);
			values[0] = RandomNonce.GetText();

			// When no update date is set, a fixed early timestamp is sent. It is stored back into
			// lastUpdate, so GetLastUpdate reports it after the request.
			if(lastUpdate.GetLength() == 0) {
				lastUpdate.SetText("20000101120000.000[+0:GMT]");
			}
			values[1] = lastUpdate.GetText();
			values[2] = CustomerProfile.GetLanguageCode();
			values[3] = CustomerProfile.GetFiOrganization();
			values[4] = CustomerProfile.GetFiId();
			values[5] = CustomerProfile.GetBankId();
			values[6] = CustomerProfile.GetUserId();
			values[7] = CustomerProfile.GetUserPassword();
			values[8] = CustomerProfile.GetAppId();
			values[9] = CustomerProfile.GetAppVersion();
			values[10] = CustomerProfile.GetCountry();
			values[11] = CustomerProfile.GetAccountNumber();
			values[12] = CustomerProfile.GetMessageSetVersion();
			values[13] = CustomerProfile.GetClientUid();
			values[14] = CustomerProfile.GetClientPreference();

			if(wrap) {
				request.Append("");
			}

			// Expand receives all 15 values. Its last argument is the inverse of wrap.
			template.Expand(request, values, 15, !wrap);

			if(wrap) {
				request.Append("");
			}
		}

		/* Query the OFX server for account information. */
		public int GetAccountInfo() {
			// This call always uses request type 0, so Validate checks nothing here. SendRequest's
			// return value is passed straight back to the caller.
			SetRequestType(0);
			Validate();

			return SendRequest();
		}

		/* Process the response. */
		public override int ReadResponseMessages() {
			int result = 0;

			if(Document.HasElement("")) {
				Document.MoveTo("");
			}

			if(Document.HasElement("") || CompareText(Document.GetElementName(), "") == 0) {
				if(Document.HasElement("")) {
					CheckStatus("");
				} else {
					CheckStatus("");
				}

				// The list is emptied before parsing, so a reply without ACCTINFORS leaves it
				// empty.
				accounts.Clear();

				if(Document.HasElement("ACCTINFORS")) {
					Document.MoveTo("ACCTINFORS");
					// The date the server returns replaces lastUpdate, so a later request from
					// this instance sends that date as DTACCTUP.
					CopyResponseValue(lastUpdate, Document, "DTACCTUP", true);
					Document.MoveTo("..");

					TextBuffer path = new TextBuffer();

					// Accounts are addressed by 1-based position, built from the current list
					// count plus one: ACCTINFO[1], then ACCTINFO[2], and so on. The loop stops at
					// the first position the document lacks, so a gap ends the list.
					while(true) {
						path.SetText("ACCTINFO[");
						path.AppendInt(accounts.GetCount() + 1);
						path.Append("]");

						if(!Document.HasElement(path.GetText())) {
							break;
						}

						AccountInfo account = new AccountInfo();
						accounts.Add(account);

						AccountInfo current = (AccountInfo)accounts.GetLast();

						// Each account is read while the document sits on its element. Moving back
						// up afterwards lets the next indexed path resolve from the same parent.
						Document.MoveTo(path.GetText());
						current.ReadAccountInfo(Document);
						Document.MoveTo("..");
					}
				}
				Document.MoveTo("..");
			} else {
				if(Document.HasElement("")) {
					CheckStatus("");
				}
			}

			// result is never changed, so this method always returns 0.
			return result;
		}

		/* Process inside the connection status. */
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string officialUri) {
			// Events are forwarded only when the owner implements IAccountComponent. The URI
			// argument is not passed on.
			if(listener != null) {
				listener.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		/* Process inside the error. */
		public override void RaiseError(int errorCode, string description) {
			if(listener != null) {
				listener.FireError(errorCode, description);
			}
		}

		// Data

		private int requestType;
		private EscapedTemplate template = new EscapedTemplate();
		private TextBuffer lastUpdateText = new TextBuffer();
		private TextBuffer lastUpdate = new TextBuffer();
		/// <summary>
		/// Internal, and also replaceable through SetCustomerProfile. Both routes change what the
		/// next enrollment request sends.
		/// </summary>
		internal AccountProfile CustomerProfile = new AccountProfile();
		private IAccountComponent listener = null;
		/// <summary>
		/// Holds AccountInfo items in the order they appear in the reply.
		/// </summary>
		private ItemList accounts = new ItemList();
	}
}
