/*
 * Holds one closing-statement record read from an OFX-style response. ReadAccount walks the reader
 * through the record's child elements and stores each value as text, and the getters return that
 * text either raw or formatted. The connection passed to ReadAccount is kept and later used to
 * format amounts and dates, so every formatted getter returns an empty string until ReadAccount
 * has run. Several totals accept either of two element names, and loan-payment values read at the
 * end replace the due amount and due date read earlier.
 */
namespace App.Banking {
    
    /// <summary>
    /// A statement's closing information.
    /// </summary>
    internal sealed class ClosingInfo : OfxFieldHelpers  {
        
        internal static byte[] CachedBytes;
        
        /// <summary>
        /// Markup of the element the reader was on when ReadAccount began; GetAccountKey returns it
        /// unchanged.
        /// </summary>
        private TextBuffer recordTag = new TextBuffer();
        
        private TextBuffer fitId = new TextBuffer();
        
        /// <summary>
        /// Raw date value as read; openDateText is a separate buffer handed to the connection's
        /// FormatDateText together with it. The other date and ...Text pairs below are used the
        /// same way.
        /// </summary>
        private TextBuffer openDate = new TextBuffer();
        
        private TextBuffer openDateText = new TextBuffer();
        
        private TextBuffer closeDate = new TextBuffer();
        
        private TextBuffer closeDateText = new TextBuffer();
        
        private TextBuffer nextDate = new TextBuffer();
        
        private TextBuffer nextDateText = new TextBuffer();
        
        private TextBuffer openBalance = new TextBuffer();
        
        private TextBuffer closeBalance = new TextBuffer();
        
        private TextBuffer financeCharges = new TextBuffer();
        
        private TextBuffer paymentsCredits = new TextBuffer();
        
        private TextBuffer purchasesAdvances = new TextBuffer();
        
        private TextBuffer imageRef = new TextBuffer();
        
        private TextBuffer imageRefType = new TextBuffer();
        
        private TextBuffer postStart = new TextBuffer();
        
        private TextBuffer postStartText = new TextBuffer();
        
        private TextBuffer postEnd = new TextBuffer();
        
        private TextBuffer postEndText = new TextBuffer();
        
        private TextBuffer dueDate = new TextBuffer();
        
        private TextBuffer dueDateText = new TextBuffer();
        
        private TextBuffer minimumDue = new TextBuffer();
        
        private TextBuffer debitAdjustment = new TextBuffer();
        
        private TextBuffer creditLimit = new TextBuffer();
        
        private TextBuffer loanInterest = new TextBuffer();
        
        private TextBuffer loanRate = new TextBuffer();
        
        private TextBuffer rateType = new TextBuffer();
        
        /// <summary>
        /// Stays null until ReadAccount runs, which is why each formatting getter checks it first.
        /// </summary>
        private OfxConnection connection = null;
        
        /// <summary>
        /// Creates a new ClosingInfo.
        /// </summary>
        public ClosingInfo() {
        }
        
