using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace nsoftware.InEBank
{
	[Serializable]
	public class InEBankException : SystemException
	{
		
		private int code = -1;

		protected InEBankException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{
			// Must match the "code" key written in GetObjectData.
			code = (int)si.GetValue("code",typeof(int));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("code", code);
		}

		/// <summary>
		/// Skips every nested EngineException layer so InnerException holds the first non-engine
		/// cause, or null if the chain ends in engine errors only.
		/// </summary>
		private static Exception GetOriginalException(Exception e)
		{
			while (e != null && e is App.Banking.EngineException) {
				e = e.InnerException;
			}
			return e;
		}

		public InEBankException() 
		{
		}

		public InEBankException(string msg) : this(msg, null) {}

		internal InEBankException(App.Banking.EngineException e) : this(e.GetDescription(), e)
		{ }

		public InEBankException(string msg, Exception e) : base (msg, GetOriginalException(e))
		{ 
			// The code is read from the outermost engine error passed in, not from the unwrapped
			// cause; otherwise it stays -1.
			if (e != null && e is App.Banking.EngineException) {
				code = ((App.Banking.EngineException)e).GetCode();
			}
		}

		public int Code
		{
			get { return code; }
		}
	}
}
