/*
 * Game module that owns input state: the active input profile and a per-type cache of profiles,
 * the default input mapping, the input regime manager, the raycaster, UI navigation and a fallback
 * selectable object. Every profile switch goes through ActiveInputProfile. It suspends the
 * outgoing profile, drops and disposes it unless it is KeepCached, remembers it as the previous
 * profile, and initiates the new one. Start must run before other members are used, since it
 * creates all of these objects. While input is enabled, each Tick forwards to the active profile
 * and then to the raycaster.
 */
using System;
using System.Collections.Generic;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Core.InputSystem
{
    public class InputModule: GameModule
    {
        /// <summary>
        /// Profiles keyed by their concrete type, so at most one instance of each type is cached.
        /// </summary>
        private Dictionary<Type, InputProfile> inputProfilesCache;
        /// <summary>
        /// The profile that was active before the last switch, used by SetToPreviousInputProfile;
        /// it has already been disposed if it was not KeepCached.
        /// </summary>
        private InputProfile _previouslyActiveInputProfile;

        private InputRegimeManager inputRegimeManager;
        private DefaultInputMapping inputActions;

        /// <summary>
        /// Every assignment, including null, sets InputEnabled back to true and raises
        /// ProfileChanged.
        /// </summary>
        public InputProfile ActiveInputProfile
        {
            get => _activeInput;
            private set
            {
                if (_activeInput != null)
                {
                    _activeInput.Suspend();
                    // A profile that is not KeepCached leaves the cache when it is replaced, so
                    // the next SetInputProfile for its type creates a new instance.
                    if (!_activeInput.KeepCached)
                    {
                        inputProfilesCache.Remove(_activeInput.GetType());
                        _activeInput.Dispose();
                    }
                }

                _previouslyActiveInputProfile = _activeInput;
                _activeInput = value;
                _activeInput?.Initiate();
                InputEnabled = true;
                // Raised with null when the profile is deactivated.
                ProfileChanged?.Invoke(_activeInput);
            }
        }
        public event Action<InputProfile> ProfileChanged;
        private InputProfile _activeInput;
        private DGRaycaster raycaster;
        /// <summary>
        /// Tick skips the profile and the raycaster while this is false; HardReset sets it false,
        /// and any later profile assignment sets it true again.
        /// </summary>
        public bool InputEnabled = true;

        public CompositePointerInputModule CompositeInput;
        private UINavigation uiNavigation;
        private GameObject nullSelectable;

        public DGRaycaster Raycaster => raycaster;
        public DefaultInputMapping InputActions => inputActions;

        public InputRegimeManager InputRegimeManager => inputRegimeManager;
        public GameObject NullSelectable => nullSelectable;

        public UINavigation UINavigation => uiNavigation;

        /// <summary>
        /// Example: with profile A active, SetInputProfile&lt;B&gt;() takes B from the cache or
        /// creates and caches a new B, and A becomes the previous profile.
        /// </summary>
        public void SetInputProfile<T>() where T : InputProfile, new()
        {
            // Skip if the same profile as current one
            if (ActiveInputProfile is T) return;

            Type type = typeof(T);

            // Check if there is the requested input profile in the cache
            bool isProfileCached = inputProfilesCache.TryGetValue(type, out InputProfile inputProfile);
            // If in cache, set it to the active profile and return
            if (isProfileCached)
            {
                ActiveInputProfile = inputProfile;
                return;
            }

            // Add new profile into the cache
            T newInputProfile = new T();
            // Cached before activation; the setter removes it again only when it is later replaced
            // and is not KeepCached.
            inputProfilesCache.Add(type, newInputProfile);

            // Set it as the new active profile
            ActiveInputProfile = newInputProfile;
        }

        public void SetInputProfileToDefault()
        {
            // The default is the game-state profile.
            SetInputProfile<Runtime.InputSystem.GameStateInputProfile>();
        }

        public void DeactivateInputProfile()
        {
            // Set the active profile and suspend the current active profile
            ActiveInputProfile = null;
        }

        /// <summary>
        /// Tears input down to an empty state: no active or previous profile, the raycaster
        /// cancelled and disabled, every cached profile disposed, and a fresh DefaultInputMapping.
        /// </summary>
        public void HardReset()
        {
            // Null the active profile
            ActiveInputProfile = null;
            _previouslyActiveInputProfile = null;
            
            raycaster.CancelAndDisable();
            
            // This disposes the profiles still in the cache, including a KeepCached one that was
            // just active; a non-cached active profile was already disposed by the setter above.
            foreach (InputProfile inputProfile in inputProfilesCache.Values)
                inputProfile.Dispose();

            inputProfilesCache.Clear();
            
            inputActions.Dispose();
            inputActions = new DefaultInputMapping();
            
            // This must come after the null assignment above, because the setter sets InputEnabled
            // back to true.
            InputEnabled = false;
        }

        /// <summary>
        /// Switches back to the profile that was active before the last switch; with no previous
        /// profile it only deactivates the current one.
        /// </summary>
        public void SetToPreviousInputProfile()
        {
            if (_previouslyActiveInputProfile == null)
            {
                ActiveInputProfile = null;
                return;
            }
            
            // Cache the profile if keep cached is true
            if (_previouslyActiveInputProfile.KeepCached)
                inputProfilesCache.TryAdd(_previouslyActiveInputProfile.GetType(), _previouslyActiveInputProfile);

            // Set the active profile and suspend the current active profile
            ActiveInputProfile = _previouslyActiveInputProfile;
        }

        #region GameModule

        /// <summary>
        /// Creates every object the other members rely on; none of them exist before this runs.
        /// </summary>
        public override void Start()
        {
            inputProfilesCache = new Dictionary<Type, InputProfile>();
            uiNavigation = new UINavigation();

            // Fallback selection object parented under the GameModuleManager instance, with its
            // local transform values kept; SelectionManager reaches it through the provider set
            // below.
            nullSelectable = new GameObject("NullSelectable", typeof(NullSelectable));
            nullSelectable.transform.SetParent(GameModuleManager.Instance.transform, false);
            SelectionManager.NullSelectableProvider = () => nullSelectable;
            
            inputActions = new DefaultInputMapping();
            // The regime manager gets this module and decides the starting regime right away in
            // Initialize.
            inputRegimeManager = new InputRegimeManager(this);
            inputRegimeManager.Initialize();
            
            raycaster = new DGRaycaster();
        }

        public override void Tick()
        {
            base.Tick();

            // While input is disabled, neither the active profile nor the raycaster is ticked.
            if (!InputEnabled) return;
            
            _activeInput?.Tick();
            raycaster.Tick();
        }

        /// <summary>
        /// Enables the four directional gameplay actions; DeactivateAllNavigationInput disables the
        /// same four.
        /// </summary>
        public void ActivateAllNavigationInput()
        {
            inputActions.DesktopGameplayInput.Left.Enable();
            inputActions.DesktopGameplayInput.Right.Enable();
            inputActions.DesktopGameplayInput.Up.Enable();
            inputActions.DesktopGameplayInput.Down.Enable();
        }
        
        public void DeactivateAllNavigationInput()
        {
            inputActions.DesktopGameplayInput.Left.Disable();
            inputActions.DesktopGameplayInput.Right.Disable();
            inputActions.DesktopGameplayInput.Up.Disable();
            inputActions.DesktopGameplayInput.Down.Disable();
        }

        /// <summary>
        /// Maps W, A, S and D to Up, Left, Down and Right; any other key only logs an error.
        /// </summary>
        public void ActivateNavigationButton(KeyCode keyCode, bool enable = true)
        {
            switch (keyCode)
            {
                case KeyCode.A:
                    SetActionActive(inputActions.DesktopGameplayInput.Left, enable);
                    break;
                case KeyCode.D:
                    SetActionActive(inputActions.DesktopGameplayInput.Right, enable);
                    break;
                case KeyCode.W:
                    SetActionActive(inputActions.DesktopGameplayInput.Up, enable);
                    break;
                case KeyCode.S:
                    SetActionActive(inputActions.DesktopGameplayInput.Down, enable);
                    break;
                default:
                    Debug.LogError($"Unsupported navigation button {keyCode} can not be enabled/disabled");
                    break;
            }
        }

        private void SetActionActive(UnityEngine.InputSystem.InputAction inputAction, bool isActive)
        {
            if (isActive)
                inputAction.Enable();
            else
                inputAction.Disable();
        }

        /// <summary>
        /// True when Unity reports neither a mobile nor a console platform; InputRegimeManager uses
        /// it to decide whether gamepad detection runs.
        /// </summary>
        public static bool IsDesktopPlatform()
        {
            return !Application.isMobilePlatform && !Application.isConsolePlatform;
        }

        #endregion
    }
}
