/*
 * Stores a next node id in which -1 means there is no next node; -1 is also the default.
 */
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
    [System.Serializable]
    public class FlowTransition : IGetId
    {
        public bool HasNextNode => nextNodeId != -1;
        [field: SerializeField] public int Id { get; set; } = 0;
        public int nextNodeId = -1;
    }
}
