/*
 * Reads one open order from an OfxReader positioned on an order aggregate. Write records the
 * markup and picks a type index from the element name out of eleven static tag and label pairs. It
 * reads the buy, sell and unit types at that level, then enters the OO child for the fields shared
 * by every order kind, including a unique id built from SECID. The reader is returned to the order
 * element by climbing out of SECID and OO. Getters return the stored text; the placed-date text
 * also needs the connection kept by Write.
 */
namespace App.Banking
{
	internal sealed class OpenOrder : OfxFieldHelpers
	{
		private TextBuffer _accountId = new TextBuffer();
		private TextBuffer _buyType = new TextBuffer();
		private TextBuffer _datePlaced = new TextBuffer();
		private TextBuffer _datePlacedText = new TextBuffer();
		private TextBuffer _duration = new TextBuffer();
		private TextBuffer _fitId = new TextBuffer();
		private TextBuffer _memo = new TextBuffer();
		private TextBuffer _restriction = new TextBuffer();
		private TextBuffer _uniqueId = new TextBuffer();
		private TextBuffer _sellType = new TextBuffer();
		private TextBuffer _subAccount = new TextBuffer();
		private TextBuffer _units = new TextBuffer();
		private TextBuffer _unitType = new TextBuffer();
		private int _typeIndex = 255;
		private OfxConnection _connection = null;

		public OpenOrder()
		{
			// Static parallel tables, refilled by every construction; index i names both a tag and
			// its label, and Write scans exactly these eleven entries.
			int index = 0;
			_typeTags[index] = "OOBUYDEBT";
			_typeLabels[index++] = "Buy Debt";
			_typeTags[index] = "OOBUYMF";
			_typeLabels[index++] = "Buy Mutual Fund";
			_typeTags[index] = "OOBUYOPT";
			_typeLabels[index++] = "Buy Option";
			_typeTags[index] = "OOBUYOTHER";
			_typeLabels[index++] = "Buy Other";
			_typeTags[index] = "OOBUYSTOCK";
			_typeLabels[index++] = "Buy Stock";
			_typeTags[index] = "OOSELLDEBT";
			_typeLabels[index++] = "Sell Debt";
			_typeTags[index] = "OOSELLMF";
			_typeLabels[index++] = "Sell Mutual Fund";
			_typeTags[index] = "OOSELLOPT";
			_typeLabels[index++] = "Sell Option";
			_typeTags[index] = "OOSELLOTHER";
			_typeLabels[index++] = "Sell Other";
			_typeTags[index] = "OOSELLSTOCK";
			_typeLabels[index++] = "Sell Stock";
			_typeTags[index] = "SWITCHMF";
			_typeLabels[index++] = "Switch to Mutual Fund";
		}

		public void Write(OfxReader reader, OfxConnection connection)
		{
			TextBuffer tagName = new TextBuffer();

			_connection = connection;

			_accountId.SetText(reader.GetMarkup());
			tagName.SetText(reader.GetElementName());
			if (tagName.EqualsExact("OTHER"))
			{
				// OTHER maps to 255, shown as "Other"; an unmatched name keeps the previous index,
				// which is 255 on a new object.
				_typeIndex = 255;
			}
			else
			{
				for (int index = 0; index < 11; index++)
				{
					// Example: OOSELLMF stops the loop at index 6, labelled "Sell Mutual Fund";
					// SWITCHMF is the last entry, at 10.
					if (tagName.EqualsExact(_typeTags[index]))
					{
						_typeIndex = index;
						break;
					}
				}
			}
			// These three are read at the order's own level, before moving into OO.
			OfxFieldHelpers.ReadField(reader, "BUYTYPE", _buyType, false);
			OfxFieldHelpers.ReadField(reader, "SELLTYPE", _sellType, false);
			OfxFieldHelpers.ReadField(reader, "UNITTYPE", _unitType, false);

			reader.MoveTo("OO");

			// DTPLACED is kept raw here and formatted only in GetSecurityDescription.
			OfxFieldHelpers.ReadRequiredField(reader, "DTPLACED", _datePlaced);
			OfxFieldHelpers.ReadRequiredField(reader, "DURATION", _duration);
			OfxFieldHelpers.ReadRequiredField(reader, "FITID", _fitId);
			OfxFieldHelpers.ReadField(reader, "MEMO", _memo, false);
			OfxFieldHelpers.ReadRequiredField(reader, "RESTRICTION", _restriction);
			OfxFieldHelpers.ReadRequiredField(reader, "SUBACCT", _subAccount);
			OfxFieldHelpers.ReadRequiredField(reader, "UNITS", _units);
			reader.MoveTo("SECID/UNIQUEIDTYPE");
			_uniqueId.SetText(reader.GetText());
			// Uses the same "type:id" form as the other readers, for example "CUSIP:123456789".
			_uniqueId.Append(":");
			reader.MoveTo("../UNIQUEID");
			_uniqueId.Append(reader.GetText());

			// Leaves SECID, then OO, so the reader ends back on the order element.
			reader.MoveTo("../..");
			reader.MoveTo("..");
		}

		public int GetTypeIndex()
		{
			return this._typeIndex;
		}
		public string GetAccountId()
		{
			return _accountId.GetText();
		}
		public string GetBuyType()
		{
			return _buyType.GetText();
		}
		public string GetDuration()
		{
			return _duration.GetText();
		}
		public string GetFitId()
		{
			return _fitId.GetText();
		}
		public string GetMemo()
		{
			return _memo.GetText();
		}
		public string GetRestriction()
		{
			return _restriction.GetText();
		}
		public string GetUniqueId()
		{
			return _uniqueId.GetText();
		}
		public string GetSellType()
		{
			return _sellType.GetText();
		}
		public string GetSubAccount()
		{
			return _subAccount.GetText();
		}
		public string GetUnits()
		{
			return _units.GetText();
		}
		public string GetUnitType()
		{
			return _unitType.GetText();
		}
		public string GetSecurityDescription()
		{
			// Returns an empty string until Write has stored a connection.
			if (_connection == null) return "";
			return _connection.FormatDateText(_datePlacedText, _datePlaced.GetText());
		}
		public string GetTypeLabel()
		{
			if (_typeIndex == 255)
			{
				return "Other";
			}
			else
			{
				return _typeLabels[_typeIndex];
			}
		}

		static private string[] _typeTags = new string[11];
		static private string[] _typeLabels = new string[11];
	}
}
