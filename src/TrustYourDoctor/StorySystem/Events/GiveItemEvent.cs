/*
 * Story event asset for a visitor who brings a dialogue and is judged on whether they hold a given
 * item. The result string picks the branch taken under the calendar branch flow rule.
 */
using System;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [CreateAssetMenu(fileName = "New GiveItemEvent", menuName = "TrustYourDoctor/Story/Event/Give Item")]
    public class GiveItemEvent : StoryEvent, IDialogueEvent
    {
        [SerializeField] private DialogueEntryContainer dialogue;
        public int itemId;

        /// <summary>
        /// A new flow rule object is created on every read.
        /// </summary>
        public override IFlowRule FlowRule => new CalendarBranchFlowRule();

        /// <summary>
        /// Every read builds a fresh character model and a new give-item process from the assigned
        /// character.
        /// </summary>
        public override VisitorProcess VisitorProcess =>
            new GiveItemVisitorProcess(new CharacterModel(character), this);

        public IDialogueProvider DialogueProvider => dialogue;

        /// <summary>
        /// Returns "negative" when the visitor does not hold itemId and "positive" when it does.
        /// Any process other than a give-item process throws.
        /// </summary>
        public override string GetResult(VisitorProcess argProcess)
        {
            if (argProcess is not GiveItemVisitorProcess)
                throw new Exception("Something went wrong!");

            if (!((CharacterModel)argProcess.Visitor).HasItem(itemId))
                return "negative";

            return "positive";
        }
    }
}
