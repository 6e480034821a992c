// Stand-in for the Unity engine's animation curves and colour gradients (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve = Array.Empty<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set { m_Curve = value == null ? Array.Empty<Keyframe>() : (Keyframe[])value.Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); }
        }

        /// <summary>
        /// Outside the keys this always holds the end key's value, like Unity's default clamp; the
        /// stub has no pre- or post-wrap mode, so a curve never loops or ping-pongs as Unity's can.
        /// </summary>
        public float Evaluate(float time)
        {
            var k = m_Curve;
            if (k == null || k.Length == 0) return 0f;
            if (k.Length == 1 || time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && time > k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            var s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            var c = Sample(m_ColorKeys, time, k => k.time, k => (Vector4)k.color);
            var a = Sample(m_AlphaKeys, time, k => k.time, k => new Vector4(k.alpha, 0, 0, 0));
            return new Color(c.x, c.y, c.z, a.x);
        }

        Vector4 Sample<T>(T[] keys, float t, Func<T, float> time, Func<T, Vector4> val)
        {
            if (keys == null || keys.Length == 0) return Vector4.one;
            if (t <= time(keys[0])) return val(keys[0]);
            for (int i = 0; i < keys.Length - 1; i++)
            {
                float t0 = time(keys[i]), t1 = time(keys[i + 1]);
                if (t <= t1)
                {
                    var f = t1 > t0 ? (t - t0) / (t1 - t0) : 1f;
                    return Vector4.Lerp(val(keys[i]), val(keys[i + 1]), f);
                }
            }
            return val(keys[keys.Length - 1]);
        }
    }
}
