using System;
using System.Collections.Generic;
using System.IO;
using App.Banking;
using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	/* Bankstatement and Ccstatement against the stand-in. Their methods stop at the licence check, so each
	   test calls the engine method the component's method calls after it and reads the component. Hidden
	   response paths stop the reading of answers, so the tests read what the jobs reach: the request
	   posted (engine.RequestBody), the answer, events, files, and what CreditCardStatementRequest reads. */
	public class StatementTests : IDisposable {
		private readonly OfxServer.Server server = StandIn.Start();
		private readonly List<string> events = new List<string>();
		private readonly List<string> files = new List<string>();

		public void Dispose() {
			foreach (string file in files) File.Delete(file);
			server.Dispose();
		}

		private string TempFile() {
			string file = Path.GetTempFileName();
			files.Add(file);
			return file;
		}

		private Bankstatement Bank(string version = "102") {
			Bankstatement bank = StandIn.SignOn(new Bankstatement { OFXVersion = version, BankId = "021000021", AccountId = "1000123456" }, server.Url);
			bank.OnConnectionStatus += (s, e) => events.Add(e.ConnectionEvent);
			return bank;
		}

		private Ccstatement Card(string version = "102") {
			return StandIn.SignOn(new Ccstatement { OFXVersion = version, CardNumber = "4111222233334444" }, server.Url);
		}

		private static StatementRequest Of(Bankstatement bank) { return StandIn.Engine<StatementRequest>(bank); }
		private static CreditCardStatementRequest Of(Ccstatement card) { return StandIn.Engine<CreditCardStatementRequest>(card); }

		/* CreditCardStatementRequest reads CCSTMTRS/CURDEF (CCSTMTENDRS/CURDEF) at the root OFX, where its hidden moves
		   leave it, so reading a server's answer stops there. */
		private static void StopsAtCurdef(Action job) {
			Assert.Equal("Expected element missing from server response.", Assert.Throws<EngineException>(job).Message);
		}

		private const string CardStatement = "<OFX><CCSTMTRS><CURDEF>USD</CURDEF><CCACCTFROM><ACCTID>4111222233334444</ACCTID></CCACCTFROM>" +
			"<LEDGERBAL><BALAMT>-645.30</BALAMT><DTASOF>20240331</DTASOF></LEDGERBAL><AVAILBAL><BALAMT>4354.70</BALAMT><DTASOF>20240331</DTASOF></AVAILBAL></CCSTMTRS></OFX>";

		/* The 1.x STMTRQ template is empty, so the statement is asked for in 2.x. */
		[Fact]
		public void BankstatementGetStatementPostsStmtrqAndReceivesTheStatement() {
			Bankstatement bank = Bank("202");
			bank.StartDate = "2024-01-01";
			bank.EndDate = "2024-01-31";
			Of(bank).PrepareStatement();
			string sent = Of(bank).RequestBody.GetText();
			Assert.Contains("<BANKID>021000021</BANKID>\r\n<ACCTID>1000123456</ACCTID>\r\n<ACCTTYPE>CHECKING", sent);
			Assert.Contains("<DTSTART>20240101", sent);
			Assert.Contains("<STMTRQ>", bank.OFXRequest);
			Assert.Contains("<BALAMT>8298.52</BALAMT>", bank.OFXResponse);
			Assert.Equal(3, bank.OFXResponse.Split(new[] { "<STMTTRN>" }, 0).Length - 1);
			Assert.Equal(new[] { "CONNECTING", "CONNECTED", "DISCONNECTED" }, events.ToArray());
		}

		[Fact]
		public void BankstatementGetClosingInfoPostsStmtendrqIn1x() {
			Bankstatement bank = Bank();
			Of(bank).PrepareClosing();
			Assert.Contains("VERSION:102", Of(bank).RequestBody.GetText());
			Assert.Contains("<STMTENDRQ>\r\n<BANKACCTFROM>\r\n<BANKID>021000021\r\n", Of(bank).RequestBody.GetText());
			Assert.Contains("<FITID>CL-CHK-202402", bank.OFXResponse);
		}

		[Fact]
		public void CcstatementGetStatementPostsTheSignonOnly() {
			Ccstatement card = Card();
			StopsAtCurdef(() => Of(card).ProcessStatementRequest());
			Assert.Contains("<USERID>alice", Of(card).RequestBody.GetText());
			Assert.DoesNotContain("STMTRQ", Of(card).RequestBody.GetText());
			Assert.Equal("", card.OFXRequest);
			Assert.Contains("<SONRS>", Of(card).ReadResponseText());
		}

		/* Images may be asked for with closings (not with statements), in 2.x only. */
		[Fact]
		public void CcstatementGetClosingInfoPostsWithImagesIn2x() {
			Ccstatement card = Card();
			card.IncludeImages = true;
			Assert.Equal(202, Assert.Throws<EngineException>(() => Of(card).ProcessStatementEndRequest()).GetCode());
			card.OFXVersion = "202";
			StopsAtCurdef(() => Of(card).ProcessStatementEndRequest());
			Assert.Contains("OFXHEADER=\"200\"", Of(card).RequestBody.GetText());
			Assert.Contains("<SONRS>", Of(card).ReadResponseText());
		}

		[Fact]
		public void BankstatementGetImageSavesTheCheckImage() {
			Bankstatement bank = Bank();
			string name = TempFile();
			files.Add(name + ".png");
			bank.ImageFileName = name;
			byte[] image = Of(bank).DownloadImage("IMG-1000123456-202401050002", "");
			Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "check1001.png")), image);
			Assert.Equal(image, File.ReadAllBytes(name + ".png"));
			Assert.Contains("<IMAGEREF>IMG-1000123456-202401050002</IMAGEREF>", Of(bank).RequestBody.GetText());
			/* The next request is the job's own, not the image request again. */
			Of(bank).PrepareClosing();
			Assert.DoesNotContain("<IMAGEREF>", Of(bank).RequestBody.GetText());
			Assert.Contains("<STMTENDRQ>", Of(bank).RequestBody.GetText());
		}

		/* The image server's status (OFX-STATUS=code) is an error. */
		[Fact]
		public void CcstatementGetImageReturnsTheImage() {
			Ccstatement card = Card();
			byte[] image = Of(card).DownloadImage("IMG-1000123456-202402100005", "OPAQUE");
			Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "check1002.png")), image);
			Assert.Equal(16512, Assert.Throws<EngineException>(() => Of(card).DownloadImage("IMG-NONE", "")).GetCode());
		}

		/* A status where CreditCardStatementRequest reads it (at the root, where its hidden moves leave it; a server puts
		   it in the transaction wrapper): ERROR is an error, WARN an Error event. */
		[Fact]
		public void AStatusCodeIsAnErrorOrAnErrorEvent() {
			Ccstatement card = Card();
			List<int> errors = new List<int>();
			card.OnError += (s, e) => errors.Add(e._ErrorCode);
			Assert.Contains("(2003): Account not found", Assert.Throws<InEBankCcstatementException>(() => card.OFXResponse = "<OFX><STATUS><CODE>2003</CODE><SEVERITY>ERROR</SEVERITY></STATUS></OFX>").Message);
			Assert.Equal(2000, Assert.Throws<InEBankCcstatementException>(() => card.OFXResponse = "<OFX><STATUS><CODE>2003</CODE><SEVERITY>WARN</SEVERITY></STATUS></OFX>").Code);
			Assert.Equal(new[] { 2003 }, errors.ToArray());
		}

		[Fact]
		public void BankstatementReadOFXDataFileTakesAn1xFileAndRefusesOthers() {
			Bankstatement bank = Bank();
			string file = TempFile();
			File.WriteAllText(file, "OFXHEADER:100\r\nDATA:OFXSGML\r\n\r\n<OFX><BANKMSGSRSV1><STMTTRNRS><TRNUID>1<STMTRS><CURDEF>USD</STMTRS></STMTTRNRS></BANKMSGSRSV1></OFX>");
			Of(bank).ProcessRawResponse(file);
			Assert.Equal("<OFX><BANKMSGSRSV1><STMTTRNRS><TRNUID>1</TRNUID><STMTRS><CURDEF>USD</CURDEF></STMTRS></STMTTRNRS></BANKMSGSRSV1></OFX>", bank.OFXResponse);
			File.WriteAllText(file, "not OFX");
			Assert.Equal(2002, Assert.Throws<EngineException>(() => Of(bank).ProcessRawResponse(file)).GetCode());
		}

		[Fact]
		public void BankstatementWriteOFXDataFileWritesTheAnswer() {
			Bankstatement bank = Bank();
			Of(bank).PrepareClosing();
			string file = TempFile();
			Of(bank).WriteOfxFile(file);
			Assert.Equal(Of(bank).GetResponseData(), File.ReadAllBytes(file));
			Assert.Contains("<STMTENDRS>", File.ReadAllText(file));
		}

		[Fact]
		public void CcstatementWriteOFXDataFileWritesTheAnswer() {
			Ccstatement card = Card("202");
			StopsAtCurdef(() => Of(card).ProcessStatementRequest());
			string file = TempFile();
			Of(card).WriteOfxFile(file);
			Assert.StartsWith("<?xml", File.ReadAllText(file));
			Assert.Contains("<SONRS>", File.ReadAllText(file));
		}

		/* After GetClosingInfo, a file whose CCSTMTENDRS stands where the engine reads it fills ClosingDetails. */
		[Fact]
		public void CcstatementReadOFXDataFileReadsTheClosings() {
			Ccstatement card = Card();
			StopsAtCurdef(() => Of(card).ProcessStatementEndRequest());
			string file = TempFile();
			File.WriteAllText(file, "<OFX><CCSTMTENDRS><CURDEF>USD</CURDEF><CCCLOSING><FITID>CL-1</FITID><BALCLOSE>-845.30</BALCLOSE></CCCLOSING>" +
				"<CCCLOSING><FITID>CL-2</FITID><IMAGEDATA><IMAGEREF>IMG-2</IMAGEREF></IMAGEDATA></CCCLOSING></CCSTMTENDRS></OFX>");
			Of(card).ProcessRawResponse(file);
			Assert.Equal("USD", card.CurrencyCode);
			Assert.Equal(2, card.ClosingDetails.Count);
			Assert.Equal("-845.30", card.ClosingDetails[0].BalanceClose);
			Assert.Equal("IMG-2", card.ClosingDetails[1].ImageRef);
		}

		[Fact]
		public void BankstatementOFXResponseSetByHandIsParsedAndKept() {
			Bankstatement bank = Bank();
			bank.OFXResponse = "OFXHEADER:100\r\n\r\n<OFX><SIGNONMSGSRSV1><SONRS><STATUS><CODE>0<SEVERITY>INFO</STATUS></SONRS></SIGNONMSGSRSV1></OFX>";
			Assert.EndsWith("</SIGNONMSGSRSV1></OFX>", bank.OFXResponse);
		}

		/* An answer whose CCSTMTRS stands where the engine reads it fills the balances. */
		[Fact]
		public void CcstatementOFXResponseSetByHandReadsTheBalances() {
			Ccstatement card = Card();
			card.OFXResponse = CardStatement;
			Assert.Equal(CardStatement, card.OFXResponse);
			Assert.Equal("4111222233334444", card.CardNumber);
			Assert.Equal("-645.30", card.LedgerBalance);
			Assert.Equal("4354.70", card.AvailableBalance);
			Assert.Equal(207, Assert.Throws<InEBankCcstatementException>(() => card.OFXResponse = "<OFX><SONRS>").Code);
		}

		/* BankIdPresent (True by default) makes BankId required. */
		[Fact]
		public void BankstatementConfigBankIdPresent() {
			Bankstatement bank = Bank("202");
			bank.BankId = "";
			IEngineAccess engine = Of(bank);
			Assert.Equal("True", engine.Config("BankIdPresent"));
			Assert.Contains("Bank Id", Assert.Throws<EngineException>(() => Of(bank).PrepareStatement()).Message);
			engine.Config("BankIdPresent=False");
			Of(bank).PrepareStatement();
			Assert.Contains("<BANKID></BANKID>", Of(bank).RequestBody.GetText());
		}

		/* Settings CreditCardStatementRequest does not know go down the chain: OFXLog logs request and answer. */
		[Fact]
		public void CcstatementConfigOFXLog() {
			Ccstatement card = Card();
			string log = TempFile();
			((IEngineAccess)Of(card)).Config("OFXLog=" + log);
			StopsAtCurdef(() => Of(card).ProcessStatementRequest());
			Assert.Matches("(?s)<USERID>\\*+anon.*BEGIN OFX RESPONSE.*<SONRS>", File.ReadAllText(log));
		}

		[Fact]
		public void ConfigOfAnUnknownSettingIsAnError() {
			Assert.Equal(101, Assert.Throws<EngineException>(() => ((IEngineAccess)Of(Card())).Config("NoSuchSetting=1")).GetCode());
		}

		[Fact]
		public void BankstatementResetClearsRequestAndResults() {
			Bankstatement bank = Bank("202");
			bank.AccountType = BankstatementAccountTypes.atSavings;
			Of(bank).PrepareStatement();
			Of(bank).GetClosingEntries().Add(new ClosingInfo());
			Of(bank).Reset();
			Assert.Equal("", bank.AccountId);
			Assert.Equal("", bank.BankId);
			Assert.Equal(BankstatementAccountTypes.atChecking, bank.AccountType);
			Assert.Equal("102", bank.OFXVersion);
			Assert.Equal("", bank.OFXResponse);
			Assert.Equal(0, bank.ClosingDetails.Count);
			Assert.Empty(Of(bank).GetResponseData());
		}

		[Fact]
		public void CcstatementResetClearsRequestAndResults() {
			Ccstatement card = Card();
			card.StartDate = "2024-01-01";
			StopsAtCurdef(() => Of(card).ProcessStatementRequest());
			Of(card).Reset();
			Assert.Equal("", card.CardNumber);
			Assert.Equal("", card.StartDate);
			Assert.Equal("", card.OFXUser);
			Assert.Empty(Of(card).GetResponseData());
		}

		[Fact]
		public void MissingRequiredFieldsAreRefusedBeforePosting() {
			Bankstatement bank = Bank();
			bank.AccountId = "";
			Assert.Contains("Account Number", Assert.Throws<EngineException>(() => Of(bank).PrepareStatement()).Message);
			Ccstatement card = Card();
			card.CardNumber = "";
			Assert.Contains("CC Account Number", Assert.Throws<EngineException>(() => Of(card).ProcessStatementEndRequest()).Message);
			card.CardNumber = "4111222233334444";
			card.IncludeImages = true;
			Assert.Equal(202, Assert.Throws<EngineException>(() => Of(card).ProcessStatementRequest()).GetCode());
			Assert.Empty(events);
		}

		[Fact]
		public void AnInvalidAccountTypeOrStatementIndexIsRefused() {
			Bankstatement bank = Bank();
			Assert.Equal(202, Assert.Throws<InEBankBankstatementException>(() => bank.AccountType = (BankstatementAccountTypes)4).Code);
			Assert.Equal(432, Assert.Throws<EngineException>(() => ((IEngineAccess)Of(bank)).Config("StatementIndex=-1")).GetCode());
			Assert.Equal(BankstatementAccountTypes.atChecking, bank.AccountType);
		}
	}
}