        /// <summary>
        /// Reads the closing statement values from the reader.
        /// </summary>
        public void ReadAccount(OfxReader reader, OfxConnection owner) {
            // Stored before any field is read, so if a later read throws, the formatting getters
            // still use this connection for whatever was read so far.
            this.connection = owner;
            this.recordTag.SetText(reader.GetMarkup());
            // FITID is the only value read through ReadRequiredField; every other field in this
            // method goes through ReadField.
            OfxFieldHelpers.ReadRequiredField(reader, "FITID", this.fitId);
            OfxFieldHelpers.ReadField(reader, "DTOPEN", this.openDate, false);
            OfxFieldHelpers.ReadField(reader, "DTCLOSE", this.closeDate, false);
            OfxFieldHelpers.ReadField(reader, "DTNEXT", this.nextDate, false);
            OfxFieldHelpers.ReadField(reader, "BALOPEN", this.openBalance, false);
            OfxFieldHelpers.ReadField(reader, "BALCLOSE", this.closeBalance, false);
            OfxFieldHelpers.ReadField(reader, "DTPOSTSTART", this.postStart, false);
            OfxFieldHelpers.ReadField(reader, "DTPOSTEND", this.postEnd, false);
            // The image block is optional; when it is absent, both image fields are explicitly set
            // to empty text.
            bool skip = !reader.HasElement("IMAGEDATA");
            if (!skip) {
                reader.MoveTo("IMAGEDATA");
                OfxFieldHelpers.ReadField(reader, "IMAGEREF", this.imageRef, false);
                OfxFieldHelpers.ReadField(reader, "IMAGEREFTYPE", this.imageRefType, false);
                // Steps back out of IMAGEDATA so the following reads are again relative to the
                // record element.
                reader.MoveTo("..");
            }
            else {
                this.imageRef.SetText("");
                this.imageRefType.SetText("");
            }
            OfxFieldHelpers.ReadField(reader, "FINCHG", this.financeCharges, false);
            // Fallback: if FINCHG left financeCharges empty, TOTALFEES is read into the same
            // buffer. Example: FINCHG absent and TOTALFEES present gives financeCharges the
            // TOTALFEES value; if FINCHG has a value, TOTALFEES is never read.
            skip = !(GetTextLength(this.financeCharges.GetText()) == 0);
            if (!skip) {
                OfxFieldHelpers.ReadField(reader, "TOTALFEES", this.financeCharges, false);
            }
            OfxFieldHelpers.ReadField(reader, "PAYANDCREDIT", this.paymentsCredits, false);
            // Same fallback pattern: DEPANDCREDIT fills paymentsCredits only when PAYANDCREDIT
            // left it empty.
            skip = !(GetTextLength(this.paymentsCredits.GetText()) == 0);
            if (!skip) {
                OfxFieldHelpers.ReadField(reader, "DEPANDCREDIT", this.paymentsCredits, false);
            }
            OfxFieldHelpers.ReadField(reader, "PURANDADV", this.purchasesAdvances, false);
            // CHKANDDEB is read only when PURANDADV left purchasesAdvances empty.
            skip = !(GetTextLength(this.purchasesAdvances.GetText()) == 0);
            if (!skip) {
                OfxFieldHelpers.ReadField(reader, "CHKANDDEB", this.purchasesAdvances, false);
            }
            // These two values may be replaced below by the LOANPMT block, which writes into the
            // same dueDate and minimumDue buffers.
            OfxFieldHelpers.ReadField(reader, "DTPMTDUE", this.dueDate, false);
            OfxFieldHelpers.ReadField(reader, "MINPMTDUE", this.minimumDue, false);
            OfxFieldHelpers.ReadField(reader, "DEBADJ", this.debitAdjustment, false);
            OfxFieldHelpers.ReadField(reader, "CREDITLIMIT", this.creditLimit, false);
            // With LOANINT present, the year-to-date value inside it is read and the reader then
            // steps back out; without it, TOTALINT is read into the same buffer instead.
            skip = !reader.HasElement("LOANINT");
            if (!skip) {
                OfxFieldHelpers.ReadField(reader, "LOANINT/LOANINTYTD", this.loanInterest, false);
                reader.MoveTo("..");
            }
            else {
                OfxFieldHelpers.ReadField(reader, "TOTALINT", this.loanInterest, false);
            }
            skip = !reader.HasElement("LOANIRATE");
            if (!skip) {
                // The ../RATETYPE path is relative to wherever this read leaves the reader, so
                // these two reads must stay in this order before the reader climbs one level.
                OfxFieldHelpers.ReadField(reader, "LOANIRATE/LOANINTRATE", this.loanRate, true);
                OfxFieldHelpers.ReadField(reader, "../RATETYPE", this.rateType, false);
                reader.MoveTo("..");
            }
            skip = !reader.HasElement("LOANPMT");
            if (!skip) {
                // When LOANPMT exists, its payment amount and due date overwrite the MINPMTDUE and
                // DTPMTDUE values read above. The ../DTPMTDUE path again depends on where the
                // preceding read left the reader.
                OfxFieldHelpers.ReadField(reader, "LOANPMT/PMTAMT", this.minimumDue, true);
                OfxFieldHelpers.ReadField(reader, "../DTPMTDUE", this.dueDate, true);
                reader.MoveTo("..");
            }
        }
        
        /// <summary>
        /// The name of the element the values were read from.
        /// </summary>
        public string GetAccountKey() {
            // Returns the element markup captured at the start of ReadAccount, or empty text
            // before any read.
            return this.recordTag.GetText();
        }
        
