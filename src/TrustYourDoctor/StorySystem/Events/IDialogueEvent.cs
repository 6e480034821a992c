/*
 * An event that exposes an IDialogueProvider for its dialogue.
 */
using UnityEngine;
using TrustYourDoctor.Core.Dialogues;

namespace TrustYourDoctor.StorySystem.Events {
    public interface IDialogueEvent {
        public IDialogueProvider DialogueProvider { get; }
    }
}
