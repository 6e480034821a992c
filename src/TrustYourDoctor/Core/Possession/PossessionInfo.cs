/*
 * Possession glitch settings asset: a material whose noise and color are driven during
 * transitions, plus separate curve, total-time and step-count settings for glitching in and out.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace TrustYourDoctor.Core.Possession
{
    [CreateAssetMenu(fileName = "New PossessionInfo", menuName = "TrustYourDoctor/Sanity/Possession Info")]
    public class PossessionInfo : ScriptableObject
    {

        [Serializable]
        public class GlitchInfo
        {
            public AnimationCurve glitchCurve;
            public float glitchTime;
            public int glitchCount;

        }
        
        public Material glitchMaterial;
        public GlitchInfo glitchInInfo;
        public GlitchInfo glitchOutInfo;
    }
}
