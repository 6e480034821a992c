/*
 * Replaces every "{ key | text }" marker in a string with whatever the supplied function returns
 * for the text between the bar and the closing brace.
 */
using System;
using System.Text.RegularExpressions;

namespace MiteZa.Core.Localization.Parsers
{
	public class FuncParser : IStringParser
	{
		private readonly string key;
		private readonly Func<string, string> replaceFunc;

		public FuncParser(string argKey, Func<string, string> argReplaceFunc)
		{
			key = argKey;
			replaceFunc = argReplaceFunc;
		}
		
		public string Parse(string argSource)
		{
			// The key goes into the regex as is, so its characters act as pattern syntax. The
			// spaces around the bar and braces must match exactly, and the lazy group ends at the
			// first " }".
			var pattern = @"\{ " + key + @" \| (.*?) \}";
			return Regex.Replace(argSource, pattern, match =>
			{
				var text = match.Groups[1].Value;
				return replaceFunc.Invoke(text);
			});
		}
	}
}
