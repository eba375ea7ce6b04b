namespace App.Banking {
	/* The event sink the engines call on the component that owns them. */
	internal interface IEventSink {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		/// <summary>
		/// accept is an array, so a handler can set its element to hand an answer back to the
		/// caller.
		/// </summary>
		void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string message);
	}

	/* The names each component and its engine know the sink by. */
	internal interface IAccountComponent : IEventSink { }
	internal interface IBankstatementComponent : IEventSink { }
	internal interface ICcstatementComponent : IEventSink { }
	internal interface IInvstatementComponent : IEventSink { }
	internal interface ILoanstatementComponent : IEventSink { }
	internal interface IProfileComponent : IEventSink { }
	internal interface IOfxbatchComponent : IEventSink { }
	/// <summary>
	/// This one alone does not extend IEventSink, so it carries none of the Fire methods.
	/// </summary>
	internal interface IAggregateComponent { }

	internal interface IBanktransferComponent : IEventSink {
		void FireSyncTransfers(string transferAggregate, string transferTxType, string transferId, string transferAmount, string fromAccountId, string toAccountId, string transferStatus, string transferDatePosted);
	}

	/// <summary>
	/// The two sync events come on top of the common ones; OfxBillpaymentEngine fires one per
	/// record read from a sync answer.
	/// </summary>
	internal interface IBillpaymentHost : IEventSink {
		void FireSyncPayees(string payeeAggregate, string payeeTxType, string payeeId, string payeeIdScope, string payeeListId, string payeeAccount, string payeeName, string payeeAddr1, string payeeAddr2, string payeeAddr3, string payeeCity, string payeeState, string payeePostalCode, string payeeCountry, string payeePhone);
		void FireSyncPayments(string paymentAggregate, string paymentTxType, string paymentId, string payeeId, string payeeListId, string payeeAccount, string payeeAggregate, string paymentAmount, string fromAccountId, string paymentStatus, string paymentDate);
	}

	/* A component that takes Config settings. */
	internal interface IConfigurable {
		string Config(string configurationString);
	}
}
