/*
 * A snapshot of a lighting tool's type and remaining duration.
 */
using System;
using MiteZa.Core;
using TrustYourDoctor.Core.Lighting;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class LightingSaveDTO
    {
        public LightingType type;
        public float charge;

        public static LightingSaveDTO Serialize(LightingTool tool)
        {
            // A null tool, or a duration of zero or less, gives null, so the save holds no
            // lighting entry.
            if (tool == null || tool.Duration <= 0)
                return null;
            return new LightingSaveDTO { type = tool.Type, charge = tool.Duration };
        }
    }
}
