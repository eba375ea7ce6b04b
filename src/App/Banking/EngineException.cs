using System;

namespace App.Banking {
	/* An engine error: a code, a message, and the exception that caused it. */
	internal class EngineException : Exception {
		private int code;

		public EngineException(int code) : this(code, "") { }
		public EngineException(int code, string message) : this(code, message, null) { }
		public EngineException(int code, string message, Exception inner) : base(message, inner) { this.code = code; }
		public EngineException(Exception inner, int code, string message) : this(code, message, inner) { }
		/* Passes an error on: an engine error keeps its code and message. */
		public EngineException(Exception inner) : this(inner is EngineException ? ((EngineException)inner).code : -1, inner.Message, inner) { }

		public int GetCode() { return code; }

		public string GetDescription() { return Message; }
	}
}
