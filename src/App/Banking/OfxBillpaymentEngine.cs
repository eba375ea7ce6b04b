using System;



namespace App.Banking
{
	/* The engine of the Billpayment component: builds the bill payment requests of the BILLPAY
	   message set from its BillPayment and Payee records, posts them, and reads the answers back
	   into those records. */
	internal sealed class OfxBillpaymentEngine : OfxConnection
	{
		/// <summary>
		/// Indexed by account type number, 0 CHECKING to 3 CREDITLINE; a number outside 0..3 throws
		/// IndexOutOfRangeException in AppendAccount.
		/// </summary>
		private static string[] accountTypes = { "CHECKING", "SAVINGS", "MONEYMRKT", "CREDITLINE" };

		/* Request types: 1 PayBill, 2 ModifyPayment, 3 CancelPayment, 4 GetStatus, 5 AddPayee,
		   6 ModifyPayee, 7 DeletePayee, 8 SynchronizePayees, 9 SynchronizePayments. */
		private int requestType;

		/// <summary>
		/// Set from LOSTSYNC of the last sync answer read; true only for "Y".
		/// </summary>
		private bool lostSync;

		private TextBuffer token = new TextBuffer();

		private EscapedTemplate template = new EscapedTemplate();

		internal BillPayment payment = new BillPayment();

		internal Payee payee = new Payee();

		/// <summary>
		/// Stays null when the owner is not an IBillpaymentHost, and the sync events are then
		/// dropped.
		/// </summary>
		private IBillpaymentHost eventSink = null;

		private ItemList syncedPayees = new ItemList();

		private ItemList syncedPayments = new ItemList();

		private TextBuffer dueDateText = new TextBuffer();

		public OfxBillpaymentEngine(object owner, object syncRoot) : base(owner, syncRoot)
		{
			if (owner is IBillpaymentHost)
				eventSink = (IBillpaymentHost) owner;
			// An EngineException from the first reset goes to ReportError rather than out of the
			// constructor.
			try {
				Initialize();
			} catch(EngineException ex) {
				ReportError(ex);
			}
		}

		public Payee GetPayee()
		{
			return payee;
		}

		public void SetPayee(Payee value)
		{
			payee = value;
		}

		public BillPayment GetPayment()
		{
			return payment;
		}

		public void SetPayment(BillPayment value)
		{
			payment = value;
		}

		public ItemList GetSyncPayees()
		{
			return syncedPayees;
		}

		public ItemList GetSyncPayments()
		{
			return syncedPayments;
		}

		public bool GetLostSync()
		{
			return lostSync;
		}

		private void SetRequestType(int value)
		{
			// 0 means no request made yet; ReadResponseMessages then picks a type from the answer.
			if (value < 0 || value >= 10)
				throw new EngineException(202, "RequestType is invalid.");
			requestType = value;
		}

		private int Initialize()
		{
			ResetState();
			return 0;
		}

		private int ResetState()
		{
			// The token goes back to "0"; each sync request overwrites it with its own argument.
			token.SetText("0");
			requestType = 0;
			lostSync = false;
			payment.Reset();
			payee.Reset();
			syncedPayees.Clear();
			syncedPayments.Clear();
			return 0;
		}

		public override void Reset()
		{
			ResetState();
			base.Reset();
		}

