using System.Linq;
using UnityEngine;

namespace MiteZa.Extensions
{
    public static class MathExtensions
    {
        /// <summary>
        /// A random value within ±spread of the value, relative to it: 10 with 0.2 gives 8..12.
        /// </summary>
        public static float RandomAround(this float value, float spread = 0.2f)
        {
            return value * Random.Range(1f - spread, 1f + spread);
        }

        /// <summary>
        /// True with the given probability, 0..1; 0 never and 1 always.
        /// </summary>
        public static bool RandomChance(float chance)
        {
            return Random.Range(0f, 1f) < chance;
        }

        /// <summary>
        /// Maps the value linearly from one range onto another without clamping, e.g. 0.5 from
        /// 0..1 onto 10..20 gives 15.
        /// </summary>
        public static float Remap(this float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
        }

        /// <summary>
        /// Wraps the value into min..max-1, in both directions. For example, 32 in 0..30 gives 2
        /// and -1 gives 29.
        /// </summary>
        public static int Loop(this int value, int min, int max)
        {
            int length = max - min;
            return min + ((value - min) % length + length) % length;
        }

        /// <summary>
        /// The indices 0..count-1 in a random order, each once.
        /// </summary>
        public static int[] RandomIndices(this int count)
        {
            var indices = Enumerable.Range(0, Mathf.Max(0, count)).ToArray();
            indices.ShuffleInPlace();
            return indices;
        }
    }
}
