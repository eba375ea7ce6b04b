/*
 * Reads one security description from an OfxReader positioned on a security-info aggregate. Write
 * stores the aggregate's markup and derives a type index from the element name through static tag
 * and label tables. It then enters SECINFO to read the security name, the optional fields and a
 * "type:id" unique id. At the end, the reader is returned to the starting element.
 */
namespace App.Banking
{
	internal sealed class SecurityInfo : OfxFieldHelpers
	{
		public SecurityInfo()
		{
			// Static parallel tables, refilled by each construction; Write scans all five entries.
			int index = 0;
			_infoTags[index] = "DEBTINFO";
			_infoLabels[index++] = "Debt information";
			_infoTags[index] = "MFINFO";
			_infoLabels[index++] = "Mutual fund information";
			_infoTags[index] = "OPTINFO";
			_infoLabels[index++] = "Option information";
			_infoTags[index] = "OTHERINFO";
			_infoLabels[index++] = "Other information";
			_infoTags[index] = "STOCKINFO";
			_infoLabels[index++] = "Stock information";
		}

		public void Write(OfxReader reader)
		{
			TextBuffer tagName = new TextBuffer();
			_accountId.SetText(reader.GetMarkup());
			tagName.SetText(reader.GetElementName());
			// OTHERINFO is caught before the loop and gets 255 instead of its table index 3; both
			// give the label "Other information". A name matching no tag keeps the previous index.
			if (tagName.EqualsExact("OTHERINFO"))
			{
				_typeIndex = 255;
			}
			else
			{
				for (int index = 0; index < 5; index++)
				{
					if (tagName.EqualsExact(_infoTags[index]))
					{
						_typeIndex = index;
						break;
					}
				}
			}

			reader.MoveTo("SECINFO");
			// The nested mutual-fund asset class is preferred when present; the four ".." steps
			// below bring the reader back to SECINFO before the other fields are read.
			if (reader.HasElement("MFINFO/MFASSETCLASS/PORTION/ASSETCLASS"))
			{
				reader.MoveTo("MFINFO/MFASSETCLASS/PORTION/ASSETCLASS");
				_assetClass.SetText(reader.GetText());
				reader.MoveTo("../../../..");
			}
			else
			{
				OfxFieldHelpers.ReadField(reader, "ASSETCLASS", _assetClass, false);
			}
			OfxFieldHelpers.ReadField(reader, "FIID", _fiId, false);
			OfxFieldHelpers.ReadField(reader, "MEMO", _memo, false);
			OfxFieldHelpers.ReadRequiredField(reader, "SECNAME", _secName);
			OfxFieldHelpers.ReadField(reader, "TICKER", _ticker, false);
			OfxFieldHelpers.ReadField(reader, "UNITPRICE", _unitPrice, false);
			OfxFieldHelpers.ReadField(reader, "YIELD", _yield, false);

			reader.MoveTo("SECID/UNIQUEIDTYPE");

			// Built as type, colon, id, for example "CUSIP:123456789".
			_uniqueId.SetText(reader.GetText());
			_uniqueId.Append(":");
			reader.MoveTo("../UNIQUEID");
			_uniqueId.Append(reader.GetText());

			// Leaves SECID, then SECINFO.
			reader.MoveTo("../..");
			reader.MoveTo("..");
		}

		public int GetTypeIndex()
		{
			return _typeIndex;
		}
		public string GetAccountId()
		{
			return _accountId.GetText();
		}
		public string GetAssetClass()
		{
			return _assetClass.GetText();
		}
		public string GetFiId()
		{
			return _fiId.GetText();
		}
		public string GetMemo()
		{
			return _memo.GetText();
		}
		public string GetSecName()
		{
			return _secName.GetText();
		}
		public string GetUniqueId()
		{
			return _uniqueId.GetText();
		}
		public string GetTicker()
		{
			return _ticker.GetText();
		}
		public string GetUnitPrice()
		{
			return _unitPrice.GetText();
		}
		public string GetYield()
		{
			return _yield.GetText();
		}
		public string GetTypeLabel()
		{
			if (_typeIndex == 255)
			{
				return "Other information";
			}
			else
			{
				return _infoLabels[_typeIndex];
			}
		}

		TextBuffer _accountId = new TextBuffer();
		static private string[] _infoTags = new string[5];
		static private string[] _infoLabels = new string[5];

		private int _typeIndex = 255;
		TextBuffer _assetClass = new TextBuffer();
		TextBuffer _memo = new TextBuffer();
		TextBuffer _secName = new TextBuffer();
		TextBuffer _fiId = new TextBuffer();
		TextBuffer _unitPrice = new TextBuffer();
		TextBuffer _yield = new TextBuffer();
		TextBuffer _ticker = new TextBuffer();
		TextBuffer _uniqueId = new TextBuffer();
	}
}
