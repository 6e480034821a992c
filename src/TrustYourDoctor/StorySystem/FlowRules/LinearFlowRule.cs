/*
 * Always follows its one transition, whatever the result string, and counts as final when that
 * transition has no next node.
 */
using UnityEngine;

namespace TrustYourDoctor.StorySystem.FlowRules
{
    [System.Serializable]
    public class LinearFlowRule : IFlowRule
    {
        [SerializeField] private FlowTransition nextTransition = new FlowTransition();
        
        public bool IsFinalNode => !nextTransition.HasNextNode;

        public int NextFlowNodeId(string argResult)
        {
            return nextTransition.nextNodeId;
        }
    }
}
