/*
 * Requests either a bank statement or a statement-closing record for one account on top of
 * OfxConnection, then parses the reply into balances, transactions and closing entries.
 * PrepareStatement and PrepareClosing set the statement type, check the bank ID and account
 * number, and call SendRequest. WriteRequestTransactions fills a version-specific template with
 * the account, optional date range and image option. ReadResponseMessages walks the reply, picks a
 * statement by StatementIndex, and collects the indexed STMTTRN or CLOSING elements. Request
 * fields, parsed results and the Document position are shared instance state. Parsing overwrites
 * the account type, bank ID, account number and dates with the values the server returned.
 */
using System;

namespace App.Banking {
	internal sealed class StatementRequest : OfxConnection {
		// Class constructor

		public StatementRequest(Object owner, Object context) : base(owner, context) {
			// Only an owner implementing IBankstatementComponent receives status and error events.
			// Any other owner leaves listener null.
			if(owner is IBankstatementComponent) listener = (IBankstatementComponent)owner;

			// Initialization errors are reported through ReportError, not thrown, so construction
			// still completes.
			try {
				Initialize();
			} catch(EngineException e) {
				ReportError(e);
			}
		}

		// Methods

		/* Set the account number. */
		public void SetAccountNumber(string number) {
			accountNumber.SetText(number);
		}

		/* Set the account type. */
		public void SetAccountType(int type) {
			// Values 0 to 3 index AccountTypes (CHECKING, SAVINGS, MONEYMRKT, CREDITLINE).
			// Anything else throws EngineException 202.
			if(type < 0 || type >= 4) {
				throw new EngineException(202, "AccountType is invalid.");
			}
			accountType = type;
		}

		/* Set the bank ID. */
		public void SetBankId(string id) {
			bankId.SetText(id);
		}

		/* Set the end date. */
		public int SetEndDate(string date) {
			// The parsed value goes into endDate, which becomes the DTEND element. This method
			// always returns 0.
			ParseDate(endDate, date);
			return 0;
		}

		/* Set the start date. */
		public int SetStartDate(string date) {
			ParseDate(startDate, date);
			return 0;
		}

		/* Set the flag that requires the bank ID in the request. */
		public int SetBankIdPresent(bool present) {
			bankIdPresent = present;
			return 0;
		}

		/* Set the statement index. */
		public void SetStatementIndex(int index) {
			// Negative values throw EngineException 432. The upper limit is checked only against
			// the reply, in ReadResponseMessages.
			if(index < 0) {
				throw new EngineException(432, "Statement index is invalid.");
			}
			statementIndex = index;
		}

		/* Get the flag that requires the bank ID in the request. */
		public bool IsBankIdPresent() {
			return bankIdPresent;
		}
		/* Get the account type. */
		public int GetAccountType() {
			return accountType;
		}

		/* Get the account number. */
		public string GetAccountNumber() {
			return accountNumber.GetText();
		}

		/* Get the bank ID. */
		public string GetBankId() {
			return bankId.GetText();
		}

		/* Get the end date. */
		public string GetEndDateFormatted() {
			return FormatDateText(endDateText, endDate.GetText());
		}

		/* Get the start date. */
		public string GetStartDate() {
			return FormatDateText(startDateText, startDate.GetText());
		}

		/* Get the currency type of the balance. */
		public string GetCurrency() {
			return currency.GetText();
		}

		/* Get the ledger balance. */
		public string GetLedgerBalance() {
			// Balances are stored raw and run through the base's FormatAmount on every read.
			return FormatAmount(ledgerBalance.GetText());
		}

		/* Get the available balance. */
		public string GetAvailableBalance() {
			return FormatAmount(availableBalance.GetText());
		}

		/* Get the as of date of the ledger balance. */
		public string GetLedgerBalanceDate() {
			return FormatDateText(ledgerDateText, ledgerBalanceDate.GetText());
		}

		/* Get the as of date of the available balance. */
		public string GetAvailableBalanceDate() {
			return FormatDateText(availableDateText, availableBalanceDate.GetText());
		}

