using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using App.Banking;
using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	/* Banktransfer's jobs against the stand-in server. The component's methods stop at the licence check, so each
	   test calls the engine method the component's method calls after it (TransferFunds AddTransfer, ModifyTransfer and
	   CancelTransfer under their own names, SynchronizeTransfers SynchronizeTransfer, Config, Reset).
	   ReadResponseMessages moves to hidden (empty) paths where the message set and the ...TRNRS were meant, so the
	   reader stays at the root: CheckStatus("") finds no STATUS there, ReadTransfer finds no INTRARS and its last
	   MoveTo("..") leaves the root (207), which SendRequest turns into 2002. The sync answer stops at TOKEN (2000).
	   DebugTrace hands the request and the server's answer to ConnectionStatus, which shows what the server did. */
	public class BanktransferTests : IDisposable {
		private readonly OfxServer.Server server = StandIn.Start();
		private readonly Banktransfer component = new Banktransfer();
		private readonly TransferConnector engine;
		/// <summary>
		/// Gathers every ConnectionStatus line, including the REQUEST and RESPONSE lines that
		/// DebugTrace adds.
		/// </summary>
		private readonly List<string> trace = new List<string>();

		public BanktransferTests() {
			StandIn.SignOn(component, server.Url);
			component.Transfer = new TransferDetail("021000021", "1000123456", 0, "1000654321", 1, "25.00");
			component.OnConnectionStatus += (sender, e) => trace.Add(e.ConnectionEvent + " " + e.Description);
			engine = StandIn.Engine<TransferConnector>(component);
			((IEngineAccess)engine).Config("DebugTrace=true");
		}

		public void Dispose() {
			component.Dispose();
			server.Dispose();
		}

		/* Runs a job that stops at the root (2002) and returns the server's answer. */
		private string Answer(Action job) {
			// Cleared first so that trace[0] is this job's request.
			trace.Clear();
			Assert.Equal(2002, Assert.Throws<EngineException>(job).GetCode());
			// An empty string rather than null when no answer came, so the callers' Contains and
			// Regex fail as assertions.
			return trace.FindLast(t => t.StartsWith("RESPONSE")) ?? "";
		}

		private string Srvrtid(string answer) {
			// \w+ stops at the next '<' or line break. The result is empty when there is no
			// SRVRTID.
			return Regex.Match(answer, "<SRVRTID>(\\w+)").Groups[1].Value;
		}

		[Fact]
		public void TransferFundsIsMadeByTheServer() {
			string answer = Answer(() => engine.AddTransfer());
			Assert.Contains("<INTRARQ>", trace[0]);
			Assert.Contains("<TRNAMT>25.00", trace[0]);
			Assert.Contains("<INTRARS>", answer);
			Assert.StartsWith("XI", Srvrtid(answer));
			Assert.Contains("<XFERPRCCODE>POSTEDON", answer);
		}

		[Fact]
		public void ATransferWithoutADueDateIsDueNowAfterOneWithADueDate() {
			component.Transfer.DueDate = "03/15/2024 00:00:00";
			Answer(() => engine.AddTransfer());
			Assert.Contains("<DTDUE>20240315", trace[0]);
			component.Transfer.DueDate = "";
			Answer(() => engine.AddTransfer());
			// The empty due date takes today's date, not the 03/15 date of the transfer before it.
			Assert.Contains("<DTDUE>" + DateTime.Now.ToString("yyyyMMdd"), trace[0]);
		}

		[Fact]
		public void ModifyTransferChangesTheAmount() {
			string id = Srvrtid(Answer(() => engine.AddTransfer()));
			component.Transfer.Amount = "30.00";
			string answer = Answer(() => engine.ModifyTransfer(id));
			// The request puts each element on its own line, hence the \r\n between the tags.
			Assert.Contains("<INTRAMODRQ>\r\n<SRVRTID>" + id, trace[0]);
			Assert.Contains("<INTRAMODRS>", answer);
			Assert.Contains("<TRNAMT>30.00", answer);
			Assert.Equal(id, component.Transfer.ServerTransactionId);
		}

		[Fact]
		public void CancelTransferNeedsNoAccountsAndCancelsOnce() {
			string id = Srvrtid(Answer(() => engine.AddTransfer()));
			component.Transfer = new TransferDetail();
			Assert.Contains("<INTRACANRS>", Answer(() => engine.CancelTransfer(id)));
			// The server keeps the first cancel for the run, so cancelling the same id a second
			// time is refused with 2017.
			Assert.Contains("<CODE>2017", Answer(() => engine.CancelTransfer(id)));
		}

		[Fact]
		public void SynchronizeTransfersStopsAtTheToken() {
			string id = Srvrtid(Answer(() => engine.AddTransfer()));
			trace.Clear();
			EngineException e = Assert.Throws<EngineException>(() => engine.SynchronizeTransfer("REFRESH"));
			Assert.Equal(2000, e.GetCode());
			Assert.Contains("<INTRASYNCRQ>\r\n<REFRESH>Y", trace[0]);
			string answer = trace.FindLast(t => t.StartsWith("RESPONSE"));
			Assert.Contains("<INTRASYNCRS>\r\n<TOKEN>1", answer);
			Assert.Contains("<SRVRTID>" + id, answer);
		}

		[Fact]
		public void MissingRequiredFieldsAreRefused() {
			component.Transfer.Amount = "";
			Assert.Contains("Transfer Amount", Assert.Throws<EngineException>(() => engine.AddTransfer()).Message);
			// Three arguments give no destination account.
			component.Transfer = new TransferDetail("021000021", "1000123456", 0);
			Assert.Contains("Destination Account", Assert.Throws<EngineException>(() => engine.ModifyTransfer("XI1")).Message);
			component.Transfer = new TransferDetail();
			EngineException e = Assert.Throws<EngineException>(() => engine.SynchronizeTransfer("REFRESH"));
			Assert.Equal(2000, e.GetCode());
			Assert.Contains("Origin Bank Id", e.Message);
		}

		/* The stand-in refuses (10504) but its STATUS stands under INTRATRNRS, past the hidden path, so the job ends as
		   any other (2002). CheckStatus("") applies the rule where the reader stands: ERROR throws, INFO/WARN is an Error event. */
		[Fact]
		public void RefusingStatusIsAnErrorOrAnErrorEvent() {
			component.Transfer.Amount = "99999.00";
			Assert.Contains("<CODE>10504", Answer(() => engine.AddTransfer()));
			// Setting OFXResponse parses it at once, so an ERROR status throws from the setter.
			// Code 10504 is shown as "Insufficient funds" under 2001.
			InEBankException e = Assert.Throws<InEBankBanktransferException>(() => component.OFXResponse = "<OFX><STATUS><CODE>10504<SEVERITY>ERROR</STATUS></OFX>");
			Assert.Equal(2001, e.Code);
			Assert.Contains("(10504): Insufficient funds", e.Message);
			List<string> errors = new List<string>();
			component.OnError += (sender, args) => errors.Add(args.ErrorCode + " " + args.Description);
			// Request type 3 makes the parse take the cancel branch, which sets Action to
			// CANCELLED.
			engine.SetRequestType(3);
			component.OFXResponse = "<OFX><STATUS><CODE>2012<SEVERITY>WARN</STATUS><INTRACANRS><SRVRTID>XI9</INTRACANRS></OFX>";
			// The WARN status becomes an Error event and parsing goes on, so the SRVRTID is still
			// read.
			Assert.Equal(new[] { "2012 WARN: Invalid amount" }, errors);
			Assert.Equal("CANCELLED", component.Transfer.Action);
			Assert.Equal("XI9", component.Transfer.ServerTransactionId);
		}

		[Fact]
		public void ConfigSetsTheBatchAndTransferType() {
			IEngineAccess config = engine;
			config.Config("BatchTransferType=1");
			// The setting fills OFXRequest with an INTRARQ.
			Assert.Contains("<INTRARQ>", component.OFXRequest);
			config.Config("TransferType=2");
			Assert.Equal("2", config.Config("TransferType"));
			// With TransferType=2 the request is an INTERRQ, and the server's id starts with XE
			// rather than XI.
			Assert.StartsWith("XE", Srvrtid(Answer(() => engine.AddTransfer())));
			Assert.Contains("<INTERRQ>", trace[0]);
		}

		[Fact]
		public void ResetClearsTokenAndTransferType() {
			((IEngineAccess)engine).Config("TransferType=2");
			engine.AppendToken("7");
			engine.Reset();
			// Reset returns the token to "0", not to empty.
			Assert.Equal("0", engine.GetToken());
			Assert.Equal("0", ((IEngineAccess)engine).Config("TransferType"));
			Assert.Equal("", component.FIUrl);
		}

		/* The sync branch reads an answer whose root is INTRASYNCRS ("/INTRASYNCRS"): its token, LOSTSYNC and each
		   ...TRNRS, firing SyncTransfers for each. An INTRARS stops at the hidden path where BANKACCTFROM is meant. */
		private static string SyncAnswer(string lost, params string[] cancelled) {
			string answer = "<INTRASYNCRS><TOKEN>7<LOSTSYNC>" + lost;
			foreach (string id in cancelled)
				answer += "<INTRATRNRS><TRNUID>1<STATUS><CODE>0<SEVERITY>INFO</STATUS><INTRACANRS><SRVRTID>" + id + "</INTRACANRS></INTRATRNRS>";
			return answer + "</INTRASYNCRS>";
		}

		[Fact]
		public void SyncAnswerFiresSyncTransfersForEachTransfer() {
			List<string> events = new List<string>();
			component.OnSyncTransfers += (sender, e) => events.Add(string.Join(" ", e.TransferTxType, e.TransferId, e.TransferStatus, e.TransferAmount,
				e.FromAccountId, e.ToAccountId, e.TransferDatePosted, e.TransferAggregate.StartsWith("<INTRATRNRS>")));
			// Request type 4 makes the parse take the sync branch.
			engine.SetRequestType(4);
			component.OFXResponse = SyncAnswer("Y", "XI1", "XI2");
			// A cancelled transfer leaves amount, both accounts and date posted empty. Joined with
			// spaces, those four empty fields give five spaces between CANCELLED and True.
			Assert.Equal(new[] { "CANCELLED XI1 CANCELLED     True", "CANCELLED XI2 CANCELLED     True" }, events);
			Assert.Equal("XI2", component.SyncTransfers[1].ServerTransactionId);
			Assert.Equal("7", engine.GetToken());
			// LOSTSYNC Y gives true, and N (below) gives false.
			Assert.True(component.LostSync);
			events.Clear();
			component.OFXResponse = SyncAnswer("N", "XI3");
			engine.RaiseSyncTransfers("<INTRATRNRS>", "ADDED", "XI4", "5.00", "1000123456", "1000654321", "POSTEDON", "03/31/2024");
			Assert.Equal(new[] { "CANCELLED XI3 CANCELLED     True", "ADDED XI4 POSTEDON 5.00 1000123456 1000654321 03/31/2024 True" }, events);
			// SyncTransfers holds only the last answer's transfers. RaiseSyncTransfers fires the
			// event without adding to the list.
			Assert.Equal(1, component.SyncTransfers.Count);
			Assert.False(component.LostSync);
		}
	}
}
