/*
 * Builds an investment account statement request, turns it into request text from a template, and
 * reads the response back into the same object. Callers set the broker id, account id, optional
 * dates and include flags, then call SubmitRequest or SubmitClosingRequest. Each of these fixes
 * the statement type, checks the required ids and calls SendRequest. WriteRequestTransactions
 * chooses a template from the OFX version prefix and the statement type, then fills its numbered
 * slots. ReadResponseMessages walks the response Document with a cursor and fills the scalar
 * buffers and the item lists, which the getters then expose.
 */
using App.Banking;
namespace App.Banking
{
	#region Helper Class InvestmentStatementRequest
	internal sealed class InvestmentStatementRequest : OfxConnection
	{		
		#region InvestmentStatementRequest Properties
		/// <summary>
		/// Include flags start as true in Initialize, and WriteRequestTransactions writes each one
		/// as Y or N into its own template slot.
		/// </summary>
		private bool includeOpenOrders;
		private bool includeBalances;
		private bool includeTransactions;
		private bool includePositions;
		/// <summary>
		/// Holds the request text with ~n~ placeholders; LoadTemplate reloads it on every
		/// WriteRequestTransactions call.
		/// </summary>
		private EscapedTemplate requestTemplate = new EscapedTemplate();
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer brokerId = new TextBuffer();
		/// <summary>
		/// Each date has a raw buffer, filled by ParseDate or from the response, and a paired
		/// Formatted buffer that is handed to FormatDate along with the raw value.
		/// </summary>
		private TextBuffer dateStart = new TextBuffer();
		private TextBuffer dateStartFormatted = new TextBuffer();
		private TextBuffer dateEnd = new TextBuffer();
		private TextBuffer dateEndFormatted = new TextBuffer();
		private TextBuffer positionsAsOf = new TextBuffer();
		private TextBuffer positionsAsOfFormatted = new TextBuffer();
		private TextBuffer statementDateFormatted = new TextBuffer();
		private TextBuffer currency = new TextBuffer();
		private TextBuffer marketingInfo = new TextBuffer();
		private TextBuffer statementDate = new TextBuffer();
		/// <summary>
		/// Amount buffers hold raw response text; ClearRequest resets them to "0" and the getters
		/// pass them through FormatAmount.
		/// </summary>
		private TextBuffer availableCash = new TextBuffer();
		private TextBuffer marginBalance = new TextBuffer();
		private TextBuffer shortBalance = new TextBuffer();
		private TextBuffer buyPower = new TextBuffer();
		#endregion
		#region Facade/InvestmentServer Properties and Variables

		/// <summary>
		/// Set only when the owner implements IInvstatementComponent; while it stays null, status
		/// and error notifications are dropped.
		/// </summary>
		private IInvstatementComponent host = null;
		/// <summary>
		/// Filled only by a closing-statement response; the other lists below are filled only by a
		/// regular statement response.
		/// </summary>
		private ItemList closingEntries = new ItemList();

		private ItemList transactions = new ItemList();
		private ItemList positions = new ItemList();
		private ItemList openOrders = new ItemList();
		private ItemList balances = new ItemList();
		private ItemList securities = new ItemList();
		#endregion

