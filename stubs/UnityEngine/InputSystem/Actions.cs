// Stand-in for the Unity Input System's actions, maps and bindings (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public struct InputBinding
    {
        public string path;
        public string action;

        public InputBinding(string path, string action = null)
        {
            this.path = path;
            this.action = action;
        }

        // "<Layout>/control/path": the layout names the device class or one of its bases, "*" any device.
        public bool Matches(InputControl control)
        {
            // Only paths that start with a <Layout> part can match here, and the rest must equal
            // the control's path apart from case, so other path forms that Unity accepts, such as
            // usages in braces, give false.
            if (string.IsNullOrEmpty(path) || control?.device == null || !path.StartsWith("<")) return false;
            int close = path.IndexOf('>');
            if (close < 0 || close + 2 > path.Length || path[close + 1] != '/') return false;
            string layout = path.Substring(1, close - 1);
            if (!string.Equals(path.Substring(close + 2), control.localPath, StringComparison.OrdinalIgnoreCase)) return false;
            if (layout == "*") return true;
            for (var t = control.device.GetType(); t != null && t != typeof(InputDevice); t = t.BaseType)
                if (string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        public override string ToString() => path;
    }

    public class InputAction
    {
        readonly List<InputBinding> m_Bindings = new List<InputBinding>();

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; }
        public InputControl activeControl { get; private set; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) AddBinding(binding);
        }

        public InputAction AddBinding(string path)
        {
            m_Bindings.Add(new InputBinding(path, name));
            return this;
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.Init();
            InputSystem.s_EnabledActions.Add(this);
        }

        // Disabling an action in progress cancels it first.
        public void Disable()
        {
            if (!enabled) return;
            InputSystem.s_EnabledActions.Remove(this);
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
                Fire(InputActionPhase.Canceled, canceled);
            ResetState();
        }

        internal void ResetState()
        {
            enabled = false;
            phase = InputActionPhase.Disabled;
            activeControl = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct =>
            (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) && activeControl?.ReadValueAsObject() is TValue v ? v : default;

        internal bool IsBoundTo(InputControl control)
        {
            foreach (var b in m_Bindings)
                if (b.Matches(control)) return true;
            return false;
        }

        bool InProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        internal void Process(InputControl control)
        {
            float magnitude = control.EvaluateMagnitude();
            if (type == InputActionType.PassThrough)
            {
                activeControl = control;
                Fire(InputActionPhase.Performed, performed);
                return;
            }

            float threshold = type == InputActionType.Button ? Controls.ButtonControl.PressPoint : float.Epsilon;
            if (magnitude >= threshold)
            {
                // Actions go straight from Waiting to Performed here and never pass through
                // Started, so Unity's started step does not occur.
                if (phase == InputActionPhase.Waiting)
                {
                    activeControl = control;
                    Fire(InputActionPhase.Performed, performed);
                }
                else if (InProgress && type == InputActionType.Value &&
                         (control == activeControl || magnitude >= activeControl.EvaluateMagnitude()))
                {
                    activeControl = control;
                    Fire(InputActionPhase.Performed, performed);
                }
                return;
            }

            if (!InProgress || control != activeControl) return;
            var other = OtherActuated(control, threshold);
            if (other != null)
            {
                activeControl = other;
                if (type == InputActionType.Value) Fire(InputActionPhase.Performed, performed);
                return;
            }
            Fire(InputActionPhase.Canceled, canceled);
            if (phase == InputActionPhase.Canceled)
            {
                phase = InputActionPhase.Waiting;
                activeControl = null;
            }
        }

        InputControl OtherActuated(InputControl except, float threshold)
        {
            foreach (var device in InputSystem.devices)
                if (device.enabled)
                    foreach (var c in device.allControls)
                        if (c != except && c.EvaluateMagnitude() >= threshold && IsBoundTo(c)) return c;
            return null;
        }

        void Fire(InputActionPhase newPhase, Action<CallbackContext> handlers)
        {
            phase = newPhase;
            if (handlers == null) return;
            var context = new CallbackContext(this, activeControl, newPhase);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try { handler(context); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public override string ToString() => actionMap != null ? actionMap.name + "/" + name : name;

        public struct CallbackContext
        {
            readonly InputAction m_Action;
            readonly InputControl m_Control;
            readonly InputActionPhase m_Phase;

            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase)
            {
                m_Action = action;
                m_Control = control;
                m_Phase = phase;
            }

            public InputAction action => m_Action;
            public InputControl control => m_Control;
            public bool canceled => m_Phase == InputActionPhase.Canceled;

            public object ReadValueAsObject() => canceled ? null : m_Control?.ReadValueAsObject();
            public TValue ReadValue<TValue>() where TValue : struct => ReadValueAsObject() is TValue v ? v : default;
        }
    }

    public class InputActionMap
    {
        readonly List<InputAction> m_Actions = new List<InputAction>();

        public string name { get; }

        public InputActionMap(string name = null) { this.name = name; }

        public InputAction AddAction(string name, InputActionType type = default, string binding = null)
        {
            // Duplicate action names are accepted here, whereas Unity's AddAction throws for a
            // name already in the map.
            var action = new InputAction(name, type, binding) { actionMap = this };
            m_Actions.Add(action);
            return action;
        }

        public void Enable() { foreach (var a in m_Actions) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions) a.Disable(); }
        public override string ToString() => name;
    }

    /// <summary>
    /// Empty here; in Unity the asset holds action maps and the reference points to one action.
    /// </summary>
    public class InputActionAsset : ScriptableObject { }

    public class InputActionReference : ScriptableObject { }
}
