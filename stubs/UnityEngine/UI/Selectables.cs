// Stand-in for the Unity engine's UI controls (UnityEngine.UI: Selectable, Button, Toggle, Slider, ScrollRect…), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// UI controls that hold value, selection and navigation state and raise change events. Unlike
    /// Unity's, they apply no color, sprite or animation transitions and draw nothing.
    /// </summary>
    [Serializable]
    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private bool m_Interactable = true;

        protected bool isPointerInside { get; set; }
        protected bool isPointerDown { get; set; }
        protected bool hasSelection { get; set; }

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        protected override void OnEnable() { base.OnEnable(); if (!s_Selectables.Contains(this)) s_Selectables.Add(this); }
        protected override void OnDisable() { s_Selectables.Remove(this); isPointerDown = isPointerInside = hasSelection = false; base.OnDisable(); }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable) return false;
            return true;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null) return;
            es.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 pos = transform.position;
            float maxScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (var sel in s_Selectables)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 vec = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, vec);
                if (dot <= 0f) continue;
                float score = dot / vec.sqrMagnitude;
                if (score > maxScore) { maxScore = score; best = sel; }
            }
            return best;
        }

        private Selectable Find(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            if ((m_Navigation.mode & axis) != 0) return FindSelectable(transform.rotation * dir);
            return null;
        }

        public virtual Selectable FindSelectableOnLeft() => Find(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);
        public virtual Selectable FindSelectableOnRight() => Find(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);
        public virtual Selectable FindSelectableOnUp() => Find(m_Navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);
        public virtual Selectable FindSelectableOnDown() => Find(m_Navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);

        private void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;
        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;
        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;
        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    /// <summary>
    /// Unlike Unity's Toggle, this one has no toggle group and does not handle submit, so only a
    /// left click or the setters change it.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }
    }

    /// <summary>
    /// Unlike Unity's Slider, this one takes no drag or move input and updates no fill or handle,
    /// so only the value setters change it.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public SliderEvent onValueChanged { get => m_OnValueChanged ??= new SliderEvent(); set => m_OnValueChanged = value; }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_Value;
        [SerializeField] private int m_NumberOfSteps;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();
        public ScrollEvent onValueChanged { get => m_OnValueChanged ??= new ScrollEvent(); set => m_OnValueChanged = value; }
        public float value
        {
            get { float v = m_Value; if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1); return v; }
            set => Set(value, true);
        }

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(value);
        }

        private float stepSize => m_NumberOfSteps > 1 ? 1f / (m_NumberOfSteps - 1) : 0.1f;
        private bool vertical => m_Direction == Direction.BottomToTop || m_Direction == Direction.TopToBottom;
        private bool reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            float sign = 0f;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: if (!vertical) sign = -1f; break;
                case MoveDirection.Right: if (!vertical) sign = 1f; break;
                case MoveDirection.Up: if (vertical) sign = 1f; break;
                case MoveDirection.Down: if (vertical) sign = -1f; break;
            }
            if (sign == 0f) { base.OnMove(eventData); return; }
            Set(value + (reverse ? -sign : sign) * stepSize, true);
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged ??= new OnChangeEvent(); set => m_OnValueChanged = value; }
        public string text
        {
            get => m_Text;
            // Unity's setter also applies the character limit and content validation, but this one
            // stores any string and notifies at once; the stub also has no keyboard editing.
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    /// <summary>
    /// Unlike Unity's ScrollRect, this one handles no drag or scroll-wheel input and never moves
    /// content. Its normalizedPosition is a stored value, not one derived from content and viewport
    /// bounds.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged ??= new ScrollRectEvent(); set => m_OnValueChanged = value; }

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                var v = m_MovementType == MovementType.Unrestricted ? value : new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == m_NormalizedPosition) return;
                m_NormalizedPosition = v;
                onValueChanged.Invoke(v);
            }
        }
        public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
    }
}
