/*
 * Parses one OFX statement transaction into text buffers and serves its values for display. Load
 * stores the element markup and the owning connection. It then reads the amount, dates, ids, memo,
 * optional check image, payee, type and optional loan split. The type code becomes an index into
 * two parallel 19-entry tables. Amount and date getters pass the raw text through the connection's
 * formatting and return an empty string until Load has set a connection.
 */
using System.Runtime;
using System.Security;
using System.Drawing;
using System.Windows.Forms;
using App.Banking;
namespace App.Banking {
internal sealed class StatementTransaction : OfxFieldHelpers {
	private TextBuffer recordTag = new TextBuffer();
	private TextBuffer amount = new TextBuffer();
	private TextBuffer checkNumber = new TextBuffer();
	private TextBuffer dateUser = new TextBuffer();
	private TextBuffer dateUserText = new TextBuffer();
	private TextBuffer datePosted = new TextBuffer();
	private TextBuffer datePostedText = new TextBuffer();
	private TextBuffer fitId = new TextBuffer();
	private TextBuffer correctFitId = new TextBuffer();
	private TextBuffer correctAction = new TextBuffer();
	private TextBuffer memo = new TextBuffer();
	private TextBuffer payeeName = new TextBuffer();
	private TextBuffer imageRef = new TextBuffer();
	private TextBuffer imageRefType = new TextBuffer();
	private TextBuffer loanPrincipal = new TextBuffer();
	private TextBuffer interest = new TextBuffer();
	private TextBuffer escrow = new TextBuffer();
	/// <summary>
	/// 255 is both the starting value and the marker for OTHER, which GetTypeDescription turns into
	/// "Other".
	/// </summary>
	private int typeIndex = 255;
	private OfxConnection connection = null;
	/// <summary>
	/// Writes codes and descriptions pairwise at the same index, so each code shares its slot with
	/// its label. For example, SRVCHG and Service Charge share slot 5. All 19 slots are filled,
	/// which matches the array size and the loop bound in Load.
	/// </summary>
	public StatementTransaction() {
		int index = 0;
		TypeCodes[index] = "CREDIT";
		TypeDescriptions[index++] = "Credit";
		TypeCodes[index] = "DEBIT";
		TypeDescriptions[index++] = "Debit";
		TypeCodes[index] = "INT";
		TypeDescriptions[index++] = "Interest";
		TypeCodes[index] = "DIV";
		TypeDescriptions[index++] = "Dividend";
		TypeCodes[index] = "FEE";
		TypeDescriptions[index++] = "FI Fee";
		TypeCodes[index] = "SRVCHG";
		TypeDescriptions[index++] = "Service Charge";
		TypeCodes[index] = "DEP";
		TypeDescriptions[index++] = "Deposit";
		TypeCodes[index] = "ATM";
		TypeDescriptions[index++] = "ATM";
		TypeCodes[index] = "POS";
		TypeDescriptions[index++] = "Point of Sale";
		TypeCodes[index] = "XFER";
		TypeDescriptions[index++] = "Transfer";
		TypeCodes[index] = "CHECK";
		TypeDescriptions[index++] = "Check";
		TypeCodes[index] = "PAYMENT";
		TypeDescriptions[index++] = "Payment";
		TypeCodes[index] = "CASH";
		TypeDescriptions[index++] = "Cash Withdrawal";
		TypeCodes[index] = "DIRECTDEP";
		TypeDescriptions[index++] = "Direct Deposit";
		TypeCodes[index] = "DIRECTDEBIT";
		TypeDescriptions[index++] = "Direct Debit";
		TypeCodes[index] = "REPEATPMT";
		TypeDescriptions[index++] = "Repeat Payment";
		TypeCodes[index] = "LATE";
		TypeDescriptions[index++] = "Late Fee";
		TypeCodes[index] = "ADVANCE";
		TypeDescriptions[index++] = "Cash Advance (adds to Principal Balance)";
		TypeCodes[index] = "BALLOON";
		TypeDescriptions[index++] = "Payment of Balloon Amount";
	}
	private static string[] TypeCodes = new string[19];
	private static string[] TypeDescriptions = new string[19];
	public void Load(OfxReader reader, OfxConnection owner) {
		connection = owner;
		recordTag.SetText(reader.GetMarkup());
		OfxFieldHelpers.ReadRequiredField(reader, "TRNAMT", amount);
		OfxFieldHelpers.ReadField(reader, "CHECKNUM", checkNumber, false);
		OfxFieldHelpers.ReadField(reader, "DTUSER", dateUser, false);
		OfxFieldHelpers.ReadRequiredField(reader, "DTPOSTED", datePosted);
		OfxFieldHelpers.ReadRequiredField(reader, "FITID", this.fitId);
		OfxFieldHelpers.ReadField(reader, "CORRECTFITID", correctFitId, false);
		OfxFieldHelpers.ReadField(reader, "CORRECTACTION", correctAction, false);
		OfxFieldHelpers.ReadField(reader, "MEMO", memo, false);
		TextBuffer transactionType;
		int index;
		bool absent = !reader.HasElement("IMAGEDATA");
		// When IMAGEDATA exists, the reader steps into it for the two image fields and back out
		// with "..". Otherwise both image fields are cleared, so no value from an earlier Load
		// remains.
		if (!absent) {
			reader.MoveTo("IMAGEDATA");
			OfxFieldHelpers.ReadField(reader, "IMAGEREF", imageRef, false);
			OfxFieldHelpers.ReadField(reader, "IMAGEREFTYPE", imageRefType, false);
			reader.MoveTo("..");
		}
		else {
			imageRef.SetText("");
			imageRefType.SetText("");
		}
		// NAME is tried first. Only when it yields nothing is PAYEE/NAME read into the same
		// buffer, and the reader steps back with ".." only when that read found a name.
		OfxFieldHelpers.ReadField(reader, "NAME", payeeName, false);
		absent = !(payeeName.GetLength() == 0);
		if (!absent) {
			OfxFieldHelpers.ReadField(reader, "PAYEE/NAME", payeeName, false);
			absent = payeeName.GetLength() <= 0;
			if (!absent) {
				reader.MoveTo("..");
			}
		}
		transactionType = new TextBuffer();
		absent = !reader.HasElement("TRNTYPE");
		if (!absent) {
			OfxFieldHelpers.ReadField(reader, "TRNTYPE", transactionType, true);
		}
		else {
			absent = !reader.HasElement("");
			if (!absent) {
				OfxFieldHelpers.ReadField(reader, "LOANTRNTYPE", transactionType, true);
			}
		}
		// OTHER sets 255 directly. Any other text is looked up in TypeCodes, so POS stops the loop
		// at 8. Text that matches no code leaves typeIndex as it was.
		absent = !transactionType.EqualsExact("OTHER");
		if (!absent) {
			this.typeIndex = 255;
		}
		else {
			for (index = 0; index < 19; index++) {
				absent = !transactionType.EqualsExact(TypeCodes[index]);
				if (!absent) {
					this.typeIndex = index;
					break;
				}
			}
		}
		absent = !reader.HasElement("LOANTRNAMT");
		// Reads principal through the LOANTRNAMT/PRINAMT path, then INTAMT and the escrow total,
		// and steps back out with "..".
		if (!absent) {
			OfxFieldHelpers.ReadField(reader, "LOANTRNAMT/PRINAMT", loanPrincipal, true);
			OfxFieldHelpers.ReadField(reader, "INTAMT", interest, true);
			OfxFieldHelpers.ReadField(reader, "ESCRWAMT/ESCRWTOTAL", escrow, false);
			reader.MoveTo("..");
		}
	}
	public int GetTypeIndex() {
		return this.typeIndex;
	}
	public string GetRecordTag() {
		return recordTag.GetText();
	}
	public string GetCheckNumber() {
		return checkNumber.GetText();
	}
	public string GetFitId() {
		return this.fitId.GetText();
	}
	public string GetCorrectFitId() {
		return correctFitId.GetText();
	}
	public string GetCorrectAction() {
		return correctAction.GetText();
	}
	public string GetImageRef() {
		return imageRef.GetText();
	}
	public string GetImageRefType() {
		return imageRefType.GetText();
	}
	public string GetMemo() {
		return memo.GetText();
	}
	public string GetPayeeName() {
		return payeeName.GetText();
	}
	public string GetAmount() {
		// The connection formats the raw TRNAMT text on each call. The loan, interest and escrow
		// getters follow the same pattern.
		if (connection == null) return "";
		else return connection.FormatAmount(amount.GetText());
	}
	public string GetLoanPrincipal() {
		if (connection == null) return "";
		else return connection.FormatAmount(loanPrincipal.GetText());
	}
	public string GetInterest() {
		if (connection == null) return "";
		else return connection.FormatAmount(interest.GetText());
	}
	public string GetEscrow() {
		if (connection == null) return "";
		else return connection.FormatAmount(escrow.GetText());
	}
	public string GetDateUser() {
		// The date getters hand the connection a separate buffer along with the raw date text.
		if (connection == null) return "";
		else return connection.FormatDateText(dateUserText, dateUser.GetText());
	}
	public string GetDatePosted() {
		if (connection == null) return "";
		else return connection.FormatDateText(datePostedText, datePosted.GetText());
	}
	public string GetTypeDescription() {
		// 255 is not a table slot, so it is handled before indexing.
		if (this.typeIndex == 255) {
			return "Other";
		}
		else return TypeDescriptions[this.typeIndex];
	}
}
}
