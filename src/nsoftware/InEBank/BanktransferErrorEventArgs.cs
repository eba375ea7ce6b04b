/*
 * Carries an error code and a description to OnError handlers. Banktransfer fills the public
 * fields after the parameterless constructor, and handlers read them through read-only properties;
 * Charset is filled from the connector but not read here.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Microsoft.Win32;
using nsoftware.InEBank;

using App.Banking;
namespace nsoftware.InEBank{
	public class BanktransferErrorEventArgs : System.EventArgs {
		
		public BanktransferErrorEventArgs() {}

		public BanktransferErrorEventArgs(
			int errorCode,
			string description)
		{
			this._ErrorCode = errorCode;
			this._Description = description;
		}

		
		public int _ErrorCode;
		/// <summary> An error code describing the error.</summary>
		public int ErrorCode {
			get {return _ErrorCode;}
		}

		public string _Description;
		/// <summary> Text description corresponding to the ErrorCode.</summary>
		public string Description {
			get {return _Description;}
		}

		public string Charset;
	}
}
