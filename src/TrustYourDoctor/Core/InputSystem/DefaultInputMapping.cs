/*
 * Builds every input action map in code, each wrapping one InputActionMap with a fixed name.
 * Subclass constructors add their actions through Button or Value, and each path becomes one
 * binding. The outer class creates one instance of each map when it is constructed, and each
 * property returns that same instance afterwards. Callers enable or disable maps one by one, and
 * Dispose disables all of them. Several maps share controls, such as escape in six maps and
 * buttonSouth in five, so what a press does depends on which maps are enabled at the time.
 */
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

// The game's input actions, one property per action map, written as code instead of being
// generated from an input actions asset. Every map starts disabled.
public class DefaultInputMapping : IDisposable
{
    /// <summary>
    /// Holds one InputActionMap privately, so outside code reaches it only through Enable, Disable
    /// and the InputAction properties that subclasses expose.
    /// </summary>
    public abstract class ActionMap
    {
        private readonly InputActionMap map;

        /// <summary>
        /// The name becomes the InputActionMap's name, and each subclass passes a fixed string.
        /// </summary>
        protected ActionMap(string name)
        {
            map = new InputActionMap(name);
        }

        /// <summary>
        /// Enable and Disable switch every action in the map at once, and the actions and their
        /// bindings stay in place between calls.
        /// </summary>
        public void Enable() => map.Enable();
        public void Disable() => map.Disable();

        /// <summary>
        /// Button actions trigger on a press of any of their bound controls, while Value actions
        /// report the control's current value, such as a stick's Vector2.
        /// </summary>
        protected InputAction Button(string name, params string[] paths) => Add(name, InputActionType.Button, paths);
        protected InputAction Value(string name, params string[] paths) => Add(name, InputActionType.Value, paths);

        /// <summary>
        /// Actions are added only from subclass constructors, which run before any Enable, because
        /// the Input System does not accept new actions on an enabled map. An empty paths array
        /// gives an action with no bindings that never triggers.
        /// </summary>
        private InputAction Add(string name, InputActionType type, string[] paths)
        {
            InputAction action = map.AddAction(name, type);
            foreach (string path in paths)
                action.AddBinding(path);
            return action;
        }
    }

    public class CameraZoomActions : ActionMap
    {
        public InputAction ExitZoom { get; }

        public CameraZoomActions() : base("CameraZoom")
        {
            // The z key is also ZoomIn in the desktop gameplay map, so with both maps enabled one
            // press triggers both actions.
            ExitZoom = Button("ExitZoom", "<Keyboard>/escape", "<Keyboard>/z", "<Mouse>/rightButton", "<Gamepad>/buttonEast");
        }
    }

    public class CutsceneInputActions : ActionMap
    {
        public InputAction Skip { get; }

        public CutsceneInputActions() : base("CutsceneInput")
        {
            Skip = Button("Skip", "<Keyboard>/space", "<Keyboard>/escape", "<Gamepad>/buttonSouth");
        }
    }

    public class DesktopGameplayInputActions : ActionMap
    {
        public InputAction Left { get; }
        public InputAction Right { get; }
        public InputAction Up { get; }
        public InputAction Down { get; }
        public InputAction Pause { get; }
        public InputAction Sign { get; }
        public InputAction NumericKeys { get; }
        public InputAction ZoomIn { get; }

        public DesktopGameplayInputActions() : base("DesktopGameplayInput")
        {
            Left = Button("Left", "<Keyboard>/a", "<Keyboard>/leftArrow");
            Right = Button("Right", "<Keyboard>/d", "<Keyboard>/rightArrow");
            Up = Button("Up", "<Keyboard>/w", "<Keyboard>/upArrow");
            Down = Button("Down", "<Keyboard>/s", "<Keyboard>/downArrow");
            Pause = Button("Pause", "<Keyboard>/escape");
            Sign = Button("Sign", "<Keyboard>/enter", "<Keyboard>/numpadEnter");

            // Control names are the digit itself ("7") or "numpad" plus the digit ("numpad7");
            // the handler parses the last character.
            var digits = new List<string>();
            // Makes twenty bindings, two for each digit from 0 to 9, all on the single NumericKeys
            // action, so the action alone does not tell which digit was pressed.
            for (int i = 0; i <= 9; i++)
            {
                digits.Add($"<Keyboard>/{i}");
                digits.Add($"<Keyboard>/numpad{i}");
            }
            NumericKeys = Button("NumericKeys", digits.ToArray());
            ZoomIn = Button("ZoomIn", "<Keyboard>/z");
        }
    }

