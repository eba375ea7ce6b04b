/*
 * Carries a read-only status message to an event handler.
 */
using System;
namespace nsoftware.InEBank{
	public class BankstatementSSLStatusEventArgs : EventArgs{

		internal string Charset = null;

		public string Message {
			get {
				return _Message;
			}
		}
		internal string _Message = null;

	}
}