		/* The fields: ~0~ TRNUID, ~1~ BANKACCTFROM, ~2~ TRNAMT, ~3~ PAYEEID or PAYEE, ~4~ BANKACCTTO,
		   ~5~ PAYACCT, ~6~ DTDUE, ~7~ MEMO, ~8~ SRVRTID, ~9~ TOKEN and REJECTIFMISSING, ~10~ PAYEELSTID. */
		private int BuildTemplate()
		{
			// A requestType of 0 loads nothing, so the template of the last request stays in
			// place.
			if (requestType == 1) {
				template.Load
				(
					"<PMTTRNRQ>\r\n" +
					"~0~" +
					"<PMTRQ>\r\n" +
					"<PMTINFO>\r\n" +
					"~1~~2~~3~~10~~4~~5~~6~~7~" +
					"</PMTINFO>\r\n" +
					"</PMTRQ>\r\n" +
					"</PMTTRNRQ>\r\n"
				);
			} else if (requestType == 2) {
				template.Load
				(
					"<PMTTRNRQ>\r\n" +
					"~0~" +
					"<PMTMODRQ>\r\n" +
					"~8~" +
					"<PMTINFO>\r\n" +
					"~1~~2~~3~~10~~4~~5~~6~~7~" +
					"</PMTINFO>\r\n" +
					"</PMTMODRQ>\r\n" +
					"</PMTTRNRQ>\r\n"
				);
			} else if (requestType == 3) {
				template.Load
				(
					"<PMTTRNRQ>\r\n" +
					"~0~" +
					"<PMTCANCRQ>\r\n" +
					"~8~" +
					"</PMTCANCRQ>\r\n" +
					"</PMTTRNRQ>\r\n"
				);
			} else if (requestType == 4) {
				template.Load
				(
					"<PMTINQTRNRQ>\r\n" +
					"~0~" +
					"<PMTINQRQ>\r\n" +
					"~8~" +
					"</PMTINQRQ>\r\n" +
					"</PMTINQTRNRQ>\r\n"
				);
			} else if (requestType == 5) {
				template.Load
				(
					"<PAYEETRNRQ>\r\n" +
					"~0~" +
					"<PAYEERQ>\r\n" +
					"~3~~5~" +
					"</PAYEERQ>\r\n" +
					"</PAYEETRNRQ>\r\n"
				);
			} else if (requestType == 6) {
				template.Load
				(
					"<PAYEETRNRQ>\r\n" +
					"~0~" +
					"<PAYEEMODRQ>\r\n" +
					"~10~~3~~5~" +
					"</PAYEEMODRQ>\r\n" +
					"</PAYEETRNRQ>\r\n"
				);
			} else if (requestType == 7) {
				template.Load
				(
					"<PAYEETRNRQ>\r\n" +
					"~0~" +
					"<PAYEEDELRQ>\r\n" +
					"~10~" +
					"</PAYEEDELRQ>\r\n" +
					"</PAYEETRNRQ>\r\n"
				);
			} else if (requestType == 8) {
				template.Load
				(
					"<PAYEESYNCRQ>\r\n" +
					"~9~" +
					"</PAYEESYNCRQ>\r\n"
				);
			} else if (requestType == 9) {
				template.Load
				(
					"<PMTSYNCRQ>\r\n" +
					"~9~~1~" +
					"</PMTSYNCRQ>\r\n"
				);
			}
			return 0;
		}

		private void ValidateRequest()
		{
			// Each check passes outright for request types that do not use the field: bank and
			// account ids are needed only for 1, 2 and 9, a payee id or name for 1, 2, 5 and 6, an
			// amount for 1 and 2.
			bool present = GetTextLength(payment.GetBankId()) != 0 || (requestType != 1 && requestType != 2 && requestType != 9);
			if (!present) throw new EngineException(2000, "Missing required field: Bank Id is missing in the request.");
			present = GetTextLength(payment.GetAccountId()) != 0 || (requestType != 1 && requestType != 2 && requestType != 9);
			if (!present) throw new EngineException(2000, "Missing required field: Account Number is missing in the request.");
			present = GetTextLength(payee.GetPayeeId()) != 0 || GetTextLength(payee.GetName()) != 0 || (requestType != 1 && requestType != 2 && requestType != 5 && requestType != 6);
			if (!present) throw new EngineException(2000, "Missing required field: Payee is missing in the request.");
			present = GetTextLength(payment.GetAmount()) != 0 || (requestType != 1 && requestType != 2);
			if (!present) throw new EngineException(2000, "Missing required field: Payment Amount is missing in the request.");
		}

