/*
 * Builds credit card statement requests and parses their responses on top of OfxConnection. A
 * caller sets the account and an optional date range, then calls ProcessStatementRequest or
 * ProcessStatementEndRequest; these pick statement type 0 or 1, validate, and send. The class
 * overrides WriteRequestTransactions to fill a version-specific template and ReadResponseMessages
 * to parse the reply. Type 0 responses fill balances, currency and a list of StatementTransaction
 * items for the statement chosen by StatementIndex. Type 1 responses fill a list of ClosingInfo
 * records. Events reach the owner only when it implements ICcstatementComponent.
 */
namespace App.Banking {
    using System;
    
    /// <summary>
    /// The credit card statement engine.
    /// </summary>
    internal sealed class CreditCardStatementRequest : OfxConnection  {
        
        /// <summary>
        /// Zero-based index of the statement to read from a multi-statement response;
        /// ReadResponseMessages turns it into a one-based element position.
        /// </summary>
        private int statementIndex;
        
        /// <summary>
        /// Number of statement elements counted in the last response; it is reset to zero at the
        /// start of each parse.
        /// </summary>
        private int statementCount;
        
        private EscapedTemplate template = new EscapedTemplate();
        
        private TextBuffer accountId = new TextBuffer();
        
        private TextBuffer startDate = new TextBuffer();
        
        private TextBuffer startDateText = new TextBuffer();
        
        private TextBuffer endDate = new TextBuffer();
        
        private TextBuffer endDateText = new TextBuffer();
        
        private TextBuffer availableBalance = new TextBuffer();
        
        private TextBuffer availableBalanceDate = new TextBuffer();
        
        private TextBuffer availableBalanceDateText = new TextBuffer();
        
        private TextBuffer ledgerBalance = new TextBuffer();
        
        private TextBuffer ledgerBalanceDate = new TextBuffer();
        
        private TextBuffer ledgerBalanceDateText = new TextBuffer();
        
        private TextBuffer currency = new TextBuffer();
        
        internal ClosingInfo AccountInfo = new ClosingInfo();
        
        private ICcstatementComponent component = null;
        
        /// <summary>
        /// Filled only by type 0 parsing, with one StatementTransaction per transaction element;
        /// closings holds the ClosingInfo records from type 1 parsing.
        /// </summary>
        private ItemList transactions = new ItemList();
        
        private ItemList closings = new ItemList();
        
        /// <summary>
        /// Creates a new CreditCardStatementRequest.
        /// </summary>
        public CreditCardStatementRequest(object owner, object context) : base(owner, context) {
            // Any other owner leaves component null, and the event overrides then do nothing.
            if ((owner is ICcstatementComponent)) {
                component = ((ICcstatementComponent)(owner));
            }
            // A failure during the initial reset is reported through ReportError instead of
            // escaping the constructor.
            try {
                this.Initialize();
            }
            catch (EngineException ex) {
                this.ReportError(ex);
            }
        }

        /// <summary>
        /// The account to request statements for.
        /// </summary>
        public void SetAccountId(string value) {
            this.accountId.SetText(value);
        }
        
        /// <summary>
        /// The end range for the transaction list.
        /// </summary>
        public int ValidateEndDate(string value) {
            // Parses the text into endDate through the base ParseDate and returns that call's
            // result; ResetState passes empty text here to clear the value.
            return this.ParseDate(this.endDate, value);
        }
        
        /// <summary>
        /// The start range for the transaction list.
        /// </summary>
        public int ValidateStartDate(string value) {
            return this.ParseDate(this.startDate, value);
        }
        
        /// <summary>
        /// Rejects negative values with code 432. There is no upper bound here, so an index past
        /// the last statement shows up only when the response is parsed.
        /// </summary>
        public void SetStatementIndex(int index) {
            if ((index < 0)) {
                throw new EngineException(432, "Statement index is invalid.");
            }
            this.statementIndex = index;
        }
        
        /// <summary>
        /// The index of the current statement.
        /// </summary>
        public int GetStatementIndex() {
            return this.statementIndex;
        }
        
