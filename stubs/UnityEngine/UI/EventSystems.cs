// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Event interfaces, event data and dispatch for pointer, selection and navigation events.
    /// EventSystem.Update picks an input module, ExecuteEvents delivers a callback to every enabled
    /// handler component on one GameObject, and EventTrigger routes those callbacks to its
    /// serialized entries. Unlike Unity, this stub has no drag threshold, and its one concrete
    /// input module reads no input.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public enum MoveDirection { Left, Up, Right, Down, None }

    /// <summary>
    /// Unlike Unity's class, this one has no Use() or Reset(), so none of these types sets m_Used
    /// and used stays false unless a subclass writes the field.
    /// </summary>
    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public struct RaycastResult
    {
        private GameObject m_GameObject;
        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public BaseRaycaster module;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();
        public static EventSystem current
        {
            get { m_EventSystems.RemoveAll(e => e == null); return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
        }

        public bool sendNavigationEvents = true;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private BaseInputModule m_CurrentInputModule;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // Unity logs an error when a selection change arrives while another one is in
            // progress, but this stub returns silently; it also returns when the object is already
            // selected, as Unity does.
            if (m_SelectionGuard || selected == m_CurrentSelected) return;
            m_SelectionGuard = true;
            try
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!m_EventSystems.Contains(this)) m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null) { m_CurrentInputModule.DeactivateModule(); m_CurrentInputModule = null; }
            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this) return;
            var modules = new List<BaseInputModule>();
            foreach (var module in GetComponents<BaseInputModule>())
                if (module.IsActive()) { modules.Add(module); module.UpdateModule(); }
            var next = modules.Find(m => m.IsModuleSupported() && m.ShouldActivateModule());
            if (next == null && m_CurrentInputModule == null) next = modules.Find(m => m.IsModuleSupported());
            if (next != null && next != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null) m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = next;
                next.ActivateModule();
            }
            if (m_CurrentInputModule != null) m_CurrentInputModule.Process();
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (data is T t) return t;
            throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");
        }

        private static List<T> GetEventList<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(handler);
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = GetEventList<T>(target);
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            // Unity returns true whenever at least one handler was found, but this stub also
            // returns false when eventData is null or has been marked used.
            return handlers.Count > 0 && eventData != null && !eventData.used;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        private EventSystem m_EventSystem;
        protected EventSystem eventSystem => m_EventSystem != null ? m_EventSystem : (m_EventSystem = GetComponent<EventSystem>());
        public abstract void Process();
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() => true;
        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (currentPointerData.pointerEnter == newEnterTarget) return;
            for (var t = currentPointerData.pointerEnter != null ? currentPointerData.pointerEnter.transform : null; t != null; t = t.parent)
            {
                if (newEnterTarget != null && newEnterTarget.transform.IsChildOf(t)) break;
                ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
                currentPointerData.hovered.Remove(t.gameObject);
            }
            var oldEnter = currentPointerData.pointerEnter;
            currentPointerData.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget != null ? newEnterTarget.transform : null; t != null; t = t.parent)
            {
                if (oldEnter != null && oldEnter.transform.IsChildOf(t)) break;
                ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
                currentPointerData.hovered.Add(t.gameObject);
            }
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        protected virtual void ProcessMove(PointerEventData pointerEvent)
        {
            HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
        }

        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            // Unity waits until the pointer has moved past the event system's drag threshold
            // before sending begin-drag, but here any nonzero delta starts the drag at once.
            if (pointerEvent.pointerDrag == null || !pointerEvent.IsPointerMoving()) return;
            if (!pointerEvent.dragging)
            {
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                pointerEvent.dragging = true;
            }
            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        /// <summary>
        /// This is empty in the stub, whereas Unity's StandaloneInputModule reads mouse, touch and
        /// keyboard input here and sends pointer, navigation, submit and cancel events. With this
        /// module, handlers get events only through direct ExecuteEvents calls.
        /// </summary>
        public override void Process() { }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    /// <summary>
    /// Unlike Unity's EventTrigger, this one does not implement the update-selected,
    /// initialize-potential-drag, submit or cancel handlers, so entries with those event IDs are
    /// never invoked.
    /// </summary>
    public class EventTrigger : MonoBehaviour,
        IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler,
        ISelectHandler, IDeselectHandler, IMoveHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;
        public List<Entry> triggers { get => m_Delegates ??= new List<Entry>(); set => m_Delegates = value; }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id) entry.callback?.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
        public virtual void OnDrop(PointerEventData eventData) => Execute(EventTriggerType.Drop, eventData);
        public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Execute(EventTriggerType.Deselect, eventData);
        public virtual void OnMove(AxisEventData eventData) => Execute(EventTriggerType.Move, eventData);
    }
}