		/* Append <name>value, closed as OFX 2.x wants it. */
		private void AppendElement(TextBuffer output, string name, string value)
		{
			output.Append("<");
			output.Append(name);
			output.Append(">");
			output.Append(value);
			// Only a version starting with "2" gets end tags: with "102" this writes
			// <TRNAMT>10.00, with "200" <TRNAMT>10.00</TRNAMT>.
			if (OfxVersion.StartsWith("2")) {
				output.Append("</");
				output.Append(name);
				output.Append(">");
			}
			output.Append("\r\n");
		}

		/* Append a bank account aggregate (BANKACCTFROM, BANKACCTTO). */
		private void AppendAccount(TextBuffer output, string aggregate, string bankId, string accountId, int accountType)
		{
			output.Append("<" + aggregate + ">\r\n");
			AppendElement(output, "BANKID", bankId);
			AppendElement(output, "ACCTID", accountId);
			AppendElement(output, "ACCTTYPE", accountTypes[accountType]);
			output.Append("</" + aggregate + ">\r\n");
		}

		public override void WriteRequestTransactions(TextBuffer output, bool forSending)
		{
			// One slot per ~0~ to ~10~; every field is built for every request, and the loaded
			// template picks the ones it uses.
			string[] values = new string[11];
			TextBuffer field = new TextBuffer();
			GenerateUuid(RandomNonce);
			AppendElement(field, "TRNUID", RandomNonce.GetText());
			values[0] = field.GetText();
			field = new TextBuffer();
			AppendAccount(field, "BANKACCTFROM", payment.GetBankId(), payment.GetAccountId(), payment.GetOriginAccountType());
			values[1] = field.GetText();
			field = new TextBuffer();
			AppendElement(field, "TRNAMT", payment.GetAmount());
			values[2] = field.GetText();
			field = new TextBuffer();
			// ModifyPayee always sends the full PAYEE aggregate; the other requests send PAYEEID
			// whenever one is set.
			if (GetTextLength(payee.GetPayeeId()) > 0 && requestType != 6) {
				AppendElement(field, "PAYEEID", payee.GetPayeeId());
			} else {
				field.SetText("<PAYEE>\r\n");
				// NAME, ADDR1, CITY, STATE, POSTALCODE and PHONE are written even when empty; only
				// ADDR2, ADDR3 and COUNTRY are left out when empty.
				AppendElement(field, "NAME", payee.GetName());
				AppendElement(field, "ADDR1", payee.GetAddress1());
				if (GetTextLength(payee.GetAddress2()) > 0)
					AppendElement(field, "ADDR2", payee.GetAddress2());
				if (GetTextLength(payee.GetAddress3()) > 0)
					AppendElement(field, "ADDR3", payee.GetAddress3());
				AppendElement(field, "CITY", payee.GetCity());
				AppendElement(field, "STATE", payee.GetState());
				AppendElement(field, "POSTALCODE", payee.GetPostalCode());
				if (GetTextLength(payee.GetCountry()) > 0)
					AppendElement(field, "COUNTRY", payee.GetCountry());
				AppendElement(field, "PHONE", payee.GetPhone());
				field.Append("</PAYEE>\r\n");
			}
			values[3] = field.GetText();
			field = new TextBuffer();
			// Written only when both routing values are set; otherwise ~4~ expands to nothing.
			if (GetTextLength(payment.GetOriginRouting()) > 0 && GetTextLength(payment.GetDestinationRouting()) > 0) {
				AppendAccount(field, "BANKACCTTO", payment.GetOriginRouting(), payment.GetDestinationRouting(), payment.GetDestinationAccountType());
			}
			values[4] = field.GetText();
			field = new TextBuffer();
			if (GetTextLength(payee.GetPayAccount()) > 0)
				AppendElement(field, "PAYACCT", payee.GetPayAccount());
			values[5] = field.GetText();
			field = new TextBuffer();
			// DTDUE is always written; with no due date set, its text comes from
			// OfxDateTime.FormatWith on the emptied buffer rather than from the payment.
			if (GetTextLength(payment.GetDueDate()) == 0) {
				dueDateText.SetText("");
				OfxDateTime.FormatWith(dueDateText, GetOfxDateFormat());
			} else {
				ParseDate(dueDateText, payment.GetDueDate());
			}
			AppendElement(field, "DTDUE", dueDateText.GetText());
			values[6] = field.GetText();
			field = new TextBuffer();
			if (GetTextLength(payment.GetMemo()) > 0)
				AppendElement(field, "MEMO", payment.GetMemo());
			if (GetTextLength(payment.GetBillRef()) > 0)
				AppendElement(field, "BILLREFINFO", payment.GetBillRef());
			values[7] = field.GetText();
			field = new TextBuffer();
			AppendElement(field, "SRVRTID", payment.GetServerTxId());
			values[8] = field.GetText();
			field = new TextBuffer();
			// A token of "REFRESH", in any case, sends REFRESH Y in place of a TOKEN element.
			if (token.EqualsIgnoreCase("REFRESH")) {
				AppendElement(field, "REFRESH", "Y");
			} else {
				AppendElement(field, "TOKEN", token.GetText());
			}
			AppendElement(field, "REJECTIFMISSING", "N");
			values[9] = field.GetText();
			field = new TextBuffer();
			if (GetTextLength(payee.GetPayeeListId()) > 0)
				AppendElement(field, "PAYEELSTID", payee.GetPayeeListId());
			values[10] = field.GetText();
			// forSending wraps the transactions in the BILLPAY message set; without it only the
			// transaction aggregates are written.
			if (forSending) {
				output.Append("<BILLPAYMSGSRQV1>\r\n");
			}
			template.Expand(output, values, 11, false);
			if (forSending) {
				output.Append("</BILLPAYMSGSRQV1>\r\n");
			}
		}

