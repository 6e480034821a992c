/*
 * Wraps a story event as a flow node. Activation hands over the event's visitor process, and the
 * end result and conditions both come from the event. SetNodeEvent copies the event's flow rule
 * onto the node.
 */
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.StorySystem.FlowRules;
using System.Linq;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Nodes
{
	[System.Serializable]
	public class EventFlowNode : FlowNode, IFlowRuleNode
	{
		public StoryEvent storyEvent;

		[field: GUIDisable, SerializeReference]
		public IFlowRule FlowRule { get; set; }

		public override void ActivateNode(out NodeActivationResult activationResult)
		{
			activationResult = new NodeActivationResult(storyEvent.VisitorProcess);
		}

		public void SetNodeEvent(StoryEvent argStoryEvent)
		{
			storyEvent = argStoryEvent;
			FlowRule = argStoryEvent.FlowRule;
		}

		public override string CheckEndResult(VisitorProcess argProcess)
		{
			return storyEvent.GetResult(argProcess);
		}

		public override bool CheckConditions()
		{
			// All returns true for an empty condition list, so an event without conditions always
			// qualifies.
			return storyEvent.conditions.All(x => x.Evaluate());
		}
	}
}
