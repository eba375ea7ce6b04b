using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>An account the signed-on user holds at the FI.</summary>
	public class AccountDetail {
		private AccountInfo obj;
		/// <summary>
		/// Internal, and every member is a getter, so an account is read-only through this class.
		/// </summary>
		internal AccountDetail(AccountInfo obj) { this.obj = obj; }

		/// <summary>The account's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetTag(); } }
		public string AccountId { get { return obj.GetAccountId(); } }
		public string AccountKey { get { return obj.GetAccountKey(); } }
		/// <summary>The account type as the FI names it (CHECKING, CREDITCARD, ...).</summary>
		public string AccountType { get { return obj.GetAccountKind(); } }
		/// <summary>The bank id, or the broker id of an investment account.</summary>
		public string BankId { get { return obj.GetBankId(); } }
		public string BranchId { get { return obj.GetBranchId(); } }
		public string Description { get { return obj.GetDescription(); } }
		public string Phone { get { return obj.GetPhone(); } }
		/// <summary>BANKING, CREDITCARD, INVESTMENT or PAYMENT.</summary>
		public string ServiceType { get { return obj.GetServiceType(); } }
		public string ServiceStatus { get { return obj.GetServiceStatus(); } }
		public string ProductType { get { return obj.GetProductType(); } }
		/// <summary>
		/// These flags come from the record as bools, so an absent flag and a false one read the
		/// same.
		/// </summary>
		public bool Checking { get { return obj.IsChecking(); } }
		public bool TransferSource { get { return obj.IsTransferSource(); } }
		public bool TransferDestination { get { return obj.IsTransferDestination(); } }
		public bool SupportsTxDownload { get { return obj.SupportsTxDownload(); } }
	}

	public class AccountDetailList : EngineItemList<AccountDetail> {
		internal AccountDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// The cast throws InvalidCastException for anything but an AccountInfo.
		/// </summary>
		internal override AccountDetail Wrap(object record) { return new AccountDetail((AccountInfo)record); }
	}

	/// <summary>A message set the FI supports, from its profile.</summary>
	public class FIMessageSet {
		private MessageSetInfo obj;
		/// <summary>
		/// Wraps one engine message-set record, read on every access.
		/// </summary>
		internal FIMessageSet(MessageSetInfo obj) { this.obj = obj; }

		/// <summary>The message set's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetMessageSetKey(); } }
		/// <summary>The message set's element name (e.g. BANKMSGSET).</summary>
		public string Name { get { return obj.GetMessageSetPrefix(); } }
		public string Version { get { return obj.GetVersion(); } }
		public string Url { get { return obj.GetUrl(); } }
		public string SignonRealm { get { return obj.GetSignonRealm(); } }
		public string Language { get { return obj.GetLanguage(); } }
		public string SyncMode { get { return obj.GetSyncMode(); } }
		public string OfxSecurity { get { return obj.GetOfxSecurity(); } }
		public string ServiceProviderName { get { return obj.GetSpName(); } }
		/// <summary>
		/// Each flag is read from the record on every access.
		/// </summary>
		public bool TransportSecurity { get { return obj.IsTransportSecure(); } }
		public bool ResponseFileError { get { return obj.IsResponseFileErrorEnabled(); } }
		public bool RefreshSupported { get { return obj.IsRefreshSupported(); } }
		public bool ClosingAvailable { get { return obj.IsClosingAvailable(); } }
		public bool ClosingImageAvailable { get { return obj.IsClosingImageAvailable(); } }
		public bool TransactionImageAvailable { get { return obj.IsTranImageAvailable(); } }
	}

	public class FIMessageSetList : EngineItemList<FIMessageSet> {
		internal FIMessageSetList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// The cast throws InvalidCastException for anything but a MessageSetInfo.
		/// </summary>
		internal override FIMessageSet Wrap(object record) { return new FIMessageSet((MessageSetInfo)record); }
	}

	/// <summary>The sign-on rules of a signon realm, from the FI's profile.</summary>
	public class SignOnDetail {
		private PasswordRules obj;
		/// <summary>
		/// Wraps one engine record of sign-on rules. Every member is a getter.
		/// </summary>
		internal SignOnDetail(PasswordRules obj) { this.obj = obj; }

		/// <summary>The signon info's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetProfileKey(); } }
		public string SignonRealm { get { return obj.GetSignonRealm(); } }
		/// <summary>
		/// MinLength and MaxLength are ints, unlike the string amounts in the other lists.
		/// </summary>
		public int MinLength { get { return obj.GetMinLength(); } }
		public int MaxLength { get { return obj.GetMaxLength(); } }
		/// <summary>The index of the password's character type (ALPHAONLY, NUMERICONLY, ALPHAORNUMERIC, ALPHAANDNUMERIC).</summary>
		public int CharType { get { return obj.GetCharacterTypeIndex(); } }
		public bool CaseSensitive { get { return obj.CaseSensitive(); } }
		public bool SpecialCharsAllowed { get { return obj.SpecialAllowed(); } }
		public bool SpacesAllowed { get { return obj.HasSpaces(); } }
		public bool PinChangeSupported { get { return obj.PinchEnabled(); } }
		public bool ChangePinFirst { get { return obj.ChangePinFirst(); } }
		public string UserCred1Label { get { return obj.GetUserCred1Label(); } }
		public string UserCred2Label { get { return obj.GetUserCred2Label(); } }
		public bool ClientUidRequired { get { return obj.ClientUidRequired(); } }
		public bool AuthTokenFirst { get { return obj.AuthTokenFirst(); } }
		public string AuthTokenLabel { get { return obj.GetAuthTokenLabel(); } }
		public string AuthTokenInfoUrl { get { return obj.GetAuthTokenInfoUrl(); } }
		public bool MfaChallengeSupported { get { return obj.MfaChallengeSupported(); } }
		public bool MfaChallengeFirst { get { return obj.MfaChallengeFirst(); } }
	}

	public class SignOnDetailList : EngineItemList<SignOnDetail> {
		internal SignOnDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		/// <summary>
		/// The cast throws InvalidCastException for anything but a PasswordRules.
		/// </summary>
		internal override SignOnDetail Wrap(object record) { return new SignOnDetail((PasswordRules)record); }
	}

	/// <summary>An MFA challenge question from the FI and the answer sent to it.</summary>
	public class ChallengeDetail {
		private MfaPhrase obj;
		internal ChallengeDetail(MfaPhrase obj) { this.obj = obj; }

		public ChallengeDetail() : this(new MfaPhrase()) { }
		/// <summary>
		/// A single string is taken as the answer, not the question id.
		/// </summary>
		public ChallengeDetail(string answer) : this(new MfaPhrase(answer)) { }
		/// <summary>
		/// Arguments run question id first, then answer.
		/// </summary>
		public ChallengeDetail(string questionId, string answer) : this(new MfaPhrase(questionId, answer)) { }

		/// <summary>
		/// Hands back the wrapped record itself, so answers set here reach the record the list
		/// stores.
		/// </summary>
		internal MfaPhrase Unwrap() { return obj; }

		/// <summary>The question's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetPhraseType(); } }
		/// <summary>
		/// QuestionId and Answer are the only settable members. Question and Aggregate have getters
		/// only.
		/// </summary>
		public string QuestionId {
			get { return obj.GetPhraseId(); }
			set { obj.SetPhraseId(value); }
		}
		public string Question { get { return obj.GetPhraseLabel(); } }
		public string Answer {
			get { return obj.GetPhraseValue(); }
			set { obj.SetPhraseValue(value); }
		}
	}

	public class ChallengeDetailList : EngineItemList<ChallengeDetail> {
		internal ChallengeDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override ChallengeDetail Wrap(object record) { return new ChallengeDetail((MfaPhrase)record); }
		/// <summary>
		/// Lets caller-built answers be stored as their own MfaPhrase records.
		/// </summary>
		internal override object Unwrap(ChallengeDetail item) { return item.Unwrap(); }
	}
}
