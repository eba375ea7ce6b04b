using System;

namespace App.Banking {
	internal sealed class StatementRequest : OfxConnection {
		// Class constructor

		public StatementRequest(Object owner, Object context) : base(owner, context) {
			if(owner is IBankstatementComponent) listener = (IBankstatementComponent)owner;

			try {
				Initialize();
			} catch(EngineException e) {
				T(e);
			}
		}

		// Methods

		/* Set the account number. */
		public void SetAccountNumber(string number) {
			accountNumber.c(number);
		}

		/* Set the account type. */
		public void SetAccountType(int type) {
			if(type < 0 || type >= 4) {
				throw new EngineException(202, "AccountType is invalid.");
			}
			accountType = type;
		}

		/* Set the bank ID. */
		public void SetRequestUrl(string id) {
			bankId.c(id);
		}

		/* Set the end date. */
		public int SetEndDate(string date) {
			ParseDate(endDate, date);
			return 0;
		}

		/* Set the start date. */
		public int SetStartDate(string date) {
			ParseDate(startDate, date);
			return 0;
		}

		/* Set the flag that requires the bank ID in the request. */
		public int SetIncludeTransactions(bool present) {
			bankIdPresent = present;
			return 0;
		}

		/* Set the statement index. */
		public void SetStatementIndex(int index) {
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
			return accountNumber.T();
		}

		/* Get the bank ID. */
		public string GetSessionCookie() {
			return bankId.T();
		}

		/* Get the end date. */
		public string GetEndDateFormatted() {
			return FormatDateText(endDateText, endDate.T());
		}

		/* Get the start date. */
		public string GetUserCred1() {
			return FormatDateText(startDateText, startDate.T());
		}

		/* Get the currency type of the balance. */
		public string GetOfxVersion() {
			return currency.T();
		}

		/* Get the ledger balance. */
		public string GetAccessKey() {
			return FormatAmount(ledgerBalance.T());
		}

		/* Get the available balance. */
		public string GetAvailableBalance() {
			return FormatAmount(availableBalance.T());
		}

		/* Get the as of date of the ledger balance. */
		public string GetClientUid() {
			return FormatDateText(ledgerDateText, ledgerBalanceDate.T());
		}

		/* Get the as of date of the available balance. */
		public string GetAppVersion() {
			return FormatDateText(availableDateText, availableBalanceDate.T());
		}

		/* Get the statement index. */
		public int GetStatementIndex() {
			return statementIndex;
		}

		/* Get the count of statement in response. */
		public int GetUserId() {
			return statementCount;
		}

