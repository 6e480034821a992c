/*
 * Story event asset holding a dialogue and an item id. It inherits the condition check and process
 * run from StoryEvent, and its flow rule is a fresh calendar branch rule on each read.
 */
using System;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [CreateAssetMenu(fileName = "New TakeItemEvent", menuName = "TrustYourDoctor/Story/Event/Take Item")]
    public class TakeItemEvent : StoryEvent
    {
        public DialogueEntryContainer dialogue;
        public int itemId;
        
        public override IFlowRule FlowRule => new CalendarBranchFlowRule();

        public override string GetResult(VisitorProcess argProcess)
        {
            throw new NotImplementedException();
        }
    }
}
