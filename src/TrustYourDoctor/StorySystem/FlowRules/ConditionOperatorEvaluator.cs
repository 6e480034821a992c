/*
 * Flow rules map a string result to the next node ID and mark final nodes; nodes expose their
 * rule, and validated rules report empty contents.
 */
namespace TrustYourDoctor.StorySystem.FlowRules {
    public interface IFlowRule {
        public int NextFlowNodeId(string argResult);
        public bool IsFinalNode { get; }
    }

    public interface IFlowRuleNode {
        public IFlowRule FlowRule { get; }
    }

    public interface IValidatedFlowRule {
        bool ContentsEmpty();
    }
}