        /// <summary>
        /// The transaction ID.
        /// </summary>
        public string GetFitId() {
            return this.fitId.GetText();
        }
        
        /// <summary>
        /// The name of the image for a particular statement.
        /// </summary>
        public string GetImageRef() {
            return this.imageRef.GetText();
        }
        
        /// <summary>
        /// The type of reference given in ImageReference.
        /// </summary>
        public string GetImageRefType() {
            return this.imageRefType.GetText();
        }
        
        /// <summary>
        /// The loan interest rate.
        /// </summary>
        public string GetLoanRate() {
            // GetLoanRate and GetLoanRateValue both return the same loanRate text, unformatted.
            return this.loanRate.GetText();
        }
        
        /// <summary>
        /// The interest rate.
        /// </summary>
        public string GetLoanRateValue() {
            return this.loanRate.GetText();
        }
        
        /// <summary>
        /// The balance (begining balance) as of OpenBalanceDate.
        /// </summary>
        public string GetOpenBalanceText() {
            // Returns empty until ReadAccount has supplied a connection; after that, the raw
            // BALOPEN text is passed through the connection's FormatAmount. Every amount getter
            // below uses the same guard and pattern.
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatAmount(this.openBalance.GetText());
        }
        
        /// <summary>
        /// The ending balance as of CloseBalanceDate
        /// </summary>
        public string GetCloseBalanceText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatAmount(this.closeBalance.GetText());
        }
        
        /// <summary>
        /// The total finance charges, either calculated or stated.
        /// </summary>
        public string GetFinanceChargesText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatAmount(this.financeCharges.GetText());
        }
        
        /// <summary>
        /// The total interest, year-to-date where given.
        /// </summary>
        public string GetLoanInterestText() {
            if ((this.connection == null)) {
                return "";
            }
            // Holds either LOANINT's year-to-date value or TOTALINT, depending on which one
            // ReadAccount found.
            return this.connection.FormatAmount(this.loanInterest.GetText());
        }
        
        /// <summary>
        /// The total amount of payments and credits.
        /// </summary>
        public string GetPaymentsCreditsText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatAmount(this.paymentsCredits.GetText());
        }
        
        /// <summary>
        /// The total amount of purchases and advances.
        /// </summary>
        public string GetPurchasesAdvancesText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatAmount(this.purchasesAdvances.GetText());
        }
        
        /// <summary>
        /// The opening date of the statement.
        /// </summary>
        public string GetOpenDateText() {
            if ((this.connection == null)) {
                return "";
            }
            // Dates are formatted by passing both the display buffer and the raw value to
            // FormatDateText. As with the amount getters, nothing is formatted without a
            // connection.
            return this.connection.FormatDateText(this.openDateText, this.openDate.GetText());
        }
        
        /// <summary>
        /// The closing date of the statement, as interpreted by the financial institution.
        /// </summary>
        public string GetCloseDateText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatDateText(this.closeDateText, this.closeDate.GetText());
        }
        
        /// <summary>
        /// The start date for the posted transactions.
        /// </summary>
        public string GetPostStartText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatDateText(this.postStartText, this.postStart.GetText());
        }
        
        /// <summary>
        /// The end date for the posted transactions.
        /// </summary>
        public string GetPostEndText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatDateText(this.postEndText, this.postEnd.GetText());
        }
        
        /// <summary>
        /// The minimum amount due for the next payment period.
        /// </summary>
        public string GetMinimumDueText() {
            if ((this.connection == null)) {
                return "";
            }
            // The text comes from LOANPMT/PMTAMT when that block was present, otherwise from
            // MINPMTDUE.
            return this.connection.FormatAmount(this.minimumDue.GetText());
        }
        
        /// <summary>
        /// The amount of the maximum balance that the financial institution allows on the account.
        /// </summary>
        public string GetCreditLimitText() {
            if ((this.connection == null)) {
                return "";
            }
            return this.connection.FormatAmount(this.creditLimit.GetText());
        }
        
        /// <summary>
        /// The date payment is due for the next payment period.
        /// </summary>
        public string GetDueDateText() {
            if ((this.connection == null)) {
                return "";
            }
            // Comes from LOANPMT's DTPMTDUE when present, otherwise from the record's own
            // DTPMTDUE.
            return this.connection.FormatDateText(this.dueDateText, this.dueDate.GetText());
        }
    }
}
