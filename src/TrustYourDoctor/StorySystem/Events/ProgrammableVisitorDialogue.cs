/*
 * Three dialogue sequence variants that differ only in the kind of container they hand to
 * DialogueSequences as the dialogue provider.
 */
using System;
using TrustYourDoctor.Core.Dialogues;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableVisitorDialogue : DialogueSequences
    {
        /// <summary>
        /// A DialogueEntryContainer serves directly as the provider.
        /// </summary>
        [SerializeField] private DialogueEntryContainer dialogueEntryContainer;

        protected override IDialogueProvider GetDialogueProvider() => dialogueEntryContainer;
    }

    [Serializable]
    public class ProgrammableStaticDialogue : DialogueSequences
    {
        /// <summary>
        /// A StaticTextContainer serves as the provider for fixed text.
        /// </summary>
        [SerializeField] private StaticTextContainer textContainer;
        protected override IDialogueProvider GetDialogueProvider() => textContainer;
    }

    [Serializable]
    public class ProgrammableMultiViewportDialogue : DialogueSequences
    {
        /// <summary>
        /// A MultiViewportEntryContainer serves as the provider for dialogue spread over several
        /// viewports.
        /// </summary>
        [SerializeField] private MultiViewportEntryContainer dialogueEntryContainer;

        protected override IDialogueProvider GetDialogueProvider() => dialogueEntryContainer;
    }
}
