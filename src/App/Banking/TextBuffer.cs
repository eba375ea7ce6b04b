using System.Text;

namespace App.Banking {
	/* The mutable text every engine keeps its fields in. Bytes map to chars one to one
	   (ISO-8859-1), so raw data such as an image survives a round trip. */
	internal sealed class TextBuffer {
		internal static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
		private StringBuilder text = new StringBuilder();

		public TextBuffer() { }
		public TextBuffer(string value) { c(value); }

		/* The text. */
		public string T() { return text.ToString(); }
		public string GetText() { return T(); }
		public override string ToString() { return T(); }

		/* Clear, or replace the text. */
		public int c() { return c((string)null); }
		public int c(string value) {
			text.Length = 0;
			if (value != null) text.Append(value);
			return text.Length;
		}
		public int Set(string value) { return c(value); }
		public int SetText(string value) { return c(value); }

		/* Replace the text with bytes, one char a byte. */
		public int a(byte[] data) { return c(data == null ? null : Latin1.GetString(data)); }

		/* The length. */
		public int S() { return text.Length; }
		public int GetLength() { return S(); }

		/* Append text, a number or a char. */
		public int u(string value) {
			if (value != null) text.Append(value);
			return text.Length;
		}
		public int Append(string value) { return u(value); }
		public int r(long value) { return u(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public int AppendInt(long value) { return r(value); }
		public int AppendNumber(long value) { return r(value); }
		public int n(char value) { text.Append(value); return text.Length; }

		/* Append a line to a list of lines. */
		public int Y(TextBuffer line) {
			if (text.Length > 0) text.Append("\r\n");
			return u(line.T());
		}

		/* The char at an index. */
		public char X(int index) { return text[index]; }

		/* The leading integer, with its sign; 0 when there is none. */
		public int O() {
			string value = T().Trim();
			int index = 0, result = 0;
			bool negative = false;
			if (index < value.Length && (value[index] == '-' || value[index] == '+')) negative = value[index++] == '-';
			while (index < value.Length && char.IsDigit(value[index])) result = result * 10 + (value[index++] - '0');
			return negative ? -result : result;
		}

		/* Starts with, ends with, and index of a text. */
		public bool d(string prefix) { return T().StartsWith(prefix, System.StringComparison.Ordinal); }
		public bool StartsWith(string prefix) { return d(prefix); }
		public bool IsVersion(string prefix) { return d(prefix); }
		public bool g(string suffix) { return T().EndsWith(suffix, System.StringComparison.Ordinal); }
		public int Q(string value) { return T().IndexOf(value, System.StringComparison.Ordinal); }

		/* Equality: W exact, p ignoring case. */
		public bool W(string value) { return string.Equals(T(), value, System.StringComparison.Ordinal); }
		public bool p(string value) { return string.Equals(T(), value, System.StringComparison.OrdinalIgnoreCase); }
		public bool EqualsIgnoreCase(string value) { return p(value); }
		public bool EqualsText(string value) { return p(value); }
		public bool IsEqual(string value) { return p(value); }
		public bool MatchesText(string value) { return p(value); }

		/* Drop the first count chars. */
		public void i(int count) { text.Remove(0, System.Math.Min(System.Math.Max(count, 0), text.Length)); }

		/* The text from an index on. */
		public string f(int start) { return start >= text.Length ? "" : T().Substring(start); }

		/* The text as bytes, one byte a char. */
		public byte[] f() { return Latin1.GetBytes(T()); }
	}
}
