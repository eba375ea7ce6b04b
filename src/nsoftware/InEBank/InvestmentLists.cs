using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>A position held in an investment account.</summary>
	public class PositionDetail {
		private InvestmentPosition obj;
		internal PositionDetail(InvestmentPosition obj) { this.obj = obj; }

		/// <summary>The position's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetAccountId(); } }
		/// <summary>The index of the kind of security held (debt, mutual fund, option, other, stock); 255 for OTHER.</summary>
		public int TypeIndex { get { return obj.GetTypeIndex(); } }
		public string TypeDescription { get { return obj.GetTypeLabel(); } }
		public string HeldInAccount { get { return obj.GetHeldInAcct(); } }
		public string PositionType { get { return obj.GetPositionType(); } }
		/// <summary>The security's id, as UNIQUEIDTYPE:UNIQUEID.</summary>
		public string SecurityId { get { return obj.GetUniqueId(); } }
		public string Units { get { return obj.GetUnits(); } }
		public string UnitPrice { get { return obj.GetUnitPrice(); } }
		public string MarketValue { get { return obj.GetMarketValue(); } }
		/// <summary>The date of the unit price.</summary>
		public string PriceDate { get { return obj.GetSecurityDescription(); } }
		public string Memo { get { return obj.GetMemo(); } }
	}

	public class PositionDetailList : EngineItemList<PositionDetail> {
		internal PositionDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override PositionDetail Wrap(object record) { return new PositionDetail((InvestmentPosition)record); }
	}

	/// <summary>A security named in an investment statement.</summary>
	public class SecurityDetail {
		private SecurityInfo obj;
		internal SecurityDetail(SecurityInfo obj) { this.obj = obj; }

		/// <summary>The security's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetAccountId(); } }
		/// <summary>The index of the kind of security (debt, mutual fund, option, other, stock); 255 for OTHERINFO.</summary>
		public int TypeIndex { get { return obj.GetTypeIndex(); } }
		public string TypeDescription { get { return obj.GetTypeLabel(); } }
		/// <summary>The security's id, as UNIQUEIDTYPE:UNIQUEID.</summary>
		public string SecurityId { get { return obj.GetUniqueId(); } }
		public string Name { get { return obj.GetSecName(); } }
		public string Ticker { get { return obj.GetTicker(); } }
		public string FiId { get { return obj.GetFiId(); } }
		public string AssetClass { get { return obj.GetAssetClass(); } }
		public string UnitPrice { get { return obj.GetUnitPrice(); } }
		public string Yield { get { return obj.GetYield(); } }
		public string Memo { get { return obj.GetMemo(); } }
	}

	public class SecurityDetailList : EngineItemList<SecurityDetail> {
		internal SecurityDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override SecurityDetail Wrap(object record) { return new SecurityDetail((SecurityInfo)record); }
	}

	/// <summary>An open order of an investment account.</summary>
	public class OpenOrderDetail {
		private OpenOrder obj;
		internal OpenOrderDetail(OpenOrder obj) { this.obj = obj; }

		/// <summary>The order's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetAccountId(); } }
		/// <summary>The index of the order type (OOBUYDEBT, ..., SWITCHMF); 255 for OTHER.</summary>
		public int TypeIndex { get { return obj.GetTypeIndex(); } }
		public string TypeDescription { get { return obj.GetTypeLabel(); } }
		public string FitId { get { return obj.GetFitId(); } }
		/// <summary>The security's id, as UNIQUEIDTYPE:UNIQUEID.</summary>
		public string SecurityId { get { return obj.GetUniqueId(); } }
		public string DatePlaced { get { return obj.GetSecurityDescription(); } }
		public string BuyType { get { return obj.GetBuyType(); } }
		public string SellType { get { return obj.GetSellType(); } }
		public string Units { get { return obj.GetUnits(); } }
		public string UnitType { get { return obj.GetUnitType(); } }
		public string Duration { get { return obj.GetDuration(); } }
		public string Restriction { get { return obj.GetRestriction(); } }
		public string SubAccount { get { return obj.GetSubAccount(); } }
		public string Memo { get { return obj.GetMemo(); } }
	}

	public class OpenOrderDetailList : EngineItemList<OpenOrderDetail> {
		internal OpenOrderDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override OpenOrderDetail Wrap(object record) { return new OpenOrderDetail((OpenOrder)record); }
	}

	/// <summary>A balance of an investment account's balance list.</summary>
	public class BalanceDetail {
		private CustomBalance obj;
		internal BalanceDetail(CustomBalance obj) { this.obj = obj; }

		/// <summary>The balance's whole OFX aggregate.</summary>
		public string Aggregate { get { return obj.GetTag(); } }
		public string Name { get { return obj.GetName(); } }
		public string Description { get { return obj.GetDescription(); } }
		/// <summary>The index of the balance type (DOLLAR, PERCENT, NUMBER); 255 for OTHER.</summary>
		public int TypeIndex { get { return obj.GetBalanceTypeIndex(); } }
		public string TypeDescription { get { return obj.GetBalanceTypeName(); } }
		public string Value { get { return obj.GetValueText(); } }
	}

	public class BalanceDetailList : EngineItemList<BalanceDetail> {
		internal BalanceDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override BalanceDetail Wrap(object record) { return new BalanceDetail((CustomBalance)record); }
	}

	/// <summary>A transaction of an investment statement.</summary>
	public class InvTransactionDetail {
		private InvestmentTransaction obj;
		internal InvTransactionDetail(InvestmentTransaction obj) { this.obj = obj; }

		/// <summary>The text the engine keeps of the transaction's element.</summary>
		public string Aggregate { get { return obj.AccountIdText(); } }
		/// <summary>The index of the transaction type; 255 for OTHER.</summary>
		public int TypeIndex { get { return obj.TypeIndex(); } }
		public string TypeDescription { get { return obj.TypeDescription(); } }
		public string FitId { get { return obj.FitId(); } }
		public string CorrectFitId { get { return obj.CorrectFitId(); } }
		public string CorrectAction { get { return obj.CorrectAction(); } }
		public string Name { get { return obj.Name(); } }
		public string Memo { get { return obj.Memo(); } }
		/// <summary>The security's id, as UNIQUEIDTYPE:UNIQUEID.</summary>
		public string SecurityId { get { return obj.SecurityUniqueId(); } }
		public string SubAccountFund { get { return obj.SubAccountFund(); } }
		public string SubAccountSecurity { get { return obj.SubAccountSecurity(); } }
		public string Units { get { return obj.Units(); } }
		public string UnitPrice { get { return obj.UnitPrice(); } }
		public string Total { get { return obj.TotalAmount(); } }
		public string TradeDate { get { return obj.TradeDate(); } }
		public string SettleDate { get { return obj.SettleDate(); } }
	}

	public class InvTransactionDetailList : EngineItemList<InvTransactionDetail> {
		internal InvTransactionDetailList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override InvTransactionDetail Wrap(object record) { return new InvTransactionDetail((InvestmentTransaction)record); }
	}
}
