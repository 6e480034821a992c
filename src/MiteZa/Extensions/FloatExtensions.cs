/*
 * Float helpers: an inclusive range test, a rough ordering check for a list, mapping a value into
 * the 0..1 span of a range, and a capped step toward a target. Each method stands alone and keeps
 * no state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MiteZa.Extensions
{
    public static class FloatExtensions
    {
        public static bool InsideBounds(this float source, float min = 0, float max = 1) =>
            source >= min && source <= max;
        
        /// <summary>
        /// Compares each distinct value other than the first with the first item, since last is
        /// never reassigned, and returns (ascending, descending, neither). For [1, 3, 0, 5], 3 and
        /// 5 count up and 0 counts down, so ascending ends at 1 and is true. An empty list throws.
        /// </summary>
        public static (bool, bool, bool) SortOrder(this IList<float> source)
        {
            int ascending = 0, descending = 0;
            
            float last = source[0];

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

        /// <summary>
        /// 5 in [0, 10] gives 0.5. Values outside the range give results below 0 or above 1.
        /// </summary>
        public static float GetNormalizedValue(this float source, float min, float max) => (source - min) / (max - min);

        /// <summary>
        /// Steps toward target by at most maxDistance. 2 toward 10 with a step of 3 gives 5, and 2
        /// toward 4 gives 4.
        /// </summary>
        public static float MoveTowards(this float source, float target, float maxDistance)
        {
            var dirToTarget = target - source;
            var dirSign = Mathf.Sign(dirToTarget);
            if (dirToTarget * dirSign > maxDistance) dirToTarget = maxDistance * dirSign;

            return source + dirToTarget;
        }
    }
}