    public class Gamepad_CommonInputActions : ActionMap
    {
        public InputAction FocusDefault { get; }
        public InputAction FocusLeft { get; }
        public InputAction FocusRight { get; }
        public InputAction FocusMedCard { get; }
        public InputAction Pause { get; }
        public InputAction RightStick { get; }
        public InputAction RightTrigger { get; }
        public InputAction LeftTrigger { get; }
        public InputAction Accept { get; }

        public Gamepad_CommonInputActions() : base("Gamepad_CommonInput")
        {
            FocusDefault = Button("FocusDefault", "<Gamepad>/buttonEast");
            FocusLeft = Button("FocusLeft", "<Gamepad>/leftShoulder");
            FocusRight = Button("FocusRight", "<Gamepad>/rightShoulder");
            FocusMedCard = Button("FocusMedCard", "<Gamepad>/select");
            Pause = Button("Pause", "<Gamepad>/start");
            // RightStick is a Value action, so it reports the stick's direction continuously
            // instead of firing presses like the shoulder and trigger buttons.
            RightStick = Value("RightStick", "<Gamepad>/rightStick");
            RightTrigger = Button("RightTrigger", "<Gamepad>/rightTrigger");
            LeftTrigger = Button("LeftTrigger", "<Gamepad>/leftTrigger");
            Accept = Button("Accept", "<Gamepad>/buttonSouth");
        }
    }

    public class Gamepad_DiagnosisNavigationActions : ActionMap
    {
        public InputAction MoveLeft { get; }
        public InputAction MoveRight { get; }
        public InputAction Accept { get; }

        public Gamepad_DiagnosisNavigationActions() : base("Gamepad_DiagnosisNavigation")
        {
            // Each direction is bound to both the d-pad and the left stick, and a stick direction
            // counts as a press once it is pushed past the press threshold.
            MoveLeft = Button("MoveLeft", "<Gamepad>/dpad/left", "<Gamepad>/leftStick/left");
            MoveRight = Button("MoveRight", "<Gamepad>/dpad/right", "<Gamepad>/leftStick/right");
            Accept = Button("Accept", "<Gamepad>/buttonSouth");
        }
    }

    public class Gamepad_RightScreenNavigationActions : ActionMap
    {
        public InputAction MoveUp { get; }
        public InputAction MoveDown { get; }
        public InputAction MoveLeft { get; }
        public InputAction MoveRight { get; }
        public InputAction SwitchLight { get; }

        public Gamepad_RightScreenNavigationActions() : base("Gamepad_RightScreenNavigation")
        {
            MoveUp = Button("MoveUp", "<Gamepad>/dpad/up", "<Gamepad>/leftStick/up");
            MoveDown = Button("MoveDown", "<Gamepad>/dpad/down", "<Gamepad>/leftStick/down");
            MoveLeft = Button("MoveLeft", "<Gamepad>/dpad/left", "<Gamepad>/leftStick/left");
            MoveRight = Button("MoveRight", "<Gamepad>/dpad/right", "<Gamepad>/leftStick/right");
            SwitchLight = Button("SwitchLight", "<Gamepad>/buttonNorth");
        }
    }

    public class Gamepad_SyringeNavigationActions : ActionMap
    {
        public InputAction MoveLeft { get; }
        public InputAction MoveRight { get; }
        public InputAction DoseUp { get; }
        public InputAction DoseDown { get; }
        public InputAction EmptySyringe { get; }
        public InputAction Inject { get; }
        public InputAction ToggleMixMode { get; }
        public InputAction Cancel { get; }

        public Gamepad_SyringeNavigationActions() : base("Gamepad_SyringeNavigation")
        {
            MoveLeft = Button("MoveLeft", "<Gamepad>/dpad/left", "<Gamepad>/leftStick/left");
            MoveRight = Button("MoveRight", "<Gamepad>/dpad/right", "<Gamepad>/leftStick/right");
            // Up and down go to the dose, and only left and right move between items in this map.
            DoseUp = Button("DoseUp", "<Gamepad>/dpad/up", "<Gamepad>/leftStick/up");
            DoseDown = Button("DoseDown", "<Gamepad>/dpad/down", "<Gamepad>/leftStick/down");
            // buttonWest is also Sign in the table navigation map, so with both maps enabled one
            // press empties the syringe and signs.
            EmptySyringe = Button("EmptySyringe", "<Gamepad>/buttonWest");
            Inject = Button("Inject", "<Gamepad>/buttonSouth");
            ToggleMixMode = Button("ToggleMixMode", "<Gamepad>/buttonNorth");
            Cancel = Button("Cancel", "<Gamepad>/buttonEast");
        }
    }

    public class Gamepad_TableNavigationActions : ActionMap
    {
        public InputAction FocusLeftItem { get; }
        public InputAction FocusMedcard { get; }
        public InputAction Sign { get; }

