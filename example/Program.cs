using System;
using nsoftware.InEBank;

/* Signs on to an OFX server, asks for the account list, and prints each account found in the answer.
   Usage: mono Example.exe URL USER PASSWORD */
static class Program {
	const string AccountList = "/OFX/SIGNUPMSGSRSV1/ACCTINFOTRNRS/ACCTINFORS";

	static int Main(string[] args) {
		if (args.Length < 3) {
			Console.Error.WriteLine("usage: Example.exe URL USER PASSWORD");
			return 2;
		}
		try {
			Account account = new Account();
			account.FIUrl = args[0];
			account.OFXUser = args[1];
			account.OFXPassword = args[2];
			account.OFXAppId = "QWIN";
			account.OFXAppVersion = "2500";
			account.FIOrganization = "InEBankTest";
			account.FIId = "9999";
			account.GetInfo();

			Ofxaggregate aggregate = new Ofxaggregate { Aggregate = account.OFXResponse };
			aggregate.XPath = AccountList;
			int count = aggregate.XChildren.Count;
			for (int index = 1; index <= count; index++) {
				/* Each ACCTINFO holds a DESC and one or more ...ACCTINFO, whose first child (...ACCTFROM) holds the id. */
				string path = AccountList + "/[" + index + "]";
				aggregate.XPath = path;
				if (aggregate.XElement != "ACCTINFO") continue;
				string description = "", id = "";
				XMLElementList children = aggregate.XChildren;
				for (int child = 1; child <= children.Count; child++) {
					string name = children[child - 1].Name;
					if (name == "DESC") {
						description = children[child - 1].Text;
					} else if (name.EndsWith("ACCTINFO") && id.Length == 0) {
						aggregate.XPath = path + "/[" + child + "]/[1]";
						foreach (XMLElement field in aggregate.XChildren) {
							if (field.Name.EndsWith("ACCTID")) id = field.Text;
						}
					}
				}
				Console.WriteLine(description + ": " + id);
			}
			return 0;
		} catch (InEBankException e) {
			Console.Error.WriteLine("error " + e.Code + ": " + e.Message);
			return 1;
		}
	}
}
