// Stand-in for the Unity engine's visual effect graph component (UnityEngine.VFX), written for this project's scripts: nothing is simulated; output events arrive only when code sends them.
using System;

namespace UnityEngine.VFX
{
    public struct VFXOutputEventArgs
    {
        public VFXOutputEventArgs(int nameId) { this.nameId = nameId; }
        public int nameId { get; }
    }

    public class VisualEffect : Behaviour
    {
        public event Action<VFXOutputEventArgs> outputEventReceived;
    }
}
