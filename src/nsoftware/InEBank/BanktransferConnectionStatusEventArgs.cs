using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Microsoft.Win32;
using nsoftware.InEBank;

using App.Banking;
namespace nsoftware.InEBank{
	/// <summary>
	/// The underscore fields are public so the Fire methods can fill them in. The properties give
	/// handlers read-only access.
	/// </summary>
	public class BanktransferConnectionStatusEventArgs : System.EventArgs {
		
		public BanktransferConnectionStatusEventArgs() {}

		public BanktransferConnectionStatusEventArgs(
			string connectionEvent,
			int statusCode,
			string description)
		{
			this._ConnectionEvent = connectionEvent;
			this._StatusCode = statusCode;
			this._Description = description;
		}
		

		public string _ConnectionEvent;
		/// <summary> This event is fired when a connection-related event occurs. This is an event such as
		/// connected, disconnected, request-headers sent, response headers received,
		/// and so on. Exactly which events will be fired depends on the
		/// component.
		/// The ConnectionEvent parameter contains the name of the
		/// event in uppercase characters. The StatusCode and
		/// Description parameters provide further information about
		/// the event in machine- and human-readable form, respectively.
		/// </summary>
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}

		public int _StatusCode;
		/// <summary> The HTTP response status code received.</summary>
		public int StatusCode {
			get { return _StatusCode; }
		}

		public string _Description;
		/// <summary> The description corresponding to StatusCode.</summary>
		public string Description {
			get { return _Description; }
		}

		/// <summary>
		/// Set by the component from the engine's charset. It is not used by this class itself.
		/// </summary>
		public string Charset;
	}
}