		public int PayBill()
		{
			SetRequestType(1);
			// The type must be set first, since BuildTemplate, ValidateRequest and the writer all
			// read it; a failed validation throws before anything is sent.
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int ModifyPayment(string paymentId)
		{
			SetRequestType(2);
			// Stored on the payment so that ~8~ carries it as SRVRTID.
			payment.SetServerTxId(paymentId);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int CancelPayment(string paymentId)
		{
			SetRequestType(3);
			payment.SetServerTxId(paymentId);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int GetStatus(string paymentId)
		{
			SetRequestType(4);
			payment.SetServerTxId(paymentId);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int AddPayee()
		{
			SetRequestType(5);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int ModifyPayee(string payeeListId)
		{
			SetRequestType(6);
			// Stored on the payee so that ~10~ carries it as PAYEELSTID.
			payee.SetPayeeListId(payeeListId);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int DeletePayee(string payeeListId)
		{
			SetRequestType(7);
			payee.SetPayeeListId(payeeListId);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public string SynchronizePayees(string syncToken)
		{
			SetRequestType(8);
			token.SetText(syncToken);
			BuildTemplate();
			ValidateRequest();
			// The result of SendRequest is dropped; what is returned is the token as it stands
			// once the answer has been read.
			SendRequest();
			return token.GetText();
		}

		public string SynchronizePayments(string syncToken)
		{
			SetRequestType(9);
			token.SetText(syncToken);
			BuildTemplate();
			ValidateRequest();
			SendRequest();
			return token.GetText();
		}

		public override int ReadResponseMessages()
		{
			Document.MoveTo("/OFX");
			// An answer without BILLPAYMSGSRSV1 leaves every record as it was.
			if (Document.HasNode("BILLPAYMSGSRSV1") == false) {
				return 0;
			}
			Document.MoveTo("BILLPAYMSGSRSV1");
			// With no request made, the type is taken from the first transaction aggregate found
			// and stays set until the next request or Reset; PMTTRNRS maps to 1, so a modify or
			// cancel answer read this way is handled as a payment.
			if (requestType == 0) {
				if (Document.HasNode("PMTTRNRS") == true) {
					SetRequestType(1);
				} else if (Document.HasNode("PMTINQTRNRS") == true) {
					SetRequestType(4);
				} else if (Document.HasNode("PAYEETRNRS") == true) {
					SetRequestType(5);
				} else if (Document.HasNode("PAYEESYNCRS") == true) {
					SetRequestType(8);
				} else if (Document.HasNode("PMTSYNCRS") == true) {
					SetRequestType(9);
				}
			}
			// Types 1 to 3 all answer in PMTTRNRS, 5 to 7 in PAYEETRNRS.
			if (requestType >= 1 && requestType <= 3) {
				CheckStatus("PMTTRNRS");
				payment.WritePayment(Document, this);
			} else if (requestType == 4) {
				CheckStatus("PMTINQTRNRS");
				payment.WritePayment(Document, this);
			} else if (requestType >= 5 && requestType <= 7) {
				CheckStatus("PAYEETRNRS");
				payee.WritePayeeChange(Document);
			} else if (requestType == 8 || requestType == 9) {
				ReadSync(requestType == 8 ? "PAYEESYNCRS" : "PMTSYNCRS", requestType == 8 ? "PAYEETRNRS" : "PMTTRNRS");
			}
			return 0;
		}

		/* Read a sync answer: its token, LOSTSYNC, and each transaction aggregate in it, firing an event for each. */
		private void ReadSync(string syncName, string transactionName)
		{
			TextBuffer lost = new TextBuffer();
			// Both lists are emptied first, so they hold only this answer's records.
			syncedPayees.Clear();
			syncedPayments.Clear();
			CheckStatus(syncName);
			CopyResponseValue(token, Document, "TOKEN", true);
			CopyResponseValue(lost, Document, "../LOSTSYNC", false);
			// Absent or anything but "Y", in any case, gives false.
			lostSync = lost.EqualsIgnoreCase("Y");
			Document.MoveTo("..");
			int first = FindResponseIndex(Document, Document.GetCurrentPath(), transactionName);
			// Only a positive index starts the walk; otherwise no records are read and no events
			// fire.
			if (first > 0) {
				TextBuffer path = new TextBuffer();
				// [n] counts every child whatever its name, so each child from first on is read as
				// a record, until the first missing position.
				for (int index = first; ; index++) {
					path.SetText("[");
					path.AppendInt(index);
					path.Append("]");
					if (Document.HasNode(path.GetText()) == false) {
						break;
					}
					Document.MoveTo(path.GetText());
					if (requestType == 8) {
						Payee record = new Payee();
						// The record is listed before it is filled, so it stays in the list even
						// if filling it throws.
						syncedPayees.Add(record);
						record.WritePayeeChange(Document);
					} else {
						BillPayment record = new BillPayment();
						syncedPayments.Add(record);
						record.WritePayment(Document, this);
					}
					Document.MoveTo("..");
				}
			}
			// Events fire only after all records are read, so a handler already sees the full
			// lists.
			for (int index = 0; index < syncedPayees.GetCount(); index++) {
				Payee record = (Payee) syncedPayees.GetItem(index);
				RaiseSyncPayees(record);
			}
			for (int index = 0; index < syncedPayments.GetCount(); index++) {
				BillPayment record = (BillPayment) syncedPayments.GetItem(index);
				RaiseSyncPayments(record);
			}
		}

		private void RaiseSyncPayees(Payee record)
		{
			if (eventSink == null) return;
			eventSink.FireSyncPayees(record.GetPendingPayeeId(), record.GetStatus(), record.GetPayeeId(), record.GetIdScope(), record.GetPayeeListId(), record.GetPayAccount(), record.GetName(), record.GetAddress1(), record.GetAddress2(), record.GetAddress3(), record.GetCity(), record.GetState(), record.GetPostalCode(), record.GetCountry(), record.GetPhone());
		}

		private void RaiseSyncPayments(BillPayment record)
		{
			if (eventSink == null) return;
			eventSink.FireSyncPayments(record.GetRawMessage(), record.GetStatus(), record.GetServerTxId(), record.GetPayeeId(), record.GetPayeeListId(), record.GetPayAccount(), record.GetPayeeName(), record.GetAmount(), record.GetAccountId(), record.GetProcessCode(), record.GetLookupDescription());
		}
	}
}
