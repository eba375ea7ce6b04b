using System.Text.RegularExpressions;

namespace App.Banking {
	/* The matches of a pattern in a text. */
	internal sealed class RegexMatchSet {
		private string input;
		private MatchCollection matches;

		public RegexMatchSet(string input, MatchCollection matches) {
			this.input = input;
			this.matches = matches;
		}

		public bool HasMatches() { return matches.Count > 0; }

		/* The text with every match replaced; $n names a group. */
		public string ReplaceAll(string replacement) {
			System.Text.StringBuilder output = new System.Text.StringBuilder();
			int position = 0;
			foreach (Match match in matches) {
				output.Append(input, position, match.Index - position);
				output.Append(match.Result(replacement));
				position = match.Index + match.Length;
			}
			output.Append(input, position, input.Length - position);
			return output.ToString();
		}
	}
}
