using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>A request of an OFX batch and, after the batch is posted, the server's answer to it.</summary>
	public class OFXBatchItem {
		private StatementRequest2 obj;
		internal OFXBatchItem(StatementRequest2 obj) { this.obj = obj; }

		public OFXBatchItem() : this(new StatementRequest2()) { }

		internal StatementRequest2 Unwrap() { return obj; }

		/// <summary>The request's OFX aggregate (e.g. STMTTRNRQ); setting it reads its type and TRNUID from it.</summary>
		public string Request {
			get { return obj.GetAccountInfo(); }
			set { EngineItemCall.Run(() => obj.ProcessResponse(value)); }
		}
		/// <summary>The request's kind, as its aggregate names it (STMT, INTRA, PROF, ...).</summary>
		public string RequestType { get { return obj.GetTransactionId(); } }
		/// <summary>The request's TRNUID, which pairs it with its response.</summary>
		public string TransactionId { get { return obj.GetStatementId(); } }
		/// <summary>The server's response aggregate to the request.</summary>
		public string Response { get { return obj.GetBankId(); } }
	}

	public class OFXBatchItemList : EngineItemList<OFXBatchItem> {
		internal OFXBatchItemList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override OFXBatchItem Wrap(object record) { return new OFXBatchItem((StatementRequest2)record); }
		internal override object Unwrap(OFXBatchItem item) { return item.Unwrap(); }
	}
}
