/*
 * One step of a programmable event. Its start actions run first, then its optional sequence is
 * awaited, then its end actions run.
 */
using System;
using TrustYourDoctor.Core.SanitySystem;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableStep
    {
        [UnityEngine.SerializeField] public string title;

        /// <summary>
        /// Chosen polymorphically in the inspector; the banned types attribute lists the totem step
        /// sequence type.
        /// </summary>
        [PolymorphEditor, UnityEngine.SerializeReference, BannedTypes(true, new[] { typeof(TotemStepSequence) })]
        public ProgrammableEventSequence stepSequence;

        [UnityEngine.Space] public PolymorphList<ProgrammableEventAction> stepStartActions = new();

        public PolymorphList<ProgrammableEventAction> stepEndActions = new();
    }
}