		#region InvestmentStatementRequest Methods
		/// <summary>
		/// An EngineException thrown while setting defaults is passed to ReportError and not
		/// rethrown, so construction still completes.
		/// </summary>
		public InvestmentStatementRequest(object owner, object context): base(owner, context)
		{
			if( owner is IInvstatementComponent )
			{
				host = ( IInvstatementComponent ) owner;
			}
			try
			{
				Initialize();
			}
			catch(EngineException ex)
			{
				ReportError(ex);
			}
		}
		/// <summary>
		/// The setters always return 0; failures in the value are not reported through the return
		/// code.
		/// </summary>
		public int SetAccountId(string value)
		{
			accountId.SetText(value);
			return 0;
		}
		public int SetBrokerId(string value)
		{
			brokerId.SetText(value);
			return 0;
		}
		/// <summary>
		/// The date goes through ParseDate, so WriteRequestTransactions writes the stored parsed
		/// form and not the caller's text.
		/// </summary>
		public int SetDateEnd(string value)
		{
			this.ParseDate(dateEnd, value);
			return 0;
		}
		public int SetStartDate(string value)
		{
			this.ParseDate(dateStart, value);
			return 0;
		}
		public int SetIncludeTransactions(bool value)
		{
			includeTransactions = value;
			return 0;
		}
		public int SetIncludePositions(bool value)
		{
			includePositions = value;
			return 0;
		}
		public int SetPositionsAsOf(string value)
		{
			this.ParseDate(positionsAsOf, value);
			return 0;
		}
		public int SetIncludeOpenOrders(bool value)
		{
			includeOpenOrders = value;
			return 0;
		}
		public int SetIncludeBalances(bool value)
		{
			this.includeBalances = value;
			return 0;
		}
		public string AccountId()
		{
			return accountId.GetText();
		}
		public string BrokerId()
		{
			return brokerId.GetText();
		}
		public bool IncludeTransactions()
		{
			return includeTransactions;
		}
		public bool GetIncludePositions()
		{
			return includePositions;
		}
		public bool GetIncludeOpenOrders()
		{
			return includeOpenOrders;
		}
		public bool GetIncludeBalances()
		{
			return this.includeBalances;
		}
		public string GetMarketingInfo()
		{
			return marketingInfo.GetText();
		}
		public string GetCurrency()
		{
			return currency.GetText();
		}
		/// <summary>
		/// The date getters reformat the stored value on each call through FormatDate, using the
		/// paired Formatted buffer.
		/// </summary>
		public string DateStart()
		{
			return FormatDate( dateStartFormatted, dateStart );
		}
		public string GetEndDate()
		{
			return FormatDate( dateEndFormatted, dateEnd );
		}
		public string GetPositionsAsOf()
		{
			return FormatDate( positionsAsOfFormatted, positionsAsOf );
		}
		public string StatementDate()
		{
			return FormatDate( statementDateFormatted, statementDate );
		}
		public ItemList ClosingEntries()
		{
			return closingEntries;
		}
		public ItemList TransactionList()
		{
			return transactions;
		}
		public ItemList PositionList()
		{
			return positions;
		}
		public ItemList OpenOrderList()
		{
			return openOrders;
		}
		/// <summary>
		/// Returns the formatted amount; before any response is read the raw text is "0".
		/// </summary>
		public string AvailableCash()
		{
			return FormatAmount( availableCash.GetText() );
		}
		public string MarginBalance()
		{
			return FormatAmount( marginBalance.GetText() );
		}
		public string ShortBalance()
		{
			return FormatAmount( shortBalance.GetText() );
		}
		public string BuyPower()
		{
			return FormatAmount( buyPower.GetText() );
		}
		public ItemList BalanceList()
		{
			return balances;
		}
		/// <summary>
		/// Returns the securities list, which ReadResponseMessages fills from the SecurityInfo
		/// entries.
		/// </summary>
		public ItemList AccountSummaries()
		{
			return securities;
		}
		/// <summary>
		/// ResetProperties already sets all four include flags to true; the assignments below
		/// repeat that.
		/// </summary>
		private int Initialize()
		{
			ResetProperties();
			this.includeOpenOrders = true;
			this.includeBalances = true;
			this.includeTransactions = true;
			this.includePositions = true;
			return 0;
		}
		/// <summary>
		/// Checks the version prefix first and the statement type second. If the version starts
		/// with neither 1 nor 2, no template is loaded and the one from the previous call stays in
		/// place.
		/// </summary>
		private int LoadTemplate()
		{
			bool skip;
			skip = !OfxVersion.StartsWith("1");
			if(!skip)
			{
				// The version 1 template leaves leaf elements unclosed and has no ~10~ slot, so
				// the image tag in values[10] is not emitted for version 1.
				skip = !(this.GetStatementType() == 0);
				if(!skip)
					requestTemplate.Load("<INVSTMTTRNRQ>\r\n<TRNUID>~0~\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~\r\n<ACCTID>~2~\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~\r\n</INCTRAN>\r\n<INCOO>~8~\r\n<INCPOS>\r\n~7~<INCLUDE>~6~\r\n</INCPOS>\r\n<INCBAL>~9~\r\n</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
				else
				{
					skip = !(this.GetStatementType() == 1);
					if(!skip)
						requestTemplate.Load("");
				}
			}
			else
			{
				skip = !OfxVersion.StartsWith("2");
				if(!skip)
				{
					skip = !(this.GetStatementType() == 0);
					// The version 2 template closes every leaf element and ends the request body
					// with slot ~10~ for the optional image tag.
					if(!skip)
						requestTemplate.Load("<INVSTMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<INVSTMTRQ>\r\n<INVACCTFROM>\r\n<BROKERID>~1~</BROKERID>\r\n<ACCTID>~2~</ACCTID>\r\n</INVACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>~5~</INCLUDE>\r\n</INCTRAN>\r\n<INCOO>~8~</INCOO>\r\n<INCPOS>\r\n~7~<INCLUDE>~6~</INCLUDE>\r\n</INCPOS>\r\n<INCBAL>~9~</INCBAL>\r\n~10~</INVSTMTRQ>\r\n</INVSTMTTRNRQ>\r\n");
					else
					{
						skip = !(this.GetStatementType() == 1);
						if(!skip)
							requestTemplate.Load("");
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// Clears the request inputs, restores every include flag to true, then calls ClearRequest
		/// to drop the response data.
		/// </summary>
		private int ResetProperties()
		{
			this.SetAccountId("");
			this.SetBrokerId("");
			this.SetStartDate("");
			this.SetDateEnd("");
			this.SetIncludeTransactions(true);
			this.SetIncludePositions(true);
			this.SetPositionsAsOf("");
			this.SetIncludeOpenOrders(true);
			this.SetIncludeBalances(true);
			this.ClearRequest();
			return 0;
		}
		/// <summary>
		/// Resets the response fields only; the request inputs set by the callers are kept.
		/// ClearRequest then runs the base class cleanup last.
		/// </summary>
		public override int ClearRequest()
		{
			marketingInfo.SetText("");
			statementDate.SetText("");
			currency.SetText("");
			availableCash.SetText("0");
			marginBalance.SetText("0");
			shortBalance.SetText("0");
			buyPower.SetText("0");
			balances.Clear();
			openOrders.Clear();
			positions.Clear();
			securities.Clear();
			transactions.Clear();
			closingEntries.Clear();
			return base.ClearRequest();
		}
		public override void Reset()
		{
			ResetProperties();
			base.Reset();
		}
		/// <summary>
		/// Slot layout: 0 nonce, 1 broker id, 2 account id, 3 and 4 the DTSTART and DTEND lines, 5
		/// transactions, 6 positions, 8 open orders, 9 balances, 7 the DTASOF line, 10 the image
		/// tag.
		/// </summary>
		public override void WriteRequestTransactions(TextBuffer output, bool includeWrapper)
		{
			LoadTemplate();
			TextBuffer startTag;
			TextBuffer endTag;
			TextBuffer asOfTag;
			TextBuffer imageTag;
			bool skip;
			string[] values = new string[11];
			// Makes a fresh value in RandomNonce on each write, so every request gets its own
			// TRNUID.
			GenerateUuid(RandomNonce);
			values[0] = RandomNonce.GetText();
			values[1] = this.BrokerId();
			values[2] = this.AccountId();
			values[5] = ( this.IncludeTransactions() ? "Y" : "N" );
			values[6] = ( this.GetIncludePositions() ? "Y" : "N" );
			values[8] = ( this.GetIncludeOpenOrders() ? "Y" : "N" );
			values[9] = ( this.GetIncludeBalances() ? "Y" : "N" );
			startTag = new TextBuffer();
			// When a date is empty its whole element line is left out. For a stored value V,
			// version 1 gives "<DTSTART>V\r\n" and version 2 gives "<DTSTART>V</DTSTART>\r\n".
			skip = dateStart.GetLength() <= 0;
			if(!skip)
			{
				startTag.SetText("<DTSTART>");
				startTag.Append(dateStart.GetText());
				skip = !OfxVersion.StartsWith("2");
				if(!skip)
				{
					startTag.Append("</DTSTART>");
				}
				startTag.Append("\r\n");
			}
			values[3] = startTag.GetText();
			endTag = new TextBuffer();
			skip = dateEnd.GetLength() <= 0;
			if(!skip)
			{
				endTag.SetText("<DTEND>");
				endTag.Append(dateEnd.GetText());
				skip = !OfxVersion.StartsWith("2");
				if(!skip)
				{
					endTag.Append("</DTEND>");
				}
				endTag.Append("\r\n");
			}
			values[4] = endTag.GetText();
			asOfTag = new TextBuffer();
			skip = positionsAsOf.GetLength() <= 0;
			if(!skip)
			{
				asOfTag.SetText("<DTASOF>");
				asOfTag.Append(positionsAsOf.GetText());
				skip = !OfxVersion.StartsWith("2");
				if(!skip)
				{
					asOfTag.Append("</DTASOF>");
				}
				asOfTag.Append("\r\n");
			}
			values[7] = asOfTag.GetText();
			imageTag = new TextBuffer();
			// The image element is added only when images are requested and the statement type is
			// 0; in every other case slot 10 stays empty.
			skip = !this.IsIncludeImages();
			if(!skip)
			{
				skip = !(this.GetStatementType() == 0);
				if(!skip)
				{
					imageTag.SetText("<INCTRANIMG>Y</INCTRANIMG>\r\n");
				}
				else
				{
					skip = !(this.GetStatementType() == 1);
					if(!skip)
					{
						imageTag.SetText("");
					}
				}
			}
			values[10] = imageTag.GetText();
			skip = !includeWrapper;
			if(!skip)
			{
				output.Append("");
			}
			// The 11 matches the length of values, so every slot index from 0 to 10 in the
			// template can be filled.
			requestTemplate.Expand(output, values, 11, false);
			skip = !includeWrapper;
			if(!skip)
			{
				output.Append("");
			}
		}
		/// <summary>
		/// The broker id is checked before the account id, so when both are empty the error names
		/// the broker. Both failures use code 2000.
		/// </summary>
		private void ValidateRequest()
		{
			bool present;
			present = !(GetTextLength(this.BrokerId()) == 0);
			if(!present)
				throw new EngineException(2000, "Missing required field: Broker Id is missing in the request.");
			present = !(GetTextLength(this.AccountId()) == 0);
			if(!present)
				throw new EngineException(2000, "Missing required field: Account Number is missing in the request.");
		}
		/// <summary>
		/// The statement type must be set before SendRequest, because LoadTemplate,
		/// WriteRequestTransactions and ReadResponseMessages all branch on it.
		/// </summary>
		public int SubmitRequest()
		{
			this.SetStatementType(0);
			ValidateRequest();
			return SendRequest();
		}
		public int SubmitClosingRequest()
		{
			this.SetStatementType(1);
			ValidateRequest();
			return SendRequest();
		}
		/// <summary>
		/// The statement type may first be reset from whichever response element is found. Type 0
		/// then reads the account header, transactions, positions, balances, open orders and
		/// securities, and type 1 reads the closing entries. Reading overwrites accountId,
		/// brokerId, dateStart and dateEnd with the values from the response.
		/// </summary>
		public override int ReadResponseMessages()
		{
			int result = 0;
			TextBuffer path;
			InvestmentTransaction newTransaction;
			InvestmentTransaction transaction;
			InvestmentPosition newPosition;
			InvestmentPosition position;
			CustomBalance newBalance;
			CustomBalance balance;
			OpenOrder newOrder;
			OpenOrder order;
			SecurityInfo newSecurity;
			SecurityInfo security;
			ClosingInfo newClosing;
			ClosingInfo closing;
			bool missing;
			missing = !Document.HasElement("");
			if(!missing)
			{
				Document.MoveTo("");
			}
			missing = !Document.HasElement("");
			if(!missing)
			{
				this.SetStatementType(0);
			}
			else
			{
				missing = !Document.HasElement("");
				if(!missing)
				{
					this.SetStatementType(1);
				}
			}
			path = new TextBuffer();
			missing = !(this.GetStatementType() == 0);
			if(!missing)
			{
				missing = !(this.CompareText(Document.GetElementName(), "") == 0);
				if(!missing)
				{
					this.CheckStatus("");
				}
				else
				{
					missing = !Document.HasElement("");
					if(!missing)
					{
						this.CheckStatus("");
					}
				}
				// Each path after the first begins with ../, so this sequence relies on the cursor
				// staying on the element read just before it. Reordering these calls changes which
				// elements are found.
				this.CopyResponseValue(this.currency, Document, "INVSTMTRS/CURDEF", true);
				this.CopyResponseValue(this.statementDate, Document, "../DTASOF", true);
				this.CopyResponseValue(this.marketingInfo, Document, "../MKTGINFO", false);
				this.CopyResponseValue(this.accountId, Document, "../INVACCTFROM/ACCTID", true);
				this.CopyResponseValue(this.brokerId, Document, "../BROKERID", true);
				Document.MoveTo("../");
				// The paths beginning with ../ below are probed from the level reached by the
				// MoveTo("../") just above.
				missing = !Document.HasElement("../INVTRANLIST");
				if(!missing)
				{
					Document.MoveTo("../INVTRANLIST");
					this.CopyResponseValue(this.dateStart, Document, "DTSTART", true);
					this.CopyResponseValue(this.dateEnd, Document, "../DTEND", true);
					Document.MoveTo("..");
					// Reads indexed children one at a time and stops at the first index that is
					// absent. The probe starts at count + 3, so children 1 and 2 are never read as
					// transactions. For example, after two transactions the next probe is [5].
					while( true )
					{
						path.SetText("[");
						// The index comes from the current list count, so the list must be empty
						// on entry, as ClearRequest leaves it.
						path.AppendInt(this.transactions.GetCount() + 3);
						path.Append("]");
						missing = Document.HasElement(path.GetText());
						if(!missing)
						{
							break;
						}
						newTransaction = new InvestmentTransaction();
						this.transactions.Add(newTransaction);
						transaction = (InvestmentTransaction)this.transactions.GetLast();
						Document.MoveTo(path.GetText());
						transaction.ReadTransaction(Document, this);
						Document.MoveTo("..");
					}
				}
				// Positions, balance-list entries, open orders and securities are probed from
				// index count + 1, so the first probe is [1].
				missing = !Document.HasElement("../INVPOSLIST");
				if(!missing)
				{
					Document.MoveTo("../INVPOSLIST");
					while( true )
					{
						path.SetText("[");
						path.AppendInt(this.positions.GetCount() + 1);
						path.Append("]");
						missing = Document.HasElement(path.GetText());
						if(!missing)
						{
							break;
						}
						newPosition = new InvestmentPosition();
						this.positions.Add(newPosition);
						position = (InvestmentPosition)this.positions.GetLast();
						Document.MoveTo( path.GetText() );
						position.Write(Document, this);
						Document.MoveTo("..");
					}
				}
				// AVAILCASH, MARGINBALANCE and SHORTBALANCE are read with true and BUYPOWER with
				// false. BUYPOWER uses the same flag as MKTGINFO above.
				missing = !Document.HasElement("../INVBAL");
				if(!missing)
				{
					Document.MoveTo("../INVBAL");
					this.CopyResponseValue(this.availableCash, Document, "AVAILCASH", true);
					this.CopyResponseValue(this.marginBalance, Document, "../MARGINBALANCE", true);
					this.CopyResponseValue(this.shortBalance, Document, "../SHORTBALANCE", true);
					this.CopyResponseValue(this.buyPower, Document, "../BUYPOWER", false);
					// BALLIST is looked for beside the balance fields just read. The MoveTo("..")
					// after the loop returns the cursor to the level of the other lists.
					missing = !Document.HasElement("../BALLIST");
					if(!missing)
					{
						Document.MoveTo("../BALLIST");
						while( true )
						{
							path.SetText("[");
							path.AppendInt(this.balances.GetCount() + 1);
							path.Append("]");
							missing = Document.HasElement(path.GetText());
							if(!missing)
							{
								break;
							}
							newBalance = new CustomBalance();
							this.balances.Add(newBalance);
							balance = (CustomBalance)this.balances.GetLast();
							Document.MoveTo(path.GetText());
							balance.ReadFrom(Document, this);
							Document.MoveTo("..");
						}
					}
					Document.MoveTo("..");
				}
				missing = !Document.HasElement("../INVOOLIST");
				if(!missing)
				{
					Document.MoveTo("../INVOOLIST");
					while( true )
					{
						path.SetText("[");
						path.AppendInt(this.openOrders.GetCount() + 1);
						path.Append("]");
						missing = Document.HasElement(path.GetText());
						if(!missing)
						{
							break;
						}
						newOrder = new OpenOrder();
						this.openOrders.Add(newOrder);
						order = (OpenOrder)this.openOrders.GetLast();
						Document.MoveTo(path.GetText());
						order.Write(Document, this);
						Document.MoveTo("..");
					}
				}
				// The securities are read from the document root and not from the statement
				// element, so this step does not depend on where the earlier reads left the
				// cursor.
				Document.MoveTo("/");
				missing = !Document.HasElement("");
				if(!missing)
				{
					Document.MoveTo("");
					while( true )
					{
						path.SetText("[");
						path.AppendInt(this.securities.GetCount() + 1);
						path.Append("]");
						missing = Document.HasElement(path.GetText());
						if(!missing)
						{
							break;
						}
						newSecurity = new SecurityInfo();
						this.securities.Add(newSecurity);
						security = (SecurityInfo)this.securities.GetLast();
						Document.MoveTo(path.GetText());
						security.Write(Document);
						Document.MoveTo("..");
					}
				}
			}
			else
			{
				// For a closing response only the currency and the INVCLOSING entries are read.
				// Entries are taken from index 1 until the first absent index.
				missing = !(this.GetStatementType() == 1);
				if(!missing)
				{
					missing = !(this.CompareText(Document.GetElementName(), "") == 0);
					if(!missing)
					{
						this.CheckStatus("");
					}
					else
					{
						this.CheckStatus("");
					}
					this.CopyResponseValue(this.currency, Document, "INVSTMTENDRS/CURDEF", true);
					Document.MoveTo("..");
					while( true )
					{
						path.SetText("INVCLOSING[");
						path.AppendInt(this.closingEntries.GetCount() + 1);
						path.Append("]");
						missing = Document.HasElement(path.GetText());
						if(!missing)
						{
							break;
						}
						newClosing = new ClosingInfo();
						this.closingEntries.Add(newClosing);
						closing = (ClosingInfo)this.closingEntries.GetLast();
						Document.MoveTo(path.GetText());
						closing.ReadAccount(Document, this);
						Document.MoveTo("..");
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only gets of CorrectFITID and CorrectAction are answered here, each from the transaction
		/// at the index the property carries. A set of either name returns an empty string, and any
		/// other name goes to the base class.
		/// </summary>
		protected internal override string HandleProperty(RequestContext property)
		{
			bool skip;
			skip = !property.IsNamed("CorrectFITID");
			if(!skip)
			{
				skip = !property.IsGet();
				if(!skip)
					return ( ( InvestmentTransaction ) this.transactions.GetItem(property.GetIndex()) ).CorrectFitId();
			}
			else
			{
				skip = !property.IsNamed("CorrectAction");
				if(!skip)
				{
					skip = !property.IsGet();
					if(!skip)
						return ( ( InvestmentTransaction ) this.transactions.GetItem(property.GetIndex()) ).CorrectAction();
				}
				else
					return base.HandleProperty( property );
			}
			return "";
		}
		/// <summary>
		/// Forwards the status text, code and description to the host; the detail argument is not
		/// passed on.
		/// </summary>
		public override void OnConnectionStatus(string statusText, int statusCode, string description, string detail)
		{
			if(host != null)
			{
				host.FireConnectionStatus(statusText,statusCode,description);
			}
		}
		
		public override void RaiseError(int code, string description)
		{
			if(host != null)
			{
				host.FireError(code,description);
			}
		}
		#endregion
	}
	#endregion
}
