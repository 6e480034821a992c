// Stand-in for the Unity Input System's UI input module (UnityEngine.InputSystem.UI), written for this project's scripts.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        [SerializeField] InputActionReference m_MoveAction;
        public InputActionReference move { get => m_MoveAction; set => m_MoveAction = value; }
        public override void Process() { }
    }
}