        public Gamepad_TableNavigationActions() : base("Gamepad_TableNavigation")
        {
            FocusLeftItem = Button("FocusLeftItem", "<Gamepad>/dpad/left", "<Gamepad>/leftStick/left");
            FocusMedcard = Button("FocusMedcard", "<Gamepad>/dpad/right", "<Gamepad>/leftStick/right");
            Sign = Button("Sign", "<Gamepad>/buttonWest");
        }
    }

    public class MagnifierMinigameInputActions : ActionMap
    {
        public InputAction Up { get; }
        public InputAction Down { get; }
        public InputAction Click { get; }

        public MagnifierMinigameInputActions() : base("MagnifierMinigameInput")
        {
            Up = Button("Up", "<Keyboard>/w", "<Keyboard>/upArrow", "<Gamepad>/dpad/up");
            Down = Button("Down", "<Keyboard>/s", "<Keyboard>/downArrow", "<Gamepad>/dpad/down");
            Click = Button("Click", "<Mouse>/leftButton", "<Gamepad>/buttonSouth");
        }
    }

    public class MinigameDefaultInputActions : ActionMap
    {
        public InputAction Leave { get; }

        public MinigameDefaultInputActions() : base("MinigameDefaultInput")
        {
            Leave = Button("Leave", "<Keyboard>/escape", "<Gamepad>/buttonEast");
        }
    }

    public class PopupInputActions : ActionMap
    {
        public InputAction Close { get; }

        public PopupInputActions() : base("PopupInput")
        {
            Close = Button("Close", "<Keyboard>/escape", "<Gamepad>/buttonEast");
        }
    }

    public class UI_InputActions : ActionMap
    {
        public InputAction Escape { get; }

        public UI_InputActions() : base("UI_Input")
        {
            Escape = Button("Escape", "<Keyboard>/escape", "<Gamepad>/start");
        }
    }

    public class VirtualPointerActions : ActionMap
    {
        public InputAction StickPosition { get; }

        public VirtualPointerActions() : base("VirtualPointer")
        {
            // Reads the same left stick that the navigation maps use as directional buttons, so
            // those maps and this pointer react to the same stick movement when enabled together.
            StickPosition = Value("StickPosition", "<Gamepad>/leftStick");
        }
    }

    /// <summary>
    /// Created eagerly as property initializers, so all thirteen maps exist and stay disabled until
    /// a caller enables them.
    /// </summary>
    public CameraZoomActions CameraZoom { get; } = new CameraZoomActions();
    public CutsceneInputActions CutsceneInput { get; } = new CutsceneInputActions();
    public DesktopGameplayInputActions DesktopGameplayInput { get; } = new DesktopGameplayInputActions();
    public Gamepad_CommonInputActions Gamepad_CommonInput { get; } = new Gamepad_CommonInputActions();
    public Gamepad_DiagnosisNavigationActions Gamepad_DiagnosisNavigation { get; } = new Gamepad_DiagnosisNavigationActions();
    public Gamepad_RightScreenNavigationActions Gamepad_RightScreenNavigation { get; } = new Gamepad_RightScreenNavigationActions();
    public Gamepad_SyringeNavigationActions Gamepad_SyringeNavigation { get; } = new Gamepad_SyringeNavigationActions();
    public Gamepad_TableNavigationActions Gamepad_TableNavigation { get; } = new Gamepad_TableNavigationActions();
    public MagnifierMinigameInputActions MagnifierMinigameInput { get; } = new MagnifierMinigameInputActions();
    public MinigameDefaultInputActions MinigameDefaultInput { get; } = new MinigameDefaultInputActions();
    public PopupInputActions PopupInput { get; } = new PopupInputActions();
    public UI_InputActions UI_Input { get; } = new UI_InputActions();
    public VirtualPointerActions VirtualPointer { get; } = new VirtualPointerActions();

    /// <summary>
    /// Builds a new array on each access. A map property left out of this list is never disabled by
    /// Dispose.
    /// </summary>
    private IEnumerable<ActionMap> AllMaps => new ActionMap[]
    {
        CameraZoom, CutsceneInput, DesktopGameplayInput, Gamepad_CommonInput, Gamepad_DiagnosisNavigation,
        Gamepad_RightScreenNavigation, Gamepad_SyringeNavigation, Gamepad_TableNavigation, MagnifierMinigameInput,
        MinigameDefaultInput, PopupInput, UI_Input, VirtualPointer
    };

    // Turns every action off, so handlers still attached to the old mapping no longer fire.
    public void Dispose()
    {
        // Only disables the maps and does not destroy them, so a later Enable on any map turns its
        // actions back on.
        foreach (ActionMap map in AllMaps)
            map.Disable();
    }
}
