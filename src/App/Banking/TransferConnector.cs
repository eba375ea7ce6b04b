using System;



namespace App.Banking
{
	internal sealed class TransferConnector : OfxConnection
	{
		private static string[] accountTypes = { "CHECKING", "SAVINGS", "MONEYMRKT", "CREDITLINE", "CREDITCARD" };

		private static string[] requestTypeNames = { "NONE", "ADD", "MODIFY", "CANCEL", "SYNCHRONIZE" };

		private static string[] actionNames = { "NONE", "ADD", "MODIFY", "CANCEL" };

		private int requestType;

		private int batchTransferType;

		private int transferType;

		private bool lostSync;

		private TextBuffer token = new TextBuffer();

		private EscapedTemplate template = new EscapedTemplate();

		internal TransferRequest transfer = new TransferRequest();

		private IEngineComponent eventSink = null;

		private ItemList syncedTransfers = new ItemList();

		private TextBuffer dueDateText = new TextBuffer();

		public TransferConnector(object bb, object by) : base(bb, by)
		{
			if (bb is IEngineComponent)
				eventSink = (IEngineComponent) bb;
			try {
				Initialize();
			} catch(EngineException ca) {
				ReportError(ca);
			}
		}

		public TransferRequest GetTransfer()
		{
			return transfer;
		}

		public void SetTransfer(TransferRequest bb)
		{
			transfer = bb;
		}

		public int AppendToken(string bb)
		{
			token.SetText(bb);
			return 0;
		}

