using System;
using System.Collections.Generic;
using App.Banking;
using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	/* Billpayment's jobs against the stand-in server. The component's methods stop at the licence
	   check, so each test calls the method of its engine that the component's method calls after it,
	   and reads the result from the component's properties and events. */
	public class BillpaymentTests : IDisposable {
		/// <summary>
		/// Each test gets its own server and component, and Dispose stops both.
		/// </summary>
		private readonly OfxServer.Server server = StandIn.Start();
		private readonly Billpayment component = new Billpayment();
		private readonly OfxBillpaymentEngine engine;

		public BillpaymentTests() {
			StandIn.SignOn(component, server.Url);
			// The payment already names the bank it is paid from, so only the payee and the amount
			// vary between tests.
			component.Payment = new PaymentDetail("021000021", "1000123456", 0, "25.00", "");
			component.Payee = new PayeeDetail("GAS01") { PayeeAccount = "G-77" };
			engine = StandIn.Engine<OfxBillpaymentEngine>(component);
		}

		public void Dispose() {
			component.Dispose();
			server.Dispose();
		}

		/* BillPayment.WritePayment moves to a hidden (empty) path where BANKACCTFROM is meant and then
		   reads BANKID there, so reading a PMTRS or PMTMODRS stops with this error after the server's id,
		   status and check number are read. */
		private static void StopsAtBankId(Action job) {
			EngineException e = Assert.Throws<EngineException>(job);
			Assert.Equal(2000, e.GetCode());
			Assert.Contains("BANKID", e.Message);
		}

		private string PayBill() {
			// The server's id, status and check number are read before the stop, so the id
			// returned is the one the server gave.
			StopsAtBankId(() => engine.PayBill());
			// Restores the constructor's FromBankId before any further job on this payment.
			component.Payment.FromBankId = "021000021";
			return component.Payment.ServerTransactionId;
		}

		[Fact]
		public void PayBillIsMadeByTheServer() {
			string id = PayBill();
			Assert.StartsWith("BP", id);
			Assert.Equal("ADDED", component.Payment.Status);
			Assert.NotEqual("", component.Payment.CheckNumber);
			Assert.Contains("<PAYEEID>GAS01", component.OFXRequest);
			/* Without a due date the payment is due now: the request holds that one date. */
			component.Payment.DueDate = "";
			Assert.Matches("<DTDUE>\\d{14}\\.\\d{3}\\[[^]]*\\]\r\n", component.OFXRequest);
		}

		[Fact]
		public void ModifyPaymentIsAnsweredAsModified() {
			string id = PayBill();
			component.Payment.Amount = "30.00";
			// The modify answer stops at BANKID just as PayBill's does, after its status and id
			// are read.
			StopsAtBankId(() => engine.ModifyPayment(id));
			Assert.Equal("MODIFIED", component.Payment.Status);
			Assert.Equal(id, component.Payment.ServerTransactionId);
		}

		[Fact]
		public void CancelPaymentReadsTheCancellation() {
			string id = PayBill();
			engine.CancelPayment(id);
			Assert.Equal("CANCELLED", component.Payment.Status);
			Assert.Equal(id, component.Payment.ServerTransactionId);
			Assert.Contains("<PMTCANCRS>", component.OFXResponse);
		}

		/* WritePayment's PMTINQRS branch moves to a hidden path where PMTPRCSTS is meant: it stops at
		   PMTPRCCODE after reading the id and the check number. */
		[Fact]
		public void GetStatusReadsTheInquiryUpToTheHiddenPath() {
			string id = PayBill();
			// A fresh PaymentDetail, so the id and check number checked below come from the
			// inquiry and not from PayBill.
			component.Payment = new PaymentDetail();
			EngineException e = Assert.Throws<EngineException>(() => engine.GetStatus(id));
			Assert.Contains("PMTPRCCODE", e.Message);
			Assert.Equal(id, component.Payment.ServerTransactionId);
			Assert.NotEqual("", component.Payment.CheckNumber);
		}

		[Fact]
		public void AddPayeeGetsAListId() {
			component.Payee = new PayeeDetail("Joe's Lawn Care", "1 Elm St", "Durham", "NC", "27701", "919-555-0100") { PayeeAccount = "L-5" };
			engine.AddPayee();
			Assert.StartsWith("PL", component.Payee.PayeeListId);
			Assert.Equal("ADDED", component.Payee.Status);
			Assert.Equal("Joe's Lawn Care", component.Payee.Name);
		}

		[Fact]
		public void ModifyPayeeChangesTheServersPayee() {
			component.Payee = new PayeeDetail("City Water Dept", "200 Main St", "Durham", "NC", "27701", "919-555-0134");
			engine.ModifyPayee("PL0002");
			Assert.Equal("MODIFIED", component.Payee.Status);
			Assert.Equal("200 Main St", component.Payee.Address1);
			Assert.Equal("W-12345", component.Payee.PayeeAccount);
		}

		[Fact]
		public void DeletePayeeRemovesItOnce() {
			engine.DeletePayee("PL0002");
			Assert.Equal("DELETED", component.Payee.Status);
			Assert.Equal("PL0002", component.Payee.PayeeListId);
			// A second delete of the same list id is refused by the server: code 2001 carries the
			// server's status 10519 in its message.
			EngineException e = Assert.Throws<EngineException>(() => engine.DeletePayee("PL0002"));
			Assert.Equal(2001, e.GetCode());
			Assert.Contains("10519", e.Message);
		}

		[Fact]
		public void SynchronizePayeesFiresAnEventPerPayee() {
			List<string> events = new List<string>();
			component.OnSyncPayees += (sender, e) => events.Add(e.PayeeTxType + " " + e.PayeeListId + " " + e.PayeeName + " " + e.PayeeAccount);
			// REFRESH asks for the whole list. The returned token is non-empty, and the server
			// knows it, so LostSync stays false.
			string token = engine.SynchronizePayees("REFRESH");
			Assert.Equal(new[] { "ADDED PL0001 Carolina Power & Light ELEC-998877", "ADDED PL0002 City Water Department W-12345" }, events);
			Assert.Equal(2, component.SyncPayees.Count);
			Assert.Equal("PL0002", component.SyncPayees[1].PayeeListId);
			Assert.NotEqual("", token);
			Assert.False(component.LostSync);
		}

		[Fact]
		public void SynchronizePaymentsFiresAnEventPerPayment() {
			string id = PayBill();
			engine.CancelPayment(id);
			List<string> events = new List<string>();
			component.OnSyncPayments += (sender, e) => events.Add(e.PaymentTxType + " " + e.PaymentId);
			engine.SynchronizePayments("REFRESH");
			// Only the cancelled payment is reported, once, with its final state.
			Assert.Equal(new[] { "CANCELLED " + id }, events);
			Assert.Equal(id, component.SyncPayments[0].ServerTransactionId);
		}

		[Fact]
		public void MissingPayeeOrAmountIsRefused() {
			component.Payee = new PayeeDetail();
			// An empty payee is refused before anything is sent. Code 2000 names the missing
			// property, as it does for the empty amount below.
			EngineException e = Assert.Throws<EngineException>(() => engine.PayBill());
			Assert.Equal(2000, e.GetCode());
			Assert.Contains("Payee", e.Message);
			component.Payee = new PayeeDetail("GAS01");
			component.Payment.Amount = "";
			e = Assert.Throws<EngineException>(() => engine.PayBill());
			Assert.Equal(2000, e.GetCode());
			Assert.Contains("Amount", e.Message);
		}

		[Fact]
		public void ServerRefusingThePaymentIsAnError() {
			// The server refuses this amount. Code 2001 carries its status 10504, and no server id
			// is kept.
			component.Payment.Amount = "99999.00";
			EngineException e = Assert.Throws<EngineException>(() => engine.PayBill());
			Assert.Equal(2001, e.GetCode());
			Assert.Contains("10504", e.Message);
			Assert.Equal("", component.Payment.ServerTransactionId);
		}

		[Fact]
		public void UnknownSyncTokenIsLostSync() {
			// A token the server does not know sets LostSync and does not throw.
			engine.SynchronizePayees("999999");
			Assert.True(component.LostSync);
		}
	}
}
