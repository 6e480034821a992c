/*
 * Story flow asset that stores flow nodes in an id-keyed list and resolves the transitions between
 * them. TryGetNextFlowNode asks a node's flow rule for the next id for a given result string, then
 * looks that id up among the stored nodes.
 */
using System.Collections.Generic;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.StorySystem.FlowRules;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
    [CreateAssetMenu(fileName = "New Story Flow", menuName = "TrustYourDoctor/Story/Story Flow")]
    public class StoryFlow : ScriptableObject
    {
        [SerializeField] private IdEntityList<FlowNode> storyNodes = new IdEntityList<FlowNode>();
        [HideInInspector] public int defaultStoryNodeId;
        
        public IReadOnlyList<FlowNode> StoryNodes => storyNodes.sourceList;

        public T AddNewNode<T>() where T : FlowNode, new()
        {
            T node = new T();
            storyNodes.Add(node);
            
            return node;
        }

        public void RemoveNode(FlowNode argEventFlowNode) => storyNodes.Remove(argEventFlowNode);

        public bool TryGetNextFlowNode(FlowNode argCurrentNode, string argResult, out FlowNode outNode)
        {
            outNode = default;
            // A node without the flow rule interface ends the walk: the method returns false and
            // leaves outNode at its default.
            if (argCurrentNode is not IFlowRuleNode node) return false;

            int nodeId = node.FlowRule.NextFlowNodeId(argResult);
            outNode = storyNodes.GetById(nodeId);
            
            return true;
        }
    }
}
