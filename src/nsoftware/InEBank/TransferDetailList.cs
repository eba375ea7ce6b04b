using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>A funds transfer between two accounts. Account types: 0 checking, 1 savings, 2 money market, 3 credit line, 4 credit card.</summary>
	public class TransferDetail {
		/// <summary>
		/// This is the only state. Unwrap() returns this same object, so edits made through either
		/// side are seen by both.
		/// </summary>
		private TransferRequest obj;
		internal TransferDetail(TransferRequest obj) { this.obj = obj; }

		public TransferDetail() : this(new TransferRequest()) { }
		/// <summary>
		/// A lone string is taken as the server transaction ID, not as a bank or account ID.
		/// </summary>
		public TransferDetail(string serverTransactionId) : this(new TransferRequest(serverTransactionId)) { }
		/// <summary>
		/// This and every longer overload build the request inside EngineItemCall.Run, the same
		/// wrapper the account-type setters use.
		/// </summary>
		public TransferDetail(string fromBankId, string fromAccountId, int fromAccountType)
			: this(EngineItemCall.Run(() => new TransferRequest(fromBankId, fromAccountId, fromAccountType))) { }
		public TransferDetail(string fromBankId, string fromAccountId, int fromAccountType, string toAccountId, int toAccountType, string amount)
			: this(EngineItemCall.Run(() => new TransferRequest(fromBankId, fromAccountId, fromAccountType, toAccountId, toAccountType, amount))) { }
		/// <summary>
		/// Both this overload and the next take seven arguments and are told apart only by where
		/// the second int stands. With ints in positions 3 and 6 the fourth string is toBankId;
		/// with ints in positions 3 and 5 it is toAccountId and the last string is dueDate.
		/// </summary>
		public TransferDetail(string fromBankId, string fromAccountId, int fromAccountType, string toBankId, string toAccountId, int toAccountType, string amount)
			: this(EngineItemCall.Run(() => new TransferRequest(fromBankId, fromAccountId, fromAccountType, toBankId, toAccountId, toAccountType, amount))) { }
		public TransferDetail(string fromBankId, string fromAccountId, int fromAccountType, string toAccountId, int toAccountType, string amount, string dueDate)
			: this(EngineItemCall.Run(() => new TransferRequest(fromBankId, fromAccountId, fromAccountType, toAccountId, toAccountType, amount, dueDate))) { }
		/// <summary>
		/// This overload and the next both take eight arguments. Ints in positions 3 and 6 mean
		/// bank IDs on both sides; ints in positions 4 and 6 mean the first string is
		/// serverTransactionId.
		/// </summary>
		public TransferDetail(string fromBankId, string fromAccountId, int fromAccountType, string toBankId, string toAccountId, int toAccountType, string amount, string dueDate)
			: this(EngineItemCall.Run(() => new TransferRequest(fromBankId, fromAccountId, fromAccountType, toBankId, toAccountId, toAccountType, amount, dueDate))) { }
		public TransferDetail(string serverTransactionId, string fromBankId, string fromAccountId, int fromAccountType, string toAccountId, int toAccountType, string amount, string dueDate)
			: this(EngineItemCall.Run(() => new TransferRequest(serverTransactionId, fromBankId, fromAccountId, fromAccountType, toAccountId, toAccountType, amount, dueDate))) { }
		public TransferDetail(string serverTransactionId, string fromBankId, string fromAccountId, int fromAccountType, string toBankId, string toAccountId, int toAccountType, string amount, string dueDate)
			: this(EngineItemCall.Run(() => new TransferRequest(serverTransactionId, fromBankId, fromAccountId, fromAccountType, toBankId, toAccountId, toAccountType, amount, dueDate))) { }
		/// <summary>
		/// In the branch and key forms each side gives bank, branch, account, type and key in that
		/// order, so the to-account type is the ninth argument.
		/// </summary>
		public TransferDetail(string fromBankId, string fromBranchId, string fromAccountId, int fromAccountType, string fromAccountKey, string toBankId, string toBranchId, string toAccountId, int toAccountType, string toAccountKey, string amount)
			: this(EngineItemCall.Run(() => new TransferRequest(fromBankId, fromBranchId, fromAccountId, fromAccountType, fromAccountKey, toBankId, toBranchId, toAccountId, toAccountType, toAccountKey, amount))) { }
		public TransferDetail(string fromBankId, string fromBranchId, string fromAccountId, int fromAccountType, string fromAccountKey, string toBankId, string toBranchId, string toAccountId, int toAccountType, string toAccountKey, string amount, string dueDate)
			: this(EngineItemCall.Run(() => new TransferRequest(fromBankId, fromBranchId, fromAccountId, fromAccountType, fromAccountKey, toBankId, toBranchId, toAccountId, toAccountType, toAccountKey, amount, dueDate))) { }

		internal TransferRequest Unwrap() { return obj; }

		public string FromBankId { get { return obj.GetSourceBankId(); } set { obj.SetSourceBankId(value); } }
		public string FromBranchId { get { return obj.GetSourceBranchId(); } set { obj.SetSourceBranchId(value); } }
		public string FromAccountId { get { return obj.GetSourceAccountId(); } set { obj.SetSourceAccountId(value); } }
		public string FromAccountKey { get { return obj.GetSourceAccountKey(); } set { obj.SetSourceAccountKey(value); } }
		public int FromAccountType {
			get { return obj.GetOriginAccountType(); }
			// Unlike the string setters, the type setters go through EngineItemCall.Run, as the
			// constructors do.
			set { EngineItemCall.Run(() => obj.SetOriginAccountType(value)); }
		}
		public string ToBankId { get { return obj.GetOriginBankId(); } set { obj.SetOriginBankId(value); } }
		/* The record sets the to-branch under the name GetTextLength. */
		public string ToBranchId { get { return obj.GetOriginBranchId(); } set { obj.SetOriginBranchId(value); } }
		public string ToAccountId { get { return obj.GetOriginAccountId(); } set { obj.SetOriginAccountId(value); } }
		public string ToAccountKey { get { return obj.GetOriginAccountKey(); } set { obj.SetOriginAccountKey(value); } }
		public int ToAccountType {
			get { return obj.GetDestinationAccountType(); }
			// This goes through EngineItemCall.Run like FromAccountType. Account types are 0 to 4,
			// as listed on the class.
			set { EngineItemCall.Run(() => obj.SetDestinationAccountType(value)); }
		}
		public string Amount { get { return obj.GetAmount(); } set { obj.SetAmount(value); } }
		public string DueDate { get { return obj.GetDueDate(); } set { obj.SetDueDate(value); } }
		public string ServerTransactionId { get { return obj.GetServerTransactionId(); } set { obj.SetServerTransactionId(value); } }
		/// <summary>
		/// Currency has no setter here; it can only be read from the record.
		/// </summary>
		public string Currency { get { return obj.GetCurrency(); } }
		/// <summary>The transfer's whole OFX aggregate, as the server answered it.</summary>
		public string Aggregate { get { return obj.GetTransactionId(); } }
		/// <summary>ADDED, MODIFIED or CANCELLED.</summary>
		public string Action { get { return obj.GetActionCode(); } }
		public string ProcessCode { get { return obj.GetTransferProcessCode(); } }
		public string DatePosted { get { return obj.GetPostedDateText(); } }
		public string DateProjected { get { return obj.GetTransferDateText(); } }
		public string DateProcessed { get { return obj.GetProcessDateText(); } }
	}

	public class TransferDetailList : EngineItemList<TransferDetail> {
		internal TransferDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// The cast throws InvalidCastException for any record that is not a TransferRequest.
		/// </summary>
		internal override TransferDetail Wrap(object record) { return new TransferDetail((TransferRequest)record); }
	}
}
