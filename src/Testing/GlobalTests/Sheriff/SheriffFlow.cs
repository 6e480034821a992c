/*
 * Asset created from the editor that holds the ordered flow nodes SheriffModule steps through by
 * index.
 */
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;

namespace Testing.GlobalTests.Sheriff
{
    [CreateAssetMenu(fileName = "New SheriffFlow", menuName = "TrustYourDoctor/Story/Sheriff Flow")]
    public class SheriffFlow : ScriptableObject
    {
        public PolymorphList<FlowNode> eventNodes = new PolymorphList<FlowNode>();
    }
}
