/*
 * Drives gameplay from a gamepad. Buttons move or refocus the camera; the right stick sends
 * throttled camera steps from Update; both triggers are tracked as held states, and a held left
 * trigger turns Accept into an alternate action. Focus changes are reported on the inputs bus as a
 * lost event for the previous point followed by a gained event for the new one. Activate
 * subscribes to camera focus changes, reports the current focus and makes sure the selection
 * module exists. Deactivate unsubscribes and reports the focus as lost.
 */
using MiteZa;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.MouseGameplay;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;
using UnityEngine.InputSystem;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

namespace TrustYourDoctor.Runtime.InputSystem
{
    public class GamepadGameplaySubprofile : InputSubprofile
    {
        /// <summary>
        /// The point last reported as gained; it becomes the lost point on the next change.
        /// </summary>
        private CameraFocusPoint currentFocusPoint;
        private Vector2 rightStickValue;
        private bool isLeftTrigger;
        private bool isRightTrigger;

        /// <summary>
        /// Starts far in the past, so the first stick input is never throttled.
        /// </summary>
        private float lastFocusTime = -99999;

        public GamepadGameplaySubprofile()
        {
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_CommonInput;

            input.FocusDefault.performed += OnFocusDefault;
            input.FocusLeft.performed += OnMoveLeft;
            input.FocusRight.performed += OnMoveRight;
            input.FocusMedCard.performed += OnFocusMedcard;
            input.Pause.performed += OnPause;
                                          
            input.RightStick.performed += MoveRightStick;
            // Canceled is wired too, so releasing the stick resets the value and releasing a
            // trigger clears its flag.
            input.RightStick.canceled += MoveRightStick;
             
            input.RightTrigger.performed += OnRightTriggerPerform;
            input.RightTrigger.canceled += OnRightTriggerPerform;
                                                        
            input.LeftTrigger.performed += OnLeftTriggerPerform;
            input.LeftTrigger.canceled += OnLeftTriggerPerform;
            input.Accept.performed += OnAccept;
        }

        public override void Activate()
        {
            // Clears any stick value left over from before the last deactivation.
            rightStickValue = Vector2.zero;
            if(GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModule))
            {
                eventModule.CameraEventBus.OnFocusPointChanged += OnCameraFocusChanged;
                OnCameraFocusChanged(GameModulesHandler.GameModules.GetModule<CameraModule>().CurrentFocusPoint);
            }

            // Added only when missing; nothing in this class ends it on deactivation.
            if(!GameModulesHandler.GameModules.TryGetModule<GamepadSelectionModule>(out _))
            {
                GameModulesHandler.GameModules.AddModule(new GamepadSelectionModule()).Start();
            }
        }

        public override void Deactivate()
        {
            if(GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModule))
            {
                eventModule.CameraEventBus.OnFocusPointChanged -= OnCameraFocusChanged;
            }
            // Reports the current point as lost, then null as gained.
            OnCameraFocusChanged(null);
        }
        
        public override void Update()
        {
            // Stick steps are suppressed while either trigger is held.
            if (!isLeftTrigger && !isRightTrigger && rightStickValue.sqrMagnitude > 0)
            {
                // Limits stick steps to one every 0.7 seconds of game time.
                if(Time.time - lastFocusTime < 0.7f)
                    return;
                
                Vector2Int move = Vector2Int.zero;
                // The dominant axis wins; for example, (0.6, -0.8) gives down, and equal
                // magnitudes fall to the vertical branch.
                if (Mathf.Abs(rightStickValue.x) > Mathf.Abs(rightStickValue.y))
                {
                    move = rightStickValue.x > 0 ? Vector2Int.right : Vector2Int.left;
                }
                else
                {
                    move = rightStickValue.y > 0 ? Vector2Int.up : Vector2Int.down;
                }
                
                GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.InvokeDirectionSet(move);
                lastFocusTime = Time.time;
            }
        }
        
        private void OnLeftTriggerPerform(InputAction.CallbackContext argContext)
        {
            isLeftTrigger = !argContext.canceled;
        }

        private void OnRightTriggerPerform(InputAction.CallbackContext argContext)
        {
            isRightTrigger = !argContext.canceled;
        }

        private void MoveRightStick(InputAction.CallbackContext argContext)
        {
            rightStickValue = argContext.ReadValue<Vector2>();
        }

        private void OnCameraFocusChanged(CameraFocusPoint point)
        {
            InputsEventBus inputsEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus;
            // On the first call currentFocusPoint is still null, so the lost event carries null.
            inputsEventBus.InvokeGamepadFocusLost(currentFocusPoint);
            currentFocusPoint = point;
            inputsEventBus.InvokeGamepadFocusGained(currentFocusPoint);
        }

        private void OnFocusMedcard(InputAction.CallbackContext argContext)
        {
            var camera = GameModulesHandler.GameModules.GetModule<CameraModule>();
            // Refocuses on the table unless the camera is already on a MedicineFocusPoint.
            if (camera.CurrentFocusPoint is MedicineFocusPoint == false)
            {
                camera.FocusCamera(FixedCamera.FocusPointsType.OnTable);
            }
        }

        private void OnFocusDefault(InputAction.CallbackContext argContext)
        {
            GameModulesHandler.GameModules.GetModule<CameraModule>()
                .FocusCamera(FixedCamera.FocusPointsType.Default);
        }

        private void OnMoveRight(InputAction.CallbackContext argContext)
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.InvokeDirectionSet(Vector2Int.right);
        }

        private void OnMoveLeft(InputAction.CallbackContext argContext)
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.InvokeDirectionSet(Vector2Int.left);
        }

        private void OnPause(InputAction.CallbackContext argContext)
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>()
                .widgetCommand.Execute(new Argument("Pause", "Untitled"));
            Time.timeScale = 0.0f;
        }
        
        private void OnAccept(InputAction.CallbackContext argContext)
        {
            InputsEventBus inputsEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus;
            // Accept becomes the alternate action while the left trigger is held.
            if (isLeftTrigger)
            {
                inputsEventBus.InvokeGamepadAltAction();
            }
            else
            {
                inputsEventBus.InvokeGamepadAccept();
            }
        }
    }
}
