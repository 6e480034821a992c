/*
 * Replaces each "number { forms }" marker in a string with the number followed by its singular or
 * plural form.
 */
using MiteZa.Core.Localization.Parsers;
using System.Text.RegularExpressions;

public class SingularOrPluralParser : IStringParser
{
    public string Parse(string argSource)
    {
        // Needs single spaces around the braces: "3 { apple|apples }" becomes "3 apples", "1 {
        // apple|apples }" becomes "1 apple", and 0 also takes the first form.
        string pattern = @"(\d+) \{ (.*?) \}";

        string irregularResult = Regex.Replace(argSource, pattern, match =>
        {
            // A digit run too large for an int throws OverflowException.
            int number = int.Parse(match.Groups[1].Value);
            string text = match.Groups[2].Value;

            return ReplaceAlgorithm(number, text);
        });

        return irregularResult;
    }

    private string ReplaceAlgorithm(int argNumber, string argRegexExtractedText)
    {
        string[] splitText = argRegexExtractedText.Split("|");
        if (splitText.Length == 0)
        {
            return "<color=red>Cannot replace</color>";
        }
        else if (splitText.Length == 1)
        {
            return $"{argNumber} {splitText[0]}";
        }
        else
        {
            if (argNumber <= 1)
                return $"{argNumber} {splitText[0]}";
            else
                return $"{argNumber} {splitText[1]}";
        }
    }
}
