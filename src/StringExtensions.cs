/*
 * Formatting helpers that split camel-case text into capitalized words and turn seconds into an
 * hours:minutes:seconds string.
 */
using System;
using System.Text.RegularExpressions;

public static class StringExtensions
{
    public static string ConvertToTitleCase(this string argInput)
    {
        // Splits before a capital that follows a lowercase letter or digit, so "maxArgCount"
        // becomes "Max Arg Count"; an empty input throws IndexOutOfRangeException.
        string regextPattern = @"(?<=[a-z0-9])(?=[A-Z])";
        string[] splitWords = Regex.Split(argInput, regextPattern);
        for (var i = 0; i < splitWords.Length; i++) 
            splitWords[i] = System.Char.ToUpper(splitWords[i][0]) + splitWords[i].Substring(1);

        return string.Join(" ", splitWords);
    }

    public static string SecondsToHH_MM_SS(this float argSeconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(argSeconds);
        // TotalHours keeps hours past 24, so 90000 seconds gives 25:00:00.
        return $"{(int)time.TotalHours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";
    }
}
