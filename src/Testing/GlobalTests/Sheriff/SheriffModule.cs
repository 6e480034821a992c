/*
 * Tracks sheriff visits. Start loads the SheriffFlow asset from Resources and the saved visit
 * index. TryCallSheriff then advances through consecutive nodes whose conditions pass and flags
 * each one.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;

namespace Testing.GlobalTests.Sheriff
{
    public class SheriffModule : GameModule, ISheriffVisitModule
    {
        private SheriffFlow _sheriffFlow;
        private int index;

        public int SheriffVisitIndex => index;

        public override void Start()
        {
            _sheriffFlow = Resources.Load<SheriffFlow>("SheriffFlow");
            // Start must run before TryCallSheriff, since _sheriffFlow stays null until this load.
            index = SaveUtils.SaveData.GetModule<GlobalVariablesSaveModule>().sheriffComeIndex;
        }

        public bool TryCallSheriff(out FlowNode argFlowNode)
        {
            argFlowNode = null;
            var variableModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            // Each pass tests the node at index, which equals i after the first increment. The
            // loop stops at the first failing node. Example: with index at 2, passing nodes 2 and
            // 3 and a failing node 4, it adds sheriff_2 and sheriff_3, returns node 3 and leaves
            // index at 4.
            for (int i = index; i < _sheriffFlow.eventNodes.Count; i++)
            {
                if (!_sheriffFlow.eventNodes[index].CheckConditions())
                {
                    break;
                }

                index = i;

                argFlowNode = _sheriffFlow.eventNodes[index];
                
                variableModule.AddFlags($"sheriff_{index}");
                
                index++;
            }

            return argFlowNode != null;
        }
    }
}
