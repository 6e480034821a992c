/*
 * Asset table giving, for each lighting type, the view prefab and the full burn duration that
 * candle views use as their maximum.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/LightingToolsData", fileName = "New Lighting Tool Database")]
    public class LightingToolStaticData : ScriptableObject
    {
        [System.Serializable]
        public class LightingToolData
        {
            public LightingType type;
            public LightingToolView prefab;
            public float duration;
        }

        public List<LightingToolData> LightingTooslData = new ();
    }
}