		public void SetRequestType(int bb)
		{
			if (bb < 0 || bb >= 5)
				throw new EngineException(202, "RequestType is invalid.");
			requestType = bb;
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

		private int Initialize()
		{
			ResetState();
			return 0;
		}

		private int BuildTemplate()
		{
			if (OfxVersion.StartsWith("1")) {
				if (requestType == 1) {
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
			return 0;
		}

		private int ResetState()
		{
			AppendToken("0");
			ClearRequest();
			transferType = 0;
			return 0;
		}

		public override int ClearRequest()
		{
			if (GetRequestType() != 4) {
				token.SetText("0");
			}
			return base.ClearRequest();
		}

		public override void Reset()
		{
			ResetState();
			base.Reset();
		}

		private void ValidateRequest()
		{
			bool bb = GetTextLength(transfer.GetSourceBankId()) != 0 || GetRequestType() == 3;
			if (!bb) throw new EngineException(2000, "Missing required field: Origin Bank Id is missing in the request.");
			bb = GetTextLength(transfer.GetSourceAccountId()) != 0 || GetRequestType() == 3;
			if (!bb) throw new EngineException(2000, "Missing required field: Origin Account Number is missing in the request.");
			bb = GetTextLength(transfer.GetOriginAccountId()) != 0 || (GetRequestType() != 1 && GetRequestType() != 2);
			if (!bb) throw new EngineException(2000, "Missing required field: Destination Account Number is missing in the request.");
			bb = GetTextLength(transfer.GetAmount()) != 0 || (GetRequestType() != 1 && GetRequestType() != 2);
			if (!bb) throw new EngineException(2000, "Missing required field: Transfer Amount is missing in the request.");
		}

		public override void WriteRequestTransactions(TextBuffer bb, bool by)
		{
			string[] ca = new string[7];
			if (GetRequestType() == 0 && GetBatchTransferType() != 0) {
				SetRequestType(GetBatchTransferType());
				BuildTemplate();
				ValidateRequest();
			}
			GenerateUuid(RandomNonce);
			ca[0] = RandomNonce.GetText();
			ca[3] = transfer.GetAmount();
			ca[5] = transfer.GetServerTransactionId();
			TextBuffer cd;
			cd = new TextBuffer();
			if (token.EqualsIgnoreCase("REFRESH")) {
				cd.SetText("<REFRESH>Y");
				if (OfxVersion.StartsWith("2")) {
					cd.Append("</REFRESH>");
				}
			} else {
				cd.SetText("<TOKEN>");
				cd.Append(token.GetText());
				if (OfxVersion.StartsWith("2")) {
					cd.Append("</TOKEN>");
				}
			}
			cd.Append("\r\n");
			ca[6] = cd.GetText();
			TextBuffer cf;
			cf = new TextBuffer();
			if (transfer.GetOriginAccountType() != 4) {
				cf.SetText("");
				cf.Append("<BANKID>");
				cf.Append(transfer.GetSourceBankId());
				if (OfxVersion.StartsWith("2")) {
					cf.Append("</BANKID>");
				}
				cf.Append("\r\n");
				if (GetTextLength(transfer.GetSourceBranchId()) > 0) {
					cf.Append("<BRANCHID>");
					cf.Append(transfer.GetSourceBranchId());
					if (OfxVersion.StartsWith("2")) {
						cf.Append("</BRANCHID>");
					}
					cf.Append("\r\n");
				}
			} else
				cf.SetText("");
			cf.Append("<ACCTID>");
			cf.Append(transfer.GetSourceAccountId());
			if (OfxVersion.StartsWith("2")) {
				cf.Append("</ACCTID>");
			}
			cf.Append("\r\n");
			if (transfer.GetOriginAccountType() != 4) {
				cf.Append("<ACCTTYPE>");
				cf.Append(accountTypes[transfer.GetOriginAccountType()]);
				if (OfxVersion.StartsWith("2")) {
					cf.Append("</ACCTTYPE>");
				}
				cf.Append("\r\n");
			}
			if (GetTextLength(transfer.GetSourceAccountKey()) > 0) {
				cf.Append("<ACCTKEY>");
				cf.Append(transfer.GetSourceAccountKey());
				if (OfxVersion.StartsWith("2")) {
					cf.Append("</ACCTKEY>");
				}
				cf.Append("\r\n");
			}
			if (transfer.GetOriginAccountType() != 4) {
				cf.Append("");
			} else {
				cf.Append("");
			}
			ca[1] = cf.GetText();
			TextBuffer cl;
			cl = new TextBuffer();
			if (transfer.GetDestinationAccountType() != 4) {
				cl.SetText("<BANKACCTTO>\r\n");
				cl.Append("<BANKID>");
				if (GetTextLength(transfer.GetOriginBankId()) == 0)
					transfer.SetOriginBankId(transfer.GetSourceBankId());
				cl.Append(transfer.GetOriginBankId());
				if (OfxVersion.StartsWith("2")) {
					cl.Append("</BANKID>");
				}
				cl.Append("\r\n");
				if (GetTextLength(transfer.GetOriginBranchId()) > 0) {
					cl.Append("<BRANCHID>");
					cl.Append(transfer.GetOriginBranchId());
					if (OfxVersion.StartsWith("2")) {
						cl.Append("</BRANCHID>");
					}
					cl.Append("\r\n");
				}
			} else {
				cl.SetText("<CCACCTTO>\r\n");
			}
			cl.Append("<ACCTID>");
			cl.Append(transfer.GetOriginAccountId());
			if (OfxVersion.StartsWith("2")) {
				cl.Append("</ACCTID>");
			}
			cl.Append("\r\n");
			if (transfer.GetDestinationAccountType() != 4) {
				cl.Append("<ACCTTYPE>");
				cl.Append(accountTypes[transfer.GetDestinationAccountType()]);
				if (OfxVersion.StartsWith("2")) {
					cl.Append("</ACCTTYPE>");
				}
				cl.Append("\r\n");
			}
			if (GetTextLength(transfer.GetOriginAccountKey()) > 0) {
				cl.Append("<ACCTKEY>");
				cl.Append(transfer.GetOriginAccountKey());
				if (OfxVersion.StartsWith("2")) {
					cl.Append("</ACCTKEY>");
				}
				cl.Append("\r\n");
			}
			if (transfer.GetDestinationAccountType() != 4) {
				cl.Append("</BANKACCTTO>\r\n");
			} else {
				cl.Append("</CCACCTTO>\r\n");
			}
			ca[2] = cl.GetText();
			TextBuffer @do;
			@do = new TextBuffer();
			if (GetRequestType() == 1 || GetRequestType() == 2) {
				if (GetTextLength(transfer.GetDueDate()) == 0) {
					dueDateText.SetText("");
					OfxDateTime.FormatWith(dueDateText, GetOfxDateFormat());
				} else {
					ParseDate(dueDateText, transfer.GetDueDate());
				}
				@do.SetText("<DTDUE>");
				@do.Append(dueDateText.GetText());
				if (OfxVersion.StartsWith("2")) {
					@do.Append("</DTDUE>");
				}
				@do.Append("\r\n");
			}
			ca[4] = @do.GetText();
			if (by) {
				if (CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
					bb.Append("");
				} else {
					bb.Append("");
				}
			}
			template.Expand(bb, ca, 7, false);
			if (by) {
				if (CompareText(transfer.GetSourceBankId(), transfer.GetOriginBankId()) == 0) {
					bb.Append("");
				} else {
					bb.Append("");
				}
			}
		}

		public int AddTransfer()
		{
			SetRequestType(1);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int ModifyTransfer(string bb)
		{
			SetRequestType(2);
			transfer.SetServerTransactionId(bb);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public int CancelTransfer(string bb)
		{
			SetRequestType(3);
			transfer.SetServerTransactionId(bb);
			BuildTemplate();
			ValidateRequest();
			return SendRequest();
		}

		public string SynchronizeTransfer(string bb)
		{
			SetRequestType(4);
			AppendToken(bb);
			BuildTemplate();
			ValidateRequest();
			SendRequest();
			return GetToken();
		}

		public override int ReadResponseMessages()
		{
			int bb = 0;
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
			TextBuffer by;
			by = new TextBuffer();
			if (GetRequestType() == 1 || GetRequestType() == 2 || GetRequestType() == 3) {
				if (Document.HasNode("") == true) {
					Document.MoveTo("");
				} else if (Document.HasNode("") == true) {
					Document.MoveTo("");
				}
				if (Document.HasNode("") == true || CompareText(Document.GetNodeText(), "") == 0) {
					if (Document.HasNode("") == true) {
						CheckStatus("");
					} else {
						CheckStatus("");
					}
				} else if (Document.HasNode("") == true || CompareText(Document.GetNodeText(), "") == 0) {
					if (Document.HasNode("") == true) {
						CheckStatus("");
					} else {
						CheckStatus("");
					}
				}
				transfer.ReadTransfer(Document, this);
			} else if (GetRequestType() == 4) {
				TextBuffer ca;
				ca = new TextBuffer();
				syncedTransfers.Clear();
				if (Document.HasNode("") == true) {
					Document.MoveTo("");
				}
				if (Document.HasNode("/INTRASYNCRS") == true) {
					CheckStatus("/INTRASYNCRS");
				} else if (Document.HasNode("INTRASYNCRS") == true) {
					CheckStatus("INTRASYNCRS");
				} else if (Document.HasNode("/INTERSYNCRS") == true) {
					CheckStatus("/INTERSYNCRS");
				} else if (Document.HasNode("INTERSYNCRS") == true) {
					CheckStatus("INTERSYNCRS");
				}
				CopyResponseValue(token, Document, "TOKEN", true);
				CopyResponseValue(ca, Document, "../LOSTSYNC", false);
				lostSync = ca.EqualsIgnoreCase("Y");
				Document.MoveTo("../");
				int cf;
				cf = FindResponseIndex(Document, Document.GetCurrentPath(), "INTRATRNRS");
				if (cf == 0)
					cf = FindResponseIndex(Document, Document.GetCurrentPath(), "INTERTRNRS");
				if (cf > 0) {
					TextBuffer cd;
					cd = new TextBuffer();
					while (true) {
						cd.SetText("[");
						cd.AppendInt(cf + syncedTransfers.GetCount());
						cd.Append("]");
						if (Document.HasNode(cd.GetText()) == false) {
							break;
						} TransferRequest cl;
						cl = new TransferRequest();
						syncedTransfers.Add(cl);
						TransferRequest @do;
						@do = (TransferRequest) syncedTransfers.GetLast();
						Document.MoveTo(cd.GetText());
						@do.ReadTransfer(Document, this);
                                                Document.MoveTo("..");
					}
				}
				for (int eo = 0; eo < syncedTransfers.GetCount(); eo++) {
					TransferRequest ep;
					ep = (TransferRequest) syncedTransfers.GetItem(eo);
					RaiseSyncTransfers(ep.GetTransactionId(), ep.GetActionCode(), ep.GetServerTransactionId(), ep.GetAmount(), ep.GetSourceAccountId(), ep.GetOriginAccountId(), ep.GetTransferProcessCode(), ep.GetPostedDateText());
				}
			}
			return bb;
		}

		public override void OnConnectionStatus(string bb, int by, string ca, string cd)
		{
			if (eventSink != null) {
				eventSink.FireConnectionStatus(bb, by, ca);
			}
		}

		public override void RaiseError(int bb, string by)
		{
			if (eventSink != null) {
				eventSink.FireError(bb, by);
			}
		}

		public void RaiseSyncTransfers(string bb, string by, string ca, string cd, string cf, string cl, string @do, string eo)
		{
			if (eventSink == null) return;
			eventSink.FireSyncTransfers(bb, by, ca, cd, cf, cl, @do, eo);
		}

		protected internal override string HandleProperty(RequestContext bb)
		{
			if (bb.IsProperty("BatchTransferType")) {
				if (bb.IsGet()) {
					return "" + batchTransferType;
				}
				batchTransferType = bb.GetIntValue();
			} else if (bb.IsProperty("TransferType")) {
				if (bb.IsGet()) {
					return "" + transferType;
				}
				transferType = bb.GetIntValue();
			} else return base.HandleProperty(bb);
			return "";
		}
	}
}
