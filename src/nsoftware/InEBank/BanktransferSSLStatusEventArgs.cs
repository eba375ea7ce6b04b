using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using nsoftware.InEBank;

using App.Banking;
namespace nsoftware.InEBank{
	public class BanktransferSSLStatusEventArgs : System.EventArgs {
		
		public BanktransferSSLStatusEventArgs() {}

		public BanktransferSSLStatusEventArgs(
			string message)
		{
			this._Message = message;
		}

		public string _Message;
		/// <summary> A message sent by the server in human-readable form. The text of the
		/// message depends entirely on the server.</summary>
		public string Message {
			get {return _Message;}
		}

		/// <summary>
		/// Set from the engine's charset. It is not read here.
		/// </summary>
		public string Charset;
	}
}
