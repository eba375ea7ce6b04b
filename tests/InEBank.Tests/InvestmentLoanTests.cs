using System;
using System.Globalization;
using System.IO;
using System.Linq;
using App.Banking;
using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	/* Invstatement's and Loanstatement's jobs. Their methods stop at the licence check, so each test calls the engine
	   method the component's method calls after it (GetStatement SubmitRequest, GetClosingInfo SubmitClosingRequest,
	   GetImage DownloadImage, ReadOFXDataFile ProcessRawResponse, WriteOFXDataFile WriteOfxFile, Config, Reset).
	   ReadResponseMessages stays at the root where hidden (empty) paths were to lead to the ...TRNRS, so a server's
	   whole answer stops at the first statement value (2000); an answer that begins at the ...TRNRS is read on, but loan
	   transactions and securities stay empty (hidden paths). The closing templates are hidden: GetClosingInfo posts the
	   signon only. ESCRWAMT and LOANCLOSING are no known aggregates: without ExtraTags their answers fail (2003). */
	public class InvestmentLoanTests : IDisposable {
		private readonly OfxServer.Server server = StandIn.Start();
		private readonly string file = Path.Combine(Path.GetTempPath(), "inebank-w3-" + Guid.NewGuid().ToString("N") + ".ofx");

		public void Dispose() {
			server.Dispose();
			File.Delete(file);
		}

		private Invstatement Inv() {
			Invstatement inv = StandIn.SignOn(new Invstatement(), server.Url);
			inv.BrokerId = "invest.example.com"; inv.AccountId = "INV-5550001";
			return inv;
		}

		private Loanstatement Loan() {
			Loanstatement loan = StandIn.SignOn(new Loanstatement(), server.Url);
			loan.AccountId = "LN-778001"; loan.AccountType = LoanstatementAccountTypes.atMortgage;
			return loan;
		}

		private static int Code(Action job) {
			return Assert.Throws<EngineException>(job).GetCode();
		}

		/* The aggregate of that name in a text. */
		private static string Cut(string text, string name) {
			int start = text.IndexOf("<" + name + ">");
			return text.Substring(start, text.IndexOf("</" + name + ">") + name.Length + 3 - start);
		}

		/* The stand-in's investment statement, from INVSTMTTRNRS on. */
		private string InvAnswer() {
			Invstatement inv = Inv();
			InvestmentStatementRequest engine = StandIn.Engine<InvestmentStatementRequest>(inv);
			Assert.Equal(2000, Code(() => engine.SubmitRequest()));
			return Cut(engine.ReadResponseText(), "INVSTMTTRNRS");
		}

		[Fact]
		public void InvGetStatementPostsTheRequestAndStopsAtTheStatement() {
			Invstatement inv = Inv();
			InvestmentStatementRequest engine = StandIn.Engine<InvestmentStatementRequest>(inv);
			int events = 0;
			inv.OnConnectionStatus += (sender, e) => events++;
			inv.StartDate = "2024-02-01";
			Assert.Equal(2000, Code(() => engine.SubmitRequest()));
			Assert.Contains("<BROKERID>invest.example.com\r\n<ACCTID>INV-5550001", inv.OFXRequest);
			string answer = engine.ReadResponseText();
			Assert.Contains("<INVSTMTRS>", answer);
			Assert.DoesNotContain("IT202401080001", answer);
			Assert.Contains("<FITID>IT202402150002", answer);
			Assert.True(events > 0);
			Assert.Equal(0, inv.Transactions.Count);
		}

		[Fact]
		public void InvGetClosingInfoPostsNoClosingRequestAndGetStatementThenPostsTheStatementAgain() {
			Invstatement inv = Inv();
			InvestmentStatementRequest engine = StandIn.Engine<InvestmentStatementRequest>(inv);
			Assert.Equal(2000, Code(() => engine.SubmitClosingRequest()));
			Assert.Equal("", inv.OFXRequest);
			Assert.DoesNotContain("INVSTMTEND", engine.ReadResponseText());
			Assert.Equal(2000, Code(() => engine.SubmitRequest()));
			Assert.Contains("<INVSTMTRS>", engine.ReadResponseText());
		}

		[Fact]
		public void InvOFXResponseIsReadAsTheServersAnswer() {
			Invstatement inv = Inv();
			string answer = InvAnswer();
			inv.OFXResponse = answer;
			Assert.Equal(answer, inv.OFXResponse);
			Assert.Equal("USD", inv.CurrencyCode);
			Assert.Equal("1520.50", inv.AvailableCash);
			/* An amount is read with OFX's decimal point whatever the culture, and shown in the culture's form. */
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try {
				Assert.Equal("1520,50", inv.AvailableCash);
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Equal("1520.50", inv.BuyingPower);
			Assert.Equal(6, inv.Transactions.Count);
			InvTransactionDetail buy = inv.Transactions[0];
			Assert.Equal("IT202401080001", buy.FitId);
			Assert.Equal("Buy stock", buy.TypeDescription);
			Assert.Equal("CUSIP:037833100", buy.SecurityId);
			Assert.Equal("10", buy.Units);
			Assert.Equal("-1854.95", buy.Total);
			Assert.Equal("Quarterly dividend", inv.Transactions[1].Memo);
			Assert.Equal(3, inv.Positions.Count);
			Assert.Equal("Mutual Fund", inv.Positions[2].TypeDescription);
			Assert.Equal("1552.32", inv.Positions[2].MarketValue);
			Assert.Equal("DIVYTD", inv.Balances[0].Name);
			Assert.Equal("42.10", inv.Balances[0].Value);
			Assert.Equal(2, inv.OpenOrders.Count);
			Assert.Equal("OO-0002", inv.OpenOrders[1].FitId);
			Assert.Equal("Sell Stock", inv.OpenOrders[1].TypeDescription);
			Assert.Equal(0, inv.Securities.Count);
		}

		[Fact]
		public void InvClosingsOfAnotherFileTakeThePlaceOfTheLast() {
			Invstatement inv = Inv();
			InvestmentStatementRequest engine = StandIn.Engine<InvestmentStatementRequest>(inv);
			Assert.Equal(2000, Code(() => engine.SubmitClosingRequest()));
			((IEngineAccess)engine).Config("ExtraTags=INVSTMTENDRS,INVCLOSING");
			File.WriteAllText(file, "<INVSTMTENDTRNRS><INVSTMTENDRS><CURDEF>USD</CURDEF><INVCLOSING><FITID>CL-INV-1</FITID></INVCLOSING>"
				+ "<INVCLOSING><FITID>CL-INV-2</FITID></INVCLOSING></INVSTMTENDRS></INVSTMTENDTRNRS>");
			engine.ProcessRawResponse(file);
			Assert.Equal(new[] { "CL-INV-1", "CL-INV-2" }, inv.ClosingDetails.Select(closing => closing.FitId));
			File.WriteAllText(file, File.ReadAllText(file).Replace("<INVCLOSING><FITID>CL-INV-1</FITID></INVCLOSING>", ""));
			engine.ProcessRawResponse(file);
			Assert.Equal(new[] { "CL-INV-2" }, inv.ClosingDetails.Select(closing => closing.FitId));
		}

		[Fact]
		public void InvReadAndWriteOFXDataFile() {
			File.WriteAllText(file, InvAnswer());
			Invstatement inv = Inv();
			InvestmentStatementRequest engine = StandIn.Engine<InvestmentStatementRequest>(inv);
			engine.ProcessRawResponse(file);
			Assert.Equal(6, inv.Transactions.Count);
			Assert.Equal(2, inv.OpenOrders.Count);
			Assert.Equal(2000, Code(() => engine.SubmitRequest()));
			engine.WriteOfxFile(file);
			Assert.Equal(engine.ReadResponseText(), File.ReadAllText(file));
			Assert.Contains("<ACCTID>INV-5550001", File.ReadAllText(file));
		}

		[Fact]
		public void InvGetImageReturnsTheImage() {
			Invstatement inv = Inv();
			inv.ImageFileName = file;
			byte[] image = StandIn.Engine<InvestmentStatementRequest>(inv).DownloadImage("IMG-1000123456-202401050002", "");
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new ArraySegment<byte>(image, 0, 4));
			Assert.Equal(image, File.ReadAllBytes(file + ".png"));
			File.Delete(file + ".png");
		}

		[Fact]
		public void InvConfigAndReset() {
			Invstatement inv = Inv();
			InvestmentStatementRequest engine = StandIn.Engine<InvestmentStatementRequest>(inv);
			((IEngineAccess)engine).Config("DateFormat=OFXDATE");
			inv.OFXResponse = InvAnswer();
			Assert.Equal("20240331120000.000[0:GMT]", inv.StatementDate);
			inv.IncludeBalances = false;
			engine.Reset();
			Assert.Equal("", inv.BrokerId);
			Assert.Equal("", inv.CurrencyCode);
			Assert.Equal(0, inv.Transactions.Count);
			Assert.True(inv.IncludeBalances);
			Assert.Equal("102", inv.OFXVersion);
		}

		[Fact]
		public void InvMissingBrokerOrAccount() {
			Invstatement inv = Inv();
			InvestmentStatementRequest engine = StandIn.Engine<InvestmentStatementRequest>(inv);
			inv.AccountId = "";
			Assert.Contains("Account Number", Assert.Throws<EngineException>(() => engine.SubmitRequest()).GetDescription());
			inv.BrokerId = "";
			Assert.Contains("Broker Id", Assert.Throws<EngineException>(() => engine.SubmitRequest()).GetDescription());
		}

		[Fact]
		public void LoanGetStatementNeedsESCRWAMTAsExtraTagThenStopsAtTheStatement() {
			Loanstatement loan = Loan();
			LoanStatementRequest engine = StandIn.Engine<LoanStatementRequest>(loan);
			Assert.Equal(2003, Code(() => engine.SubmitRequest()));
			((IEngineAccess)engine).Config("ExtraTags=ESCRWAMT");
			Assert.Equal(2000, Code(() => engine.SubmitRequest()));
			Assert.Equal("211", loan.OFXVersion);
			Assert.Contains("<LOANACCTID>LN-778001</LOANACCTID>\r\n<LOANACCTTYPE>MORTGAGE</LOANACCTTYPE>", loan.OFXRequest);
			Assert.Contains("<FITID>LN202401150001</FITID>", Cut(engine.ReadResponseText(), "LOANSTMTRS"));
		}

		[Fact]
		public void LoanGetClosingInfoPostsNoClosingRequest() {
			Loanstatement loan = Loan();
			LoanStatementRequest engine = StandIn.Engine<LoanStatementRequest>(loan);
			Assert.Equal(2000, Code(() => engine.SubmitClosingRequest()));
			Assert.Equal("", loan.OFXRequest);
			Assert.DoesNotContain("LOANSTMTEND", engine.ReadResponseText());
		}

		[Fact]
		public void LoanClosingOfAFileReadAfterGetClosingInfoStaysUntilReset() {
			Loanstatement loan = Loan();
			LoanStatementRequest engine = StandIn.Engine<LoanStatementRequest>(loan);
			Assert.Equal(2000, Code(() => engine.SubmitClosingRequest()));
			((IEngineAccess)engine).Config("ExtraTags=LOANCLOSING");
			File.WriteAllText(file, "<LOANSTMTENDTRNRS><STATUS><CODE>0<SEVERITY>INFO</STATUS><LOANSTMTENDRS><CURDEF>USD<LOANACCTFROM>"
				+ "<LOANACCTID>LN-778001<LOANACCTTYPE>MORTGAGE</LOANACCTFROM><LOANCLOSING><FITID>CL-LN-202402<BALCLOSE>-185000.00</LOANCLOSING>"
				+ "</LOANSTMTENDRS></LOANSTMTENDTRNRS>");
			engine.ProcessRawResponse(file);
			Assert.Equal("CL-LN-202402", loan.ClosingDetails[0].FitId);
			/* Another file's closings take the place of these. */
			File.WriteAllText(file, File.ReadAllText(file).Replace("202402", "202403"));
			engine.ProcessRawResponse(file);
			Assert.Equal("CL-LN-202403", loan.ClosingDetails[0].FitId);
			Assert.Equal(1, loan.ClosingDetails.Count);
			engine.Reset();
			Assert.Equal(0, loan.ClosingDetails.Count);
		}

		[Fact]
		public void LoanOFXResponseReadOFXDataFileAndWriteOFXDataFile() {
			Loanstatement loan = Loan();
			LoanStatementRequest engine = StandIn.Engine<LoanStatementRequest>(loan);
			((IEngineAccess)engine).Config("ExtraTags=ESCRWAMT");
			Assert.Equal(2000, Code(() => engine.SubmitRequest()));
			engine.WriteOfxFile(file);
			string answer = Cut(File.ReadAllText(file), "LOANSTMTTRNRS");
			loan.OFXResponse = answer;
			Assert.Equal("-184344.00", loan.PrincipalBalance);
			Assert.Equal("LN-778001", loan.AccountId);
			Assert.Equal(0, loan.Transactions.Count);
			File.WriteAllText(file, answer.Replace("MORTGAGE", "CONSTR"));
			loan.AccountType = LoanstatementAccountTypes.atAuto;
			engine.ProcessRawResponse(file);
			Assert.Equal(LoanstatementAccountTypes.atConstruction, loan.AccountType);
			Assert.Equal("USD", loan.CurrencyCode);
		}

		[Fact]
		public void LoanGetImageOfAnUnknownReferenceIsTheServersError() {
			Loanstatement loan = Loan();
			Assert.Equal(16512, Code(() => StandIn.Engine<LoanStatementRequest>(loan).DownloadImage("IMG-LN-778001-NONE", "")));
		}

		[Fact]
		public void LoanConfigAndReset() {
			Loanstatement loan = Loan();
			LoanStatementRequest engine = StandIn.Engine<LoanStatementRequest>(loan);
			loan.OFXResponse = "<LOANSTMTTRNRS><STATUS><CODE>0<SEVERITY>INFO</STATUS><LOANSTMTRS><CURDEF>USD<LOANACCTFROM><LOANACCTID>LN-1"
				+ "<LOANACCTTYPE>AUTO</LOANACCTFROM><PRINBAL><BALAMT>-10.00<DTASOF>20240331</PRINBAL><MKTGINFO>Refinance now</LOANSTMTRS></LOANSTMTTRNRS>";
			Assert.Equal("Refinance now", ((IEngineAccess)engine).Config("MarketingInfo"));
			engine.Reset();
			Assert.Equal("", loan.AccountId);
			Assert.Equal("", loan.PrincipalBalance);
			Assert.Equal("", ((IEngineAccess)engine).Config("MarketingInfo"));
		}

		[Fact]
		public void LoanServerStatusIsAnErrorOrAnErrorEvent() {
			Loanstatement loan = Loan();
			InEBankException error = Assert.Throws<InEBankLoanstatementException>(() => loan.OFXResponse = "<LOANSTMTTRNRS><STATUS><CODE>2003<SEVERITY>ERROR</STATUS></LOANSTMTTRNRS>");
			Assert.Equal(2001, error.Code);
			Assert.Contains("(2003)", error.Message);
			int warned = 0;
			loan.OnError += (sender, e) => warned = e.ErrorCode;
			Assert.Equal(2000, Assert.Throws<InEBankLoanstatementException>(() => loan.OFXResponse = "<LOANSTMTTRNRS><STATUS><CODE>2028<SEVERITY>WARN</STATUS></LOANSTMTTRNRS>").Code);
			Assert.Equal(2028, warned);
		}

		[Fact]
		public void LoanMissingAccountAndInvalidAccountType() {
			Loanstatement loan = Loan();
			loan.AccountType = LoanstatementAccountTypes.atConstruction;
			Assert.Contains("<LOANACCTTYPE>CONSTR</LOANACCTTYPE>", loan.OFXRequest);
			Assert.Equal(202, Assert.Throws<InEBankLoanstatementException>(() => loan.AccountType = (LoanstatementAccountTypes)9).Code);
			loan.AccountId = "";
			Assert.Contains("Loan Account Number", Assert.Throws<EngineException>(() => StandIn.Engine<LoanStatementRequest>(loan).SubmitRequest()).GetDescription());
		}
	}
}
