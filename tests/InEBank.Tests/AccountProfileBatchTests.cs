using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Banking;
using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	/* Account, Fiprofile, Ofxbatch and Ofxaggregate against the stand-in. Fiprofile's and Ofxbatch's methods, and
	   Ofxaggregate's, stop at the licence check: their tests call the engine method the component's method calls. */
	public class AccountProfileBatchTests : IClassFixture<ServerPfx>, IDisposable {
		private const string AccountList = "/OFX/SIGNUPMSGSRSV1/ACCTINFOTRNRS/ACCTINFORS";
		private readonly ServerPfx pfx;
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own server, and the
		/// transfers, payments and payees it keeps in memory start fresh.
		/// </summary>
		private readonly OfxServer.Server server = StandIn.Start();
		private readonly string file = Path.GetTempFileName();

		/// <summary>
		/// The PFX fixture is made once for the whole class and shared by its tests.
		/// </summary>
		public AccountProfileBatchTests(ServerPfx pfx) { this.pfx = pfx; }

		public void Dispose() {
			server.Dispose();
			File.Delete(file);
		}

		private static Account Alice(string url) {
			return StandIn.SignOn(new Account(), url);
		}

		[Fact]
		public void GetInfoAsksForTheAccountsAndOfxaggregateReadsThemByXPath() {
			Account account = Alice(server.Url);
			account.GetInfo();
			Assert.Contains("<ACCTINFORQ>", account.OFXRequest);
			Assert.Contains("<ACCTINFORS>", account.OFXResponse);

			Ofxaggregate aggregate = new Ofxaggregate { Aggregate = account.OFXResponse };
			Assert.Equal(account.OFXResponse, aggregate.Aggregate);
			aggregate.XPath = AccountList;
			// The first child is DTACCTUP, followed by five ACCTINFO.
			Assert.Equal("DTACCTUP,ACCTINFO,ACCTINFO,ACCTINFO,ACCTINFO,ACCTINFO", string.Join(",", aggregate.XChildren.Select(child => child.Name)));
			aggregate.XPath = AccountList + "/ACCTINFO[3]/DESC";
			Assert.Equal("DESC", aggregate.XElement);
			Assert.Equal("ACCTINFO", aggregate.XParent);
			Assert.Equal("Rewards Visa", aggregate.XText);
			/* The n-th child, its account aggregate, and that one's ...ACCTFROM. */
			aggregate.XPath = AccountList + "/[5]/[2]/[1]";
			// Positions are 1-based and count every child. The fifth child of ACCTINFORS is
			// ACCTINFO[4], because DTACCTUP comes first.
			Assert.Equal(AccountList + "/ACCTINFO[4]/LOANACCTINFO/LOANACCTFROM", aggregate.XPath);
			Assert.Equal("LN-778001", aggregate.XChildren[0].Text);
			// There are only five ACCTINFO, so the sixth is refused.
			Assert.Throws<InEBankOfxaggregateException>(() => aggregate.XPath = AccountList + "/ACCTINFO[6]");
		}

		[Fact]
		public void WriteOFXDataFileKeepsTheAnswerAndReadOFXDataFileParsesIt() {
			Account account = Alice(server.Url);
			account.GetInfo();
			account.WriteOFXDataFile(file);
			Assert.Equal(account.OFXResponse, File.ReadAllText(file));

			Account reader = new Account();
			reader.ReadOFXDataFile(file);
			// Read back, the answer begins at the <OFX> element.
			Assert.StartsWith("<OFX><SIGNONMSGSRSV1>", reader.OFXResponse);
			Assert.Contains("<DESC>Brokerage Account</DESC>", reader.OFXResponse);
			/* Config reads a value of the parsed answer by its path. */
			Assert.Equal("High Yield Savings", reader.Config("GetResponseVar=SIGNUPMSGSRSV1/ACCTINFOTRNRS/ACCTINFORS/ACCTINFO[2]/DESC"));
		}

		[Fact]
		public void ResetClearsTheSignOnAndTheAnswer() {
			Account account = Alice(server.Url);
			account.GetInfo();
			account.Reset();
			// The five sign-on fields are joined so that one assertion checks them all. Whichever
			// is left non-empty shows in the failure text.
			Assert.Equal("", account.FIUrl + account.OFXUser + account.OFXPassword + account.OFXAppId + account.FIOrganization);
			Assert.Equal("", account.OFXResponse);
			Assert.Equal("", account.Config("OFXData"));
			// OFXVersion returns to 102 rather than to empty.
			Assert.Equal("102", account.OFXVersion);
		}

		[Fact]
		public void AccountEventsReachTheHandlersOverHttps() {
			// This is a second server, over TLS with the fixture's PFX. The using block stops it
			// at the end of the test.
			using (OfxServer.Server tls = StandIn.Start(pfx.Pfx, ServerPfx.Password)) {
				Account account = Alice(tls.Url);
				List<string> events = new List<string>();
				account.OnConnectionStatus += (sender, e) => {
					events.Add(e.ConnectionEvent);
					if (e.ConnectionEvent == "DISCONNECTED") throw new InvalidOperationException("handler failed");
				};
				account.OnSSLServerAuthentication += (sender, e) => {
					events.Add("Auth " + e.CertSubject);
					e.Accept = true;
				};
				account.OnSSLStatus += (sender, e) => events.Add("SSL");
				account.OnError += (sender, e) => events.Add("Error " + e.ErrorCode + " " + e.Description);
				/* A handler's exception becomes an Error event, then the method's error. */
				Assert.Equal(-1, Assert.Throws<InEBankAccountException>(() => account.GetInfo()).Code);
				Assert.Equal(new[] { "CONNECTING", "CONNECTED", "SSL", "SSL", "Auth " + ServerPfx.Subject, "SSL", "DISCONNECTED", "Error -1 External application error: handler failed" }, events);
				// The answer was read before the DISCONNECTED handler threw, so OFXData still
				// holds it.
				Assert.Contains("<ACCTINFORS>", account.Config("OFXData"));
			}
		}

		[Fact]
		public void RequiredFieldsAndUnknownSettingsAreRefused() {
			Account account = Alice(server.Url);
			account.OFXUser = "";
			List<string> events = new List<string>();
			account.OnConnectionStatus += (sender, e) => events.Add(e.ConnectionEvent);
			InEBankAccountException error = Assert.Throws<InEBankAccountException>(() => account.GetInfo());
			Assert.Equal(2000, error.Code);
			Assert.Contains("OFX User Id", error.Message);
			// The empty user is refused before any connection is made, so no ConnectionStatus
			// event fires.
			Assert.Empty(events);
			// Unknown settings are refused with 101 both when read and when set.
			Assert.Equal(101, Assert.Throws<InEBankAccountException>(() => account.Config("NoSuchSetting")).Code);
			Assert.Equal(101, Assert.Throws<InEBankAccountException>(() => account.Config("NoSuchSetting=1")).Code);
		}

		[Fact]
		public void GetProfilePostsPROFRQAndReadsItsFileUpToTheHiddenPath() {
			Fiprofile profile = StandIn.SignOn(new Fiprofile(), server.Url);
			Assert.Throws<InEBankException>(() => profile.GetProfile());
			ProfileRequest engine = StandIn.Engine<ProfileRequest>(profile);
			/* The stand-in's profile holds LOANMSGSETV1, which the reader knows only once it is added. */
			Assert.Equal(2003, Assert.Throws<EngineException>(() => engine.ProcessProfileRequest()).GetCode());
			engine.Config("ExtraTags=LOANMSGSETV1");
			/* The answer is read from <OFX>, where the hidden path leaves the reader: PROFRS is not found there. */
			Assert.Equal(2000, Assert.Throws<EngineException>(() => engine.ProcessProfileRequest()).GetCode());
			// The answer is kept in OFXData even though reading it failed.
			Assert.Contains("<FINAME>InEBank Test Bank, N.A.", engine.Config("OFXData"));
			engine.WriteOfxFile(file);
			// The written file fails the same way (2000) as the live answer.
			Assert.Equal(2000, Assert.Throws<EngineException>(() => engine.ProcessRawResponse(file)).GetCode());

			profile.ClientRouting = FiprofileClientRoutings.crMsgSet;
			engine.Reset();
			// Reset also returns ClientRouting to crNone.
			Assert.Equal(FiprofileClientRoutings.crNone, profile.ClientRouting);
			Assert.Equal("", profile.FIUrl + profile.OFXUser + engine.Config("OFXData"));
		}

		[Fact]
		public void ChallengeQuestionsAreAskedForAndAnswered() {
			Fiprofile profile = StandIn.SignOn(new Fiprofile(), server.Url, "bob", "bob456");
			ProfileRequest engine = StandIn.Engine<ProfileRequest>(profile);
			/* Answers are required before any is sent. */
			Assert.Equal(2000, Assert.Throws<EngineException>(() => engine.ProcessMfaChallengeRequest()).GetCode());
			// Sent without answers, the request gets the questions back and no ACCESSKEY.
			engine.SubmitChallenge();
			Assert.Contains("<MFAPHRASEID>MFA102", profile.OFXResponse);
			Assert.DoesNotContain("<ACCESSKEY>", profile.OFXResponse);
			profile.ChallengeQuestions.Add(new ChallengeDetail("MFA101", "Smith"));
			profile.ChallengeQuestions.Add(new ChallengeDetail("MFA102", "Rex"));
			// With both answers given, the server grants an ACCESSKEY.
			engine.ProcessMfaChallengeRequest();
			Assert.Contains("<ACCESSKEY>", profile.OFXResponse);
		}

		[Fact]
		public void PostRequestSendsTheBatchItemsAndPairsTheAnswersByTRNUID() {
			Ofxbatch batch = StandIn.SignOn(new Ofxbatch(), server.Url);
			batch.OFXBatchItems.Add(new OFXBatchItem { Request = "<STMTTRNRQ><TRNUID>1002<STMTRQ><BANKACCTFROM><BANKID>021000021<ACCTID>1000654321<ACCTTYPE>SAVINGS</BANKACCTFROM></STMTRQ></STMTTRNRQ>" });
			batch.OFXBatchItems.Add(new OFXBatchItem { Request = "<ACCTINFOTRNRQ><TRNUID>1001<ACCTINFORQ><DTACCTUP>20000101</ACCTINFORQ></ACCTINFOTRNRQ>" });
			Assert.Throws<InEBankException>(() => batch.PostRequest());
			OfxConnection engine = StandIn.Engine<OfxConnection>(batch);
			engine.SendRequest();
			// The items keep the order they were added in (1002, then 1001). The answers are
			// matched to them by TRNUID, not by their position in the answer.
			Assert.Equal("STMT 1002,ACCTINFO 1001", string.Join(",", batch.OFXBatchItems.Select(item => item.RequestType + " " + item.TransactionId)));
			/* Each answer is its ...TRNRS (inside an INVSECLIST: the check for INVSTMT is a hidden string, so it holds for all). */
			Assert.StartsWith("<INVSECLIST><STMTTRNRS><TRNUID>1002</TRNUID>", batch.OFXBatchItems[0].Response);
			Assert.Contains("<ACCTID>1000654321</ACCTID>", batch.OFXBatchItems[0].Response);
			Assert.StartsWith("<INVSECLIST><ACCTINFOTRNRS><TRNUID>1001</TRNUID>", batch.OFXBatchItems[1].Response);

			/* Read from a file, the answers become the items of a batch that sent none. */
			engine.WriteOfxFile(file);
			Ofxbatch reader = new Ofxbatch();
			StandIn.Engine<OfxConnection>(reader).ProcessRawResponse(file);
			// From a file, the items follow the file's order (1001, 1002). RequestType is empty,
			// which gives the leading space in " 1001".
			Assert.Equal(" 1001, 1002", string.Join(",", reader.OFXBatchItems.Select(item => item.RequestType + " " + item.TransactionId)));
			Assert.Contains("<ACCTINFORS>", reader.OFXBatchItems[0].Response);
			/* An answer of another kind in a message set is passed over, and the next one still read. */
			File.WriteAllText(file, "<OFX><BANKMSGSRSV1><STPCHKTRNRS><TRNUID>1003</TRNUID><STATUS><CODE>0</CODE><SEVERITY>INFO</SEVERITY></STATUS>"
				+ "</STPCHKTRNRS><STMTTRNRS><TRNUID>1002</TRNUID><STATUS><CODE>0</CODE><SEVERITY>INFO</SEVERITY></STATUS></STMTTRNRS></BANKMSGSRSV1></OFX>");
			Ofxbatch mixed = new Ofxbatch();
			StandIn.Engine<OfxConnection>(mixed).ProcessRawResponse(file);
			// The STPCHKTRNRS with TRNUID 1003 is skipped.
			Assert.Equal("1002", string.Join(",", mixed.OFXBatchItems.Select(item => item.TransactionId)));

			engine.Reset();
			// Reset through the engine also clears the component's sign-on.
			Assert.Equal("", batch.FIUrl + batch.OFXUser + engine.Config("OFXData"));
		}

		[Fact]
		public void OfxaggregateMethodsStopAtTheLicenceCheckAndItsEngineAnswersThem() {
			Ofxaggregate aggregate = new Ofxaggregate { Aggregate = "<OFX xmlns=\"urn:ofx\"><b:EXT xmlns:b=\"urn:bank\"><b:NOTE>hi</b:NOTE></b:EXT></OFX>" };
			aggregate.XPath = "/OFX/b:EXT";
			Assert.Equal("b", aggregate.XPrefix);
			Assert.Equal("urn:bank", aggregate.XNamespace);
			// The default namespace is listed first, then the one bound to b.
			Assert.Equal("urn:ofx,urn:bank", string.Join(",", aggregate.Namespaces.Select(space => space.URI)));
			Assert.Throws<InEBankException>(() => aggregate.HasXPath("b:NOTE"));
			Assert.Throws<InEBankException>(() => aggregate.Config("NodeID"));
			SignonRequest engine = StandIn.Engine<SignonRequest>(aggregate);
			Assert.True(engine.IsSet("b:NOTE"));
			// IsSet does not move the current XPath.
			Assert.Equal("/OFX/b:EXT", aggregate.XPath);
			// The engine's Config refuses unknown settings with 101, as the component's does.
			Assert.Equal(101, Assert.Throws<EngineException>(() => engine.Config("NoSuchSetting")).GetCode());
		}
	}
}
