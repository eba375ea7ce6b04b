using System;

namespace App.Banking
{
	internal sealed class Payee : OfxFieldHelpers, ICloneable
	{
		private OfxReader _reader;

		public int ProcessPayee(string text)
		{
			_pendingPayee.c(text);
			if (_pendingPayee.S() > 0)
			{
				_reader = new OfxReader(null, new Object());
				_reader.n();
				_reader.l(true);
				_reader.b(true);
				_reader.Y(true);
				_reader.g(_pendingPayee.T());
				_reader.TM("PAYEERS");
				WritePayee(_reader);
			}
			return 0;
		}

		public void WritePayee(OfxReader reader)
		{
			if (reader.i("PMTINFO"))
			{
				reader.TM("PMTINFO");
			}
			OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, true);
			OfxFieldHelpers.ReadField(reader, "PAYACCT", _payAccount, false);
			if (reader.i("EXTDPAYEE"))
			{
				reader.TM("EXTDPAYEE");
				OfxFieldHelpers.ReadField(reader, "PAYEEID", _payeeId, false);
				OfxFieldHelpers.ReadField(reader, "IDSCOPE", _idScope, false);
				OfxFieldHelpers.ReadField(reader, "DAYSTOPAY", _daysToPay, true);

				if (reader.i("NAME"))
				{
					OfxFieldHelpers.ReadField(reader, "NAME", _name, true);
				}
				reader.TM("..");
			}

			if (reader.i("PAYEE"))
			{
				reader.TM("PAYEE");
				if (_pendingPayee.S() == 0) _pendingPayee.c(reader.m());
				OfxFieldHelpers.ReadField(reader, "NAME", _name, true);
				OfxFieldHelpers.ReadField(reader, "ADDR1", _address1, true);
				OfxFieldHelpers.ReadField(reader, "ADDR2", _address2, false);
				OfxFieldHelpers.ReadField(reader, "ADDR3", _address3, false);
				OfxFieldHelpers.ReadField(reader, "CITY", _city, true);
				OfxFieldHelpers.ReadField(reader, "STATE", _state, true);
				OfxFieldHelpers.ReadField(reader, "POSTALCODE", _postalCode, true);
				OfxFieldHelpers.ReadField(reader, "COUNTRY", _country, false);
				OfxFieldHelpers.ReadField(reader, "PHONE", _phone, true);
				reader.TM("..");
			}
		}

		public void WritePayeeChange(OfxReader reader)
		{
			_pendingPayee.c(reader.m());
			if (reader.i("PAYEERS") || reader.i("PAYEEMODRS"))
			{
				if (reader.i("PAYEERS"))
				{
					reader.TM("PAYEERS");
					_status.c("ADDED");
				}
				else
				{
					reader.TM("PAYEEMODRS");
					_status.c("MODIFIED");
				}
				WritePayee(reader);
			}
			else if (reader.i("PAYEEDELRS"))
			{
				reader.TM("PAYEEDELRS");
				_status.c("DELETED");
				OfxFieldHelpers.ReadField(reader, "PAYEELSTID", _payeeListId, true);
			}
			reader.TM("..");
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
			_name.c();
			_address1.c();
			_address2.c();
			_address3.c();
			_city.c();
			_state.c();
			_postalCode.c();
			_country.c("US");
			_phone.c();
			_payAccount.c();
			_payeeId.c();
			_idScope.c();
			_payeeListId.c();
			_daysToPay.c();
		}

		public int Reset()
		{
			_name.c();
			_address1.c();
			_address2.c();
			_address3.c();
			_city.c();
			_state.c();
			_postalCode.c();
			_country.c("US");
			_phone.c();
			_payAccount.c();
			_payeeId.c();
			_idScope.c();
			_payeeListId.c();
			_daysToPay.c();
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
			GetTextLength(country);
			SetPhone(phone);
			SetPayAccount(payAccount);
		}

		public int SetName(string text)
		{
			return _name.c(text);
		}
		public int SetAddress1(string text)
		{
			return _address1.c(text);
		}
		public int SetAddress2(string text)
		{
			return _address2.c(text);
		}
		public int SetAddress3(string text)
		{
			return _address3.c(text);
		}
		public int SetCity(string text)
		{
			return _city.c(text);
		}
		public int SetState(string text)
		{
			return _state.c(text);
		}
		public int SetPostalCode(string text)
		{
			return _postalCode.c(text);
		}
		public int GetTextLength(string text)
		{
			return _country.c(text);
		}
		public int SetPhone(string text)
		{
			return _phone.c(text);
		}
		public int SetPayAccount(string text)
		{
			return _payAccount.c(text);
		}
		public int SetPayeeId(string text)
		{
			return _payeeId.c(text);
		}
		public int SetIdScope(string text)
		{
			return _idScope.c(text);
		}
		public int SetPayeeListId(string text)
		{
			return _payeeListId.c(text);
		}
		public int SetDaysToPay(string text)
		{
			return _daysToPay.c(text);
		}
		public int SetPendingPayee(string text)
		{
			if (_pendingPayee.S() == 0) return _pendingPayee.c(text);
			return ProcessPayee(text);
		}

		public string GetName()
		{
			return _name.T();
		}
		public string GetAddress1()
		{
			return _address1.T();
		}
		public string GetAddress2()
		{
			return _address2.T();
		}
		public string GetAddress3()
		{
			return _address3.T();
		}
		public string GetCity()
		{
			return _city.T();
		}
		public string GetState()
		{
			return _state.T();
		}
		public string GetCountry()
		{
			return _country.T();
		}
		public string GetPostalCode()
		{
			return _postalCode.T();
		}
		public string GetPhone()
		{
			return _phone.T();
		}
		public string GetPayAccount()
		{
			return _payAccount.T();
		}
		public string GetPayeeId()
		{
			return _payeeId.T();
		}
		public string GetPayeeListId()
		{
			return _payeeListId.T();
		}
		public string GetPendingPayeeId()
		{
			return _pendingPayee.T();
		}
		public string GetIdScope()
		{
			return _idScope.T();
		}
		public string GetDaysToPay()
		{
			return _daysToPay.T();
		}
		public string GetStatus()
		{
			return _status.T();
		}
	}
}
