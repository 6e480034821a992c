// Stand-in for the Unity Input System's devices and device registry (UnityEngine.InputSystem), written for this project's scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem.LowLevel
{
    public enum MouseButton { Left, Right, Middle, Forward, Back }

    public enum GamepadButton
    {
        DpadUp, DpadDown, DpadLeft, DpadRight, North, East, South, West,
        LeftStick, RightStick, LeftShoulder, RightShoulder, Start, Select, LeftTrigger, RightTrigger
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange { Added, Removed, Disconnected, Reconnected, Enabled, Disabled, UsageChanged, ConfigurationChanged, SoftReset, HardReset }

    public abstract class InputDevice : InputControl
    {
        public int deviceId { get; internal set; }
        public bool enabled { get; internal set; } = true;
        public bool added { get; internal set; }
        public IReadOnlyList<InputControl> allControls => controls;
        readonly List<InputControl> controls = new List<InputControl>();

        /// <summary>
        /// A whole device reads as null here, where the Input System returns its raw state as a
        /// byte array.
        /// </summary>
        public override object ReadValueAsObject() => null;
        public override float EvaluateMagnitude() => 0f;

        internal void Register()
        {
            device = this;
            controls.Clear();
            void Walk(InputControl c)
            {
                foreach (var child in c.children)
                {
                    child.device = this;
                    child.localPath = c == this ? child.name : c.localPath + "/" + child.name;
                    controls.Add(child);
                    Walk(child);
                }
            }
            Walk(this);
        }

        internal void ApplyChange(Action mutate)
        {
            var before = controls.Select(c => c.ReadValueAsObject()).ToArray();
            mutate();
            var changed = new List<InputControl>();
            for (int i = 0; i < controls.Count; i++)
                if (!Equals(before[i], controls[i].ReadValueAsObject())) changed.Add(controls[i]);
            if (changed.Count == 0 || !added || !enabled) return;
            MakeCurrent();
            Changed();
            InputSystem.Dispatch(changed);
        }

        public virtual void MakeCurrent() { }
        internal virtual void Changed() { }
        internal virtual void OnRemoved() { }
    }

    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu,
        Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class Keyboard : InputDevice
    {
        static Keyboard s_Current;
        public static Keyboard current { get { InputSystem.Init(); return s_Current; } }

        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public Keyboard()
        {
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                if (k == Key.None) continue;
                string n = k.ToString();
                n = n.StartsWith("Digit") ? n.Substring(5) : char.ToLowerInvariant(n[0]) + n.Substring(1);
                keys[k] = Add(new KeyControl { keyCode = k }, n);
            }
        }

        public void Press(Key key) => keys[key].Press();
        public void Release(Key key) => keys[key].Release();

        public override void MakeCurrent() => s_Current = this;
        /// <summary>
        /// When the current keyboard is removed, this stub falls back to the last keyboard still
        /// listed, whereas the Input System sets Keyboard.current to null.
        /// </summary>
        internal override void OnRemoved() { if (s_Current == this) s_Current = InputSystem.devices.OfType<Keyboard>().LastOrDefault(); }
    }

    public class Pointer : InputDevice
    {
        public Vector2Control position { get; }
        /// <summary>
        /// Pointer here has only a position control, without the delta, press and other controls
        /// that the Input System's Pointer carries.
        /// </summary>
        public Pointer() { position = Add(new Vector2Control(), "position"); }
        public void Move(Vector2 newPosition) => position.SetValue(newPosition);
    }

    public class Mouse : Pointer
    {
        static Mouse s_Current;
        public static Mouse current { get { InputSystem.Init(); return s_Current; } }

        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl forwardButton { get; }
        public ButtonControl backButton { get; }

        /// <summary>
        /// Only the five buttons are added; unlike the Input System's mouse, this one has no scroll
        /// control.
        /// </summary>
        public Mouse()
        {
            leftButton = Add(new ButtonControl(), "leftButton");
            rightButton = Add(new ButtonControl(), "rightButton");
            middleButton = Add(new ButtonControl(), "middleButton");
            forwardButton = Add(new ButtonControl(), "forwardButton");
            backButton = Add(new ButtonControl(), "backButton");
        }

        public ButtonControl this[MouseButton button] => button switch
        {
            MouseButton.Left => leftButton, MouseButton.Right => rightButton, MouseButton.Middle => middleButton,
            MouseButton.Forward => forwardButton, _ => backButton
        };
        public void Press(MouseButton button) => this[button].Press();
        public void Release(MouseButton button) => this[button].Release();

        public override void MakeCurrent() => s_Current = this;
        /// <summary>
        /// On removal of the current mouse this stub picks the last remaining mouse, where the
        /// Input System leaves Mouse.current null.
        /// </summary>
        internal override void OnRemoved() { if (s_Current == this) s_Current = InputSystem.devices.OfType<Mouse>().LastOrDefault(); }

        // the legacy Input reads the same mouse: its position and buttons follow this device's
        internal override void Changed()
        {
            UnityEngine.Input.mousePosition = position.ReadValue();
            for (int i = 0; i < 3; i++) UnityEngine.Input.SetKey(KeyCode.Mouse0 + i, this[(MouseButton)i].ReadValue() >= ButtonControl.PressPoint);
        }
    }

    public class Gamepad : InputDevice
    {
        static Gamepad s_Current;
        public static Gamepad current { get { InputSystem.Init(); return s_Current; } }

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public DpadControl dpad { get; }
        public StickControl leftStick { get; }
        public StickControl rightStick { get; }

        public Gamepad()
        {
            dpad = Add(new DpadControl(), "dpad");
            buttonSouth = Add(new ButtonControl(), "buttonSouth");
            buttonEast = Add(new ButtonControl(), "buttonEast");
            buttonWest = Add(new ButtonControl(), "buttonWest");
            buttonNorth = Add(new ButtonControl(), "buttonNorth");
            leftStickButton = Add(new ButtonControl(), "leftStickPress");
            rightStickButton = Add(new ButtonControl(), "rightStickPress");
            leftShoulder = Add(new ButtonControl(), "leftShoulder");
            rightShoulder = Add(new ButtonControl(), "rightShoulder");
            startButton = Add(new ButtonControl(), "start");
            selectButton = Add(new ButtonControl(), "select");
            leftStick = Add(new StickControl(), "leftStick");
            rightStick = Add(new StickControl(), "rightStick");
            leftTrigger = Add(new ButtonControl(), "leftTrigger");
            rightTrigger = Add(new ButtonControl(), "rightTrigger");
        }

        public ButtonControl this[GamepadButton button] => button switch
        {
            GamepadButton.DpadUp => dpad.up, GamepadButton.DpadDown => dpad.down,
            GamepadButton.DpadLeft => dpad.left, GamepadButton.DpadRight => dpad.right,
            GamepadButton.North => buttonNorth, GamepadButton.East => buttonEast,
            GamepadButton.South => buttonSouth, GamepadButton.West => buttonWest,
            GamepadButton.LeftStick => leftStickButton, GamepadButton.RightStick => rightStickButton,
            GamepadButton.LeftShoulder => leftShoulder, GamepadButton.RightShoulder => rightShoulder,
            GamepadButton.Start => startButton, GamepadButton.Select => selectButton,
            GamepadButton.LeftTrigger => leftTrigger, _ => rightTrigger
        };
        public void Press(GamepadButton button) => this[button].Press();
        public void Release(GamepadButton button) => this[button].Release();

        public override void MakeCurrent() => s_Current = this;
        /// <summary>
        /// On removal of the current gamepad this stub picks the last remaining gamepad, where the
        /// Input System leaves Gamepad.current null.
        /// </summary>
        internal override void OnRemoved() { if (s_Current == this) s_Current = InputSystem.devices.OfType<Gamepad>().LastOrDefault(); }
    }

    public static class InputSystem
    {
        static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();
        static int s_NextDeviceId = 1;

        public static IReadOnlyList<InputDevice> devices => s_Devices;
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        public static event Action onAfterUpdate;

        /// <summary>
        /// The Input System creates devices for the hardware it finds, but this stub always starts
        /// with exactly one keyboard and one mouse and no gamepad.
        /// </summary>
        static InputSystem()
        {
            AddStartDevices();
            EngineHost.FrameUpdate += Update;
        }

        internal static void Init() { }

        static void AddStartDevices()
        {
            AddDevice<Keyboard>();
            AddDevice<Mouse>();
        }

        // Raised once per frame by the engine's frame loop; devices do not change by themselves.
        public static void Update() => onAfterUpdate?.Invoke();

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            if (name == null)
            {
                int count = s_Devices.Count(d => d.GetType() == typeof(TDevice));
                name = typeof(TDevice).Name + (count > 0 ? count.ToString() : "");
            }
            device.name = name;
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device.added) return;
            device.name ??= device.GetType().Name;
            device.deviceId = s_NextDeviceId++;
            device.Register();
            device.added = true;
            s_Devices.Add(device);
            device.MakeCurrent();
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!s_Devices.Remove(device)) return;
            device.added = false;
            device.OnRemoved();
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        public static void EnableDevice(InputDevice device)
        {
            if (device.enabled) return;
            device.enabled = true;
            onDeviceChange?.Invoke(device, InputDeviceChange.Enabled);
        }

        public static void DisableDevice(InputDevice device)
        {
            if (!device.enabled) return;
            device.enabled = false;
            onDeviceChange?.Invoke(device, InputDeviceChange.Disabled);
        }

        // For tests: forgets every enabled action, listener and device, then adds a fresh keyboard and mouse.
        public static void Reset()
        {
            foreach (var action in s_EnabledActions.ToArray()) action.ResetState();
            s_EnabledActions.Clear();
            foreach (var device in s_Devices.ToArray()) { s_Devices.Remove(device); device.added = false; device.OnRemoved(); }
            onDeviceChange = null;
            onAfterUpdate = null;
            s_NextDeviceId = 1;
            AddStartDevices();
        }

        internal static void Dispatch(List<InputControl> changed)
        {
            foreach (var action in s_EnabledActions.ToArray())
                foreach (var control in changed)
                    if (action.enabled && action.IsBoundTo(control))
                        action.Process(control);
        }
    }
}
