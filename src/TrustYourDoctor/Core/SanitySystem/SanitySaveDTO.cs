/*
 * Serializable save record for sanity state.
 */
using System.Collections.Generic;
using System;

namespace TrustYourDoctor.Core.SanitySystem
{
    [Serializable]
    public class SanitySaveDTO
    {
        /// <summary>
        /// Starting sanity when no saved value has replaced it.
        /// </summary>
        public float sanityValue = 50f;
        
        public List<string> discoveredAnomalies = new();

        public string[] activeTotems;
    }
}