		/* Get the transactions. */
		public ItemList GetCorrections() {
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
			if(OfxVersion.d("1")) {
				if(GetStatementType() == 0) {
					template.Load("");
				} else if(GetStatementType() == 1) {
					template.Load("<STMTENDTRNRQ>\r\n" + "<TRNUID>~0~\r\n" + "<STMTENDRQ>\r\n" + "<BANKACCTFROM>\r\n" + "<BANKID>~1~\r\n" + "<ACCTID>~2~\r\n" + "<ACCTTYPE>~3~\r\n" + "</BANKACCTFROM>\r\n" + "~4~~5~" + "</STMTENDRQ>\r\n" + "</STMTENDTRNRQ>\r\n");
				}
			} else if(OfxVersion.d("2")) {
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
			statementCount = 0;

			SetAccountNumber("");
			SetAccountType(0);
			SetRequestUrl("");
			SetEndDate("");
			SetStartDate("");
			SetStatementIndex(0);
			SetIncludeTransactions(true);
			ClearRequest();
		}

		/* Clear this instance for reuse. */
		public override int ClearRequest() {
			availableBalance.c("0");
			availableBalanceDate.c("");
			ledgerBalance.c("0");
			ledgerBalanceDate.c("");
			currency.c("");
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
			if(((IEngineAccess)this).g(GetSessionCookie()) == 0 && IsBankIdPresent()) {
				throw new EngineException(2000, "Missing required field: Bank Id is missing in the request.");
			}
			if(((IEngineAccess)this).g(GetAccountNumber()) == 0) {
				throw new EngineException(2000, "Missing required field: Account Number is missing in the request.");
			}
		}

		/* Create the statement request. */
		public override void WriteRequestTransactions(TextBuffer request, bool wrap) {
			PrepareTemplate();

			string[] values = new string[7];

			GenerateUuid(RandomNonce);
			values[0] = RandomNonce.T();
			values[1] = GetSessionCookie();
			values[2] = GetAccountNumber();
			values[3] = AccountTypes[accountType];

			TextBuffer start = new TextBuffer();

			if(startDate.S() > 0) {
				start.c("<DTSTART>");
				start.u(startDate.T());

				if(OfxVersion.d("2")) {
					start.u("</DTSTART>");
				}

				start.u("\r\n");
			}

			values[4] = start.T();

			TextBuffer end = new TextBuffer();

			if(endDate.S() > 0) {
				end.c("<DTEND>");
				end.u(endDate.T());

				if(OfxVersion.d("2")) {
					end.u("</DTEND>");
				}

				end.u("\r\n");
			}

			values[5] = end.T();

			TextBuffer images = new TextBuffer();
			if(this.IsIncludeImages()) {
				if(GetStatementType() == 0) {
					images.c("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				} else if(GetStatementType() == 1) {
					images.c("");
				}
			}

			values[6] = images.T();

			if(wrap) {
				request.u("");
			}

			template.Expand(request, values, 7, !wrap);

			if(wrap) {
				request.u("");
			}
		}

		/* Retrieve Statement */
		public int PrepareStatement() {
			SetStatementType(0);
			Validate();

			return SendRequest();
		}

		/* Retrieve Statement End */
		public int PrepareClosing() {
			SetStatementType(1);
			Validate();

			return SendRequest();
		}


		/* Process the response. */
		public override int CollectInvestmentLists() {
			int result = 0;

			TextBuffer path = new TextBuffer();

			statementCount = 0;

			if(Document.i("") ||
					Document.i("") ||
					Document.i("")) {
				if(Document.i("")) {
					Document.TM("");
				} else if(Document.i("")) {
					Document.TM("");
				}

				if(Document.i("")) {
					SetStatementType(0);
					CountStatements();

					if(GetStatementIndex() > 0) {
						path.c("[");
						path.r(GetStatementIndex() + 1);
						path.u("]");
						if(!Document.i(path.T())) {
							throw new EngineException(432, "Invalid StatementIndex.");
						}
						Document.TM(path.T());
					}
				} else if(Document.i("")) {
					SetStatementType(1);
				}

				if(GetStatementType() == 0) {
					if(p(Document.ll(), "") == 0) {
						CheckStatus("");

						if(GetStatementIndex() > 0) {
							Document.TM("..");
							path.c("[");
							path.r(GetStatementIndex() + 1);
							path.u("]");
							Document.TM(path.T());
						}
					} else {
						CheckStatus("");
					}

					CopyResponseValue(currency, Document, "STMTRS/CURDEF", true);

					TextBuffer type = new TextBuffer();

					if(Document.i("")) {
						CopyResponseValue(type, Document, "../BANKACCTFROM/ACCTTYPE2", true);
					} else {
						CopyResponseValue(type, Document, "../BANKACCTFROM/ACCTTYPE", true);
					}

					for(int index = 0; index < 4; index++) {
						if(type.p(AccountTypes[index])) {
							accountType = index;
							break;
						}
					}

					CopyResponseValue(bankId, Document, "../BANKID", true);
					CopyResponseValue(accountNumber, Document, "../ACCTID", true);
					CopyResponseValue(ledgerBalance, Document, "../../LEDGERBAL/BALAMT", true);
					CopyResponseValue(ledgerBalanceDate, Document, "../DTASOF", true);

					if(Document.i("../../AVAILBAL/")) {
						CopyResponseValue(availableBalance, Document, "../../AVAILBAL/BALAMT", true);
						CopyResponseValue(availableBalanceDate, Document, "../DTASOF", true);
					} else {
						availableBalance.c("");
						availableBalanceDate.c("");
					}

					if(Document.i("../../BANKTRANLIST")) {
						Document.TM("../../BANKTRANLIST");
						CopyResponseValue(startDate, Document, "DTSTART", false);

						if(startDate.S() > 0) {
							CopyResponseValue(endDate, Document, "../DTEND", false);
						} else {
							CopyResponseValue(endDate, Document, "DTEND", false);
						}

						if(startDate.S() > 0 || endDate.S() > 0) {
							Document.TM("..");
						}

						while(true) {
							path.c("STMTTRN[");
							path.r(transactions.a() + 1);
							path.u("]");
							if(!Document.i(path.T())) {
								break;
							}

							StatementTransaction transaction = new StatementTransaction();
							transactions.Add(transaction);

							StatementTransaction current = (StatementTransaction)transactions.J();

							Document.TM(path.T());
							current.Load(Document, this);
							Document.TM("..");
						}
					}

					if(GetUserId() == 0) {
						while(!Document.i("") && Document.i("..")) {
							Document.TM("..");
						}

						CountStatements();
					}
				} else if(GetStatementType() == 1) {
					if(p(Document.ll(), "") == 0) {
						CheckStatus("");
					} else {
						CheckStatus("");
					}

					CopyResponseValue(currency, Document, "STMTENDRS/CURDEF", true);

					Document.TM("..");

					while(true) {
						path.c("CLOSING[");
						path.r(closings.a() + 1);
						path.u("]");
						if(!Document.i(path.T())) {
							break;
						}

						AccountInfo2 closing = new AccountInfo2();
						closings.Add(closing);

						AccountInfo2 current = (AccountInfo2)closings.J();

						Document.TM(path.T());
						current.ReadAccount(Document, this);
						Document.TM("..");
					}

				}
			}

			return result;
		}

		/* Get the total of statement count. */
		private void CountStatements() {
			int count = 0;

			TextBuffer path = new TextBuffer();

			path.c("");
			path.r(count + 1);
			path.u("]");

			while(Document.i(path.T())) {
				count++;
				path.c("");
				path.r(count + 1);
				path.u("]");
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
			if(property.w("BankIdPresent")) {
				if(property.i()) {
					return bankIdPresent ? "True" : "False";
				} else {
					bankIdPresent = property.X();
				}
			} else if(property.w("CorrectFITID")) {
				if(property.i()) {
					return ((StatementTransaction)transactions.a(property.E())).GetCorrectFitId();
				}
			} else if(property.w("CorrectAction")) {
				if(property.i()) {
					return ((StatementTransaction)transactions.a(property.E())).GetCorrectAction();
				}
			} else if(property.w("StatementIndex")) {
				if(property.i()) {
					return "" + GetStatementIndex();
				} else {
					SetStatementIndex(property.c());
				}
			} else if(property.w("StatementCount")) {
				if(property.i()) {
					return "" + statementCount;
				}
			} else {
				return base.HandleProperty(property);
			}

			return "";
		}

		// Data

		private static string[] AccountTypes = { "CHECKING", "SAVINGS", "MONEYMRKT", "CREDITLINE" };
		private int accountType;
		private EscapedTemplate template = new EscapedTemplate();
		private int statementCount;
		private TextBuffer accountNumber = new TextBuffer();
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
		private ItemList transactions = new ItemList();
		private ItemList closings = new ItemList();
	}
}
