/*
 * Plays dialogue from a fixed StaticTextContainer as a story event. The container is the dialogue
 * provider, a dialogue-only visitor process is built for the event's character, and the result is
 * always "positive".
 */
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.StorySystem.FlowRules;
using MiteZa.Core.Localization;
using UnityEngine;
using TrustYourDoctor.Character;
using TMPro;

namespace TrustYourDoctor.StorySystem.Events
{
    [CreateAssetMenu(fileName = "New JustDialogueEvent", menuName = "TrustYourDoctor/Story/Event/Non-translated Dialogue")]
    public class StaticDialogueEvent : StoryEvent, IDialogueEvent
    {
        [SerializeField]
        public StaticTextContainer textContainer;

        [SerializeField]
        private bool requireContinue;

        [SerializeField]
        private LocalizedField continueRequest;

        public override IFlowRule FlowRule => new CalendarLinearFlowRule();

        /// <summary>
        /// Each read builds a new character model and process. The continue prompt is passed only
        /// when requireContinue is set; otherwise the process gets null.
        /// </summary>
        public override VisitorProcess VisitorProcess => new JustDialogueVisitorProcess(new CharacterModel(character), this, requireContinue ?  continueRequest : null);

        public IDialogueProvider DialogueProvider => textContainer;

        public override string GetResult(VisitorProcess argProcess)
        {
            return "positive";
        }
    }
}
