/*
 * Models one bill payment: constructors and setters fill it for an outgoing request, and
 * WritePayment fills it from a reply held by an OfxReader. WritePayment recognises three reply
 * kinds (add or modify, cancel, and inquiry), sets a status text to match, and walks into nested
 * aggregates, stepping back out with ".." after each. Account types are kept as integers 0 to 3,
 * both in the setters' range check and in ParseAccountType. The connection passed to WritePayment
 * is kept and later formats the due date and the processing-date text.
 */
using System;

namespace App.Banking
{
	internal sealed class BillPayment : OfxFieldHelpers, ICloneable
	{
		public BillPayment()
		{
			_rawMessage.Clear();
			_amount.Clear();
			_processDate.Clear();
			_processDateText.Clear();
			_dueDate.Clear();
			_bankId.Clear();
			_accountId.Clear();
			// Origin defaults to 0 and destination to 1, the values ParseAccountType gives for
			// CHECKING and SAVINGS; the field initializers give the same two defaults to the other
			// constructors.
			_originAccountType = 0;
			_originRouting.Clear();
			_destinationRouting.Clear();
			_destinationAccountType = 1;
			_serverTxId.Clear();
			_payeeId.Clear();
			_payAccount.Clear();
			_payeeListId.Clear();
			_payeeName.Clear();
			_processCode.Clear();
			_checkNum.Clear();
			_memo.Clear();
			_currency.Clear();
			_billRef.Clear();
			_status.Clear();
		}

		/// <summary>
		/// Clears the same fields as the constructor; _connection, _accountType and _dueDateText
		/// are left as they are, so GetLookupDescription still formats after a reset. Always
		/// returns 0.
		/// </summary>
		public int Reset()
		{
			_rawMessage.Clear();
			_amount.Clear();
			_processDate.Clear();
			_processDateText.Clear();
			_dueDate.Clear();
			_bankId.Clear();
			_accountId.Clear();
			_originAccountType = 0;
			_originRouting.Clear();
			_destinationRouting.Clear();
			_destinationAccountType = 1;
			_serverTxId.Clear();
			_payeeId.Clear();
			_payAccount.Clear();
			_payeeListId.Clear();
			_payeeName.Clear();
			_processCode.Clear();
			_checkNum.Clear();
			_memo.Clear();
			_currency.Clear();
			_billRef.Clear();
			_status.Clear();
			return 0;
		}

