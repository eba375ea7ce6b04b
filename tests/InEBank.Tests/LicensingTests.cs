using nsoftware.InEBank;
using Xunit;

namespace InEBank.Tests {
	public class LicensingTests {
		[Fact]
		public void BankstatementConstructsButItsMethodsStopAtTheLicenceCheck() {
			using (Bankstatement bank = new Bankstatement()) {
				bank.OFXUser = "user";
				Assert.Equal("user", bank.OFXUser);
				Assert.Throws<InEBankException>(() => bank.GetStatement());
				Assert.Throws<InEBankException>(() => bank.Config("NodeID"));
			}
			Assert.Throws<InEBankException>(() => new Bankstatement("any key"));
		}
	}
}
