/*
 * Holds one request message and the reply text for it. SetRequest parses the request with the tag
 * writer set up in the constructor. It then classifies the request by matching the name of the
 * element reached at "/" against a fixed table of message-type prefixes. On a match, the TRNUID
 * text becomes the transaction id and the prefix becomes the request type, which the getters
 * return. Response and security-list text are only stored as given.
 */
using System;

namespace App.Banking
{
	internal sealed class BatchRequest : OfxFieldHelpers, ICloneable
	{
		private TextBuffer _request = new TextBuffer();
		private TextBuffer _requestType = new TextBuffer();
		private TextBuffer _transactionId = new TextBuffer();
		private TextBuffer _response = new TextBuffer();
		private TextBuffer _securityList = new TextBuffer();
		private OfxTagWriter _tagWriter = new OfxTagWriter(null, new object());

		public BatchRequest()
		{
			int index = 0;
			// The table is static, so all instances share it and each construction refills the
			// same nine slots; SetRequest loops over exactly these nine entries.
			_messageTypes[index++] = "ACCTINFO";
			_messageTypes[index++] = "STMT";
			_messageTypes[index++] = "INTRA";
			_messageTypes[index++] = "CCSTMT";
			_messageTypes[index++] = "LOANSTMT";
			_messageTypes[index++] = "INVSTMT";
			_messageTypes[index++] = "INTER";
			_messageTypes[index++] = "BILLPAY";
			_messageTypes[index++] = "PROF";

			_request.Clear();
			_requestType.Clear();
			_transactionId.Clear();
			_response.Clear();
			_securityList.Clear();
			_tagWriter.Reset();

			_tagWriter.SetTrimText(true);
			_tagWriter.SetOptionalEndTags(true);
			_tagWriter.SetReadNamespaces(true);
			_tagWriter.RegisterKnownTags();
		}

		public string GetRequest()
		{
			return _request.GetText();
		}

		public string GetRequestType()
		{
			return _requestType.GetText();
		}

		public string GetTransactionId()
		{
			return _transactionId.GetText();
		}

		public string GetResponse()
		{
			return _response.GetText();
		}

		public int SetRequest(string request)
		{
			// Zero-length input returns at once and leaves the earlier request, type and id in
			// place.
			if (GetTextLength(request) == 0) return 0;

			// The parse options are applied again before every parse, the same three as in the
			// constructor.
			_tagWriter.SetTrimText(true);
			_tagWriter.SetOptionalEndTags(true);
			_tagWriter.SetReadNamespaces(true);

			TextBuffer buffer = new TextBuffer();
			_request.SetText(request);
			_tagWriter.Parse(request);
			_tagWriter.MoveTo("/");
			buffer.SetText(_tagWriter.GetElementName());
			for (int index = 0; index < 9; index++)
			{
				// This is a prefix match, so "STMTRQ" yields "STMT", while "CCSTMTRQ" matches only
				// "CCSTMT" because "STMT" is not its prefix. If nothing matches, the type and id
				// keep their previous values; the method returns 0 either way.
				if (buffer.StartsWith(_messageTypes[index]))
				{
					_tagWriter.MoveTo("TRNUID");
					_transactionId.SetText(_tagWriter.GetText());
					_requestType.SetText(_messageTypes[index]);
				}
			}

			return 0;
		}

		public void SetTransactionId(string text)
		{
			_transactionId.SetText(text);
		}

		public void SetResponse(string text)
		{
			_response.SetText(text);
		}

		public void SetSecurityList(string text)
		{
			_securityList.SetText(text);
		}

		static private string[] _messageTypes = new string [9];
	}
}
