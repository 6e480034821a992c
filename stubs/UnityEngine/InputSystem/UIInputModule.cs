// Stand-in for the Unity Input System's UI input module (UnityEngine.InputSystem.UI), written for this project's scripts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        /// <summary>
        /// The move reference is stored but never read, and navigation always uses the built-in
        /// actions made in OnEnable, whereas the Input System's module acts on the actions it
        /// references.
        /// </summary>
        [SerializeField] InputActionReference m_MoveAction;
        public InputActionReference move { get => m_MoveAction; set => m_MoveAction = value; }

        PointerEventData m_Pointer;
        bool m_WasDown;

        // the engine's default UI actions (the scene's action references carry none in this stand-in): navigate by
        // d-pad, left stick, arrows and WASD; submit by Enter and pad South; cancel by Escape and pad East
        InputAction[] m_Navigate;
        InputAction m_Submit, m_Cancel;
        MoveDirection m_Move = MoveDirection.None;
        bool m_Submitted, m_Cancelled;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Navigate == null)
            {
                m_Navigate = new[] { ("left", "a"), ("up", "w"), ("right", "d"), ("down", "s") }.Select((d, i) =>
                {
                    var a = new InputAction("Navigate", InputActionType.Button, "<Gamepad>/dpad/" + d.Item1)
                        .AddBinding("<Gamepad>/leftStick/" + d.Item1).AddBinding("<Keyboard>/" + d.Item1 + "Arrow").AddBinding("<Keyboard>/" + d.Item2);
                    a.performed += _ => m_Move = (MoveDirection)i;
                    return a;
                }).ToArray();
                m_Submit = new InputAction("Submit", InputActionType.Button, "<Keyboard>/enter").AddBinding("<Gamepad>/buttonSouth");
                m_Submit.performed += _ => m_Submitted = true;
                m_Cancel = new InputAction("Cancel", InputActionType.Button, "<Keyboard>/escape").AddBinding("<Gamepad>/buttonEast");
                m_Cancel.performed += _ => m_Cancelled = true;
            }
            foreach (var a in m_Navigate.Append(m_Submit).Append(m_Cancel)) a.Enable();
        }

        protected override void OnDisable()
        {
            foreach (var a in m_Navigate.Append(m_Submit).Append(m_Cancel)) a.Disable();
            base.OnDisable();
        }

        // Move, then cancel, then submit, pressed since the last frame, to the selected object.
        void ProcessNavigation()
        {
            var (move, submit, cancel) = (m_Move, m_Submitted, m_Cancelled);
            (m_Move, m_Submitted, m_Cancelled) = (MoveDirection.None, false, false);
            var selected = eventSystem.currentSelectedGameObject;
            if (!eventSystem.sendNavigationEvents || selected == null) return;
            if (move != MoveDirection.None)
                ExecuteEvents.Execute<IMoveHandler>(selected, new AxisEventData(eventSystem) { moveDir = move }, (h, d) => h.OnMove((AxisEventData)d));
            var data = new BaseEventData(eventSystem);
            if (cancel) ExecuteEvents.Execute<ICancelHandler>(eventSystem.currentSelectedGameObject, data, (h, d) => h.OnCancel(d));
            if (submit && !data.used) ExecuteEvents.Execute<ISubmitHandler>(eventSystem.currentSelectedGameObject, data, (h, d) => h.OnSubmit(d));
        }

        // The selected object's navigation, then the mouse pointer: raycasts through every active raycaster, then enter/exit, down, up and click on release
        // over the pressed object.
        public override void Process()
        {
            ProcessNavigation();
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
