using System;

namespace App.Banking
{
	internal sealed class StatementRequest2 : OfxFieldHelpers, ICloneable
	{
		private TextBuffer _accountInfo = new TextBuffer();
		private TextBuffer _transactionId = new TextBuffer();
		private TextBuffer _statementId = new TextBuffer();
		private TextBuffer _bankId = new TextBuffer();
		private TextBuffer _tag = new TextBuffer();
		private OfxTagWriter _tagWriter = new OfxTagWriter(null, new object());

		public StatementRequest2()
		{
			int index = 0;
			_messageTypes[index++] = "ACCTINFO";
			_messageTypes[index++] = "STMT";
			_messageTypes[index++] = "INTRA";
			_messageTypes[index++] = "CCSTMT";
			_messageTypes[index++] = "LOANSTMT";
			_messageTypes[index++] = "INVSTMT";
			_messageTypes[index++] = "INTER";
			_messageTypes[index++] = "BILLPAY";
			_messageTypes[index++] = "PROF";

			_accountInfo.Clear();
			_transactionId.Clear();
			_statementId.Clear();
			_bankId.Clear();
			_tag.Clear();
			_tagWriter.Reset();

			_tagWriter.SetTrimText(true);
			_tagWriter.SetOptionalEndTags(true);
			_tagWriter.SetReadNamespaces(true);
			_tagWriter.RegisterKnownTags();
		}

		public string GetAccountInfo()
		{
			return _accountInfo.GetText();
		}

		public string GetTransactionId()
		{
			return _transactionId.GetText();
		}

		public string GetStatementId()
		{
			return _statementId.GetText();
		}

		public string GetBankId()
		{
			return _bankId.GetText();
		}

		public int ProcessResponse(string response)
		{
			if (GetTextLength(response) == 0) return 0;

			_tagWriter.SetTrimText(true);
			_tagWriter.SetOptionalEndTags(true);
			_tagWriter.SetReadNamespaces(true);

			TextBuffer buffer = new TextBuffer();
			_accountInfo.SetText(response);
			((OfxReader)_tagWriter).Parse(response);
			_tagWriter.MoveTo("/");
			buffer.SetText(_tagWriter.GetElementName());
			for (int index = 0; index < 9; index++)
			{
				if (buffer.StartsWith(_messageTypes[index]))
				{
					_tagWriter.MoveTo("TRNUID");
					_statementId.SetText(_tagWriter.GetText());
					_transactionId.SetText(_messageTypes[index]);
				}
			}

			return 0;
		}

		public void SetStatementId(string text)
		{
			_statementId.SetText(text);
		}

		public void SetBankId(string text)
		{
			_bankId.SetText(text);
		}

		public void SetTag(string text)
		{
			_tag.SetText(text);
		}

		static private string[] _messageTypes = new string [9];
	}
}
