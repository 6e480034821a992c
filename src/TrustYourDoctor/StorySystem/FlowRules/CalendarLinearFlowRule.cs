/*
 * Ignores the result string, runs the single calendar result's actions and returns 0;
 * ContentsEmpty reports whether that result is null or has no actions.
 */
using MiteZa.Extensions;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.FlowRules
{
    [System.Serializable]
    public class CalendarLinearFlowRule : IFlowRule, IValidatedFlowRule
    {
        [SerializeField] private CalendarEventResult nextResult;
        
        public int NextFlowNodeId(string argResult)
        {
            nextResult.ProcessResult();
            return 0;
        }

        public bool ContentsEmpty()
        {
            return  nextResult == null  || nextResult.resultActions.IsNullOrEmpty(); 
        }

        public bool IsFinalNode { get; }
    }
}
