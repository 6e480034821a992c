/*
 * Resolves "{ Gender | A:x|B:y }" markers by keeping the option whose label matches the stored
 * gender's enum name.
 */
using System.Text.RegularExpressions;
using TrustYourDoctor.Core.PatientAcceptance;

namespace MiteZa.Core.Localization.Parsers
{
	public class GenderParser : IStringParser
	{
		private readonly Gender _gender;

		public GenderParser(Gender argGender)
		{
			this._gender = argGender;
		}

		public string Parse(string argSource)
		{
			var replaced = Regex.Replace(argSource, @"\{ Gender \| (.*?) \}", match =>
			{
				var regexExtractedText = match.Groups[1].Value;
				return ReplaceAlgorithm(regexExtractedText);
			});
			return replaced;
		}

		private string ReplaceAlgorithm(string argRegexExtractedText)
		{
			// For "A:x|B:y" and a gender named B, the loop returns "y". Labels compare
			// case-sensitively, surrounding spaces count, and a matching option with no colon
			// throws IndexOutOfRangeException.
			var switches = argRegexExtractedText.Split("|");
			foreach (var s in switches)
			{
				var split = s.Split(":");
				var gender = split[0];
				if (gender != _gender.ToString()) continue;
				return split[1];
			}

			// With no matching label, a red error message is left in the text.
			return "<color=red>Cannot replace</color>";
		}
	}
}
