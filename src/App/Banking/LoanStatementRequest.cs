/*
 * Builds a loan account statement request, writes it from a single template with fully closed
 * elements, and reads the response into balances, transactions or closing entries. Callers set the
 * account id, an account type index and optional dates, then call SubmitRequest or
 * SubmitClosingRequest. Each of these sets the OFX version to 211 and the statement type before it
 * validates and sends. ReadResponseMessages reads the account type as text and maps it back to an
 * index through the same name table that the request uses.
 */
using App.Banking;
namespace App.Banking
{
	#region Helper Class LoanStatementRequest
	internal sealed class LoanStatementRequest : OfxConnection
	{		
		#region LoanStatementRequest Properties
		/// <summary>
		/// An index into accountTypeNames; SetAccountType keeps it within 0 to 8, and
		/// ResetProperties sets 0, which is AUTO.
		/// </summary>
		private int accountType;
		private EscapedTemplate requestTemplate = new EscapedTemplate();
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer dateStart = new TextBuffer();
		private TextBuffer dateStartFormatted = new TextBuffer();
		private TextBuffer dateEnd = new TextBuffer();
		private TextBuffer dateEndFormatted = new TextBuffer();
		private TextBuffer availableBalance = new TextBuffer();
		private TextBuffer availableBalanceDate = new TextBuffer();
		private TextBuffer availableBalanceDateFormatted = new TextBuffer();
		private TextBuffer principalBalance = new TextBuffer();
		private TextBuffer balanceAsOf = new TextBuffer();
		private TextBuffer balanceAsOfFormatted = new TextBuffer();
		private TextBuffer principalYtd = new TextBuffer();
		private TextBuffer principalLtd = new TextBuffer();
		private TextBuffer marketingInfo = new TextBuffer();
		private TextBuffer currency = new TextBuffer();
		/// <summary>
		/// The position of each name is its account type index, for example 2 for MORTGAGE.
		/// WriteRequestTransactions writes the name, and ReadResponseMessages maps it back.
		/// </summary>
		private static string[] accountTypeNames = new string[]{"AUTO","CONSUMER","MORTGAGE","COMMERCIAL","STUDENT","MILITARY","SMB","CONSTR","HOMEEQUITY"};
		#endregion
		#region Facade/StatementServer Propertie and Variables
		/// <summary>
		/// Set only when the owner implements ILoanstatementComponent; while it is null, status and
		/// error notifications are dropped.
		/// </summary>
		private ILoanstatementComponent listener = null;
		private ItemList transactions = new ItemList();
		private ItemList closings = new ItemList();
		#endregion
		#region LoanStatementRequest Methods
		/// <summary>
		/// An EngineException thrown during the first reset is reported through ReportError and not
		/// thrown to the caller.
		/// </summary>
		public LoanStatementRequest(object owner, object context): base(owner, context)
		{
			if(owner is ILoanstatementComponent)
				listener = (ILoanstatementComponent)owner;
			try
			{
				Initialize();
			}
			catch(EngineException ex)
			{
				ReportError(ex);
			}
		}
		public void SetAccountId(string value)
		{ 
			accountId.SetText(value); 
		}

		/// <summary>
		/// Accepts only 0 to 8, one value per entry of accountTypeNames; for example, 9 throws
		/// EngineException 202 and leaves the old value.
		/// </summary>
		public void SetAccountType(int value)
		{
			if(!(value >= 0 && value < 9))
			{
				throw new EngineException(202, "AccountType is invalid.");
			}
			else
			{
				accountType = value;
			}
		}
		/// <summary>
		/// Dates are stored through ParseDate, and an empty string clears them, which drops their
		/// element from the request.
		/// </summary>
		public int SetEndDate(string value)
		{ 
			this.ParseDate(dateEnd,value); 
			return 0; 
		}
		public int SetDateStart(string value)
		{ 
			this.ParseDate(dateStart,value); 
			return 0; 
		}
		public int AccountType()
		{ 
			return accountType; 
		}
		public string GetAccountId()
		{ 
			return accountId.GetText(); 
		}
		
		public string GetEndDate()
		{ 
			return this.FormatDateText(dateEndFormatted,dateEnd.GetText()); 
		}
		
