namespace App.Banking
{
	internal sealed class SecurityInfo : OfxFieldHelpers
	{
		public SecurityInfo()
		{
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
			_accountId.c(reader.m());
			tagName.c(reader.ll());
			if (tagName.W("OTHERINFO"))
			{
				_typeIndex = 255;
			}
			else
			{
				for (int index = 0; index < 5; index++)
				{
					if (tagName.W(_infoTags[index]))
					{
						_typeIndex = index;
						break;
					}
				}
			}

			reader.TM("SECINFO");
			if (reader.i("MFINFO/MFASSETCLASS/PORTION/ASSETCLASS"))
			{
				reader.TM("MFINFO/MFASSETCLASS/PORTION/ASSETCLASS");
				_assetClass.c(reader.lA());
				reader.TM("../../../..");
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

			reader.TM("SECID/UNIQUEIDTYPE");

			_uniqueId.c(reader.lA());
			_uniqueId.u(":");
			reader.TM("../UNIQUEID");
			_uniqueId.u(reader.lA());

			reader.TM("../..");
			reader.TM("..");
		}

		public int GetTypeIndex()
		{
			return _typeIndex;
		}
		public string GetAccountId()
		{
			return _accountId.T();
		}
		public string GetAssetClass()
		{
			return _assetClass.T();
		}
		public string GetFiId()
		{
			return _fiId.T();
		}
		public string GetMemo()
		{
			return _memo.T();
		}
		public string GetSecName()
		{
			return _secName.T();
		}
		public string GetUniqueId()
		{
			return _uniqueId.T();
		}
		public string GetTicker()
		{
			return _ticker.T();
		}
		public string GetUnitPrice()
		{
			return _unitPrice.T();
		}
		public string GetYield()
		{
			return _yield.T();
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