        public int GetStatementCount() {
            return this.statementCount;
        }
        
        /// <summary>
        /// The AccountId of the account.
        /// </summary>
        public string GetAccountId() {
            return this.accountId.GetText();
        }
        
        /// <summary>
        /// Requested start date.
        /// </summary>
        public string GetStartDateText() {
            return this.FormatDate(this.startDateText, this.startDate);
        }
        
        /// <summary>
        /// Requested end date.
        /// </summary>
        public string GetEndDate() {
            return this.FormatDate(this.endDateText, this.endDate);
        }
        
        /// <summary>
        /// ISO 4217 code for the three-letter currency symbol.
        /// </summary>
        public string GetCurrency() {
            return this.currency.GetText();
        }
        
        /// <summary>
        /// Amount available for withdrawal (includes available credit with loans).
        /// </summary>
        public string GetAvailableBalance() {
            return this.FormatAmount(this.availableBalance.GetText());
        }
        
        /// <summary>
        /// Balance representing money actually on deposit at the financial institution.
        /// </summary>
        public string GetLedgerBalance() {
            return this.FormatAmount(this.ledgerBalance.GetText());
        }
        
        /// <summary>
        /// "As-of" date for available funds balance.
        /// </summary>
        public string GetAvailableBalanceDate() {
            return this.FormatDate(this.availableBalanceDateText, this.availableBalanceDate);
        }
        
        /// <summary>
        /// "As-of" date for ledger balance.
        /// </summary>
        public string GetLedgerBalanceDate() {
            return this.FormatDate(this.ledgerBalanceDateText, this.ledgerBalanceDate);
        }
        
        /// <summary>
        /// The list of transactions in the current statement.
        /// </summary>
        public ItemList GetTransactions() {
            return this.transactions;
        }

        /// <summary>
        /// The list of closing statements.
        /// </summary>
        public ItemList GetClosings() {
            return this.closings;
        }
        
        private void Initialize() {
            this.ResetState();
        }
        
