using System;

namespace App.Banking
{
	internal sealed class BillPayment : OfxFieldHelpers, ICloneable
	{
		public BillPayment()
		{
			_rawMessage.c();
			_amount.c();
			_processDate.c();
			_processDateText.c();
			_dueDate.c();
			_bankId.c();
			_accountId.c();
			_originAccountType = 0;
			_originRouting.c();
			_destinationRouting.c();
			_destinationAccountType = 1;
			_serverTxId.c();
			_payeeId.c();
			_payAccount.c();
			_payeeListId.c();
			_payeeName.c();
			_processCode.c();
			_checkNum.c();
			_memo.c();
			_currency.c();
			_billRef.c();
			_status.c();
		}

		public int Reset()
		{
			_rawMessage.c();
			_amount.c();
			_processDate.c();
			_processDateText.c();
			_dueDate.c();
			_bankId.c();
			_accountId.c();
			_originAccountType = 0;
			_originRouting.c();
			_destinationRouting.c();
			_destinationAccountType = 1;
			_serverTxId.c();
			_payeeId.c();
			_payAccount.c();
			_payeeListId.c();
			_payeeName.c();
			_processCode.c();
			_checkNum.c();
			_memo.c();
			_currency.c();
			_billRef.c();
			_status.c();
			return 0;
		}

