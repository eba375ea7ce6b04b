/*
 * Reads one investment position from an OfxReader positioned on a position aggregate. Write
 * records the aggregate's markup and derives a type index from the element name, using static tag
 * and label tables filled by the constructor. When an INVPOS child exists, Write also copies its
 * fields and builds a unique security id. The getters return the stored texts; market value and
 * the price-date text are formatted through the connection passed to Write, and both are empty
 * before Write is called.
 */
namespace App.Banking
{
	internal sealed class InvestmentPosition : OfxFieldHelpers
	{
		public InvestmentPosition()
		{
			// The tables are static, so each construction refills them for all instances. The tag
			// and label arrays stay parallel, so one index picks both a tag and its label.
			int index = 0;
			_positionTags[index] = "POSDEBT";
			_positionLabels[index++] = "Debt";
			_positionTags[index] = "POSMF";
			_positionLabels[index++] = "Mutual Fund";
			_positionTags[index] = "POSOPT";
			_positionLabels[index++] = "Option";
			_positionTags[index] = "POSOTHER";
			_positionLabels[index++] = "Other";
			_positionTags[index] = "POSSTOCK";
			_positionLabels[index++] = "Stock";

			index = 0;
			_positionKinds[index++] = "SHORT";
			_positionKinds[index++] = "LONG";

			index = 0;
			_heldInAccountTypes[index++] = "CASH";
			_heldInAccountTypes[index++] = "MARGIN";
			_heldInAccountTypes[index++] = "SHORT";
			_heldInAccountTypes[index++] = "OTHER";
		}

		public void Write(OfxReader reader, OfxConnection connection)
		{
			TextBuffer tagName = new TextBuffer();

			_connection = connection;

			_accountId.SetText(reader.GetMarkup());
			tagName.SetText(reader.GetElementName());
			if (tagName.EqualsExact("OTHER"))
			{
				// An element named OTHER gets 255, which GetTypeLabel turns into "Other". A name
				// matching no tag leaves the index at its previous value, which is 255 on a new
				// object.
				_typeIndex = 255;
			}
			else
			{
				for (int index = 0; index < 5; index++)
				{
					// Example: POSMF stops the loop at index 1, so GetTypeLabel returns "Mutual
					// Fund".
					if (tagName.EqualsExact(_positionTags[index]))
					{
						_typeIndex = index;
						break;
					}
				}
			}
			// Without INVPOS, only the markup and the type index are recorded.
			if (reader.HasElement("INVPOS"))
			{
				reader.MoveTo("INVPOS");
				OfxFieldHelpers.ReadRequiredField(reader, "HELDINACCT", _heldInAccount);
				OfxFieldHelpers.ReadRequiredField(reader, "MKTVAL", _marketValue);
				OfxFieldHelpers.ReadField(reader, "MEMO", _memo, false);
				OfxFieldHelpers.ReadRequiredField(reader, "POSTYPE", _positionType);
				OfxFieldHelpers.ReadRequiredField(reader, "UNITPRICE", _unitPrice);
				OfxFieldHelpers.ReadRequiredField(reader, "UNITS", _units);
				OfxFieldHelpers.ReadRequiredField(reader, "DTPRICEASOF", _priceAsOf);

				reader.MoveTo("SECID/UNIQUEIDTYPE");

				_uniqueId.SetText(reader.GetText());
				// Built as type, colon, id: UNIQUEIDTYPE "CUSIP" and UNIQUEID "123456789" give
				// "CUSIP:123456789".
				_uniqueId.Append(":");
				reader.MoveTo("../UNIQUEID");
				_uniqueId.Append(reader.GetText());

				// "../.." climbs from UNIQUEID back out of SECID, then ".." leaves INVPOS,
				// returning the reader to the position element.
				reader.MoveTo("../..");
				reader.MoveTo("..");
			}
		}

		public int GetTypeIndex()
		{
			return _typeIndex;
		}
		public string GetAccountId()
		{
			return _accountId.GetText();
		}
		public string GetHeldInAcct()
		{
			return _heldInAccount.GetText();
		}
		public string GetMemo()
		{
			return _memo.GetText();
		}
		public string GetPositionType()
		{
			return _positionType.GetText();
		}
		public string GetUniqueId()
		{
			return _uniqueId.GetText();
		}
		public string GetUnitPrice()
		{
			return _unitPrice.GetText();
		}
		public string GetUnits()
		{
			return _units.GetText();
		}
		public string GetMarketValue()
		{
			if (_connection == null) return "";
			return _connection.FormatAmount(_marketValue.GetText());
		}
		public string GetSecurityDescription()
		{
			if (_connection == null) return "";
			return _connection.FormatDateText(_priceDateText, _priceAsOf.GetText());
		}
		public string GetTypeLabel()
		{
			if (_typeIndex == 255)
			{
				return "Other";
			}
			else
			{
				return _positionLabels[_typeIndex];
			}
		}

		static private string[] _positionTags = new string[5];
		static private string[] _positionLabels = new string[5];
		static private string[] _positionKinds = new string[2];
		static private string[] _heldInAccountTypes = new string[4];

		private int _typeIndex = 255;
		TextBuffer _heldInAccount = new TextBuffer();
		TextBuffer _accountId = new TextBuffer();
		TextBuffer _memo = new TextBuffer();
		TextBuffer _positionType = new TextBuffer();
		TextBuffer _uniqueId = new TextBuffer();
		TextBuffer _unitPrice = new TextBuffer();
		TextBuffer _priceDateText = new TextBuffer();
		TextBuffer _priceAsOf = new TextBuffer();
		TextBuffer _units = new TextBuffer();
		TextBuffer _marketValue = new TextBuffer();
		OfxConnection _connection = null;
	}
}