		/* Get the statement index. */
		public int GetStatementIndex() {
			return statementIndex;
		}

		/* Get the count of statement in response. */
		public int GetStatementCount() {
			return statementCount;
		}

		/* Get the transactions. */
		public ItemList GetTransactions() {
			return transactions;
		}

		/* Get the closing record list. */
		public ItemList GetClosingEntries() {
			return closings;
		}

		/* Initialize the instance. */
		private void Initialize() {
			ResetRequest();
		}

		/* Create the statement request message. */
		private int PrepareTemplate() {
			if(OfxVersion.StartsWith("1")) {
				if(GetStatementType() == 0) {
					template.Load("");
				} else if(GetStatementType() == 1) {
					template.Load("<STMTENDTRNRQ>\r\n" + "<TRNUID>~0~\r\n" + "<STMTENDRQ>\r\n" + "<BANKACCTFROM>\r\n" + "<BANKID>~1~\r\n" + "<ACCTID>~2~\r\n" + "<ACCTTYPE>~3~\r\n" + "</BANKACCTFROM>\r\n" + "~4~~5~" + "</STMTENDRQ>\r\n" + "</STMTENDTRNRQ>\r\n");
				}
			} else if(OfxVersion.StartsWith("2")) {
				if(GetStatementType() == 0) {
					template.Load("<STMTTRNRQ>\r\n" + "<TRNUID>~0~</TRNUID>\r\n" + "<STMTRQ>\r\n" + "<BANKACCTFROM>\r\n" + "<BANKID>~1~</BANKID>\r\n" + "<ACCTID>~2~</ACCTID>\r\n" + "<ACCTTYPE>~3~</ACCTTYPE>\r\n" + "</BANKACCTFROM>\r\n" + "<INCTRAN>\r\n" + "~4~~5~" + "<INCLUDE>Y</INCLUDE>\r\n" + "</INCTRAN>\r\n" + "~6~" + "</STMTRQ>\r\n" + "</STMTTRNRQ>\r\n");
				} else if(GetStatementType() == 1) {
					template.Load("<STMTENDTRNRQ>\r\n" + "<TRNUID>~0~</TRNUID>\r\n" + "<STMTENDRQ>\r\n" + "<BANKACCTFROM>\r\n" + "<BANKID>~1~</BANKID>\r\n" + "<ACCTID>~2~</ACCTID>\r\n" + "<ACCTTYPE>~3~</ACCTTYPE>\r\n" + "</BANKACCTFROM>\r\n" + "~4~~5~~6~" + "</STMTENDRQ>\r\n" + "</STMTENDTRNRQ>\r\n");
				}
			}

			return 0;
		}

		/* Reset the request fields. */
		private void ResetRequest() {
			// Restores the defaults: checking account type, statement index 0 and a required bank
			// ID. ClearRequest then resets balances and empties the result lists.
			statementCount = 0;

			SetAccountNumber("");
			SetAccountType(0);
			SetBankId("");
			SetEndDate("");
			SetStartDate("");
			SetStatementIndex(0);
			SetBankIdPresent(true);
			ClearRequest();
		}

		/* Clear this instance for reuse. */
		public override int ClearRequest() {
			// Balances reset to 0, so the getters show a formatted zero until a reply arrives. A
			// reply without AVAILBAL empties the available balance instead.
			availableBalance.SetText("0");
			availableBalanceDate.SetText("");
			ledgerBalance.SetText("0");
			ledgerBalanceDate.SetText("");
			currency.SetText("");
			transactions.Clear();
			closings.Clear();

			return base.ClearRequest();
		}

		/* Clear this instance for reuse. */
		public override void Reset() {
			ResetRequest();
			base.Reset();
		}

