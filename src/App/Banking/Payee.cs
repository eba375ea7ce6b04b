/*
 * Holds one payee, filled either by setters for a request or from reply markup. ProcessPayee
 * parses a PAYEERS reply with a reader of its own and hands it to WritePayee. WritePayeeChange
 * does the same with the caller's reader, recognising add, modify and delete replies and recording
 * a status. WritePayee reads the list id and pay account, an optional EXTDPAYEE block and an
 * optional PAYEE address block. _pendingPayee both stores the last markup handled and acts as the
 * switch SetPendingPayee uses to choose between storing and parsing.
 */
using System;

namespace App.Banking
{
	internal sealed class Payee : OfxFieldHelpers, ICloneable
	{
		/// <summary>
		/// Replaced by a new reader on every ProcessPayee call with non-empty text.
		/// </summary>
		private OfxReader _reader;

		public int ProcessPayee(string text)
		{
			// The text is stored before the length check, so zero-length text also replaces any
			// earlier pending text, and nothing is parsed.
			_pendingPayee.SetText(text);
			if (_pendingPayee.GetLength() > 0)
			{
				_reader = new OfxReader(null, new Object());
				// The options are applied after Reset, the same order SignonRequest.Reset uses.
				_reader.Reset();
				_reader.SetTrimText(true);
				_reader.SetOptionalEndTags(true);
				_reader.SetReadNamespaces(true);
				_reader.Parse(_pendingPayee.GetText());
				_reader.MoveTo("PAYEERS");
				WritePayee(_reader);
			}
			// Always returns 0, whether or not anything was parsed.
			return 0;
		}

		public void WritePayee(OfxReader reader)
		{
			// PMTINFO is entered only when present, and the payee fields are then read inside it.
			if (reader.HasElement("PMTINFO"))
			{
				reader.MoveTo("PMTINFO");
			}
			OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, true);
			OfxFieldHelpers.ReadField(reader, "PAYACCT", _payAccount, false);
			if (reader.HasElement("EXTDPAYEE"))
			{
				reader.MoveTo("EXTDPAYEE");
				OfxFieldHelpers.ReadField(reader, "PAYEEID", _payeeId, false);
				OfxFieldHelpers.ReadField(reader, "IDSCOPE", _idScope, false);
				OfxFieldHelpers.ReadField(reader, "DAYSTOPAY", _daysToPay, true);

				// NAME inside EXTDPAYEE is read only when present; a NAME in PAYEE is read later
				// and takes its place.
				if (reader.HasElement("NAME"))
				{
					OfxFieldHelpers.ReadField(reader, "NAME", _name, true);
				}
				reader.MoveTo("..");
			}

			if (reader.HasElement("PAYEE"))
			{
				reader.MoveTo("PAYEE");
				// Keeps the PAYEE markup only when no pending text is held; after ProcessPayee or
				// WritePayeeChange it already holds the reply, so that text is kept.
				if (_pendingPayee.GetLength() == 0) _pendingPayee.SetText(reader.GetMarkup());
				OfxFieldHelpers.ReadField(reader, "NAME", _name, true);
				OfxFieldHelpers.ReadField(reader, "ADDR1", _address1, true);
				OfxFieldHelpers.ReadField(reader, "ADDR2", _address2, false);
				OfxFieldHelpers.ReadField(reader, "ADDR3", _address3, false);
				OfxFieldHelpers.ReadField(reader, "CITY", _city, true);
				OfxFieldHelpers.ReadField(reader, "STATE", _state, true);
				OfxFieldHelpers.ReadField(reader, "POSTALCODE", _postalCode, true);
				OfxFieldHelpers.ReadField(reader, "COUNTRY", _country, false);
				OfxFieldHelpers.ReadField(reader, "PHONE", _phone, true);
				reader.MoveTo("..");
			}
		}

