/*
 * A reader that keeps the last submitted text and reapplies its parse options on every reset, so
 * each Submit parses with the same settings.
 */
namespace App.Banking
{
	internal sealed class SignonRequest : OfxReader
	{
		private TextBuffer _value = new TextBuffer();
		private IAggregateComponent _session = null;

		public SignonRequest(object sink, object sinken) : base(sink, sinken)
		{
			// Kept only when the sink is an IAggregateComponent; otherwise it stays null.
			if (sink is IAggregateComponent) _session = (IAggregateComponent)sink;
		}

		public bool IsSet(string name)
		{
			return HasElement(name);
		}

		public string GetValue()
		{
			return _value.GetText();
		}

		public void Submit(string text)
		{
			Reset();
			_value.SetText(text);
			this.Parse(_value.GetText());
		}

		public override void Reset()
		{
			base.Reset();

			SetTrimText(true);
			SetOptionalEndTags(true);
			this.SetReadNamespaces(true);
			_value.Clear();
		}
	}
}