		public void WritePayment(OfxReader reader, OfxConnection connection)
		{
			_connection = connection;

			_rawMessage.c(reader.m());
			if (reader.i("PMTRS") || reader.i("PMTMODRS"))
			{
				if (reader.i("PMTRS"))
				{
					reader.TM("PMTRS");
					_status.c("ADDED");
				}
				else
				{
					reader.TM("PMTMODRS");
					_status.c("MODIFIED");
				}
				OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", _serverTxId);
				OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, false);
				OfxFieldHelpers.ReadField(reader, "CURDEF", _currency, false);
				OfxFieldHelpers.ReadField(reader, "CHECKNUM", _checkNum, false);

				reader.TM("PMTINFO");
				if (reader.i("PAYEE"))
				{
					reader.TM("PAYEE");
					_payeeName.c(reader.m());
					reader.TM("..");
				}
				else
				{
					OfxFieldHelpers.ReadRequiredField(reader, "PAYEEID", _payeeId);
				}
				if (_payeeListId.S() == 0)
				{
					OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, false);
				}
				OfxFieldHelpers.ReadRequiredField(reader, "PAYACCT", _payAccount);
				OfxFieldHelpers.ReadRequiredField(reader, "TRNAMT", _amount);
				OfxFieldHelpers.ReadRequiredField(reader, "DTDUE", _dueDate);
				_dueDate.c(_connection.FormatDate(_dueDateText, _dueDate));
				OfxFieldHelpers.ReadField(reader, "MEMO", _memo, false);
				OfxFieldHelpers.ReadField(reader, "BILLREFINFO", _billRef, false);
				reader.TM("");
				OfxFieldHelpers.ReadRequiredField(reader, "BANKID", _bankId);
				OfxFieldHelpers.ReadRequiredField(reader, "ACCTID", _accountId);
				OfxFieldHelpers.ReadRequiredField(reader, "ACCTTYPE", _accountType);
				_originAccountType = ParseAccountType(_accountType.T());
				reader.TM("..");
				if (reader.i("BANKACCTTO"))
				{
					_accountType.c();
					reader.TM("BANKACCTTO");
					OfxFieldHelpers.ReadRequiredField(reader, "BANKID", _originRouting);
					OfxFieldHelpers.ReadRequiredField(reader, "ACCTID", _destinationRouting);
					OfxFieldHelpers.ReadRequiredField(reader, "ACCTTYPE", _accountType);
					_destinationAccountType = ParseAccountType(_accountType.T());
					reader.TM("..");
				}
				reader.TM("");
				OfxFieldHelpers.ReadRequiredField(reader, "PMTPRCCODE", _processCode);
				OfxFieldHelpers.ReadRequiredField(reader, "DTPMTPRC", _processDate);
				reader.TM("..");
			}
			else if (reader.i("PMTCANCRS"))
			{
				reader.TM("PMTCANCRS");
				_status.c("CANCELLED");
				_processCode.c("CANCELLED");
				OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", _serverTxId);
			}
			else if (reader.i("PMTINQRS"))
			{
				reader.TM("PMTINQRS");
				OfxFieldHelpers.ReadRequiredField(reader, "SRVRTID", _serverTxId);
				OfxFieldHelpers.ReadField(reader, "CHECKNUM", _checkNum, false);
				reader.TM("");
				OfxFieldHelpers.ReadRequiredField(reader, "PMTPRCCODE", _processCode);
				OfxFieldHelpers.ReadRequiredField(reader, "DTPMTPRC", _processDate);
				reader.TM("..");
			}
			reader.TM("..");
		}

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
			GetTextLength(memo);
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
			GetTextLength(memo);
		}

		public BillPayment(string bankId, string accountId, int originAccountType, string amount, string dueDate, string memo)
		{
			SetBankId(bankId);
			SetAccountId(accountId);
			SetOriginAccountType(originAccountType);
			SetAmount(amount);
			SetDueDate(dueDate);
			GetTextLength(memo);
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
			return _bankId.c(text);
		}
		public int SetAccountId(string text)
		{
			return _accountId.c(text);
		}
		public int SetOriginRouting(string text)
		{
			return _originRouting.c(text);
		}
		public int SetDestinationRouting(string text)
		{
			return _destinationRouting.c(text);
		}
		public int SetAmount(string text)
		{
			return _amount.c(text);
		}
		public int SetDueDate(string text)
		{
			return _dueDate.c(text);
		}
		public int GetTextLength(string text)
		{
			return _memo.c(text);
		}
		public int SetBillRef(string text)
		{
			return _billRef.c(text);
		}
		public int SetServerTxId(string text)
		{
			return _serverTxId.c(text);
		}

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
			return _bankId.T();
		}
		public string GetAccountId()
		{
			return _accountId.T();
		}
		public int GetOriginAccountType()
		{
			return _originAccountType;
		}
		public string GetOriginRouting()
		{
			return _originRouting.T();
		}
		public string GetDestinationRouting()
		{
			return _destinationRouting.T();
		}
		public int GetDestinationAccountType()
		{
			return _destinationAccountType;
		}
		public string GetRawMessage()
		{
			return _rawMessage.T();
		}
		public string GetAmount()
		{
			return _amount.T();
		}
		public string GetCurrency()
		{
			return _currency.T();
		}
		public string GetServerTxId()
		{
			return _serverTxId.T();
		}
		public string GetCheckNum()
		{
			return _checkNum.T();
		}
		public string GetPayeeId()
		{
			return _payeeId.T();
		}
		public string GetPayAccount()
		{
			return _payAccount.T();
		}
		public string GetPayeeListId()
		{
			return _payeeListId.T();
		}
		public string GetPayeeName()
		{
			return _payeeName.T();
		}
		public string GetMemo()
		{
			return _memo.T();
		}
		public string GetBillRef()
		{
			return _billRef.T();
		}
		public string GetProcessCode()
		{
			return _processCode.T();
		}
		public string GetStatus()
		{
			return _status.T();
		}
		public string GetLookupDescription()
		{
			if (_connection == null) return "";
			return _connection.FormatDateText(_processDateText, _processDate.T());
		}
		public string GetDueDate()
		{
			return _dueDate.T();
		}

		static private int ParseAccountType(string accountType)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.c(accountType);
			if (buffer.W("CHECKING")) return 0;
			if (buffer.W("SAVINGS")) return 1;
			if (buffer.W("MONEYMRKT")) return 2;
			if (buffer.W("CREDITLINE")) return 3;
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
