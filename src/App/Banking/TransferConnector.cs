/*
 * Builds OFX funds-transfer requests (add, modify, cancel, synchronize) and parses the replies,
 * either into a single TransferRequest or into a list of synced transfers. Each public operation
 * sets the request type, then BuildTemplate picks a message skeleton containing ~n~ placeholders,
 * then ValidateRequest checks the required fields, and then SendRequest is called. The overrides
 * WriteRequestTransactions and ReadResponseMessages fill the placeholders from the transfer and
 * read the reply back. The request type, the sync token, the template and the transfer object are
 * state shared across these calls, so the type must be set before the template is built and before
 * the reply is read. Errors, connection status and synced transfers go to an optional event sink.
 */
using System;



namespace App.Banking
{
	/// <summary>
	/// Request type codes used throughout are 0 none, 1 add, 2 modify, 3 cancel and 4 synchronize.
	/// Transfer type codes are 0 (decide from bank ids), 1 (intra) and 2 (inter).
	/// </summary>
	internal sealed class TransferConnector : OfxConnection
	{
		/// <summary>
		/// Indexed by the account type codes of the transfer. Code 4 (CREDITCARD) is handled apart
		/// from the others: it gets no BANKID, BRANCHID or ACCTTYPE, and a code-4 destination is
		/// wrapped in CCACCTTO instead of BANKACCTTO.
		/// </summary>
		private static string[] accountTypes = { "CHECKING", "SAVINGS", "MONEYMRKT", "CREDITLINE", "CREDITCARD" };

		/// <summary>
		/// Ordered to match the request type codes 0 to 4, the same range that SetRequestType
		/// accepts.
		/// </summary>
		private static string[] requestTypeNames = { "NONE", "ADD", "MODIFY", "CANCEL", "SYNCHRONIZE" };

		private static string[] actionNames = { "NONE", "ADD", "MODIFY", "CANCEL" };

		/// <summary>
		/// Kept in 0..4 by SetRequestType. Zero means the type is not known yet, which lets
		/// WriteRequestTransactions fall back to batchTransferType and lets ReadResponseMessages
		/// infer the type from the reply.
		/// </summary>
		private int requestType;

		/// <summary>
		/// Read and written only through the BatchTransferType property. It is used only when
		/// requestType is still 0 at write time.
		/// </summary>
		private int batchTransferType;

		/// <summary>
		/// Set through the TransferType property and reset to 0 by ResetState. In BuildTemplate, 1
		/// forces the INTRA messages and 2 forces the INTER messages; any other value leaves the
		/// choice made from the bank ids.
		/// </summary>
		private int transferType;

		/// <summary>
		/// Updated by each synchronize reply. It is true only when LOSTSYNC reads Y, ignoring case.
		/// </summary>
		private bool lostSync;

		/// <summary>
		/// Synchronization token. It is "0" after a reset, and the value REFRESH (any case) is
		/// written as a REFRESH element instead of a TOKEN element.
		/// </summary>
		private TextBuffer token = new TextBuffer();

		/// <summary>
		/// Loaded by BuildTemplate and expanded with seven fields by WriteRequestTransactions, so a
		/// stale template stays in use until BuildTemplate runs again.
		/// </summary>
		private EscapedTemplate template = new EscapedTemplate();

		/// <summary>
		/// Supplies the outgoing values and receives the parsed add, modify or cancel reply.
		/// WriteRequestTransactions may also write its destination bank id.
		/// </summary>
		internal TransferRequest transfer = new TransferRequest();

		private IBanktransferComponent eventSink = null;

		/// <summary>
		/// Emptied and refilled on every synchronize reply, one record per transfer response found.
		/// </summary>
		private ItemList syncedTransfers = new ItemList();

		/// <summary>
		/// Scratch buffer for the DTDUE value, reused across requests and overwritten on every add
		/// or modify.
		/// </summary>
		private TextBuffer dueDateText = new TextBuffer();

		/// <summary>
		/// If the component does not implement IBanktransferComponent, eventSink stays null and
		/// every event raised later is silently dropped. An EngineException from initialization is
		/// passed to ReportError instead of escaping the constructor.
		/// </summary>
		public TransferConnector(object component, object context) : base(component, context)
		{
			if (component is IBanktransferComponent)
				eventSink = (IBanktransferComponent) component;
			try {
				Initialize();
			} catch(EngineException ex) {
				ReportError(ex);
			}
		}

