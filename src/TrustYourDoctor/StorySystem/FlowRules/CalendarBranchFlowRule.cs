/*
 * Does not point to a next node. Instead it runs the positive or the negative calendar result's
 * actions according to the result string and returns 0 in both cases; any other string throws
 * ArgumentException.
 */
using MiteZa.Extensions;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.FlowRules
{
    [System.Serializable]
    public class CalendarBranchFlowRule : IFlowRule, IValidatedFlowRule
    {
        [SerializeField] private CalendarEventResult positiveResult;
        [SerializeField] private CalendarEventResult negativeResult;

        public int NextFlowNodeId(string argResult)
        {
            switch (argResult)
            {
                case "positive":
                    positiveResult.ProcessResult();
                    break;
                case "negative":
                    negativeResult.ProcessResult();
                    break;
                default:
                    throw new System.ArgumentException();
            }
            
            return 0;
        }

        /// <summary>
        /// True only when both sides are null or hold no actions; a single populated side makes the
        /// rule non-empty.
        /// </summary>
        public bool ContentsEmpty()
        {
            return (positiveResult == null || positiveResult.resultActions.IsNullOrEmpty()) && 
                   (negativeResult == null  || negativeResult.resultActions.IsNullOrEmpty()); 
        }

        /// <summary>
        /// Has no setter or initializer, so it reads false.
        /// </summary>
        public bool IsFinalNode { get; }
    }
}
