using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using MiteZa.Core.Localization.Parsers;

namespace MiteZa.Extensions
{
    public static class StringExtensions
    {
        private static readonly Regex FormatIndexRegex = new Regex(@"\{(\d+)(:[^{}]*)?\}");

        /// <summary>
        /// Counts runs of non-whitespace characters, so punctuation glued to a word does not count
        /// on its own. Null or blank text gives 0.
        /// </summary>
        public static int ApproxWordCount(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }

            return text.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        /// <summary>
        /// Replaces each "{i}" or "{i:format}" whose index is below MaxFormattingIndex with that
        /// argument. Other braces, and indexes at or past the count, are left as they are, so rich
        /// text and parser blocks survive.
        /// </summary>
        public static string FormatText(this string text, IStringFormatting formatting)
        {
            if (string.IsNullOrEmpty(text) || formatting == null)
            {
                return text;
            }

            return FormatIndexRegex.Replace(text, match =>
            {
                int index = int.Parse(match.Groups[1].Value);
                if (index >= formatting.MaxFormattingIndex)
                {
                    return match.Value;
                }

                return string.Format("{0" + match.Groups[2].Value + "}", formatting.GetFormat(index));
            });
        }

        /// <summary>
        /// Returns the same characters in a random order.
        /// </summary>
        public static string ShuffleWord(this string word)
        {
            var chars = word.ToCharArray();
            chars.ShuffleInPlace();
            return new string(chars);
        }

        /// <summary>
        /// Runs the parsers one after another, each on the output of the one before.
        /// </summary>
        public static string UseParser(this string text, IEnumerable<IStringParser> parsers)
        {
            if (parsers == null)
            {
                return text;
            }

            foreach (var parser in parsers)
            {
                text = parser.Parse(text);
            }

            return text;
        }

        /// <summary>
        /// The built text without leading and trailing whitespace, e.g. the last AppendLine's
        /// line break.
        /// </summary>
        public static string ToTrimmedString(this StringBuilder builder) => builder.ToString().Trim();

        /// <summary>
        /// Seconds since 1970-01-01 UTC, with the fraction.
        /// </summary>
        public static double ToUnixTimeStamp(this DateTime dateTime) =>
            (dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;

        /// <summary>
        /// Formats whole seconds as minutes and seconds, e.g. 75.6 gives "01:15". Minutes are not
        /// wrapped into hours, so 3700 gives "61:40".
        /// </summary>
        public static string SecondsTo_MM_SS(this float seconds)
        {
            int total = (int) seconds;
            return $"{total / 60:00}:{total % 60:00}";
        }
    }
}
