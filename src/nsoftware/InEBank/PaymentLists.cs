using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>A payee of the bill payment service.</summary>
	public class PayeeDetail {
		private Payee obj;
		internal PayeeDetail(Payee obj) { this.obj = obj; }

		/// <summary>
		/// Builds an empty payee whose fields are then set one by one.
		/// </summary>
		public PayeeDetail() : this(new Payee()) { }
		/// <summary>
		/// A single string is taken as the payee id, not a name.
		/// </summary>
		public PayeeDetail(string payeeId) : this(new Payee(payeeId)) { }
		public PayeeDetail(string name, string address1, string city, string state, string postalCode, string phone)
			: this(new Payee(name, address1, city, state, postalCode, phone)) { }
		public PayeeDetail(string name, string address1, string address2, string address3, string city, string state, string postalCode, string country, string phone, string payeeAccount)
			: this(new Payee(name, address1, address2, address3, city, state, postalCode, country, phone, payeeAccount)) { }

		internal Payee Unwrap() { return obj; }

		/// <summary>
		/// These plain setters write straight to the record and don't go through
		/// EngineItemCall.Run.
		/// </summary>
		public string PayeeId { get { return obj.GetPayeeId(); } set { obj.SetPayeeId(value); } }
		public string PayeeListId { get { return obj.GetPayeeListId(); } set { obj.SetPayeeListId(value); } }
		public string IdScope { get { return obj.GetIdScope(); } set { obj.SetIdScope(value); } }
		public string Name { get { return obj.GetName(); } set { obj.SetName(value); } }
		public string Address1 { get { return obj.GetAddress1(); } set { obj.SetAddress1(value); } }
		public string Address2 { get { return obj.GetAddress2(); } set { obj.SetAddress2(value); } }
		public string Address3 { get { return obj.GetAddress3(); } set { obj.SetAddress3(value); } }
		public string City { get { return obj.GetCity(); } set { obj.SetCity(value); } }
		public string State { get { return obj.GetState(); } set { obj.SetState(value); } }
		public string PostalCode { get { return obj.GetPostalCode(); } set { obj.SetPostalCode(value); } }
		/* The record sets the country under the name GetTextLength. */
		public string Country { get { return obj.GetCountry(); } set { obj.SetCountry(value); } }
		public string Phone { get { return obj.GetPhone(); } set { obj.SetPhone(value); } }
		/// <summary>The user's account number at the payee.</summary>
		public string PayeeAccount { get { return obj.GetPayAccount(); } set { obj.SetPayAccount(value); } }
		/// <summary>
		/// DaysToPay is text and isn't checked here.
		/// </summary>
		public string DaysToPay { get { return obj.GetDaysToPay(); } set { obj.SetDaysToPay(value); } }
		/// <summary>ADDED, MODIFIED or DELETED.</summary>
		public string Status { get { return obj.GetStatus(); } }
		/// <summary>The payee's OFX aggregate; setting it again reads the payee's fields from it.</summary>
		public string Aggregate {
			get { return obj.GetPendingPayeeId(); }
			// Setting goes through EngineItemCall.Run, unlike the single-field setters above.
			set { EngineItemCall.Run(() => obj.SetPendingPayee(value)); }
		}
	}

	public class PayeeDetailList : EngineItemList<PayeeDetail> {
		internal PayeeDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// The cast throws InvalidCastException for anything but a Payee.
		/// </summary>
		internal override PayeeDetail Wrap(object record) { return new PayeeDetail((Payee)record); }
	}

	/// <summary>A bill payment. Account types: 0 checking, 1 savings, 2 money market, 3 credit line.</summary>
	public class PaymentDetail {
		private BillPayment obj;
		internal PaymentDetail(BillPayment obj) { this.obj = obj; }

		/// <summary>
		/// Builds an empty payment whose fields are then set one by one.
		/// </summary>
		public PaymentDetail() : this(new BillPayment()) { }
		/// <summary>
		/// A single string is taken as the server transaction id.
		/// </summary>
		public PaymentDetail(string serverTransactionId) : this(new BillPayment(serverTransactionId)) { }
		/// <summary>
		/// The constructors that take an account type build the record inside EngineItemCall.Run.
		/// For example, fromAccountType 1 means savings.
		/// </summary>
		public PaymentDetail(string fromBankId, string fromAccountId, int fromAccountType)
			: this(EngineItemCall.Run(() => new BillPayment(fromBankId, fromAccountId, fromAccountType))) { }
		/// <summary>
		/// Overloads with a leading serverTransactionId shift every later argument by one, so
		/// same-typed strings go to different fields.
		/// </summary>
		public PaymentDetail(string serverTransactionId, string fromBankId, string fromAccountId, int fromAccountType)
			: this(EngineItemCall.Run(() => new BillPayment(serverTransactionId, fromBankId, fromAccountId, fromAccountType))) { }
		public PaymentDetail(string fromBankId, string fromAccountId, int fromAccountType, string amount, string dueDate)
			: this(EngineItemCall.Run(() => new BillPayment(fromBankId, fromAccountId, fromAccountType, amount, dueDate))) { }
		public PaymentDetail(string fromBankId, string fromAccountId, int fromAccountType, string amount, string dueDate, string memo)
			: this(EngineItemCall.Run(() => new BillPayment(fromBankId, fromAccountId, fromAccountType, amount, dueDate, memo))) { }
		/// <summary>
		/// The destination fields come after the source fields, and toAccountType uses the same 0
		/// to 3 codes as fromAccountType.
		/// </summary>
		public PaymentDetail(string fromBankId, string fromAccountId, int fromAccountType, string toBankId, string toAccountId, int toAccountType, string amount, string dueDate, string memo)
			: this(EngineItemCall.Run(() => new BillPayment(fromBankId, fromAccountId, fromAccountType, toBankId, toAccountId, toAccountType, amount, dueDate, memo))) { }
		public PaymentDetail(string serverTransactionId, string fromBankId, string fromAccountId, int fromAccountType, string toBankId, string toAccountId, int toAccountType, string amount, string dueDate, string memo)
			: this(EngineItemCall.Run(() => new BillPayment(serverTransactionId, fromBankId, fromAccountId, fromAccountType, toBankId, toAccountId, toAccountType, amount, dueDate, memo))) { }

		internal BillPayment Unwrap() { return obj; }

		public string FromBankId { get { return obj.GetBankId(); } set { obj.SetBankId(value); } }
		public string FromAccountId { get { return obj.GetAccountId(); } set { obj.SetAccountId(value); } }
		public int FromAccountType {
			get { return obj.GetOriginAccountType(); }
			// Takes the account type codes 0 to 3 listed on the class. The setter goes through
			// EngineItemCall.Run.
			set { EngineItemCall.Run(() => obj.SetOriginAccountType(value)); }
		}
		/// <summary>The payee's bank id, when the payment goes to a bank account.</summary>
		public string ToBankId { get { return obj.GetOriginRouting(); } set { obj.SetOriginRouting(value); } }
		public string ToAccountId { get { return obj.GetDestinationRouting(); } set { obj.SetDestinationRouting(value); } }
		public int ToAccountType {
			get { return obj.GetDestinationAccountType(); }
			set { EngineItemCall.Run(() => obj.SetDestinationAccountType(value)); }
		}
		/// <summary>
		/// Amount and DueDate pass to the record as text, unparsed by this wrapper.
		/// </summary>
		public string Amount { get { return obj.GetAmount(); } set { obj.SetAmount(value); } }
		public string DueDate { get { return obj.GetDueDate(); } set { obj.SetDueDate(value); } }
		/* The record sets the memo under the name GetTextLength. */
		public string Memo { get { return obj.GetMemo(); } set { obj.SetMemo(value); } }
		public string BillRef { get { return obj.GetBillRef(); } set { obj.SetBillRef(value); } }
		public string ServerTransactionId { get { return obj.GetServerTxId(); } set { obj.SetServerTxId(value); } }
		/// <summary>
		/// From here down there are no setters, so these values can't be changed through this
		/// class.
		/// </summary>
		public string Currency { get { return obj.GetCurrency(); } }
		public string CheckNumber { get { return obj.GetCheckNum(); } }
		public string PayeeId { get { return obj.GetPayeeId(); } }
		public string PayeeListId { get { return obj.GetPayeeListId(); } }
		public string PayeeName { get { return obj.GetPayeeName(); } }
		public string PayeeAccount { get { return obj.GetPayAccount(); } }
		public string ProcessCode { get { return obj.GetProcessCode(); } }
		public string ProcessDate { get { return obj.GetLookupDescription(); } }
		/// <summary>ADDED or MODIFIED.</summary>
		public string Status { get { return obj.GetStatus(); } }
		/// <summary>The payment's whole OFX aggregate, as the server answered it.</summary>
		public string Aggregate { get { return obj.GetRawMessage(); } }
	}

	public class PaymentDetailList : EngineItemList<PaymentDetail> {
		internal PaymentDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// The cast throws InvalidCastException for anything but a BillPayment.
		/// </summary>
		internal override PaymentDetail Wrap(object record) { return new PaymentDetail((BillPayment)record); }
	}
}