		public string DateStart()
		{ 
			return this.FormatDateText(dateStartFormatted,dateStart.GetText()); 
		}
		public string CurrencyDefault()
		{ 
			return currency.GetText(); 
		}
		public string GetMarketingInfo()
		{ 
			return marketingInfo.GetText(); 
		}
		public string GetPrincipalBalance()
		{ 
			return this.FormatAmount(principalBalance.GetText()); 
		}
		public string GetPrincipalYtd()
		{ 
			return this.FormatAmount(principalYtd.GetText()); 
		}
		public string GetPrincipalLtd()
		{ 
			return this.FormatAmount(principalLtd.GetText()); 
		}
		public string GetAvailableBalance()
		{ 
			return this.FormatAmount(availableBalance.GetText()); 
		}
		public string GetBalanceAsOf()
		{ 
			return this.FormatDateText(balanceAsOfFormatted,balanceAsOf.GetText()); 
		}
		public string AvailableBalanceDate()
		{ 
			return this.FormatDateText(availableBalanceDateFormatted,availableBalanceDate.GetText()); 
		}
		public ItemList TransactionList()
		{ 
			return this.transactions; 
		}
		public ItemList ClosingList()
		{ 
			return closings; 
		}
		private void Initialize()
		{ 
			ResetProperties(); 
		}
		/// <summary>
		/// The regular statement template has fixed INCLUDE Y, so transactions are always
		/// requested. Slot ~5~ holds the optional image line.
		/// </summary>
		private int LoadTemplate()
		{
			bool skip;
			skip = !(this.GetStatementType() == 0);
			if(!skip)
				requestTemplate.Load("<LOANSTMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<LOANSTMTRQ>\r\n<LOANACCTFROM>\r\n<LOANACCTID>~1~</LOANACCTID>\r\n<LOANACCTTYPE>~2~</LOANACCTTYPE>\r\n</LOANACCTFROM>\r\n<INCTRAN>\r\n~3~~4~<INCLUDE>Y</INCLUDE>\r\n</INCTRAN>\r\n~5~</LOANSTMTRQ>\r\n</LOANSTMTTRNRQ>\r\n");
			else
			{
				skip = !(this.GetStatementType() == 1);
				if(!skip)
					requestTemplate.Load("");
			}
			return 0;
		}
		/// <summary>
		/// Sets the account type back to 0 and clears the response data through ClearRequest.
		/// </summary>
		private void ResetProperties()
		{
			this.SetAccountId("");
			this.SetAccountType(0);
			this.SetEndDate("");
			this.SetDateStart("");
			this.ClearRequest();
		}
		/// <summary>
		/// Response amounts and dates are reset to empty strings; the account id, account type and
		/// request dates are kept.
		/// </summary>
		public override int ClearRequest()
		{
			availableBalance.SetText("");
			availableBalanceDate.SetText("");
			principalBalance.SetText("");
			balanceAsOf.SetText("");
			principalYtd.SetText("");
			principalLtd.SetText("");
			marketingInfo.SetText("");
			currency.SetText("");
			this.transactions.Clear();
			this.closings.Clear();
			return base.ClearRequest();
		}
		public override void Reset()
		{
			ResetProperties();
			base.Reset();
		}
		/// <summary>
		/// Only the account id is required; an empty value throws EngineException 2000.
		/// </summary>
		private void ValidateRequest()
		{
			if(GetTextLength(this.GetAccountId()) == 0)
				throw new EngineException(2000, "Missing required field: Loan Account Number is missing in the request.");
		}
		/// <summary>
		/// Slot layout: 0 nonce, 1 account id, 2 account type name, 3 and 4 the date lines, 5 the
		/// image tag. Dates here always get a closing tag: for a stored value V, slot 3 is
		/// "&lt;DTSTART&gt;V&lt;/DTSTART&gt;\r\n", and it is empty when no start date is set.
		/// </summary>
		public override void WriteRequestTransactions(TextBuffer output, bool includeWrapper)
		{
			LoadTemplate();
			TextBuffer startTag;
			TextBuffer endTag;
			TextBuffer imageTag;
			string[] values = new string[6];
			this.GenerateUuid(this.RandomNonce);
			values[0] = RandomNonce.GetText();
			values[1] = this.GetAccountId();
			// Uses accountType directly as an array index; SetAccountType and the response mapping
			// keep it within 0 to 8.
			values[2] = accountTypeNames[accountType];
			bool skip;
			startTag = new TextBuffer();
			skip = dateStart.GetLength() <= 0;
			if(!skip)
			{
				startTag.SetText("<DTSTART>");
				startTag.Append(dateStart.GetText());
				startTag.Append("</DTSTART>");
				startTag.Append("\r\n");
			}
			values[3] = startTag.GetText();
			endTag = new TextBuffer();
			skip = dateEnd.GetLength() <= 0;
			if(!skip)
			{
				endTag.SetText("<DTEND>");
				endTag.Append(dateEnd.GetText());
				endTag.Append("</DTEND>");
				endTag.Append("\r\n");
			}
			values[4] = endTag.GetText();
			imageTag = new TextBuffer();
			// The image element is written only when images are requested and the statement type
			// is 0.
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
			values[5] = imageTag.GetText();
			skip = !includeWrapper;
			if(!skip)
			{
				output.Append("");
			}
			// Six values fill slots 0 to 5. The last argument is the inverse of includeWrapper,
			// unlike the investment request, which always passes false.
			requestTemplate.Expand(output,values,6,!includeWrapper);
			skip = !includeWrapper;
			if(!skip)
			{
				output.Append("");
			}
		}
		/// <summary>
		/// Sets the OFX version to 211 on every call, replacing any version set before. The
		/// statement type is set before validation and sending because the template and the parsing
		/// depend on it.
		/// </summary>
		public int SubmitRequest()
		{
			this.SetOfxVersion("211");
			SetStatementType(0);
			ValidateRequest();
			return SendRequest();
		}
		public int SubmitClosingRequest()
		{
			this.SetOfxVersion("211");
			SetStatementType(1);
			ValidateRequest();
			return SendRequest();
		}
		/// <summary>
		/// The statement type may first be reset from whichever response element is found. Type 0
		/// reads the account header, balances, optional marketing info and the transaction list,
		/// and type 1 reads the closing entries. At the end the account type text found in either
		/// branch is mapped back to accountType.
		/// </summary>
		public override int ReadResponseMessages()
		{
			int result = 0;
			TextBuffer accountTypeText = new TextBuffer();
			TextBuffer path;
			StatementTransaction newTransaction;
			StatementTransaction transaction;
			ClosingInfo newClosing;
			ClosingInfo closing = null;
			int index;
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
					this.CheckStatus("");
				}
				// These reads depend on their order: each path after the first is relative to the
				// element read just before it. The final "../.." brings the cursor back to the
				// statement level for the optional blocks below.
				this.CopyResponseValue(currency, Document, "LOANSTMTRS/CURDEF", true);
				this.CopyResponseValue(accountTypeText, Document, "../LOANACCTFROM/LOANACCTTYPE", true);
				this.CopyResponseValue(accountId, Document, "../LOANACCTID", true);
				this.CopyResponseValue(principalBalance, Document, "../../PRINBAL/BALAMT", true);
				this.CopyResponseValue(balanceAsOf, Document, "../DTASOF", true);
				this.CopyResponseValue(principalYtd, Document, "../PRINYTD", false);
				this.CopyResponseValue(principalLtd, Document, "../PRINLTD", false);
				Document.MoveTo("../..");
				// When AVAILBAL is absent, both available-balance fields are set back to empty
				// text rather than keeping values from an earlier response.
				missing = !Document.HasElement("AVAILBAL");
				if(!missing)
				{
					this.CopyResponseValue(availableBalance, Document, "AVAILBAL/BALAMT", true);
					this.CopyResponseValue(availableBalanceDate, Document, "../DTASOF", true);
					Document.MoveTo("../..");
				}
				else
				{
					availableBalance.SetText("");
					availableBalanceDate.SetText("");
				}
				missing = !Document.HasElement("MKTGINFO");
				if(!missing)
				{
					this.CopyResponseValue(marketingInfo, Document, "MKTGINFO", false);
					Document.MoveTo("..");
				}
				missing = !Document.HasElement("LOANTRANLIST");
				if(!missing)
				{
					Document.MoveTo("LOANTRANLIST");
					this.CopyResponseValue(dateStart, Document, "DTSTART", true);
					this.CopyResponseValue(dateEnd, Document, "../DTEND", true);
					Document.MoveTo("..");
					// Probes entries after those already read, using the current list count, and
					// stops at the first one that is absent. Each found entry is loaded into a new
					// StatementTransaction.
					while(true)
					{
						path.SetText("");
						path.AppendInt(this.transactions.GetCount() + 1);
						path.Append("]");
						missing = Document.HasElement(path.GetText());
						if(!missing)
						{
							break;
						}
						newTransaction = new StatementTransaction();
						this.transactions.Add(newTransaction);
						transaction = (StatementTransaction)this.transactions.GetLast();
						Document.MoveTo(path.GetText());
						transaction.Load(Document, this);
						Document.MoveTo("..");
					}
					Document.MoveTo("..");
				}
				Document.MoveTo("..");
			}
			else
			{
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
					this.CopyResponseValue(currency, Document, "LOANSTMTENDRS/CURDEF", true);
					this.CopyResponseValue(accountTypeText, Document, "../LOANACCTFROM/LOANACCTTYPE", true);
					this.CopyResponseValue(accountId, Document, "../LOANACCTID", true);
					Document.MoveTo("../..");
					// Reads LOANCLOSING[1], LOANCLOSING[2] and so on until an index is missing,
					// each through ClosingInfo.ReadAccount.
					while(true)
					{
						path.SetText("LOANCLOSING[");
						path.AppendInt(this.closings.GetCount() + 1);
						path.Append("]");
						missing = Document.HasElement(path.GetText());
						if(!missing)
						{
							break;
						}
						newClosing = new ClosingInfo();
						this.closings.Add(newClosing);
						closing = (ClosingInfo)this.closings.GetLast();
						Document.MoveTo(path.GetText());
						closing.ReadAccount(Document, this);
						Document.MoveTo("..");
					}
					Document.MoveTo("..");
				}
			}
			// Matching is case-insensitive, so a type of mortgage gives index 2. When no name
			// matches, for example when the text is empty, accountType keeps its earlier value.
			for (index = 0; index < 9; index ++)
			{
				missing = !accountTypeText.EqualsIgnoreCase( accountTypeNames [ index ] );
				if(!missing)
				{
					this.accountType = index;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Answers gets of MarketingInfo, and gets of CorrectFITID and CorrectAction for the
		/// transaction at the index the property carries. A set of any of these three names returns
		/// an empty string, and any other name goes to the base class.
		/// </summary>
		protected internal override string HandleProperty(RequestContext property)
		{
			bool skip;
			skip = !property.IsNamed("MarketingInfo");
			if(!skip)
			{
				skip = !property.IsGet();
				if(!skip)
					return this.GetMarketingInfo();
			}
			else
			{
				skip = !property.IsNamed("CorrectFITID");
				if(!skip)
				{
					skip = !property.IsGet();
					if(!skip)
						return ( ( StatementTransaction ) this.transactions.GetItem(property.GetIndex()) ).GetCorrectFitId();
				}
				else
				{
					skip = !property.IsNamed("CorrectAction");
					if(!skip)
					{
						skip = !property.IsGet();
						if(!skip)
							return ( ( StatementTransaction ) this.transactions.GetItem(property.GetIndex()) ).GetCorrectAction();
					}
					else
						return base.HandleProperty( property );
				}
			}
			return "";
		}
		/// <summary>
		/// Forwards the status text, code and description to the listener; the detail argument is
		/// not passed on.
		/// </summary>
		public override void OnConnectionStatus(string statusText, int statusCode, string description, string detail)
		{
			if(listener != null)
			{
				listener.FireConnectionStatus(statusText,statusCode,description);
			}
		}
		
		public override void RaiseError(int code, string description)
		{
			if(listener != null)
			{
				listener.FireError(code,description);
			}
		}
		#endregion
	}
	#endregion
}
