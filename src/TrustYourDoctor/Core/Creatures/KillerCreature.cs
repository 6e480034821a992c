using System;
using UnityEngine;

using TrustYourDoctor.CreaturesSystem;

namespace TrustYourDoctor.Core.Creatures
{
    /// <summary>
    /// The killer value and its change event live in subclasses, which raise it through
    /// InvokeOnValueChanged.
    /// </summary>
    public abstract class KillerCreature : Creature
    {
        public abstract bool DemandsSacrifice { get; }

        /// <summary>
        /// Fires when the killer value changes
        /// </summary>
        public event Action<float> OnValueChanged;

        
        /// <summary>
        /// Upper limit of the killer value, clamped to [0;1]
        /// </summary>
        public float MaxValue
        {
            get { return _clampMax; }
            // Values outside [0;1] are clamped, so 1.5 becomes 1 and -0.2 becomes 0.
            set { _clampMax = Mathf.Clamp01(value); }
        }
        private float _clampMax = 1f;
        
        /// <summary>
        /// Time dilation for a killer
        /// </summary>
        public static float killerTimeScale = 1f;
        
        protected void InvokeOnValueChanged(float argKillerValue)
        {
            OnValueChanged?.Invoke(argKillerValue);
        }

    }

}
