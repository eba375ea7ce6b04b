/*
 * Holds one multi-factor phrase. ReadMfaPhrase fills the type from the element markup plus the ID
 * and label, while the value is set only through SetPhraseValue or the constructors that take it.
 */
namespace App.Banking
{
	internal sealed class MfaPhrase : OfxFieldHelpers
	{
		private TextBuffer phraseType = new TextBuffer();

		private TextBuffer phraseId = new TextBuffer();

		private TextBuffer phraseLabel = new TextBuffer();

		private TextBuffer phraseValue = new TextBuffer();

		private static string[] CharacterTypes = new string[4];

		public MfaPhrase()
		{
			// Every parameterless construction rewrites the shared static array with the same four
			// entries; the other constructors leave it untouched.
			int index = 0;
			CharacterTypes[index++] = "ALPHAONLY";
			CharacterTypes[index++] = "NUMERICONLY";
			CharacterTypes[index++] = "ALPHAORNUMERIC";
			CharacterTypes[index++] = "ALPHAANDNUMERIC";
			phraseType.Clear();
			phraseId.Clear();
			phraseLabel.Clear();
			phraseValue.Clear();
		}

		public void ReadMfaPhrase(OfxReader reader)
		{
			phraseType.SetText(reader.GetMarkup());
			OfxFieldHelpers.ReadRequiredField(reader, "MFAPHRASEID", phraseId);
			OfxFieldHelpers.ReadField(reader, "MFAPHRASELABEL", phraseLabel, false);
		}

		/// <summary>
		/// Empties all four buffers and always returns 0.
		/// </summary>
		public int ClearPhrase()
		{
			phraseType.Clear();
			phraseId.Clear();
			phraseLabel.Clear();
			phraseValue.Clear();
			return 0;
		}

		public string GetPhraseType()
		{
			return phraseType.GetText();
		}

		public string GetPhraseId()
		{
			return phraseId.GetText();
		}

		public string GetPhraseLabel()
		{
			return phraseLabel.GetText();
		}

		public string GetPhraseValue()
		{
			return phraseValue.GetText();
		}

		public MfaPhrase(string value)
		{
			SetPhraseValue(value);
		}

		public MfaPhrase(string id, string value)
		{
			SetPhraseId(id);
			SetPhraseValue(value);
		}

		public int SetPhraseId(string value)
		{
			return phraseId.SetText(value);
		}

		public int SetPhraseValue(string value)
		{
			return phraseValue.SetText(value);
		}
	}
}
