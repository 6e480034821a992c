/*
 * A flow node that runs its actions in list order when activated. It then returns a null
 * activation result, so FlowNode.StartProcess starts no visitor process for it. Its flow rule
 * defaults to a LinearFlowRule.
 */
using MiteZa.Core;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Nodes
{
    public class ActionFlowNode : FlowNode, IFlowRuleNode
    {
        public PolymorphList<GameActions.IAction> Actions = new PolymorphList<GameActions.IAction>();
        
        [field: GUIDisable, SerializeReference]
        public IFlowRule FlowRule { get; private set; } = new LinearFlowRule();

        public override void ActivateNode(out NodeActivationResult activationResult)
        {
            Debug.Log("Process actions");
            
            foreach (GameActions.IAction action in Actions)
            {
                action.Process();
            }
            
            activationResult = default;
        }
    }
}
