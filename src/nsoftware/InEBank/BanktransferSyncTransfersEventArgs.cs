using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using nsoftware.InEBank;

using App.Banking;
namespace nsoftware.InEBank{
	/// <summary>
	/// Every value is a string exactly as supplied, including amount and date. Parse them as
	/// needed.
	/// </summary>
	public class BanktransferSyncTransfersEventArgs : System.EventArgs {
		
		public BanktransferSyncTransfersEventArgs() {}

		public BanktransferSyncTransfersEventArgs(
			string transferAggregate,
			string transferTxType,
			string transferId,
			string transferAmount,
			string fromAccountId,
			string toAccountId,
			string transferStatus,
			string transferDatePosted)
		{
			this._TransferAggregate = transferAggregate;
			this._TransferTxType = transferTxType;
			this._TransferId = transferId;
			this._TransferAmount = transferAmount;
			this._FromAccountId = fromAccountId;
			this._ToAccountId = toAccountId;
			this._TransferStatus = transferStatus;
			this._TransferDatePosted = transferDatePosted;
		}

		public string _TransferAggregate;
		/// <summary> The XML aggregate for the bank transfer.</summary>
		public string TransferAggregate {
			get { return _TransferAggregate; }
		}

		public string _TransferTxType;
		/// <summary> The bank transfer's transaction type (e.g. CREDIT, DEBIT).</summary>
		public string TransferTxType {
			get { return _TransferTxType; }
		}

		public string _TransferId;
		/// <summary> The bank transfer identifier.</summary>
		public string TransferId {
			get { return _TransferId; }
		}

		public string _TransferAmount;
		/// <summary> The amount of the bank transfer</summary>
		public string TransferAmount {
			get { return _TransferAmount; }
		}

		public string _FromAccountId;
		/// <summary> The source account identifier.</summary>
		public string FromAccountId {
			get { return _FromAccountId; }
		}

		public string _ToAccountId;
		/// <summary> The target account identifier.</summary>
		public string ToAccountId {
			get { return _ToAccountId; }
		}

		public string _TransferStatus;
		/// <summary> The status of the bank transfer.</summary>
		public string TransferStatus {
			get { return _TransferStatus; }
		}

		public string _TransferDatePosted;
		/// <summary> The posted date of the bank transfer.</summary>
		public string TransferDatePosted {
			get { return _TransferDatePosted; }
		}

		/// <summary>
		/// Set from the engine's charset. It is not read by this class.
		/// </summary>
		public string Charset;
	}
}
