using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>A request of an OFX batch and, after the batch is posted, the server's answer to it.</summary>
	public class OFXBatchItem {
		private BatchRequest obj;
		internal OFXBatchItem(BatchRequest obj) { this.obj = obj; }

		public OFXBatchItem() : this(new BatchRequest()) { }

		internal BatchRequest Unwrap() { return obj; }

		/// <summary>The request's OFX aggregate (e.g. STMTTRNRQ); setting it reads its type and TRNUID from it.</summary>
		public string Request {
			get { return obj.GetRequest(); }
			set { EngineItemCall.Run(() => obj.SetRequest(value)); }
		}
		/// <summary>The request's kind, as its aggregate names it (STMT, INTRA, PROF, ...).</summary>
		public string RequestType { get { return obj.GetRequestType(); } }
		/// <summary>The request's TRNUID, which pairs it with its response.</summary>
		public string TransactionId { get { return obj.GetTransactionId(); } }
		/// <summary>The server's response aggregate to the request.</summary>
		public string Response { get { return obj.GetResponse(); } }
	}

	public class OFXBatchItemList : EngineItemList<OFXBatchItem> {
		internal OFXBatchItemList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override OFXBatchItem Wrap(object record) { return new OFXBatchItem((BatchRequest)record); }
		internal override object Unwrap(OFXBatchItem item) { return item.Unwrap(); }
	}
}
