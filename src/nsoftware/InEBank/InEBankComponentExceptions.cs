using System;
using System.Runtime.Serialization;

namespace nsoftware.InEBank
{
	/// <summary>
	/// An engine error raised by Account; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankAccountException : InEBankException
	{
		protected InEBankAccountException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankAccountException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Bankstatement; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankBankstatementException : InEBankException
	{
		protected InEBankBankstatementException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankBankstatementException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Banktransfer; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankBanktransferException : InEBankException
	{
		protected InEBankBanktransferException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankBanktransferException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Billpayment; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankBillpaymentException : InEBankException
	{
		protected InEBankBillpaymentException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankBillpaymentException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Ccstatement; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankCcstatementException : InEBankException
	{
		protected InEBankCcstatementException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankCcstatementException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Fiprofile; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankFiprofileException : InEBankException
	{
		protected InEBankFiprofileException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankFiprofileException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Invstatement; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankInvstatementException : InEBankException
	{
		protected InEBankInvstatementException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankInvstatementException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Loanstatement; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankLoanstatementException : InEBankException
	{
		protected InEBankLoanstatementException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankLoanstatementException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Ofxaggregate; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankOfxaggregateException : InEBankException
	{
		protected InEBankOfxaggregateException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankOfxaggregateException(App.Banking.EngineException e) : base(e)
		{ }
	}

	/// <summary>
	/// An engine error raised by Ofxbatch; Code holds the engine's error code.
	/// </summary>
	[Serializable]
	public class InEBankOfxbatchException : InEBankException
	{
		protected InEBankOfxbatchException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{ }

		internal InEBankOfxbatchException(App.Banking.EngineException e) : base(e)
		{ }
	}
}
