/*
 * Holds one transaction read from an investment statement response and maps its element name to a
 * type code and description. ReadTransaction must run first: it stores the connection used by the
 * amount and date getters, and before that those getters return an empty string. It reads fields
 * according to which child structure is present: a buy or sell block, a plain INVTRAN block, a
 * banking-style record, or security fields alone. The type tables are static, so every instance
 * shares them, and each constructor refills them with the same 21 entries.
 */
using App.Banking;
namespace App.Banking
{
	#region Helper Class InvestmentTransaction
	internal sealed class InvestmentTransaction : OfxFieldHelpers
	{		
		#region InvestmentTransaction Properties
		/// <summary>
		/// Parallel tables: the code at index i matches the description at index i. Both hold
		/// exactly the 21 entries the constructor fills.
		/// </summary>
		private static string[] typeCodes = new string[21];
		private static string[] typeDescriptions = new string[21];
		private TextBuffer accountIdText = new TextBuffer();
		private TextBuffer tradeDate = new TextBuffer();
		private TextBuffer tradeDateFormatted = new TextBuffer();
		private TextBuffer settleDate = new TextBuffer();
		private TextBuffer settleDateFormatted = new TextBuffer();
		private TextBuffer fitId = new TextBuffer();
		private TextBuffer correctFitId = new TextBuffer();
		private TextBuffer correctAction = new TextBuffer();
		private TextBuffer memo = new TextBuffer();
		private TextBuffer name = new TextBuffer();
		private TextBuffer securityUniqueId = new TextBuffer();
		private TextBuffer subAccountFund = new TextBuffer();
		private TextBuffer subAccountSecurity = new TextBuffer();
		private TextBuffer total = new TextBuffer();
		private TextBuffer unitPrice = new TextBuffer();
		private TextBuffer units = new TextBuffer();
		/// <summary>
		/// 255 marks a transaction with no known type; TypeDescription returns "Other" for it.
		/// </summary>
		private int typeIndex = 255;
		private OfxConnection owner = null;
		#endregion
		#region InvestmentTransaction Methods
		/// <summary>
		/// Rewrites the shared tables on each construction. The order of entries sets each code's
		/// index, for example BUYSTOCK at 4 and INVBANKTRAN at 20.
		/// </summary>
		public InvestmentTransaction()
		{
			int index=0;
			typeCodes[index] = "BUYDEBT";
			typeDescriptions[index++] = "Buy debt security";				
			typeCodes[index] = "BUYMF";
			typeDescriptions[index++] = "Buy mutual fund";				
			typeCodes[index] = "BUYOPT";
			typeDescriptions[index++] = "Buy option";				
			typeCodes[index] = "BUYOTHER";
			typeDescriptions[index++] = "Buy other security type";				
			typeCodes[index] = "BUYSTOCK";
			typeDescriptions[index++] = "Buy stock";				
			typeCodes[index] = "CLOSUREOPT";
			typeDescriptions[index++] = "Close a position for an option";				
			typeCodes[index] = "INCOME";
			typeDescriptions[index++] = "Investment income realized as cash into the investment account";				
			typeCodes[index] = "INVEXPENSE";
			typeDescriptions[index++] = "Misc. investment expense that is associated with a specific security";				
			typeCodes[index] = "JRNLFUND";
			typeDescriptions[index++] = "Journaling cash holdings between sub-accounts";				
			typeCodes[index] = "JRNLSEC";
			typeDescriptions[index++] = "Journaling security holdings between sub-accounts";				
			typeCodes[index] = "MARGININTEREST";
			typeDescriptions[index++] = "Margin interest expense";				
			typeCodes[index] = "REINVEST";
			typeDescriptions[index++] = "Reinvestment of income";				
			typeCodes[index] = "RETOFCAP";
			typeDescriptions[index++] = "Return of capital";				
			typeCodes[index] = "SELLDEBT";
			typeDescriptions[index++] = "Sell debt security";				
			typeCodes[index] = "SELLMF";
			typeDescriptions[index++] = "Sell mutual fund";				
			typeCodes[index] = "SELLOPT";
			typeDescriptions[index++] = "Sell option";				
			typeCodes[index] = "SELLOTHER";
			typeDescriptions[index++] = "Sell other type of security";				
			typeCodes[index] = "SELLSTOCK";
			typeDescriptions[index++] = "Sell stock";				
			typeCodes[index] = "SPLIT";
			typeDescriptions[index++] = "Stock or Mutual Fund Split";				
			typeCodes[index] = "TRANSFER";
			typeDescriptions[index++] = "Transfer holdings";				
			typeCodes[index] = "INVBANKTRAN";
			typeDescriptions[index++] = "Banking transaction";				
		}
		/// <summary>
		/// The reader must be positioned on the transaction element, because its text becomes
		/// accountIdText and its element name selects the type.
		/// </summary>
		public void ReadTransaction(OfxReader reader, OfxConnection connection)
		{
			TextBuffer typeName = new TextBuffer();
			int index;
			owner = connection;
			this.accountIdText.SetText( reader.GetText() );
			typeName.SetText( reader.GetElementName() );
			bool skip;
			skip = !typeName.EqualsIgnoreCase("OTHER");
			if(!skip)
			{
				this.typeIndex = 255;
			}
			else
			{
				index = 0;
				// A case-insensitive linear search; a name such as buystock sets typeIndex to 4.
				// If no code matches, typeIndex keeps its earlier value, which is 255 on a new
				// instance.
				while( index < 21 )
				{
					skip = !typeName.EqualsIgnoreCase( typeCodes [ index ] );
					if(!skip)
					{
						this.typeIndex = index;
						break;
					}
					index ++;
				}
			}
			// INVBUY is used when both INVBUY and INVSELL exist. In this block the units, price,
			// total and both sub-account fields are required.
			skip = !reader.HasElement( "INVBUY" ) && !reader.HasElement( "INVSELL" );
			if(!skip)
			{
				skip = !reader.HasElement( "INVBUY" );
				if(!skip)
				{
					reader.MoveTo( "INVBUY" );
				}
				else
				{
					reader.MoveTo("INVSELL");
				}
				this.ReadSecurityId( reader );
				ReadRequiredField( reader, "UNITS", this.units );
				ReadRequiredField( reader, "UNITPRICE", this.unitPrice );
				ReadRequiredField( reader, "TOTAL", this.total );
				ReadRequiredField( reader, "SUBACCTFUND", this.subAccountFund );
				ReadRequiredField( reader, "SUBACCTSEC", this.subAccountSecurity );
				// The trade fields sit inside INVTRAN within the buy or sell block. The "../.."
				// below therefore climbs out of both levels back to the transaction element.
				reader.MoveTo("INVTRAN");
				ReadRequiredField( reader, "FITID", this.fitId );
				ReadRequiredField( reader, "DTTRADE", this.tradeDate );
				ReadField( reader, "DTSETTLE", this.settleDate, false );
				ReadField( reader, "MEMO", this.memo, false );
				reader.MoveTo("../..");
			}
			else
			{
				// Without a buy or sell block, the INVTRAN fields are read first. After climbing
				// back up, the quantity and sub-account fields are optional.
				skip = !reader.HasElement("INVTRAN");
				if(!skip)
				{
					reader.MoveTo("INVTRAN");
					ReadRequiredField( reader, "FITID", this.fitId );
					ReadRequiredField( reader, "DTTRADE", this.tradeDate );
					ReadField( reader, "DTSETTLE", this.settleDate, false );
					ReadField( reader, "MEMO", this.memo, false );
					reader.MoveTo("..");
					ReadField( reader, "UNITS", this.units, false );
					ReadField( reader, "SUBACCTSEC", this.subAccountSecurity, false );
					ReadField( reader, "TOTAL", this.total, false );
					ReadField( reader, "UNITPRICE", this.unitPrice, false );
					ReadField( reader, "SUBACCTFUND", this.subAccountFund, false );
					this.ReadSecurityId( reader );
				}
				else
				{
					skip = !reader.HasElement("");
					if(!skip)
					{
						reader.MoveTo("");
						// In this banking-style record DTPOSTED is stored as the trade date and
						// TRNAMT as the total. SUBACCTFUND is then required one level up, beside
						// the nested record.
						ReadRequiredField( reader, "DTPOSTED", this.tradeDate );
						ReadRequiredField( reader, "FITID", this.fitId );
						ReadField( reader, "CORRECTFITID", this.correctFitId, false );
						ReadField( reader, "CORRECTACTION", this.correctAction, false );
						ReadField( reader, "MEMO", this.memo, false );
						ReadField( reader, "NAME", this.name, false );
						ReadRequiredField( reader, "TRNAMT", this.total );
						reader.MoveTo("..");
						ReadRequiredField( reader, "SUBACCTFUND", this.subAccountFund );
					}
					else
					{
						// In the last case only the security id and optional quantity fields are
						// read, and no FITID or trade date is set.
						this.ReadSecurityId( reader );
						ReadField( reader, "UNITS", this.units, false );
						ReadField( reader, "TOTAL", this.total, false );
						ReadField( reader, "UNITPRICE", this.unitPrice, false );
						ReadField( reader, "SUBACCTFUND", this.subAccountFund, false );
						ReadField( reader, "SUBACCTSEC", this.subAccountSecurity, false );
					}
				}
			}
		}
		/// <summary>
		/// When SECID exists, builds the text as UNIQUEIDTYPE, a colon, then UNIQUEID; a CUSIP type
		/// with value V gives "CUSIP:V". UNIQUEID is read after the cursor has entered SECID, and
		/// the MoveTo("..") then leaves it.
		/// </summary>
		private void ReadSecurityId(OfxReader reader)
		{
			if(reader.HasElement("SECID"))
			{
				ReadRequiredField( reader, "SECID/UNIQUEIDTYPE", this.securityUniqueId );
				this.securityUniqueId.Append( ":" );
				ReadFieldWithOptions( reader, "UNIQUEID", this.securityUniqueId, true, false);
				reader.MoveTo("..");
			}
		}
		public int TypeIndex()
		{
			return typeIndex;
		}
		public string AccountIdText()
		{
			return accountIdText.GetText();
		}
		public string FitId()
		{
			return fitId.GetText();
		}
		public string CorrectFitId()
		{
			return correctFitId.GetText();
		}
		public string CorrectAction()
		{
			return correctAction.GetText();
		}
		public string Memo()
		{
			return memo.GetText();
		}
		public string Name()
		{
			return name.GetText();
		}
		public string SecurityUniqueId()
		{
			return securityUniqueId.GetText();
		}
		public string SubAccountFund()
		{
			return subAccountFund.GetText();
		}
		public string SubAccountSecurity()
		{
			return subAccountSecurity.GetText();
		}
		public string UnitPrice()
		{
			return unitPrice.GetText();
		}
		public string Units()
		{
			return units.GetText();
		}
		/// <summary>
		/// Formats through the stored connection, so it returns an empty string until
		/// ReadTransaction has run.
		/// </summary>
		public string TotalAmount()
		{
			if(owner == null)
				return "";
			else
				return owner.FormatAmount( total.GetText() );
		}
		/// <summary>
		/// Uses tradeDateFormatted as the output buffer, so repeated calls reuse the same buffer.
		/// </summary>
		public string TradeDate()
		{
			if(owner == null)
				return "";
			else
				return owner.FormatDateText(tradeDateFormatted,tradeDate.GetText());
		}
		public string SettleDate()
		{
			if(owner == null)
				return "";
			else
				return owner.FormatDateText(settleDateFormatted,settleDate.GetText());
		}
		/// <summary>
		/// Indexes the shared description table by typeIndex; 255 is handled before any lookup.
		/// </summary>
		public string TypeDescription()
		{
			if(typeIndex == 255)
			{
				return "Other";
			}
			else
				return typeDescriptions [ typeIndex ];
		}
		#endregion
	}
	#endregion
}