		public void WritePayment(OfxReader reader, OfxConnection connection)
		{
			// Stored first because the due-date formatting below and GetLookupDescription depend
			// on it.
			_connection = connection;

			// The raw markup is stored for every reply, even one that matches none of the three
			// branches; such a reply changes nothing else except the final MoveTo.
			_rawMessage.SetText(reader.GetMarkup());
			if (reader.HasElement("PMTRS") || reader.HasElement("PMTMODRS"))
			{
				if (reader.HasElement("PMTRS"))
				{
					reader.MoveTo("PMTRS");
					_status.SetText("ADDED");
				}
				else
				{
					reader.MoveTo("PMTMODRS");
					_status.SetText("MODIFIED");
				}
				// These are read at the reply level, before moving into PMTINFO.
				OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", _serverTxId);
				OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, false);
				OfxFieldHelpers.ReadField(reader, "CURDEF", _currency, false);
				OfxFieldHelpers.ReadField(reader, "CHECKNUM", _checkNum, false);

				reader.MoveTo("PMTINFO");
				if (reader.HasElement("PAYEE"))
				{
					reader.MoveTo("PAYEE");
					// The whole markup of the PAYEE aggregate is stored here, not a single name
					// field; a reply without PAYEE must carry PAYEEID instead.
					_payeeName.SetText(reader.GetMarkup());
					reader.MoveTo("..");
				}
				else
				{
					OfxFieldHelpers.ReadRequiredField(reader, "PAYEEID", _payeeId);
				}
				// A payee list id found at the reply level wins; only when none was read is one
				// looked for inside PMTINFO.
				if (_payeeListId.GetLength() == 0)
				{
					OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, false);
				}
				OfxFieldHelpers.ReadRequiredField(reader, "PAYACCT", _payAccount);
				OfxFieldHelpers.ReadRequiredField(reader, "TRNAMT", _amount);
				OfxFieldHelpers.ReadRequiredField(reader, "DTDUE", _dueDate);
				// Needs the connection set at the top. The raw DTDUE text is replaced by its
				// formatted form, so GetDueDate returns formatted text after a reply.
				_dueDate.SetText(_connection.FormatDate(_dueDateText, _dueDate));
				OfxFieldHelpers.ReadField(reader, "MEMO", _memo, false);
				OfxFieldHelpers.ReadField(reader, "BILLREFINFO", _billRef, false);
				reader.MoveTo("");
				OfxFieldHelpers.ReadRequiredField(reader, "BANKID", _bankId);
				OfxFieldHelpers.ReadRequiredField(reader, "ACCTID", _accountId);
				OfxFieldHelpers.ReadRequiredField(reader, "ACCTTYPE", _accountType);
				// Example: ACCTTYPE "MONEYMRKT" gives 2; an unrecognised value gives 0, the same
				// as CHECKING.
				_originAccountType = ParseAccountType(_accountType.GetText());
				reader.MoveTo("..");
				if (reader.HasElement("BANKACCTTO"))
				{
					// _accountType is reused for the destination account, so it is cleared before
					// the second ACCTTYPE is read.
					_accountType.Clear();
					reader.MoveTo("BANKACCTTO");
					// The BANKID of BANKACCTTO goes into _originRouting and its ACCTID into
					// _destinationRouting. Without BANKACCTTO, these and the destination type keep
					// their earlier values.
					OfxFieldHelpers.ReadRequiredField(reader, "BANKID", _originRouting);
					OfxFieldHelpers.ReadRequiredField(reader, "ACCTID", _destinationRouting);
					OfxFieldHelpers.ReadRequiredField(reader, "ACCTTYPE", _accountType);
					_destinationAccountType = ParseAccountType(_accountType.GetText());
					reader.MoveTo("..");
				}
				reader.MoveTo("");
				OfxFieldHelpers.ReadRequiredField(reader, "PMTPRCCODE", _processCode);
				OfxFieldHelpers.ReadRequiredField(reader, "DTPMTPRC", _processDate);
				reader.MoveTo("..");
			}
			else if (reader.HasElement("PMTCANCRS"))
			{
				reader.MoveTo("PMTCANCRS");
				_status.SetText("CANCELLED");
				// A cancellation reply carries only the server id, so the process code is given
				// the same text as the status.
				_processCode.SetText("CANCELLED");
				OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", _serverTxId);
			}
			else if (reader.HasElement("PMTINQRS"))
			{
				// An inquiry reply leaves _status unchanged.
				reader.MoveTo("PMTINQRS");
				OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", _serverTxId);
				OfxFieldHelpers.ReadField(reader, "CHECKNUM", _checkNum, false);
				reader.MoveTo("");
				OfxFieldHelpers.ReadRequiredField(reader, "PMTPRCCODE", _processCode);
				OfxFieldHelpers.ReadRequiredField(reader, "DTPMTPRC", _processDate);
				reader.MoveTo("..");
			}
			// Steps out of whichever reply aggregate was entered.
			reader.MoveTo("..");
		}

		/// <summary>
		/// The parameterized constructors do not run the default constructor. Fields start from
		/// their initializers, and each overload sets only the values it names.
		/// </summary>
		public BillPayment(string serverTxId)
		{
			SetServerTxId(serverTxId);
		}

		public BillPayment(string serverTxId, string bankId, string accountId, int originAccountType)
		{
			SetServerTxId(serverTxId);
			SetBankId(bankId);
			SetAccountId(accountId);
			SetOriginAccountType(originAccountType);
		}

		public BillPayment(string bankId, string accountId, int originAccountType)
		{
			SetBankId(bankId);
			SetAccountId(accountId);
			SetOriginAccountType(originAccountType);
		}

		public BillPayment(string bankId, string accountId, int originAccountType, string originRouting, string destinationRouting, int destinationAccountType, string amount, string dueDate, string memo)
		{
			SetBankId(bankId);
			SetAccountId(accountId);
			SetOriginAccountType(originAccountType);
			SetOriginRouting(originRouting);
			SetDestinationRouting(destinationRouting);
			SetDestinationAccountType(destinationAccountType);
			SetAmount(amount);
			SetDueDate(dueDate);
			SetMemo(memo);
		}

		public BillPayment(string serverTxId, string bankId, string accountId, int originAccountType, string originRouting, string destinationRouting, int destinationAccountType, string amount, string dueDate, string memo)
		{
			SetServerTxId(serverTxId);
			SetBankId(bankId);
			SetAccountId(accountId);
			SetOriginAccountType(originAccountType);
			SetOriginRouting(originRouting);
			SetDestinationRouting(destinationRouting);
			SetDestinationAccountType(destinationAccountType);
			SetAmount(amount);
			SetDueDate(dueDate);
			SetMemo(memo);
		}

		public BillPayment(string bankId, string accountId, int originAccountType, string amount, string dueDate, string memo)
		{
			SetBankId(bankId);
			SetAccountId(accountId);
			SetOriginAccountType(originAccountType);
			SetAmount(amount);
			SetDueDate(dueDate);
			SetMemo(memo);
		}

		public BillPayment(string bankId, string accountId, int originAccountType, string amount, string dueDate)
		{
			SetBankId(bankId);
			SetAccountId(accountId);
			SetOriginAccountType(originAccountType);
			SetAmount(amount);
			SetDueDate(dueDate);
		}

		public int SetBankId(string text)
		{
			return _bankId.SetText(text);
		}
		public int SetAccountId(string text)
		{
			return _accountId.SetText(text);
		}
		public int SetOriginRouting(string text)
		{
			return _originRouting.SetText(text);
		}
		public int SetDestinationRouting(string text)
		{
			return _destinationRouting.SetText(text);
		}
		public int SetAmount(string text)
		{
			return _amount.SetText(text);
		}
		public int SetDueDate(string text)
		{
			return _dueDate.SetText(text);
		}
		public int SetMemo(string text)
		{
			return _memo.SetText(text);
		}
		public int SetBillRef(string text)
		{
			return _billRef.SetText(text);
		}
		public int SetServerTxId(string text)
		{
			return _serverTxId.SetText(text);
		}

		/// <summary>
		/// Accepts only 0 to 3. For example, 4 or -1 throws EngineException with code 202 and
		/// leaves the stored type unchanged.
		/// </summary>
		public void SetOriginAccountType(int accountType)
		{
			if (accountType < 0 || accountType >= 4) throw new EngineException(202, "Origin AccountType is invalid.");
			_originAccountType = accountType;
		}

		public void SetDestinationAccountType(int accountType)
		{
			if (accountType < 0 || accountType >= 4) throw new EngineException(202, "Destination AccountType is invalid.");
			_destinationAccountType = accountType;
		}

		public string GetBankId()
		{
			return _bankId.GetText();
		}
		public string GetAccountId()
		{
			return _accountId.GetText();
		}
		public int GetOriginAccountType()
		{
			return _originAccountType;
		}
		public string GetOriginRouting()
		{
			return _originRouting.GetText();
		}
		public string GetDestinationRouting()
		{
			return _destinationRouting.GetText();
		}
		public int GetDestinationAccountType()
		{
			return _destinationAccountType;
		}
		public string GetRawMessage()
		{
			return _rawMessage.GetText();
		}
		public string GetAmount()
		{
			return _amount.GetText();
		}
		public string GetCurrency()
		{
			return _currency.GetText();
		}
		public string GetServerTxId()
		{
			return _serverTxId.GetText();
		}
		public string GetCheckNum()
		{
			return _checkNum.GetText();
		}
		public string GetPayeeId()
		{
			return _payeeId.GetText();
		}
		public string GetPayAccount()
		{
			return _payAccount.GetText();
		}
		public string GetPayeeListId()
		{
			return _payeeListId.GetText();
		}
		public string GetPayeeName()
		{
			return _payeeName.GetText();
		}
		public string GetMemo()
		{
			return _memo.GetText();
		}
		public string GetBillRef()
		{
			return _billRef.GetText();
		}
		public string GetProcessCode()
		{
			return _processCode.GetText();
		}
		public string GetStatus()
		{
			return _status.GetText();
		}
		/// <summary>
		/// Returns an empty string until WritePayment has supplied a connection; after that, the
		/// connection formats the DTPMTPRC text together with _processDateText.
		/// </summary>
		public string GetLookupDescription()
		{
			if (_connection == null) return "";
			return _connection.FormatDateText(_processDateText, _processDate.GetText());
		}
		public string GetDueDate()
		{
			return _dueDate.GetText();
		}

		/// <summary>
		/// Maps the four exact account-type words to 0 through 3 in table order; any other text
		/// maps to 0.
		/// </summary>
		static private int ParseAccountType(string accountType)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.SetText(accountType);
			if (buffer.EqualsExact("CHECKING")) return 0;
			if (buffer.EqualsExact("SAVINGS")) return 1;
			if (buffer.EqualsExact("MONEYMRKT")) return 2;
			if (buffer.EqualsExact("CREDITLINE")) return 3;
			return 0;
		}

		private int _originAccountType;
		private int _destinationAccountType = 1;
		TextBuffer _bankId = new TextBuffer();
		TextBuffer _accountId = new TextBuffer();
		TextBuffer _originRouting = new TextBuffer();
		TextBuffer _destinationRouting = new TextBuffer();
		TextBuffer _amount = new TextBuffer();
		TextBuffer _currency = new TextBuffer();
		TextBuffer _memo = new TextBuffer();
		TextBuffer _billRef = new TextBuffer();
		TextBuffer _checkNum = new TextBuffer();
		TextBuffer _processDate = new TextBuffer();
		TextBuffer _processDateText = new TextBuffer();
		TextBuffer _dueDate = new TextBuffer();
		TextBuffer _dueDateText = new TextBuffer();
		TextBuffer _serverTxId = new TextBuffer();
		TextBuffer _payeeId = new TextBuffer();
		TextBuffer _payAccount = new TextBuffer();
		TextBuffer _payeeListId = new TextBuffer();
		TextBuffer _payeeName = new TextBuffer();
		TextBuffer _processCode = new TextBuffer();
		TextBuffer _status = new TextBuffer();
		TextBuffer _rawMessage = new TextBuffer();
		TextBuffer _accountType = new TextBuffer();
		OfxConnection _connection = null;
	}
}