		public void WritePayeeChange(OfxReader reader)
		{
			// Set first, so that WritePayee leaves it holding the whole change reply.
			_pendingPayee.SetText(reader.GetMarkup());
			if (reader.HasElement("PAYEERS") || reader.HasElement("PAYEEMODRS"))
			{
				if (reader.HasElement("PAYEERS"))
				{
					reader.MoveTo("PAYEERS");
					_status.SetText("ADDED");
				}
				else
				{
					reader.MoveTo("PAYEEMODRS");
					_status.SetText("MODIFIED");
				}
				WritePayee(reader);
			}
			else if (reader.HasElement("PAYEEDELRS"))
			{
				reader.MoveTo("PAYEEDELRS");
				// A deletion reply carries only the list id.
				_status.SetText("DELETED");
				OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, true);
			}
			// Steps out of the reply aggregate entered above; a reply of none of the three kinds
			// still gets this step.
			reader.MoveTo("..");
		}

		TextBuffer _pendingPayee = new TextBuffer();
		TextBuffer _name = new TextBuffer();
		TextBuffer _address1 = new TextBuffer();
		TextBuffer _address2 = new TextBuffer();
		TextBuffer _address3 = new TextBuffer();
		TextBuffer _city = new TextBuffer();
		TextBuffer _state = new TextBuffer();
		TextBuffer _postalCode = new TextBuffer();
		TextBuffer _country = new TextBuffer();
		TextBuffer _phone = new TextBuffer();
		TextBuffer _payAccount = new TextBuffer();
		TextBuffer _payeeId = new TextBuffer();
		TextBuffer _idScope = new TextBuffer();
		TextBuffer _daysToPay = new TextBuffer();
		TextBuffer _payeeListId = new TextBuffer();
		TextBuffer _status = new TextBuffer();

		public Payee()
		{
			_name.Clear();
			_address1.Clear();
			_address2.Clear();
			_address3.Clear();
			_city.Clear();
			_state.Clear();
			_postalCode.Clear();
			// Country starts as "US" only through this constructor and Reset; the other
			// constructors do not run this one.
			_country.SetText("US");
			_phone.Clear();
			_payAccount.Clear();
			_payeeId.Clear();
			_idScope.Clear();
			_payeeListId.Clear();
			_daysToPay.Clear();
		}

		/// <summary>
		/// Leaves _status and _pendingPayee as they are, so a following SetPendingPayee still
		/// parses instead of storing. Always returns 0.
		/// </summary>
		public int Reset()
		{
			_name.Clear();
			_address1.Clear();
			_address2.Clear();
			_address3.Clear();
			_city.Clear();
			_state.Clear();
			_postalCode.Clear();
			_country.SetText("US");
			_phone.Clear();
			_payAccount.Clear();
			_payeeId.Clear();
			_idScope.Clear();
			_payeeListId.Clear();
			_daysToPay.Clear();
			return 0;
		}

		public Payee(string payeeId)
		{
			SetPayeeId(payeeId);
		}

		public Payee(string name, string address1, string city, string state, string postalCode, string phone)
		{
			SetName(name);
			SetAddress1(address1);
			SetCity(city);
			SetState(state);
			SetPostalCode(postalCode);
			SetPhone(phone);
		}

		public Payee(string name, string address1, string address2, string address3, string city, string state, string postalCode, string country, string phone, string payAccount)
		{
			SetName(name);
			SetAddress1(address1);
			SetAddress2(address2);
			SetAddress3(address3);
			SetCity(city);
			SetState(state);
			SetPostalCode(postalCode);
			SetCountry(country);
			SetPhone(phone);
			SetPayAccount(payAccount);
		}

		public int SetName(string text)
		{
			return _name.SetText(text);
		}
		public int SetAddress1(string text)
		{
			return _address1.SetText(text);
		}
		public int SetAddress2(string text)
		{
			return _address2.SetText(text);
		}
		public int SetAddress3(string text)
		{
			return _address3.SetText(text);
		}
		public int SetCity(string text)
		{
			return _city.SetText(text);
		}
		public int SetState(string text)
		{
			return _state.SetText(text);
		}
		public int SetPostalCode(string text)
		{
			return _postalCode.SetText(text);
		}
		public int SetCountry(string text)
		{
			return _country.SetText(text);
		}
		public int SetPhone(string text)
		{
			return _phone.SetText(text);
		}
		public int SetPayAccount(string text)
		{
			return _payAccount.SetText(text);
		}
		public int SetPayeeId(string text)
		{
			return _payeeId.SetText(text);
		}
		public int SetIdScope(string text)
		{
			return _idScope.SetText(text);
		}
		public int SetPayeeListId(string text)
		{
			return _payeeListId.SetText(text);
		}
		public int SetDaysToPay(string text)
		{
			return _daysToPay.SetText(text);
		}
		public int SetPendingPayee(string text)
		{
			// With nothing pending, the first call only stores the text. Once something is
			// pending, the next call parses its argument through ProcessPayee, which also replaces
			// the pending text.
			if (_pendingPayee.GetLength() == 0) return _pendingPayee.SetText(text);
			return ProcessPayee(text);
		}

		public string GetName()
		{
			return _name.GetText();
		}
		public string GetAddress1()
		{
			return _address1.GetText();
		}
		public string GetAddress2()
		{
			return _address2.GetText();
		}
		public string GetAddress3()
		{
			return _address3.GetText();
		}
		public string GetCity()
		{
			return _city.GetText();
		}
		public string GetState()
		{
			return _state.GetText();
		}
		public string GetCountry()
		{
			return _country.GetText();
		}
		public string GetPostalCode()
		{
			return _postalCode.GetText();
		}
		public string GetPhone()
		{
			return _phone.GetText();
		}
		public string GetPayAccount()
		{
			return _payAccount.GetText();
		}
		public string GetPayeeId()
		{
			return _payeeId.GetText();
		}
		public string GetPayeeListId()
		{
			return _payeeListId.GetText();
		}
		public string GetPendingPayeeId()
		{
			return _pendingPayee.GetText();
		}
		public string GetIdScope()
		{
			return _idScope.GetText();
		}
		public string GetDaysToPay()
		{
			return _daysToPay.GetText();
		}
		public string GetStatus()
		{
			return _status.GetText();
		}
	}
}
