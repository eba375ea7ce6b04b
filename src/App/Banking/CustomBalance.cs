/*
 * Holds one custom balance read from a response element: its name, description, value and a type
 * that decides how the value is shown. The constructor fills static tag and name tables, and
 * ReadFrom maps the BALTYPE text to an index into those tables. GetValueText formats dollar values
 * through the connection stored by ReadFrom and returns every other type as read.
 */
namespace App.Banking {
	internal sealed class CustomBalance : OfxFieldHelpers {
		// Class constructor

		public CustomBalance() {
			// The tables are static, and each constructor refills them with the same three
			// entries. Index order therefore stays fixed: 0 Dollar, 1 Percent, 2 Number.
			int index = 0;

			typeTags[index] = "DOLLAR";
			typeNames[index++] = "Dollar";
			typeTags[index] = "PERCENT";
			typeNames[index++] = "Percent";
			typeTags[index] = "NUMBER";
			typeNames[index++] = "Number";
		}

		// Methods

		/* Read the balance from the response node. */
		public void ReadFrom(OfxReader node, OfxConnection connection) {
			TextBuffer balanceType= new TextBuffer();

			// The connection is kept so GetValueText can format dollar amounts later.
			owner = connection;
			tag.SetText(node.GetMarkup());
			OfxFieldHelpers.ReadRequiredField(node, "NAME", name);
			OfxFieldHelpers.ReadRequiredField(node, "DESC", description);
			OfxFieldHelpers.ReadRequiredField(node, "VALUE", value);
			OfxFieldHelpers.ReadRequiredField(node, "BALTYPE", balanceType);

			// OTHER maps to 255. An unrecognized type leaves balanceTypeIndex unchanged, which on
			// a new instance is 255 and shows as Other.
			if(balanceType.EqualsExact("OTHER")) {
				balanceTypeIndex = 255;
			} else {
				for(int index = 0; index < 3; index++) {
					if(balanceType.EqualsExact(typeTags[index])) {
						balanceTypeIndex = index;
						break;
					}
				}
			}
		}

		/* Get the balance type index. */
		public int GetBalanceTypeIndex() {
			return balanceTypeIndex;
		}

		/* Get the tag. */
		public string GetTag() {
			return tag.GetText();
		}

		/* Get the description. */
		public string GetDescription() {
			return description.GetText();
		}

		/* Get the name. */
		public string GetName() {
			return name.GetText();
		}

		/* Get the balance type. */
		public string GetBalanceTypeName() {
			if(balanceTypeIndex == 255) {
				return "Other";
			} else {
				return typeNames[balanceTypeIndex];
			}
		}

		/* Get the value. */
		public string GetValueText() {
			// Only Dollar values (index 0) go through FormatAmount, and they come back empty when
			// ReadFrom never set an owner. Percent, number and other values are returned as the
			// raw text.
			if(balanceTypeIndex == 0) {
				if(owner == null) {
					return "";
				} else {
					return owner.FormatAmount(value.GetText());
				}
			} else {
				return value.GetText();
			}
		}

		// Data

		private static string[] typeTags = new string[3];
		private static string[] typeNames = new string[3];
		private TextBuffer tag = new TextBuffer();
		private TextBuffer description = new TextBuffer();
		private TextBuffer name = new TextBuffer();
		private TextBuffer value = new TextBuffer();
		/// <summary>
		/// 255 marks Other and is also the value before any read.
		/// </summary>
		private int balanceTypeIndex = 255;
		private OfxConnection owner = null;
	}
}