        private int LoadTemplate() {
            // The first character of OfxVersion selects the markup style, and GetStatementType
            // selects request type 0 or 1. Any other combination loads nothing, so the previously
            // loaded template stays in use.
            bool skip = !OfxVersion.StartsWith("1");
            if (!skip) {
                skip = !(this.GetStatementType() == 0);
                if (!skip) {
                    this.template.Load("");
                }
                else {
                    skip = !(this.GetStatementType() == 1);
                    if (!skip) {
                        this.template.Load("");
                    }
                }
            }
            else {
                skip = !OfxVersion.StartsWith("2");
                if (!skip) {
                    skip = !(this.GetStatementType() == 0);
                    if (!skip) {
                        this.template.Load("");
                    }
                    else {
                        skip = !(this.GetStatementType() == 1);
                        if (!skip) {
                            this.template.Load("");
                        }
                    }
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Returns every request field to its empty default and then clears response data through
        /// ClearRequest; Reset calls this before the base reset.
        /// </summary>
        private int ResetState() {
            this.statementCount = 0;
            this.SetAccountId(System.Convert.ToString(""));
            this.ValidateEndDate(System.Convert.ToString(""));
            this.ValidateStartDate(System.Convert.ToString(""));
            this.SetStatementIndex(0);
            this.ClearRequest();
            return 0;
        }
        
        public override int ClearRequest() {
            // The balances are reset to the text "0" rather than empty, while their dates and the
            // currency become empty.
            this.availableBalance.SetText("0");
            this.availableBalanceDate.SetText("");
            this.ledgerBalance.SetText("0");
            this.ledgerBalanceDate.SetText("");
            this.currency.SetText("");
            this.transactions.Clear();
            this.closings.Clear();
            return base.ClearRequest();
        }
        
        public override void Reset() {
            this.ResetState();
            base.Reset();
        }
        
        private void ValidateRequest() {
            // Both Process methods set the type before calling this, so the images rule sees the
            // type being sent. The account number is always required, and images with type 0 are
            // refused with code 202.
            bool skip = !(GetTextLength(this.GetAccountId()) == 0);
            if (!skip) {
                throw new EngineException(2000, "Missing required field: CC Account Number is missing in the request.");
            }
            skip = !(this.IsIncludeImages() && (this.GetStatementType() == 0));
            if (!skip) {
                throw new EngineException(202, "Transaction Images are not available for Credit Card statements.");
            }
        }
        
        public override void WriteRequestTransactions(TextBuffer output, bool wrap) {
            this.LoadTemplate();
            // Template slots: 0 is a fresh nonce, 1 the account, 2 and 3 the optional DTSTART and
            // DTEND lines, and 4 the optional INCIMAGES element.
            string[] parts = new string[5];
            this.GenerateUuid(this.RandomNonce);
            parts[0] = this.RandomNonce.GetText();
            parts[1] = this.GetAccountId();
            TextBuffer startElement = new TextBuffer();
            // An empty start date leaves slot 2 as empty text, so no DTSTART element is emitted.
            // With version 2 the element gets a closing tag; version 1 leaves it open. In both
            // cases a CRLF ends the line, and DTEND below follows the same rules.
            bool skip = (this.startDate.GetLength() <= 0);
            if (!skip) {
                startElement.SetText("<DTSTART>");
                startElement.Append(this.startDate.GetText());
                skip = !OfxVersion.StartsWith("2");
                if (!skip) {
                    startElement.Append("</DTSTART>");
                }
                startElement.Append("\r\n");
            }
            parts[2] = startElement.GetText();
            TextBuffer endElement = new TextBuffer();
            skip = (this.endDate.GetLength() <= 0);
            if (!skip) {
                endElement.SetText("<DTEND>");
                endElement.Append(this.endDate.GetText());
                skip = !OfxVersion.StartsWith("2");
                if (!skip) {
                    endElement.Append("</DTEND>");
                }
                endElement.Append("\r\n");
            }
            parts[3] = endElement.GetText();
            TextBuffer imagesElement = new TextBuffer();
            // INCIMAGES is added only for type 1 requests with images enabled; for type 0,
            // ValidateRequest has already refused images.
            skip = !(this.IsIncludeImages() && (this.GetStatementType() == 1));
            if (!skip) {
                imagesElement.SetText("<INCIMAGES>Y");
            }
            parts[4] = imagesElement.GetText();
            skip = !wrap;
            if (!skip) {
                output.Append("");
            }
            // All five parts are expanded into output; the appends around the expansion run only
            // when wrap is true.
            this.template.Expand(output, parts, 5, false);
            skip = !wrap;
            if (!skip) {
                output.Append("");
            }
        }
        
        /// <summary>
        /// Sends a request to retrieve credit card statements.
        /// </summary>
        public int ProcessStatementRequest() {
            // The type must be set before ValidateRequest, which reads it for the images check.
            this.SetStatementType(0);
            this.ValidateRequest();
            return this.SendRequest();
        }
        
        public int ProcessStatementEndRequest() {
            this.SetStatementType(1);
            this.ValidateRequest();
            return this.SendRequest();
        }
        
        public override int ReadResponseMessages() {
            int result = 0;
            TextBuffer path = new TextBuffer();
            // Zeroed so the count reflects only this response; the later check for zero relies on
            // this to decide whether to count again.
            this.statementCount = 0;
            bool skip = !Document.HasElement("");
            if (!skip) {
                Document.MoveTo("");
            }
            skip = !Document.HasElement("");
            if (!skip) {
                this.SetStatementType(0);
                this.CountStatements();
                // A StatementIndex above zero selects a later statement by one-based position, so
                // index 2 builds "[3]". If the move fails with code 207, it is rethrown as 432
                // "Invalid StatementIndex."; any other code is rethrown wrapped.
                skip = !(this.GetStatementIndex() > 0);
                if (!skip) {
                    path.SetText("[");
                    path.AppendInt((this.GetStatementIndex() + 1));
                    path.Append("]");
                    try {
                        Document.MoveTo(path.GetText());
                    }
                    catch (EngineException ex) {
                        result = ex.GetCode();
                        skip = !(result == 207);
                        if (!skip) {
                            throw new EngineException(432, "Invalid StatementIndex.");
                        }
                        throw new EngineException(ex);
                    }
                }
            }
            else {
                skip = !Document.HasElement("");
                if (!skip) {
                    this.SetStatementType(1);
                }
            }
            skip = !(this.GetStatementType() == 0);
            if (!skip) {
                // Both branches call CheckStatus, with an argument chosen by the current element
                // name. When the index is above zero, the reader then moves up and back down to
                // the selected statement.
                skip = !(this.CompareText(Document.GetElementName(), "") == 0);
                if (!skip) {
                    this.CheckStatus("");
                    skip = !(this.GetStatementIndex() > 0);
                    if (!skip) {
                        Document.MoveTo("..");
                        path.SetText("[");
                        path.AppendInt((this.GetStatementIndex() + 1));
                        path.Append("]");
                        Document.MoveTo(path.GetText());
                    }
                }
                else {
                    this.CheckStatus("");
                }
                // Paths starting with ../ are relative to where the previous CopyResponseValue
                // left the document, so these reads must keep their order.
                this.CopyResponseValue(this.currency, Document, "CCSTMTRS/CURDEF", true);
                this.CopyResponseValue(this.accountId, Document, "../CCACCTFROM/ACCTID", true);
                this.CopyResponseValue(this.ledgerBalance, Document, "../../LEDGERBAL/BALAMT", true);
                this.CopyResponseValue(this.ledgerBalanceDate, Document, "../DTASOF", true);
                // Without an AVAILBAL block, both available-balance fields become empty text,
                // unlike ClearRequest, which sets the balance to "0".
                skip = !Document.HasElement("../../AVAILBAL/");
                if (!skip) {
                    this.CopyResponseValue(this.availableBalance, Document, "../../AVAILBAL/BALAMT", true);
                    this.CopyResponseValue(this.availableBalanceDate, Document, "../DTASOF", true);
                }
                else {
                    this.availableBalance.SetText("");
                    this.availableBalanceDate.SetText("");
                }
                skip = !Document.HasElement("../../BANKTRANLIST");
                if (!skip) {
                    Document.MoveTo("../../BANKTRANLIST");
                    // A successful DTSTART read leaves the document on that element, hence
                    // ../DTEND. When DTSTART is missing, the document has not moved and DTEND is
                    // read directly.
                    this.CopyResponseValue(this.startDate, Document, "DTSTART", false);
                    skip = (this.startDate.GetLength() <= 0);
                    if (!skip) {
                        this.CopyResponseValue(this.endDate, Document, "../DTEND", false);
                    }
                    else {
                        this.CopyResponseValue(this.endDate, Document, "DTEND", false);
                    }
                    // Steps back up to the transaction list only when one of the dates was read,
                    // since only then has the document moved down.
                    skip = ((this.startDate.GetLength() <= 0) && !(this.endDate.GetLength() > 0));
                    if (!skip) {
                        Document.MoveTo("..");
                    }
                    while (true) {
                        path.SetText("");
                        // The next position is always the list count plus one, so transactions are
                        // read at 1, 2, 3 and so on until the first missing one. Each is added to
                        // the list before StatementTransaction.Load fills it with this connection.
                        path.AppendInt((this.transactions.GetCount() + 1));
                        path.Append("]");
                        skip = !Document.HasElement(path.GetText());
                        if (skip) {
                            break;
                        }
                        StatementTransaction added = new StatementTransaction();
                        this.transactions.Add(added);
                        StatementTransaction transaction = ((StatementTransaction)(this.transactions.GetLast()));
                        Document.MoveTo(path.GetText());
                        transaction.Load(Document, this);
                        Document.MoveTo("..");
                    }
                }
                // If no statements were counted earlier, the document climbs one parent at a time
                // until an expected element appears or there is no parent left, and then counts
                // from there.
                skip = !(this.GetStatementCount() == 0);
                if (!skip) {
                    while (!Document.HasElement("")) {
                        skip = !Document.HasElement("..");
                        if (skip) {
                            break;
                        }
                        Document.MoveTo("..");
                    }
                    this.CountStatements();
                }
            }
            else {
                skip = !(this.GetStatementType() == 1);
                if (!skip) {
                    skip = !(this.CompareText(Document.GetElementName(), "") == 0);
                    if (!skip) {
                        this.CheckStatus("");
                    }
                    else {
                        this.CheckStatus("");
                    }
                    this.CopyResponseValue(this.currency, Document, "CCSTMTENDRS/CURDEF", true);
                    Document.MoveTo("..");
                    while (true) {
                        // Closing records are numbered from one, like transactions: CCCLOSING[1],
                        // CCCLOSING[2], and so on until one is missing. Each ClosingInfo receives
                        // this connection so its getters can use FormatAmount and FormatDateText.
                        path.SetText("CCCLOSING[");
                        path.AppendInt((this.closings.GetCount() + 1));
                        path.Append("]");
                        skip = !Document.HasElement(path.GetText());
                        if (skip) {
                            break;
                        }
                        ClosingInfo added = new ClosingInfo();
                        this.closings.Add(added);
                        ClosingInfo closing = ((ClosingInfo)(this.closings.GetLast()));
                        Document.MoveTo(path.GetText());
                        closing.ReadAccount(Document, this);
                        Document.MoveTo("..");
                    }
                }
            }
            return result;
        }
        
        private void CountStatements() {
            // Counts consecutive one-based positions: if elements 1 to 3 exist and 4 does not, the
            // loop stops with count 3. A gap ends the count early.
            int count = 0;
            TextBuffer path = new TextBuffer();
            path.SetText("");
            path.AppendInt((count + 1));
            path.Append("]");
            while (Document.HasElement(path.GetText())) {
                count = (count + 1);
                path.SetText("");
                path.AppendInt((count + 1));
                path.Append("]");
            }
            this.statementCount = count;
        }
        
        /// <summary>
        /// Reads or writes a named property value.
        /// </summary>
        protected internal override string HandleProperty(RequestContext property) {
            // StatementIndex supports get and set; a set writes the field directly from the
            // integer value. StatementCount is read-only, so a set falls through to the empty
            // return.
            bool skip = !property.IsNamed("StatementIndex");
            if (!skip) {
                skip = !(property.IsGet() == true);
                if (!skip) {
                    return ("" + this.statementIndex);
                }
                this.statementIndex = property.GetIntValue();
            }
            else {
                skip = !property.IsNamed("StatementCount");
                if (!skip) {
                    skip = !(property.IsGet() == true);
                    if (!skip) {
                        return ("" + this.GetStatementCount());
                    }
                }
                else {
                    skip = !property.IsNamed("CorrectFITID");
                    if (!skip) {
                        skip = !(property.IsGet() == true);
                        if (!skip) {
                            // CorrectFITID and CorrectAction read from the transaction at the
                            // given index of the current list; sets of these names are ignored.
                            return ((StatementTransaction)(this.transactions.GetItem(property.GetIndex()))).GetCorrectFitId();
                        }
                    }
                    else {
                        skip = !property.IsNamed("CorrectAction");
                        if (!skip) {
                            skip = !(property.IsGet() == true);
                            if (!skip) {
                                return ((StatementTransaction)(this.transactions.GetItem(property.GetIndex()))).GetCorrectAction();
                            }
                        }
                        else {
                            // Every other property name is handled by the base connection.
                            return base.HandleProperty(property);
                        }
                    }
                }
            }
            return "";
        }
        
        /// <summary>
        /// Fires an event reporting the progress of a connection to or disconnection from the remote host.
        /// </summary>
        public override void OnConnectionStatus(string status, int code, string description, string detail) {
            if ((this.component != null)) {
                // The detail argument is not passed on to the component.
                this.component.FireConnectionStatus(status, code, description);
            }
        }
        
        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        public override void RaiseError(int code, string message) {
            if ((this.component != null)) {
                this.component.FireError(code, message);
            }
        }
    }
}
