/*
 * Asset listing the totem steps for warning, progress and regress, each with a level, a
 * polymorphic event sequence, and actions for step start and end.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/TotemSequence")]
    public class TotemSequence : ScriptableObject
    {
        public TotemStep[] totemWarningSteps;
        public TotemStep[] totemProgressSteps;
        public TotemStep[] totemRegressSteps;
    }

    [Serializable]
    public class TotemStep
    {
        [SerializeField]
        public string title;

        /// <summary>
        /// Stays -1 unless the asset sets a level.
        /// </summary>
        public int level = -1;

        /// <summary>
        /// SerializeReference lets a derived ProgrammableEventSequence subclass be stored and
        /// edited in the asset.
        /// </summary>
        [PolymorphEditor, SerializeReference]
        public StorySystem.Events.ProgrammableEventSequence stepSequence;

        public PolymorphList<StorySystem.Events.ProgrammableEventAction> stepStartActions = new();
        public PolymorphList<StorySystem.Events.ProgrammableEventAction> stepEndAction = new();
    }
}
