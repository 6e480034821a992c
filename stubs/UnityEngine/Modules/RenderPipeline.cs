// Stand-in for the Unity engine's render pipeline types (UnityEngine.Rendering, UnityEngine.Rendering.Universal), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum StencilOp { Keep = 0, Zero = 1, Replace = 2, IncrementSaturate = 3, DecrementSaturate = 4, Invert = 5, IncrementWrap = 6, DecrementWrap = 7 }
    [Flags] public enum ColorWriteMask { Alpha = 1, Blue = 2, Green = 4, Red = 8, All = 15 }

    public class DebugManager
    {
        public static DebugManager instance { get; } = new DebugManager();
        public bool enableRuntimeUI { get; set; } = true;
    }

    [Serializable]
    public class VolumeParameter<T>
    {
        [SerializeField] protected T m_Value;
        public VolumeParameter(T value) { m_Value = value; }
        public virtual T value { get => m_Value; set => m_Value = value; }
        /// <summary>
        /// Only sets the value; the stub has no overrideState, which Unity's Override also switches
        /// on.
        /// </summary>
        public void Override(T x) => value = x;
    }

    [Serializable]
    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max) : base(value) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components) if (c is T t) { component = t; return true; }
            component = null; return false;
        }
    }

    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
        VolumeProfile instanced;
        /// <summary>
        /// Created empty on first read, not copied from a shared profile as Unity's getter does.
        /// </summary>
        public VolumeProfile profile { get { if (instanced == null) instanced = ScriptableObject.CreateInstance<VolumeProfile>(); return instanced; } set => instanced = value; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public ClampedFloatParameter hueShift = new ClampedFloatParameter(0f, -180f, 180f);
    }
}
