/*
 * Chooses between two transitions by a result string. "positive" gives the positive transition's
 * next node id and "negative" gives the negative one's. Any other string throws ArgumentException.
 */
using UnityEngine;

namespace TrustYourDoctor.StorySystem.FlowRules
{
    [System.Serializable]
    public class BranchFlowRule : IFlowRule
    {
        [SerializeField] private FlowTransition positiveTransition = new FlowTransition();
        [SerializeField] private FlowTransition negativeTransition = new FlowTransition();
        
        /// <summary>
        /// Counts as final only when neither transition has a next node set.
        /// </summary>
        public bool IsFinalNode => !positiveTransition.HasNextNode && !negativeTransition.HasNextNode;

        public int NextFlowNodeId(string argResult)
        {
            UnityEngine.Debug.Log(argResult);
            
            return argResult switch
            {
                "positive" => positiveTransition.nextNodeId,
                "negative" => negativeTransition.nextNodeId,
                _ => throw new System.ArgumentException()
            };
        }
    }
}
