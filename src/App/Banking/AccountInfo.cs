/*
 * Fills one account record from a reader positioned on an account element, then exposes its fields
 * as strings and as Y/N flags. ReadAccountInfo first records the element's markup and reads the
 * optional description and phone. It then reads the first of four service blocks it finds (bank,
 * credit card, investment, bill payment) through the static helpers inherited from
 * OfxFieldHelpers. Each helper clears its target before reading, so a repeat call replaces the
 * fields it touches. Fields that the chosen branch does not touch keep whatever they held before.
 * The getters only read the buffers, so ReadAccountInfo must run before they return response data.
 */
using System;

namespace App.Banking {
	internal sealed class AccountInfo : OfxFieldHelpers {
		/* Read mandatory account information and optional name from the input node. */
		public void ReadAccountInfo(OfxReader node) {
			tag.SetText(node.GetMarkup());
			OfxFieldHelpers.ReadField(node, "DESC", description, false);
			OfxFieldHelpers.ReadField(node, "PHONE", phone, false);

			// The blocks are tested in this order, so when several are present only the first
			// match is read. When none is present, only the tag, description and phone are set.
			if(node.HasElement("BANKACCTINFO")) {
				// The service type is set before any required read, so it survives even if a later
				// field throws.
				serviceType.SetText("BANKING");

				node.MoveTo("BANKACCTINFO");

				OfxFieldHelpers.ReadRequiredField(node, "XFERDEST", transferDestination);
				OfxFieldHelpers.ReadRequiredField(node, "XFERSRC", transferSource);
				OfxFieldHelpers.ReadRequiredField(node, "SUPTXDL", supportsTxDownload);
				OfxFieldHelpers.ReadRequiredField(node, "SVCSTATUS", serviceStatus);
				node.MoveTo("");
				OfxFieldHelpers.ReadRequiredField(node, "ACCTTYPE", accountType);
				OfxFieldHelpers.ReadRequiredField(node, "BANKID", bankId);
				OfxFieldHelpers.ReadField(node, "BRANCHID", branchId, false);
				OfxFieldHelpers.ReadRequiredField(node, "ACCTID", accountId);
				OfxFieldHelpers.ReadField(node, "ACCTKEY", accountKey, false);

				node.MoveTo("..");
			} else if(node.HasElement("CCACCTINFO")) {
				// Credit-card blocks have no account-type element, so the type is fixed here. No
				// bank or branch ID is read for this service, and those buffers keep their earlier
				// contents.
				accountType.SetText("CREDITCARD");
				serviceType.SetText("CREDITCARD");

				node.MoveTo("CCACCTINFO");

				OfxFieldHelpers.ReadRequiredField(node, "XFERDEST", transferDestination);
				OfxFieldHelpers.ReadRequiredField(node, "XFERSRC", transferSource);
				OfxFieldHelpers.ReadRequiredField(node, "SUPTXDL", supportsTxDownload);
				OfxFieldHelpers.ReadRequiredField(node, "SVCSTATUS", serviceStatus);
				node.MoveTo("");

				OfxFieldHelpers.ReadRequiredField(node, "ACCTID", accountId);
				OfxFieldHelpers.ReadField(node, "ACCTKEY", accountKey, false);

				node.MoveTo("..");
			} else if(node.HasElement("INVACCTINFO")) {
				serviceType.SetText("INVESTMENT");

				node.MoveTo("INVACCTINFO");
				// The investment account type is optional. The broker ID is stored in the bank ID
				// buffer, so GetBankId returns the broker ID for this service.
				OfxFieldHelpers.ReadField(node, "INVACCTTYPE", accountType, false);
				OfxFieldHelpers.ReadRequiredField(node, "CHECKING", checking);
				OfxFieldHelpers.ReadRequiredField(node, "SVCSTATUS", serviceStatus);
				OfxFieldHelpers.ReadRequiredField(node, "USPRODUCTTYPE", productType);
				node.MoveTo("");

				OfxFieldHelpers.ReadRequiredField(node, "ACCTID", accountId);
				OfxFieldHelpers.ReadRequiredField(node, "BROKERID", bankId);

				node.MoveTo("..");
			} else if(node.HasElement("BPACCTINFO")) {
			// Bill-payment blocks contribute only the service status.
			serviceType.SetText("PAYMENT");

			node.MoveTo("BPACCTINFO");
			OfxFieldHelpers.ReadRequiredField(node, "SVCSTATUS", serviceStatus);
			}

			// This step back up runs whichever branch was taken, including when none matched.
			node.MoveTo("..");
		}

		/* Get the tag. */
		public String GetTag() {
			return tag.GetText();
		}

		/* Get the account type. */
		public String GetAccountKind() {
			return accountType.GetText();
		}

		/* Get the bank ID. */
		public String GetBankId() {
			return bankId.GetText();
		}

		/* Get the branch ID. */
		public String GetBranchId() {
			return branchId.GetText();
		}

		/* Get the description. */
		public String GetDescription() {
			return description.GetText();
		}

		/* Get the account ID. */
		public String GetAccountId() {
			return accountId.GetText();
		}

		/* Get the account key. */
		public String GetAccountKey() {
			return accountKey.GetText();
		}

		/* Get the phone number. */
		public String GetPhone() {
			return phone.GetText();
		}

		/* Get the service type. */
		public String GetServiceType() {
			return serviceType.GetText();
		}

		/* Get the service status. */
		public String GetServiceStatus() {
			return serviceStatus.GetText();
		}

		/* Get the product type. */
		public String GetProductType() {
			return productType.GetText();
		}

		/* Check if money market checking account. */
		public bool IsChecking() {
			// A flag is true only when EqualsExact matches the text Y. Any other content gives
			// false.
			return checking.EqualsExact("Y");
		}

		/* Check if funds transfer destination account. */
		public bool IsTransferDestination() {
			return transferDestination.EqualsExact("Y");
		}

		/* Check if funds transfer source account. */
		public bool IsTransferSource() {
			return transferSource.EqualsExact("Y");
		}

		/* Check if supports transaction download. */
		public bool SupportsTxDownload() {
			return supportsTxDownload.EqualsExact("Y");
		}

		// Data

		private TextBuffer tag = new TextBuffer();
		/// <summary>
		/// Each field has its own buffer, created once per instance and reused on every read.
		/// </summary>
		private TextBuffer accountType = new TextBuffer();
		private TextBuffer bankId = new TextBuffer();
		private TextBuffer branchId = new TextBuffer();
		private TextBuffer checking = new TextBuffer();
		private TextBuffer description = new TextBuffer();
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer transferDestination = new TextBuffer();
		private TextBuffer transferSource = new TextBuffer();
		private TextBuffer accountKey = new TextBuffer();
		private TextBuffer phone = new TextBuffer();
		private TextBuffer serviceType = new TextBuffer();
		private TextBuffer serviceStatus = new TextBuffer();
		private TextBuffer supportsTxDownload = new TextBuffer();
		private TextBuffer productType = new TextBuffer();

	}
}
