using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>A transaction of a bank, credit card or loan statement.</summary>
	public class TransactionDetail {
		/// <summary>
		/// The record is held by reference and never copied. Each property below calls into it on
		/// every read.
		/// </summary>
		private StatementTransaction obj;
		/// <summary>
		/// The constructor is internal, so callers outside the assembly get instances only through
		/// TransactionDetailList.
		/// </summary>
		internal TransactionDetail(StatementTransaction obj) { this.obj = obj; }

		/// <summary>The transaction's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetRecordTag(); } }
		/// <summary>The index of the transaction type (CREDIT, DEBIT, ...); 255 for OTHER.</summary>
		public int TypeIndex { get { return obj.GetTypeIndex(); } }
		/// <summary>
		/// Amounts and dates stay in the record's text form; nothing is parsed or converted in this
		/// wrapper.
		/// </summary>
		public string TypeDescription { get { return obj.GetTypeDescription(); } }
		public string Amount { get { return obj.GetAmount(); } }
		public string CheckNumber { get { return obj.GetCheckNumber(); } }
		public string DatePosted { get { return obj.GetDatePosted(); } }
		public string DateUser { get { return obj.GetDateUser(); } }
		public string FitId { get { return obj.GetFitId(); } }
		public string CorrectFitId { get { return obj.GetCorrectFitId(); } }
		public string CorrectAction { get { return obj.GetCorrectAction(); } }
		public string Memo { get { return obj.GetMemo(); } }
		public string PayeeName { get { return obj.GetPayeeName(); } }
		public string ImageRef { get { return obj.GetImageRef(); } }
		public string ImageRefType { get { return obj.GetImageRefType(); } }
		public string LoanPrincipal { get { return obj.GetLoanPrincipal(); } }
		public string LoanInterest { get { return obj.GetInterest(); } }
		public string LoanEscrow { get { return obj.GetEscrow(); } }
	}

	public class TransactionDetailList : EngineItemList<TransactionDetail> {
		internal TransactionDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// Each call builds a new wrapper around the record. The cast throws InvalidCastException
		/// if the list holds anything but StatementTransaction records.
		/// </summary>
		internal override TransactionDetail Wrap(object record) { return new TransactionDetail((StatementTransaction)record); }
	}

	/// <summary>A statement closing of a bank, credit card, loan or investment account.</summary>
	public class ClosingDetail {
		private ClosingInfo obj;
		/// <summary>
		/// The constructor is internal and the class has no setters, so a ClosingDetail is
		/// read-only and reflects its ClosingInfo at the time of each read.
		/// </summary>
		internal ClosingDetail(ClosingInfo obj) { this.obj = obj; }

		/// <summary>The closing's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetAccountKey(); } }
		public string FitId { get { return obj.GetFitId(); } }
		public string DateOpen { get { return obj.GetOpenDateText(); } }
		public string DateClose { get { return obj.GetCloseDateText(); } }
		public string DatePostStart { get { return obj.GetPostStartText(); } }
		public string DatePostEnd { get { return obj.GetPostEndText(); } }
		public string BalanceOpen { get { return obj.GetOpenBalanceText(); } }
		public string BalanceClose { get { return obj.GetCloseBalanceText(); } }
		public string FinanceCharges { get { return obj.GetFinanceChargesText(); } }
		public string PaymentsCredits { get { return obj.GetPaymentsCreditsText(); } }
		public string PurchasesAdvances { get { return obj.GetPurchasesAdvancesText(); } }
		public string MinimumDue { get { return obj.GetMinimumDueText(); } }
		public string DueDate { get { return obj.GetDueDateText(); } }
		public string CreditLimit { get { return obj.GetCreditLimitText(); } }
		public string LoanInterest { get { return obj.GetLoanInterestText(); } }
		public string LoanRate { get { return obj.GetLoanRate(); } }
		public string ImageRef { get { return obj.GetImageRef(); } }
		public string ImageRefType { get { return obj.GetImageRefType(); } }
	}

	public class ClosingDetailList : EngineItemList<ClosingDetail> {
		internal ClosingDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// The cast throws InvalidCastException for any record that is not a ClosingInfo.
		/// </summary>
		internal override ClosingDetail Wrap(object record) { return new ClosingDetail((ClosingInfo)record); }
	}
}
