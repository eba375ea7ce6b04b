namespace App.Banking
{
	internal sealed class SignonRequest : OfxReader
	{
		private TextBuffer _value = new TextBuffer();
		private IAggregateComponent _session = null;

		public SignonRequest(object sink, object sinken) : base(sink, sinken)
		{
			if (sink is IAggregateComponent) _session = (IAggregateComponent)sink;
		}

		public bool IsSet(string name)
		{
			return i(name);
		}

		public string GetValue()
		{
			return _value.GetText();
		}

		public void Submit(string text)
		{
			yR();
			_value.SetText(text);
			this.g(_value.GetText());
		}

		public override void yR()
		{
			base.yR();

			l(true);
			b(true);
			this.Y(true);
			_value.Clear();
		}
	}
}
