/*
 * Input profile for the magnifier minigame that turns the Up, Down and Click actions into
 * OnDirectionClick (+1 or -1) and OnClicked events. The action callbacks are bound once in the
 * constructor. Initiate and Suspend enable or disable the action map and point the shared
 * raycaster at the minigame camera or clear it.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Minigames;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MagnifierInputProfile : MinigameDefaultInput
    {
        public event Action<int> OnDirectionClick;
        public event Action OnClicked;

        public MagnifierInputProfile()
        {
            var inpMod = GetInputModule();

            inpMod.InputActions.MagnifierMinigameInput.Up.performed += OnUp;
            inpMod.InputActions.MagnifierMinigameInput.Down.performed += OnDown;
            inpMod.InputActions.MagnifierMinigameInput.Click.performed += OnClick;
        }

        public override void Initiate()
        {
            base.Initiate();
            var inputMod = GetInputModule();
            // The raycaster uses the camera of the minigame currently loaded in MinigameModule, so
            // Initiate needs a loaded minigame.
            var cameraToUse = GameModulesHandler.GameModules.GetModule<MinigameModule>().LoadedMinigame.MinigameCamera;
            inputMod.Raycaster.SetCamera(cameraToUse);
            inputMod.Raycaster.SetMouseStateProvider(InputUtility.ForceStayInDrag);
            inputMod.Raycaster.SetMouseInputProvider(null);
            inputMod.Raycaster.SetActive(true);
            inputMod.InputActions.MagnifierMinigameInput.Enable();
        }

        public override void Suspend()
        {
            base.Suspend();
            var inputMod = GetInputModule();
            inputMod.Raycaster.SetCamera(null);
            inputMod.InputActions.MagnifierMinigameInput.Disable();
            // Clearing both events drops every subscriber the minigame added, so handlers from a
            // finished minigame are not kept and a later Initiate starts with none.
            OnDirectionClick = null;
            OnClicked = null;
        }

        private void OnUp(InputAction.CallbackContext argCallbackContext)
        {
            // Up yields +1 and Down yields -1; the manager negates this so that Up moves to the
            // previous body part.
            OnDirectionClick?.Invoke(1);
        }
        
        private void OnDown(InputAction.CallbackContext argCallbackContext)
        {
            OnDirectionClick?.Invoke(-1);
        }
        
        private void OnClick(InputAction.CallbackContext argCallbackContext)
        {
            OnClicked?.Invoke();
        }

    }
}
