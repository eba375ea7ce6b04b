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
			int num = 0;
			CharacterTypes[num++] = "ALPHAONLY";
			CharacterTypes[num++] = "NUMERICONLY";
			CharacterTypes[num++] = "ALPHAORNUMERIC";
			CharacterTypes[num++] = "ALPHAANDNUMERIC";
			phraseType.c();
			phraseId.c();
			phraseLabel.c();
			phraseValue.c();
		}

		public void ReadMfaPhrase(OfxReader reader)
		{
			phraseType.c(reader.m());
			OfxFieldHelpers.ReadRequiredField(reader, "MFAPHRASEID", phraseId);
			OfxFieldHelpers.ReadField(reader, "MFAPHRASELABEL", phraseLabel, false);
		}

		public int ClearPhrase()
		{
			phraseType.c();
			phraseId.c();
			phraseLabel.c();
			phraseValue.c();
			return 0;
		}

		public string GetPhraseType()
		{
			return phraseType.T();
		}

		public string GetPhraseId()
		{
			return phraseId.T();
		}

		public string GetPhraseLabel()
		{
			return phraseLabel.T();
		}

		public string GetPhraseValue()
		{
			return phraseValue.T();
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
			return phraseId.c(value);
		}

		public int SetPhraseValue(string value)
		{
			return phraseValue.c(value);
		}
	}
}