		public TransferRequest GetTransfer()
		{
			return transfer;
		}

		public void SetTransfer(TransferRequest request)
		{
			transfer = request;
		}

		/// <summary>
		/// Replaces the token text; despite the name, nothing is appended. Always returns 0.
		/// </summary>
		public int AppendToken(string value)
		{
			token.SetText(value);
			return 0;
		}

		/// <summary>
		/// Codes outside 0..4 throw EngineException 202 and leave the previous request type in
		/// place.
		/// </summary>
		public void SetRequestType(int type)
		{
			if (type < 0 || type >= 5)
				throw new EngineException(202, "RequestType is invalid.");
			requestType = type;
		}

		public int GetBatchTransferType()
		{
			return batchTransferType;
		}

		public int GetRequestType()
		{
			return requestType;
		}

		public string GetToken()
		{
			return token.GetText();
		}

		public bool IsLostSync()
		{
			return lostSync;
		}

		public ItemList GetSyncedTransfers()
		{
			return syncedTransfers;
		}

		/// <summary>
		/// Always returns 0. Its only work is the same reset that Reset performs.
		/// </summary>
		private int Initialize()
		{
			ResetState();
			return 0;
		}

		/// <summary>
		/// Chooses the message skeleton from OfxVersion, requestType and the intra/inter decision.
		/// Placeholders are ~0~ TRNUID nonce, ~1~ from-account elements, ~2~ to-account aggregate,
		/// ~3~ amount, ~4~ due date, ~5~ server transaction id and ~6~ token or refresh element. If
		/// OfxVersion starts with neither 1 nor 2, or requestType is 0, nothing is loaded and the
		/// previous template remains.
		/// </summary>
		private int BuildTemplate()
		{
			// OFX 1.x is SGML style, so leaf elements such as TRNUID and TRNAMT carry no closing
			// tag here, unlike the 2.x branch below.
			if (OfxVersion.StartsWith("1")) {
				if (requestType == 1) {
					// INTRA is chosen when the destination bank id is empty or compares equal to
					// the source bank id. For example, source 111 and destination 222 gives INTER,
					// while source 111 and an empty destination gives INTRA.
					if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
						template.Load
			                                (
			                                        "<INTRATRNRQ>\r\n" +
				                                "<TRNUID>~0~\r\n" +
				                                "<INTRARQ>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTRARQ>\r\n" +
				                                "</INTRATRNRQ>\r\n"
						);
					} else {
						template.Load
			                                (
			                                        "<INTERTRNRQ>\r\n" +
				                                "<TRNUID>~0~\r\n" +
				                                "<INTERRQ>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTERRQ>\r\n" +
				                                "</INTERTRNRQ>\r\n"
						);
					}
					// A transferType of 1 or 2 reloads the template and overrides the bank-id
					// choice just made. For example, equal bank ids with transferType 2 still
					// produce INTERTRNRQ.
					if (transferType == 2) {
						template.Load
				                (
				                        "<INTERTRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTERRQ>\r\n" +
				                        "<XFERINFO>\r\n" +
				                        "~1~" +
				                        "~2~" +
				                        "<TRNAMT>~3~\r\n" +
				                        "~4~" +
				                        "</XFERINFO>\r\n" +
				                        "</INTERRQ>\r\n" +
				                        "</INTERTRNRQ>\r\n"
						);
					} else if (transferType == 1) {
						template.Load
				                (
				                        "<INTRATRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTRARQ>\r\n" +
				                        "<XFERINFO>\r\n" +
				                        "~1~" +
				                        "~2~" +
				                        "<TRNAMT>~3~\r\n" +
				                        "~4~" +
				                        "</XFERINFO>\r\n" +
				                        "</INTRARQ>\r\n" +
				                        "</INTRATRNRQ>\r\n"
						);
					}
				} else if (requestType == 2) {
					// Modify uses the same layout as add, wrapped in INTRAMODRQ or INTERMODRQ, and
					// adds SRVRTID (~5~) to identify the transfer being changed.
					if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
						template.Load
				                (
				                        "<INTRATRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTRAMODRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "<XFERINFO>\r\n" +
				                        "~1~" +
				                        "~2~" +
				                        "<TRNAMT>~3~\r\n" +
				                        "~4~" +
				                        "</XFERINFO>\r\n" +
				                        "</INTRAMODRQ>\r\n" +
				                        "</INTRATRNRQ>\r\n"
						);
					} else {
						template.Load
				                (
				                        "<INTERTRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTERMODRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "<XFERINFO>\r\n" +
				                        "~1~" +
				                        "~2~" +
				                        "<TRNAMT>~3~\r\n" +
				                        "~4~" +
				                        "</XFERINFO>\r\n" +
				                        "</INTERMODRQ>\r\n" +
				                        "</INTERTRNRQ>\r\n"
						);
					}
					if (transferType == 2) {
						template.Load
				                (
				                        "<INTERTRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTERMODRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "<XFERINFO>\r\n" +
				                        "~1~" +
				                        "~2~" +
				                        "<TRNAMT>~3~\r\n" +
				                        "~4~" +
				                        "</XFERINFO>\r\n" +
				                        "</INTERMODRQ>\r\n" +
				                        "</INTERTRNRQ>\r\n"
						);
					} else if (transferType == 1) {
						template.Load
				                (
				                        "<INTRATRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTRAMODRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "<XFERINFO>\r\n" +
				                        "~1~" +
				                        "~2~" +
				                        "<TRNAMT>~3~\r\n" +
				                        "~4~" +
				                        "</XFERINFO>\r\n" +
				                        "</INTRAMODRQ>\r\n" +
				                        "</INTRATRNRQ>\r\n"
						);
					}
				} else if (requestType == 3) {
					// Cancel carries only TRNUID and SRVRTID, so the account, amount and due-date
					// fields are computed at write time but not placed into the message.
					if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
						template.Load
				                (
				                        "<INTRATRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTRACANRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "</INTRACANRQ>\r\n" +
				                        "</INTRATRNRQ>\r\n"
						);
					} else {
						template.Load
				                (
				                        "<INTERTRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTERCANRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "</INTERCANRQ>\r\n" +
				                        "</INTERTRNRQ>\r\n"
						);
					}
					if (transferType == 2) {
						template.Load
				                (
				                        "<INTERTRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTERCANRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "</INTERCANRQ>\r\n" +
				                        "</INTERTRNRQ>\r\n"
						);
					} else if (transferType == 1) {
						template.Load
				                (
				                        "<INTRATRNRQ>\r\n" +
				                        "<TRNUID>~0~\r\n" +
				                        "<INTRACANRQ>\r\n" +
				                        "<SRVRTID>~5~\r\n" +
				                        "</INTRACANRQ>\r\n" +
				                        "</INTRATRNRQ>\r\n"
						);
					}
				} else if (requestType == 4) {
					// Synchronize has no TRNUID wrapper. It sends the token or refresh element
					// (~6~), REJECTIFMISSING N and the from-account elements (~1~).
					if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
						template.Load
				                (
				                        "<INTRASYNCRQ>\r\n" +
				                        "~6~" +
				                        "<REJECTIFMISSING>N\r\n" +
				                        "~1~" +
				                        "</INTRASYNCRQ>\r\n"
						);
					} else {
						template.Load
				                (
				                        "<INTERSYNCRQ>\r\n" +
				                        "~6~" +
				                        "<REJECTIFMISSING>N\r\n" +
				                        "~1~" +
				                        "</INTERSYNCRQ>\r\n"
						);
					}
					if (transferType == 2) {
						template.Load
				                (
				                        "<INTERSYNCRQ>\r\n" +
				                        "~6~" +
				                        "<REJECTIFMISSING>N\r\n" +
				                        "~1~" +
				                        "</INTERSYNCRQ>\r\n"
						);
					} else if (transferType == 1) {
						template.Load
				                (
				                        "<INTRASYNCRQ>\r\n" +
				                        "~6~" +
				                        "<REJECTIFMISSING>N\r\n" +
				                        "~1~" +
				                        "</INTRASYNCRQ>\r\n"
						);
					}
				}
			} else {
				// Same decision tree as the 1.x branch, except that every leaf element gets an
				// explicit closing tag, as OFX 2.x XML requires.
				if (OfxVersion.StartsWith("2")) {
					if (requestType == 1) {
						if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
							template.Load
				                        (
				                                "<INTRATRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTRARQ>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTRARQ>\r\n" +
				                                "</INTRATRNRQ>\r\n"
							);
						} else {
							template.Load
				                        (
				                                "<INTERTRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTERRQ>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTERRQ>\r\n" +
				                                "</INTERTRNRQ>\r\n"
							);
						}
						if (transferType == 2) {
							template.Load
				                        (
				                                "<INTERTRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTERRQ>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTERRQ>\r\n" +
				                                "</INTERTRNRQ>\r\n"
							);
						} else if (transferType == 1) {
							template.Load
				                        (
				                                "<INTRATRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTRARQ>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTRARQ>\r\n" +
				                                "</INTRATRNRQ>\r\n"
							);
						}
					} else if (requestType == 2) {
						if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
							template.Load
				                        (
				                                "<INTRATRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTRAMODRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTRAMODRQ>\r\n" +
				                                "</INTRATRNRQ>\r\n"
							);
						} else {
							template.Load
				                        (
				                                "<INTERTRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTERMODRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTERMODRQ>\r\n" +
				                                "</INTERTRNRQ>\r\n"
							);
						}
						if (transferType == 2) {
							template.Load
				                        (
				                                "<INTERTRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTERMODRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTERMODRQ>\r\n" +
				                                "</INTERTRNRQ>\r\n"
							);
						} else if (transferType == 1) {
							template.Load
				                        (
				                                "<INTRATRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTRAMODRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "<XFERINFO>\r\n" +
				                                "~1~" +
				                                "~2~" +
				                                "<TRNAMT>~3~" +
				                                "</TRNAMT>\r\n" +
				                                "~4~" +
				                                "</XFERINFO>\r\n" +
				                                "</INTRAMODRQ>\r\n" +
				                                "</INTRATRNRQ>\r\n"
							);
						}
					} else if (requestType == 3) {
						if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
							template.Load
				                        (
				                                "<INTRATRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTRACANRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "</INTRACANRQ>\r\n" +
				                                "</INTRATRNRQ>\r\n"
							);
						} else {
							template.Load
				                        (
				                                "<INTERTRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTERCANRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "</INTERCANRQ>\r\n" +
				                                "</INTERTRNRQ>\r\n"
							);
						}
						if (transferType == 2) {
							template.Load
				                        (
				                                "<INTERTRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTERCANRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "</INTERCANRQ>\r\n" +
				                                "</INTERTRNRQ>\r\n"
							);
						} else if (transferType == 1) {
							template.Load
				                        (
				                                "<INTRATRNRQ>\r\n" +
				                                "<TRNUID>~0~" +
				                                "</TRNUID>\r\n" +
				                                "<INTRACANRQ>\r\n" +
				                                "<SRVRTID>~5~" +
				                                "</SRVRTID>\r\n" +
				                                "</INTRACANRQ>\r\n" +
				                                "</INTRATRNRQ>\r\n"
							);
						}
					} else if (requestType == 4) {
						// The 2.x synchronize skeleton closes REJECTIFMISSING but otherwise
						// matches the 1.x one.
						if (GetTextLength(transfer.GetOriginBankId()) == 0 || CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
							template.Load
				                        (
				                                "<INTRASYNCRQ>\r\n" +
				                                "~6~" +
				                                "<REJECTIFMISSING>N" +
				                                "</REJECTIFMISSING>\r\n" +
				                                "~1~" +
				                                "</INTRASYNCRQ>\r\n"
							);
						} else {
							template.Load
				                        (
				                                "<INTERSYNCRQ>\r\n" +
				                                "~6~" +
				                                "<REJECTIFMISSING>N" +
				                                "</REJECTIFMISSING>\r\n" +
				                                "~1~" +
				                                "</INTERSYNCRQ>\r\n"
							);
						}
						if (transferType == 2) {
							template.Load
				                        (
				                                "<INTERSYNCRQ>\r\n" +
				                                "~6~" +
				                                "<REJECTIFMISSING>N" +
				                                "</REJECTIFMISSING>\r\n" +
				                                "~1~" +
				                                "</INTERSYNCRQ>\r\n"
							);
						} else if (transferType == 1) {
							template.Load
				                        (
				                                "<INTRASYNCRQ>\r\n" +
				                                "~6~" +
				                                "<REJECTIFMISSING>N" +
				                                "</REJECTIFMISSING>\r\n" +
				                                "~1~" +
				                                "</INTRASYNCRQ>\r\n"
							);
						}
					}
				}
			}
			// Always returns 0, whether or not a template was loaded.
			return 0;
		}

		/// <summary>
		/// Sets the token to "0", clears the base request and resets transferType to 0. requestType
		/// and batchTransferType are left as they were.
		/// </summary>
		private int ResetState()
		{
			AppendToken("0");
			ClearRequest();
			transferType = 0;
			return 0;
		}

		public override int ClearRequest()
		{
			// While the request type is 4, the sync token is kept across a clear so that a
			// synchronize can still send it. Any other type resets the token to "0".
			if (GetRequestType() != 4) {
				token.SetText("0");
			}
			return base.ClearRequest();
		}

		/// <summary>
		/// Local state is reset first, then the base connection state.
		/// </summary>
		public override void Reset()
		{
			ResetState();
			base.Reset();
		}

		/// <summary>
		/// Each failed check throws EngineException 2000. Source bank id and source account id are
		/// required for every type except cancel (3), so they are also required for synchronize.
		/// Destination account id and amount are required only for add (1) and modify (2). The
		/// message texts are fixed and do not match the getter names.
		/// </summary>
		private void ValidateRequest()
		{
			bool present = GetTextLength(transfer.GetSourceBankId()) != 0 || GetRequestType() == 3;
			if (!present) throw new EngineException(2000, "Missing required field: Origin Bank Id is missing in the request.");
			present = GetTextLength(transfer.GetSourceAccountId()) != 0 || GetRequestType() == 3;
			if (!present) throw new EngineException(2000, "Missing required field: Origin Account Number is missing in the request.");
			present = GetTextLength(transfer.GetOriginAccountId()) != 0 || (GetRequestType() != 1 && GetRequestType() != 2);
			if (!present) throw new EngineException(2000, "Missing required field: Destination Account Number is missing in the request.");
			present = GetTextLength(transfer.GetAmount()) != 0 || (GetRequestType() != 1 && GetRequestType() != 2);
			if (!present) throw new EngineException(2000, "Missing required field: Transfer Amount is missing in the request.");
		}

		/// <summary>
		/// Assembles the seven template fields from the transfer, then expands the template into
		/// output.
		/// </summary>
		public override void WriteRequestTransactions(TextBuffer output, bool forSending)
		{
			string[] fields = new string[7];
			// When no operation set a type but the BatchTransferType property did, that type is
			// adopted and the template is built and validated here. This path needs a non-zero
			// batch type; with both values at 0, the existing template is expanded as is.
			if (GetRequestType() == 0 && GetBatchTransferType() != 0) {
				SetRequestType(GetBatchTransferType());
				BuildTemplate();
				ValidateRequest();
			}
			// A fresh nonce is generated on every write, so each request gets a new TRNUID.
			GenerateUuid(RandomNonce);
			fields[0] = RandomNonce.GetText();
			fields[3] = transfer.GetAmount();
			fields[5] = transfer.GetServerTransactionId();
			TextBuffer syncElement;
			syncElement = new TextBuffer();
			// A token of REFRESH (any case) asks for a full refresh with REFRESH Y. Any other
			// token, including the default "0", is sent as TOKEN.
			if (token.EqualsIgnoreCase("REFRESH")) {
				syncElement.SetText("<REFRESH>Y");
				if (OfxVersion.StartsWith("2")) {
					syncElement.Append("</REFRESH>");
				}
			} else {
				syncElement.SetText("<TOKEN>");
				syncElement.Append(token.GetText());
				if (OfxVersion.StartsWith("2")) {
					syncElement.Append("</TOKEN>");
				}
			}
			syncElement.Append("\r\n");
			fields[6] = syncElement.GetText();
			TextBuffer fromAccount;
			fromAccount = new TextBuffer();
			// For account type 4 the from-account fields start with ACCTID alone. Other types add
			// BANKID, and BRANCHID when one is set.
			if (transfer.GetOriginAccountType() != 4) {
				fromAccount.SetText("");
				fromAccount.Append("<BANKID>");
				fromAccount.Append(transfer.GetSourceBankId());
				if (OfxVersion.StartsWith("2")) {
					fromAccount.Append("</BANKID>");
				}
				fromAccount.Append("\r\n");
				if (GetTextLength(transfer.GetSourceBranchId()) > 0) {
					fromAccount.Append("<BRANCHID>");
					fromAccount.Append(transfer.GetSourceBranchId());
					if (OfxVersion.StartsWith("2")) {
						fromAccount.Append("</BRANCHID>");
					}
					fromAccount.Append("\r\n");
				}
			} else
				fromAccount.SetText("");
			fromAccount.Append("<ACCTID>");
			fromAccount.Append(transfer.GetSourceAccountId());
			if (OfxVersion.StartsWith("2")) {
				fromAccount.Append("</ACCTID>");
			}
			fromAccount.Append("\r\n");
			if (transfer.GetOriginAccountType() != 4) {
				fromAccount.Append("<ACCTTYPE>");
				// The type code indexes accountTypes directly, so a code outside 0..4 throws
				// IndexOutOfRangeException here.
				fromAccount.Append(accountTypes[transfer.GetOriginAccountType()]);
				if (OfxVersion.StartsWith("2")) {
					fromAccount.Append("</ACCTTYPE>");
				}
				fromAccount.Append("\r\n");
			}
			if (GetTextLength(transfer.GetSourceAccountKey()) > 0) {
				fromAccount.Append("<ACCTKEY>");
				fromAccount.Append(transfer.GetSourceAccountKey());
				if (OfxVersion.StartsWith("2")) {
					fromAccount.Append("</ACCTKEY>");
				}
				fromAccount.Append("\r\n");
			}
			if (transfer.GetOriginAccountType() != 4) {
				fromAccount.Append("");
			} else {
				fromAccount.Append("");
			}
			fields[1] = fromAccount.GetText();
			TextBuffer toAccount;
			toAccount = new TextBuffer();
			// Destination type 4 is wrapped in CCACCTTO with no bank fields; any other type is
			// wrapped in BANKACCTTO.
			if (transfer.GetDestinationAccountType() != 4) {
				toAccount.SetText("<BANKACCTTO>\r\n");
				toAccount.Append("<BANKID>");
				// An empty destination bank id is filled from the source bank id and stored back
				// on the transfer. From then on the two compare equal, so the next BuildTemplate
				// picks INTRA unless transferType says otherwise.
				if (GetTextLength(transfer.GetOriginBankId()) == 0)
					transfer.SetOriginBankId(transfer.GetSourceBankId());
				toAccount.Append(transfer.GetOriginBankId());
				if (OfxVersion.StartsWith("2")) {
					toAccount.Append("</BANKID>");
				}
				toAccount.Append("\r\n");
				if (GetTextLength(transfer.GetOriginBranchId()) > 0) {
					toAccount.Append("<BRANCHID>");
					toAccount.Append(transfer.GetOriginBranchId());
					if (OfxVersion.StartsWith("2")) {
						toAccount.Append("</BRANCHID>");
					}
					toAccount.Append("\r\n");
				}
			} else {
				toAccount.SetText("<CCACCTTO>\r\n");
			}
			toAccount.Append("<ACCTID>");
			toAccount.Append(transfer.GetOriginAccountId());
			if (OfxVersion.StartsWith("2")) {
				toAccount.Append("</ACCTID>");
			}
			toAccount.Append("\r\n");
			if (transfer.GetDestinationAccountType() != 4) {
				toAccount.Append("<ACCTTYPE>");
				toAccount.Append(accountTypes[transfer.GetDestinationAccountType()]);
				if (OfxVersion.StartsWith("2")) {
					toAccount.Append("</ACCTTYPE>");
				}
				toAccount.Append("\r\n");
			}
			// ACCTKEY is written only when a destination account key is present, mirroring the
			// source-side handling above.
			if (GetTextLength(transfer.GetOriginAccountKey()) > 0) {
				toAccount.Append("<ACCTKEY>");
				toAccount.Append(transfer.GetOriginAccountKey());
				if (OfxVersion.StartsWith("2")) {
					toAccount.Append("</ACCTKEY>");
				}
				toAccount.Append("\r\n");
			}
			if (transfer.GetDestinationAccountType() != 4) {
				toAccount.Append("</BANKACCTTO>\r\n");
			} else {
				toAccount.Append("</CCACCTTO>\r\n");
			}
			fields[2] = toAccount.GetText();
			TextBuffer dueDate;
			dueDate = new TextBuffer();
			// DTDUE is produced only for add and modify. With no due date on the transfer,
			// dueDateText is cleared and filled by OfxDateTime.FormatWith using the connection's
			// date format; otherwise the given date is parsed into it.
			if (GetRequestType() == 1 || GetRequestType() == 2) {
				if (GetTextLength(transfer.GetDueDate()) == 0) {
					dueDateText.SetText("");
					OfxDateTime.FormatWith(dueDateText, GetOfxDateFormat());
				} else {
					ParseDate(dueDateText, transfer.GetDueDate());
				}
				dueDate.SetText("<DTDUE>");
				dueDate.Append(dueDateText.GetText());
				if (OfxVersion.StartsWith("2")) {
					dueDate.Append("</DTDUE>");
				}
				dueDate.Append("\r\n");
			}
			fields[4] = dueDate.GetText();
			if (forSending) {
				if (CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
					output.Append("");
				} else {
					output.Append("");
				}
			}
			// Replaces ~0~ to ~6~ in the loaded template with fields[0] to fields[6].
			template.Expand(output, fields, 7, false);
			if (forSending) {
				if (CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
					output.Append("");
				} else {
					output.Append("");
				}
			}
		}

		/// <summary>
		/// The order matters: the type must be set before BuildTemplate reads it, and validation
		/// runs before anything is sent. Returns whatever SendRequest returns.
		/// </summary>
		public int AddTransfer()
		{
			SetRequestType(1);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		/// <summary>
		/// The server transaction id is stored before the write so that it fills SRVRTID (~5~).
		/// </summary>
		public int ModifyTransfer(string transferId)
		{
			SetRequestType(2);
			transfer.SetServerTransactionId(transferId);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		/// <summary>
		/// Cancel needs only the server transaction id; validation skips the bank and account
		/// checks for type 3.
		/// </summary>
		public int CancelTransfer(string transferId)
		{
			SetRequestType(3);
			transfer.SetServerTransactionId(transferId);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		/// <summary>
		/// The caller's token is stored before the template is built because ClearRequest keeps it
		/// only while the type is 4. The return value is the token after the reply has been read,
		/// since ReadResponseMessages copies TOKEN from the response into it. The result of
		/// SendRequest is not returned.
		/// </summary>
		public string SynchronizeTransfer(string syncToken)
		{
			SetRequestType(4);
			AppendToken(syncToken);
			BuildTemplate();
			ValidateRequest();
			SendRequest();
			return GetToken();
		}

		/// <summary>
		/// Always returns 0. Failures surface through CheckStatus or exceptions, not through the
		/// return value.
		/// </summary>
		public override int ReadResponseMessages()
		{
			int result = 0;
			// With no request type set, the type is inferred from which response nodes exist, and
			// the cursor is then moved back up one level.
			if (GetRequestType() == 0) {
				if (Document.HasNode("") == true) {
					Document.MoveTo("");
				} else if (Document.HasNode("") == true) {
					Document.MoveTo("");
				}
				if (Document.HasNode("") == true || Document.HasNode("") == true) {
					SetRequestType(1);
				} else if (Document.HasNode("") == true || Document.HasNode("") == true) {
					SetRequestType(2);
				} else if (Document.HasNode("") == true || Document.HasNode("") == true) {
					SetRequestType(3);
				} else if (Document.HasNode("INTRASYNCRS/") == true || Document.HasNode("INTERSYNCRS/") == true) {
					SetRequestType(4);
				}
				Document.MoveTo("..");
			}
			// Add, modify and cancel replies check the status and then parse the single transfer
			// into the shared transfer object, overwriting its fields.
			if (GetRequestType() == 1 || GetRequestType() == 2 || GetRequestType() == 3) {
				if (Document.HasNode("") == true) {
					Document.MoveTo("");
				} else if (Document.HasNode("") == true) {
					Document.MoveTo("");
				}
				if (Document.HasNode("") == true || CompareText(Document.GetText(), "") == 0) {
					if (Document.HasNode("") == true) {
						CheckStatus("");
					} else {
						CheckStatus("");
					}
				} else if (Document.HasNode("") == true || CompareText(Document.GetText(), "") == 0) {
					if (Document.HasNode("") == true) {
						CheckStatus("");
					} else {
						CheckStatus("");
					}
				}
				transfer.ReadTransfer(Document, this);
			} else if (GetRequestType() == 4) {
				TextBuffer lostSyncText;
				lostSyncText = new TextBuffer();
				// The previous sync results are discarded before this reply is read.
				syncedTransfers.Clear();
				if (Document.HasNode("") == true) {
					Document.MoveTo("");
				}
				// Looks for the sync response aggregate at an absolute path first and then at a
				// relative one, INTRA before INTER. Only the first match is status-checked.
				if (Document.HasNode("/INTRASYNCRS") == true) {
					CheckStatus("/INTRASYNCRS");
				} else if (Document.HasNode("INTRASYNCRS") == true) {
					CheckStatus("INTRASYNCRS");
				} else if (Document.HasNode("/INTERSYNCRS") == true) {
					CheckStatus("/INTERSYNCRS");
				} else if (Document.HasNode("INTERSYNCRS") == true) {
					CheckStatus("INTERSYNCRS");
				}
				// The new token from the reply replaces the stored one; SynchronizeTransfer
				// returns this value.
				CopyResponseValue(token, Document, "TOKEN", true);
				// LOSTSYNC is read relative to the parent of the current node. Any value other
				// than Y, ignoring case, leaves lostSync false.
				CopyResponseValue(lostSyncText, Document, "../LOSTSYNC", false);
				lostSync = lostSyncText.EqualsIgnoreCase("Y");
				Document.MoveTo("../");
				int firstIndex;
				// Finds the position of the first INTRATRNRS child, or the first INTERTRNRS child
				// if that search returns 0. A result of 0 means none was found and no records are
				// read.
				firstIndex = FindResponseIndex(Document, Document.GetCurrentPath(), "INTRATRNRS");
				if (firstIndex == 0)
					firstIndex = FindResponseIndex(Document, Document.GetCurrentPath(), "INTERTRNRS");
				if (firstIndex > 0) {
					TextBuffer path;
					path = new TextBuffer();
					// Reads consecutive children by position, starting at the first match and
					// stopping at the first missing index. For example, with firstIndex 3 and two
					// records read so far, the next path is [5]. Each record is added to the list
					// first and then filled in place.
					while (true) {
						path.SetText("[");
						path.AppendInt(firstIndex + syncedTransfers.GetCount());
						path.Append("]");
						if (Document.HasNode(path.GetText()) == false) {
							break;
						} TransferRequest added;
						added = new TransferRequest();
						syncedTransfers.Add(added);
						TransferRequest record;
						record = (TransferRequest) syncedTransfers.GetLast();
						Document.MoveTo(path.GetText());
						record.ReadTransfer(Document, this);
                                                Document.MoveTo("..");
					}
				}
				// One SyncTransfers event is raised per record, in document order, after all
				// records have been parsed.
				for (int index = 0; index < syncedTransfers.GetCount(); index++) {
					TransferRequest synced;
					synced = (TransferRequest) syncedTransfers.GetItem(index);
					RaiseSyncTransfers(synced.GetTransactionId(), synced.GetActionCode(), synced.GetServerTransactionId(), synced.GetAmount(), synced.GetSourceAccountId(), synced.GetOriginAccountId(), synced.GetTransferProcessCode(), synced.GetPostedDateText());
				}
			}
			return result;
		}

		/// <summary>
		/// Forwards only the event, code and description to the sink. The detail argument is not
		/// passed on.
		/// </summary>
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
		{
			if (eventSink != null) {
				eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		/// <summary>
		/// Errors are dropped when there is no event sink.
		/// </summary>
		public override void RaiseError(int code, string message)
		{
			if (eventSink != null) {
				eventSink.FireError(code, message);
			}
		}

		/// <summary>
		/// Forwards one synced transfer's fields to the sink, or does nothing when there is no
		/// sink.
		/// </summary>
		public void RaiseSyncTransfers(string transferAggregate, string transferTxType, string transferId, string transferAmount, string fromAccountId, string toAccountId, string transferStatus, string transferDatePosted)
		{
			if (eventSink == null) return;
			eventSink.FireSyncTransfers(transferAggregate, transferTxType, transferId, transferAmount, fromAccountId, toAccountId, transferStatus, transferDatePosted);
		}

		/// <summary>
		/// Handles the BatchTransferType and TransferType properties here and passes any other name
		/// to the base class. A get returns the integer as text, and a set stores the integer with
		/// no range check and returns an empty string.
		/// </summary>
		protected internal override string HandleProperty(RequestContext property)
		{
			if (property.IsNamed("BatchTransferType")) {
				if (property.IsGet()) {
					return "" + batchTransferType;
				}
				batchTransferType = property.GetIntValue();
			} else if (property.IsNamed("TransferType")) {
				if (property.IsGet()) {
					return "" + transferType;
				}
				transferType = property.GetIntValue();
			} else return base.HandleProperty(property);
			return "";
		}
	}
}
