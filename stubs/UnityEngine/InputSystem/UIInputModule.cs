// Stand-in for the Unity Input System's UI input module (UnityEngine.InputSystem.UI), written for this project's scripts.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        [SerializeField] InputActionReference m_MoveAction;
        public InputActionReference move { get => m_MoveAction; set => m_MoveAction = value; }

        PointerEventData m_Pointer;
        bool m_WasDown;

        // The mouse pointer: raycasts through every active raycaster, then enter/exit, down, up and click on release
        // over the pressed object.
        public override void Process()
        {
            var mouse = Mouse.current;
            if (mouse == null) return;
            var p = m_Pointer ??= new PointerEventData(eventSystem);
            var pos = mouse.position.ReadValue();
            p.delta = pos - p.position;
            p.position = pos;
            var hits = new List<RaycastResult>();
            foreach (var r in Object.FindObjectsOfType<BaseRaycaster>()) if (r.IsActive()) r.Raycast(p, hits);
            hits.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
            p.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default;
            var target = p.pointerCurrentRaycast.gameObject;
            HandlePointerExitAndEnter(p, target);
            bool down = mouse.leftButton.ReadValue() >= ButtonControl.PressPoint;
            if (down && !m_WasDown)
            {
                p.pressPosition = pos;
                p.pointerPressRaycast = p.pointerCurrentRaycast;
                p.rawPointerPress = target;
                p.pointerPress = Handler<IPointerDownHandler>(target) ?? Handler<IPointerClickHandler>(target);
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerDownHandler);
            }
            else if (!down && m_WasDown)
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                var click = Handler<IPointerClickHandler>(target);
                if (click != null && (click == p.pointerPress || click == Handler<IPointerClickHandler>(p.rawPointerPress)))
                    ExecuteEvents.Execute(click, p, ExecuteEvents.pointerClickHandler);
                p.pointerPress = p.rawPointerPress = null;
            }
            m_WasDown = down;
        }

        static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.GetComponent<T>() != null) return t.gameObject;
            return null;
        }
    }
}
