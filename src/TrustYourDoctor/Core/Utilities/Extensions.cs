/*
 * String helper that joins a list with a separator placed only between items.
 */
using System.Collections.Generic;
using System.Text;

namespace TrustYourDoctor.Core.Utilities
{
    public static class Extensions
    {
        public static string BuildSeparatedString(this IReadOnlyList<string> list, string separator)
        {
            var builder = new StringBuilder();
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                builder.Append(list[i]);
                // No separator follows the last item: ["a","b","c"] with ", " gives "a, b, c", and
                // an empty list gives an empty string.
                if (i != count - 1)
                {
                    builder.Append(separator);
                }
            }
            return builder.ToString();
        }
    }
}
