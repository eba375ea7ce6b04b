using System.Text;

namespace App.Banking {
	/* The mutable text every engine keeps its fields in. Bytes map to chars one to one
	   (ISO-8859-1), so raw data such as an image survives a round trip. */
	internal sealed class TextBuffer {
		internal static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
		private StringBuilder text = new StringBuilder();

		public TextBuffer() { }
		public TextBuffer(string value) { SetText(value); }

		/* The text. */
		public string GetText() { return text.ToString(); }
		public override string ToString() { return GetText(); }

		/* Clear, or replace the text. */
		public int Clear() { return SetText(null); }
		public int SetText(string value) {
			text.Length = 0;
			if (value != null) text.Append(value);
			return text.Length;
		}

		/* Replace the text with bytes, one char a byte. */
		public int SetBytes(byte[] data) { return SetText(data == null ? null : Latin1.GetString(data)); }

		/* The length. */
		public int GetLength() { return text.Length; }

		/* Append text, a number or a char. */
		public int Append(string value) {
			if (value != null) text.Append(value);
			return text.Length;
		}
		public int AppendInt(long value) { return Append(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public int AppendChar(char value) { text.Append(value); return text.Length; }

		/* Append a line to a list of lines. */
		public int AppendLine(TextBuffer line) {
			if (text.Length > 0) text.Append("\r\n");
			return Append(line.GetText());
		}

		/* The char at an index. */
		public char CharAt(int index) { return text[index]; }

		/* The leading integer, with its sign; 0 when there is none. */
		public int ToInt() {
			string value = GetText().Trim();
			int index = 0, result = 0;
			bool negative = false;
			if (index < value.Length && (value[index] == '-' || value[index] == '+')) negative = value[index++] == '-';
			while (index < value.Length && char.IsDigit(value[index])) result = result * 10 + (value[index++] - '0');
			return negative ? -result : result;
		}

		/* Starts with, ends with, and index of a text. */
		public bool StartsWith(string prefix) { return GetText().StartsWith(prefix, System.StringComparison.Ordinal); }
		public bool EndsWith(string suffix) { return GetText().EndsWith(suffix, System.StringComparison.Ordinal); }
		public int IndexOf(string value) { return GetText().IndexOf(value, System.StringComparison.Ordinal); }

		/* Equality: exact, or ignoring case. */
		public bool EqualsExact(string value) { return string.Equals(GetText(), value, System.StringComparison.Ordinal); }
		public bool EqualsIgnoreCase(string value) { return string.Equals(GetText(), value, System.StringComparison.OrdinalIgnoreCase); }

		/* Drop the first count chars. */
		public void DropStart(int count) { text.Remove(0, System.Math.Min(System.Math.Max(count, 0), text.Length)); }

		/* The text from an index on. */
		public string Substring(int start) { return start >= text.Length ? "" : GetText().Substring(start); }

		/* The text as bytes, one byte a char. */
		public byte[] GetBytes() { return Latin1.GetBytes(GetText()); }
	}
}
