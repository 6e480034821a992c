/*
 * Integer helpers: a list of 0..n-1, stepping a value until a condition fails, and the ordering
 * check that FloatExtensions.SortOrder does for floats.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiteZa.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// 3 gives [0, 1, 2]; zero or a negative number gives an empty list.
        /// </summary>
        public static List<int> Range(this int integer) => integer <= 0 ? new() : Enumerable.Range(0, integer).ToList();

        /// <summary>
        /// Adds amount until condition is false. 0 with n &lt; 10 and an amount of 3 gives 12.
        /// </summary>
        public static int AddWhile(this int n, System.Func<int, bool> condition, int amount = 1)
        {
            while (condition(n))
            {
                n += amount;
            }

            return n;
        }
        
        /// <summary>
        /// Same rule as the float version: each distinct value other than the first is compared
        /// with the first item. An empty list throws.
        /// </summary>
        public static (bool, bool, bool) SortOrder(this IList<int> source)
        {
            int ascending = 0, descending = 0;
            
            int last = source[0];

            source.Except(new []{last}).ToList().ForEach(item =>
            {
                if (item > last)
                {
                    ascending++;
                    descending--;
                }
                else if (item < last)
                {
                    ascending--;
                    descending++;
                }
            });
            
            var isAscending = ascending > 0;
            var isDescending = descending > 0;
            return (isAscending, isDescending, !(isAscending || isDescending));
        }
    }
}
