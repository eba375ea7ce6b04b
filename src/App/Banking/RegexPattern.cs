/*
 * Wraps a pattern and option flags so that matching runs through Regex.Matches, with results
 * returned as a RegexMatchSet, which Replace then uses to substitute text.
 */
using System.Text.RegularExpressions;

namespace App.Banking {
	internal sealed class RegexPattern {
		public RegexPattern(string pattern) : this(pattern, 0) { }

		private RegexOptions options = RegexOptions.None;
		private string pattern = string.Empty;

		public RegexPattern(string pattern, int flags) {
			options = RegexOptions.None;
			if ((1 == (flags & 1))) {
options |= RegexOptions.Singleline;
}
else if ((2 == (flags & 2))) {
options |= RegexOptions.Multiline;
}
if ((4 == (flags & 4))) {
options |= RegexOptions.IgnoreCase;
}
options |= RegexOptions.CultureInvariant;
this.pattern = pattern;
		}

		public RegexMatchSet Match(string input) { return new RegexMatchSet(input, Regex.Matches(input, pattern, options)); }

        public static string Replace(string input, string pattern, string replacement) {
	RegexPattern regexPattern = new RegexPattern(pattern);
	RegexMatchSet matches = regexPattern.Match(input);
	// With no matches, the input string is returned unchanged.
	if (!matches.HasMatches()) {
return input;
}
return matches.ReplaceAll(replacement);
        }
	}
}
