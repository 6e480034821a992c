/*
 * Turns desktop input actions into gameplay events. Direction keys become camera direction
 * requests; sign, number and zoom go to the inputs event bus; pause opens the pause widget and
 * sets the time scale to zero. Handlers are attached once in the constructor, but the event buses
 * they call are fetched only in Activate, so Activate has to run before any action fires. Activate
 * starts mouse navigation, points the raycaster at the gameplay camera and enables the action map.
 * Deactivate disables the raycaster and the map, and ends navigation at the end of the frame.
 */
using MiteZa;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.MouseGameplay;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;
using UnityEngine.InputSystem;
using MibeFen.com.MiteZa.Common.Miscellaneous;

namespace TrustYourDoctor.Runtime.InputSystem
{
    public class DesktopGameplaySubprofile : InputSubprofile
    {
        /// <summary>
        /// Assigned in Activate and null before it, so the handlers depend on activation having
        /// happened.
        /// </summary>
        private CameraEventBus cameraEventsBus;
        private InputsEventBus inputsEventBus;

        /// <summary>
        /// Nothing here removes these subscriptions; between activations the handlers stay attached
        /// and Deactivate relies on disabling the action map instead.
        /// </summary>
        public DesktopGameplaySubprofile()
        {
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.DesktopGameplayInput;
            input.Left.performed += Direction_Left;
            input.Right.performed += Direction_Right;
            input.Up.performed += Direction_Up;
            input.Down.performed += Direction_Down;
            input.Pause.performed += OnPause;
            input.Sign.performed += OnSign;
            input.NumericKeys.performed += OnNumberClicked;
            input.ZoomIn.performed += OnZoomIn;
        }

        public override void Activate()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            cameraEventsBus = eventModule.CameraEventBus;
            inputsEventBus = eventModule.InputsEventBus;

            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // A navigation module is added and started on every activation; Deactivate is what
            // ends it.
            GameModulesHandler.GameModules.AddModule(typeof(MouseNavigationModule)).Start();
            inputModule.Raycaster.SetCamera(GameModulesHandler.GameModules.GetModule<CameraModule>().Camera);
            // Passing null here gives the raycaster its default mouse input and state providers.
            inputModule.Raycaster.SetMouseInputProvider(null);
            inputModule.Raycaster.SetMouseStateProvider(null);
            inputModule.Raycaster.SetActive(true);

            var actions = inputModule.InputActions.DesktopGameplayInput;
            actions.Enable();
        }

        public override void Deactivate()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.Raycaster.CancelAndDisable();
            
            // The module is looked up again when the deferred action runs, so nothing is ended if
            // it is already gone by then.
            Singleton<GameModuleManager>.Instance.DoAtTheEndOfFrame(() =>
            {
                if(GameModulesHandler.GameModules.TryGetModule(out MouseNavigationModule mouseNavigationModule))
                {
                    GameModulesHandler.GameModules.EndModule<MouseNavigationModule>(mouseNavigationModule);
                }
            });
            
            var actions = inputModule.InputActions.DesktopGameplayInput;
            actions.Disable();
        }
        
        public override void Update()
        {
        }

        private void Direction_Left(InputAction.CallbackContext argCallbackContext)
        {
            cameraEventsBus.InvokeDirectionSet(new Vector2Int(-1, 0));
        }

        private void Direction_Right(InputAction.CallbackContext argCallbackContext)
        {
            cameraEventsBus.InvokeDirectionSet(new Vector2Int(1, 0));
        }

        private void Direction_Up(InputAction.CallbackContext argCallbackContext)
        {
            cameraEventsBus.InvokeDirectionSet(new Vector2Int(0, 1));
        }

        private void Direction_Down(InputAction.CallbackContext argCallbackContext)
        {
            cameraEventsBus.InvokeDirectionSet(new Vector2Int(0, -1));
        }

        private void OnPause(InputAction.CallbackContext argCallbackContext)
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>()
                .widgetCommand.Execute(new Argument("Pause", "Untitled"));
            // Setting the time scale to zero also makes OnNumberClicked ignore digits until time
            // is resumed elsewhere.
            Time.timeScale = 0.0f;
        }
        
        private void OnSign(InputAction.CallbackContext argCallbackContext)
        {
            inputsEventBus.InvokeSignatureShortcutClicked();
        }
        
        private void OnNumberClicked(InputAction.CallbackContext argCallbackContext)
        {
            // Digit presses are dropped while the game is paused.
            if (Time.timeScale <= 0)
                return;

            string control = argCallbackContext.control.name;
            // A one-character control name is read directly, for example "5" gives 5; longer names
            // use their last character, for example "numpad7" gives 7. Names ending in a non-digit
            // are logged as errors.
            if (control.Length == 1 && int.TryParse(control, out var digit))
            {
                inputsEventBus.InvokeNumberDown(digit);
            }
            else if(control.Length != 1 && int.TryParse(control.Substring(control.Length - 1, 1), out digit))
            {
                inputsEventBus.InvokeNumberDown(digit);
            }
            else
            {
                Debug.LogError($"Could not parse control name {control} as a number from the action {argCallbackContext.action.name}!");
            }
        }

        private void OnZoomIn(InputAction.CallbackContext argCallbackContext)
        {
            inputsEventBus.InvokeTryZoomIn();
        }
    }
}
