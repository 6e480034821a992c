using MiteZa.Core;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    /// <summary>
    /// Base sequence for <see cref="TotemSequence"/> steps handling totem attach and spawning
    /// </summary>
    public abstract class TotemStepSequence : ProgrammableEventSequence
    {
        [SerializeField] private CreatureInfo creatureInfo;

        /// <summary>
        /// Looked up on each access from the controller singleton by the configured creature info.
        /// </summary>
        protected Totem Totem => TotemsController.Instance.GetTotem(creatureInfo);
    }
}
