// Stand-in for the Unity engine's math helpers and random numbers (UnityEngine.Mathf, UnityEngine.Random), written for this project's scripts.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Supplies float math helpers, mostly thin wrappers over System.MathF, a gradient-noise
    /// function, and a Random class whose single shared xorshift state is seeded from the tick
    /// count and can be reseeded, or saved and restored through state.
    /// </summary>
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Acos(float f) => MathF.Acos(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static int Abs(int v) => Math.Abs(v);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Log(float f, float p) => MathF.Log(f, p);
        public static float Floor(float f) => MathF.Floor(f);
        public static float Round(float f) => MathF.Round(f, MidpointRounding.ToEven);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f, MidpointRounding.ToEven);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
        public static float MoveTowards(float current, float target, float maxDelta) => Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static bool Approximately(float a, float b) => Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
        /// <summary>
        /// This noise field differs from Unity's, so the same coordinates give other values, and
        /// the result is clamped to 0 to 1 where Unity's may go slightly past; at whole-number
        /// coordinates the fractions are 0, n is 0 and the result is exactly 0.5.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Floor(x), yi = (int)Floor(y);
            float xf = x - xi, yf = y - yi;
            float u = Fade(xf), v = Fade(yf);
            float n00 = Grad(Hash(xi, yi), xf, yf), n10 = Grad(Hash(xi + 1, yi), xf - 1, yf);
            float n01 = Grad(Hash(xi, yi + 1), xf, yf - 1), n11 = Grad(Hash(xi + 1, yi + 1), xf - 1, yf - 1);
            var n = LerpUnclamped(LerpUnclamped(n00, n10, u), LerpUnclamped(n01, n11, u), v);
            return Clamp01(n * 0.5f + 0.5f);
        }
        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
        static int Hash(int x, int y) { unchecked { var h = (uint)(x * 374761393 + y * 668265263); h = (h ^ (h >> 13)) * 1274126177u; return (int)((h ^ (h >> 16)) & 7); } }
        static float Grad(int h, float x, float y) => h switch { 0 => x + y, 1 => -x + y, 2 => x - y, 3 => -x - y, 4 => x, 5 => -x, 6 => y, _ => -y };
    }

    public static class Random
    {
        [Serializable]
        public struct State { internal uint s0, s1, s2, s3; }

        static State s = Seed(Environment.TickCount);

        static State Seed(int seed)
        {
            var st = new State();
            unchecked
            {
                st.s0 = (uint)seed;
                st.s1 = st.s0 * 1812433253u + 1u;
                st.s2 = st.s1 * 1812433253u + 1u;
                st.s3 = st.s2 * 1812433253u + 1u;
            }
            return st;
        }
        static uint Next()
        {
            unchecked
            {
                var t = s.s0 ^ (s.s0 << 11);
                s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
                s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
                return s.s3;
            }
        }
        public static State state { get => s; set => s = value; }
        public static void InitState(int seed) => s = Seed(seed);
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive < minInclusive) return maxExclusive + (int)(Next() % (uint)(minInclusive - maxExclusive)) + 1;
            return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
        }
    }
}
