using UnityEngine;

namespace Evdevel.Extensions
{
    public static class NumericExtensions
    {
        /// <summary>
        /// Position of the value between min and max as 0..1, clamped at both ends. A zero-length
        /// range gives 1 once the value reaches max, otherwise 0.
        /// </summary>
        public static float Normalized(this float value, float min, float max)
        {
            if (Mathf.Approximately(max, min))
            {
                return value >= max ? 1f : 0f;
            }

            return Mathf.Clamp01((value - min) / (max - min));
        }

        public static float Normalized(this int value, int min, int max) => Normalized((float) value, min, max);

        /// <summary>
        /// Shortest distance between two positions on a ring of the given size, going either way.
        /// For example, 14 and 21 on a ring of 30 give 7, and 2 and 28 give 4.
        /// </summary>
        public static int CircleNumericDistance(int a, int b, int size)
        {
            int distance = Mathf.Abs(a - b) % size;
            return Mathf.Min(distance, size - distance);
        }
    }
}
