/*
 * Story event asset for a visitor who only talks. It builds a dialogue-only visitor process,
 * advances the calendar linearly and always reports a positive result.
 */
using MiteZa.Core.Localization;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [CreateAssetMenu(fileName = "New JustDialogueEvent", menuName = "TrustYourDoctor/Story/Event/Just Dialogue")]
    public class JustDialogueEvent : StoryEvent, IDialogueEvent
    {
        [SerializeField] private DialogueEntryContainer dialogue;

        /// <summary>
        /// When this is false, continueRequest is ignored.
        /// </summary>
        [SerializeField] private bool requireContinue;
        [SerializeField] private LocalizedField continueRequest;

        public override IFlowRule FlowRule => new CalendarLinearFlowRule();

        /// <summary>
        /// The continue prompt is passed only when requireContinue is set; otherwise the process
        /// receives null. A new character model is built on every read.
        /// </summary>
        public override VisitorProcess VisitorProcess =>
            new JustDialogueVisitorProcess(new CharacterModel(character), this,
                requireContinue ? continueRequest : null);

        public override string GetResult(VisitorProcess argProcess) => "positive";

        public IDialogueProvider DialogueProvider => dialogue;
    }
}