		/* Validation the statement request. */
		private void Validate() {
			// The bank ID is required only while bankIdPresent is true, which ResetRequest sets by
			// default. The account number is always required. Either failure throws
			// EngineException 2000.
			if(GetTextLength(GetBankId()) == 0 && IsBankIdPresent()) {
				throw new EngineException(2000, "Missing required field: Bank Id is missing in the request.");
			}
			if(GetTextLength(GetAccountNumber()) == 0) {
				throw new EngineException(2000, "Missing required field: Account Number is missing in the request.");
			}
		}

		/* Create the statement request. */
		public override void WriteRequestTransactions(TextBuffer request, bool wrap) {
			PrepareTemplate();

			string[] values = new string[7];

			GenerateUuid(RandomNonce);
			values[0] = RandomNonce.GetText();
			values[1] = GetBankId();
			values[2] = GetAccountNumber();
			// SetAccountType and the response parse both keep accountType within 0 to 3, so it
			// always indexes AccountTypes.
			values[3] = AccountTypes[accountType];

			TextBuffer start = new TextBuffer();

			// Date elements are written only when a date is set, and OFX 2 adds the closing tag.
			// For example, under version 2 a start value D becomes <DTSTART>D</DTSTART> followed
			// by CRLF.
			if(startDate.GetLength() > 0) {
				start.SetText("<DTSTART>");
				start.Append(startDate.GetText());

				if(OfxVersion.StartsWith("2")) {
					start.Append("</DTSTART>");
				}

				start.Append("\r\n");
			}

			values[4] = start.GetText();

			TextBuffer end = new TextBuffer();

			if(endDate.GetLength() > 0) {
				end.SetText("<DTEND>");
				end.Append(endDate.GetText());

				if(OfxVersion.StartsWith("2")) {
					end.Append("</DTEND>");
				}

				end.Append("\r\n");
			}

			values[5] = end.GetText();

			TextBuffer images = new TextBuffer();
			// Image retrieval is requested only for full statements. Version 1 templates have no
			// ~6~ slot, so this value has no effect under version 1.
			if(this.IsIncludeImages()) {
				if(GetStatementType() == 0) {
					images.SetText("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				} else if(GetStatementType() == 1) {
					images.SetText("");
				}
			}

			values[6] = images.GetText();

			if(wrap) {
				request.Append("");
			}

			template.Expand(request, values, 7, !wrap);

			if(wrap) {
				request.Append("");
			}
		}

		/* Retrieve Statement */
		public int PrepareStatement() {
			// Statement type 0 selects the full statement with its transactions.
			SetStatementType(0);
			Validate();

			return SendRequest();
		}

		/* Retrieve Statement End */
		public int PrepareClosing() {
			// Statement type 1 selects the closing information. The template and the parse follow
			// the same type.
			SetStatementType(1);
			Validate();

			return SendRequest();
		}


		/* Process the response. */
		public override int ReadResponseMessages() {
			int result = 0;

			TextBuffer path = new TextBuffer();

			// The count is rebuilt from each reply rather than carried over.
			statementCount = 0;

			if(Document.HasElement("") ||
					Document.HasElement("") ||
					Document.HasElement("")) {
				if(Document.HasElement("")) {
					Document.MoveTo("");
				} else if(Document.HasElement("")) {
					Document.MoveTo("");
				}

				if(Document.HasElement("")) {
					SetStatementType(0);
					CountStatements();

					// StatementIndex is 0-based while positions are 1-based, so index 2 selects
					// position [3]. A position the reply lacks throws EngineException 432.
					if(GetStatementIndex() > 0) {
						path.SetText("[");
						path.AppendInt(GetStatementIndex() + 1);
						path.Append("]");
						if(!Document.HasElement(path.GetText())) {
							throw new EngineException(432, "Invalid StatementIndex.");
						}
						Document.MoveTo(path.GetText());
					}
				} else if(Document.HasElement("")) {
					SetStatementType(1);
				}

				if(GetStatementType() == 0) {
					if(CompareText(Document.GetElementName(), "") == 0) {
						CheckStatus("");

						if(GetStatementIndex() > 0) {
							Document.MoveTo("..");
							path.SetText("[");
							path.AppendInt(GetStatementIndex() + 1);
							path.Append("]");
							Document.MoveTo(path.GetText());
						}
					} else {
						CheckStatus("");
					}

					// The relative paths below form a chain that starts from where the previous
					// read leaves the document; for example, ../BANKID follows the ACCTTYPE read.
					// Reordering these calls changes which elements they reach.
					CopyResponseValue(currency, Document, "STMTRS/CURDEF", true);

					TextBuffer type = new TextBuffer();

					if(Document.HasElement("")) {
						CopyResponseValue(type, Document, "../BANKACCTFROM/ACCTTYPE2", true);
					} else {
						CopyResponseValue(type, Document, "../BANKACCTFROM/ACCTTYPE", true);
					}

					// The type text is compared without regard to case. An unknown type leaves
					// accountType at its request value.
					for(int index = 0; index < 4; index++) {
						if(type.EqualsIgnoreCase(AccountTypes[index])) {
							accountType = index;
							break;
						}
					}

					CopyResponseValue(bankId, Document, "../BANKID", true);
					CopyResponseValue(accountNumber, Document, "../ACCTID", true);
					CopyResponseValue(ledgerBalance, Document, "../../LEDGERBAL/BALAMT", true);
					CopyResponseValue(ledgerBalanceDate, Document, "../DTASOF", true);

					// Without an AVAILBAL element, both available-balance fields are set to empty
					// text.
					if(Document.HasElement("../../AVAILBAL/")) {
						CopyResponseValue(availableBalance, Document, "../../AVAILBAL/BALAMT", true);
						CopyResponseValue(availableBalanceDate, Document, "../DTASOF", true);
					} else {
						availableBalance.SetText("");
						availableBalanceDate.SetText("");
					}

					if(Document.HasElement("../../BANKTRANLIST")) {
						Document.MoveTo("../../BANKTRANLIST");
						// When DTSTART exists, the end date is read relative to it. Otherwise
						// DTEND is read from the list element itself. If either date was found,
						// the document steps back up so the STMTTRN paths resolve from the list.
						CopyResponseValue(startDate, Document, "DTSTART", false);

						if(startDate.GetLength() > 0) {
							CopyResponseValue(endDate, Document, "../DTEND", false);
						} else {
							CopyResponseValue(endDate, Document, "DTEND", false);
						}

						if(startDate.GetLength() > 0 || endDate.GetLength() > 0) {
							Document.MoveTo("..");
						}

						// Transactions are collected by 1-based position until the first missing
						// one. This method does not empty the list; ClearRequest does.
						while(true) {
							path.SetText("STMTTRN[");
							path.AppendInt(transactions.GetCount() + 1);
							path.Append("]");
							if(!Document.HasElement(path.GetText())) {
								break;
							}

							StatementTransaction transaction = new StatementTransaction();
							transactions.Add(transaction);

							StatementTransaction current = (StatementTransaction)transactions.GetLast();

							Document.MoveTo(path.GetText());
							current.Load(Document, this);
							Document.MoveTo("..");
						}
					}

					// If no count was taken on the way in, the parser climbs while a parent exists
					// and counts from there. This fills StatementCount on both entry routes.
					if(GetStatementCount() == 0) {
						while(!Document.HasElement("") && Document.HasElement("..")) {
							Document.MoveTo("..");
						}

						CountStatements();
					}
				} else if(GetStatementType() == 1) {
					if(CompareText(Document.GetElementName(), "") == 0) {
						CheckStatus("");
					} else {
						CheckStatus("");
					}

					CopyResponseValue(currency, Document, "STMTENDRS/CURDEF", true);

					// The closing entries are addressed from one level above the element the
					// currency was read from.
					Document.MoveTo("..");

					// Closing records follow the same 1-based probing as transactions, and each
					// one is read with the document on its element.
					while(true) {
						path.SetText("CLOSING[");
						path.AppendInt(closings.GetCount() + 1);
						path.Append("]");
						if(!Document.HasElement(path.GetText())) {
							break;
						}

						ClosingInfo closing = new ClosingInfo();
						closings.Add(closing);

						ClosingInfo current = (ClosingInfo)closings.GetLast();

						Document.MoveTo(path.GetText());
						current.ReadAccount(Document, this);
						Document.MoveTo("..");
					}

				}
			}

			return result;
		}

		/* Get the total of statement count. */
		private void CountStatements() {
			// Probes consecutive 1-based positions until one is missing. For example, with three
			// statements the probe fails at position 4, leaving count at 3.
			int count = 0;

			TextBuffer path = new TextBuffer();

			path.SetText("");
			path.AppendInt(count + 1);
			path.Append("]");

			while(Document.HasElement(path.GetText())) {
				count++;
				path.SetText("");
				path.AppendInt(count + 1);
				path.Append("]");
			}

			statementCount = count;
		}


		/* Process inside the connection status. */
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string officialUri) {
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

		/* Gets the setting based on the specified name. */
		protected internal override string HandleProperty(RequestContext property) {
			// BankIdPresent reads as True or False, and setting it stores the value. CorrectFITID
			// and CorrectAction read from the transaction at the given index. StatementIndex goes
			// through the validating setter, and StatementCount is read-only. Any other name goes
			// to the base. Sets, and gets on CorrectFITID, CorrectAction or StatementCount, fall
			// through and return empty text.
			if(property.IsNamed("BankIdPresent")) {
				if(property.IsGet()) {
					return bankIdPresent ? "True" : "False";
				} else {
					bankIdPresent = property.GetBoolValue();
				}
			} else if(property.IsNamed("CorrectFITID")) {
				if(property.IsGet()) {
					// The index goes straight to GetItem, and the item is cast to
					// StatementTransaction.
					return ((StatementTransaction)transactions.GetItem(property.GetIndex())).GetCorrectFitId();
				}
			} else if(property.IsNamed("CorrectAction")) {
				if(property.IsGet()) {
					return ((StatementTransaction)transactions.GetItem(property.GetIndex())).GetCorrectAction();
				}
			} else if(property.IsNamed("StatementIndex")) {
				if(property.IsGet()) {
					return "" + GetStatementIndex();
				} else {
					SetStatementIndex(property.GetIntValue());
				}
			} else if(property.IsNamed("StatementCount")) {
				if(property.IsGet()) {
					return "" + statementCount;
				}
			} else {
				return base.HandleProperty(property);
			}

			return "";
		}

		// Data

		private static string[] AccountTypes = { "CHECKING", "SAVINGS", "MONEYMRKT", "CREDITLINE" };
		/// <summary>
		/// Index into AccountTypes, 0 (CHECKING) until set.
		/// </summary>
		private int accountType;
		private EscapedTemplate template = new EscapedTemplate();
		private int statementCount;
		private TextBuffer accountNumber = new TextBuffer();
		/// <summary>
		/// False until ResetRequest, run during construction, sets it to true.
		/// </summary>
		private bool bankIdPresent;
		private TextBuffer bankId = new TextBuffer();
		private TextBuffer endDate = new TextBuffer();
		private TextBuffer startDate = new TextBuffer();
		private int statementIndex;
		private TextBuffer currency = new TextBuffer();
		private TextBuffer ledgerBalance = new TextBuffer();
		private TextBuffer availableBalance = new TextBuffer();
		private TextBuffer availableDateText = new TextBuffer();
		private TextBuffer availableBalanceDate = new TextBuffer();
		private TextBuffer ledgerBalanceDate = new TextBuffer();
		private TextBuffer ledgerDateText = new TextBuffer();
		private TextBuffer startDateText = new TextBuffer();
		private TextBuffer endDateText = new TextBuffer();
		private IBankstatementComponent listener = null;
		/// <summary>
		/// Holds StatementTransaction items in the order they appear in the reply.
		/// </summary>
		private ItemList transactions = new ItemList();
		/// <summary>
		/// Holds ClosingInfo items in the order they appear in the reply.
		/// </summary>
		private ItemList closings = new ItemList();
	}
}
