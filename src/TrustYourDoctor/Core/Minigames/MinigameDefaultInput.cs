/*
 * Input profile used while a minigame runs. It hooks the Leave action once in its constructor,
 * enables the minigame action map on Initiate and disables it on Suspend. Leave requests the
 * unload only once, until the next Initiate clears the flag. SetInputFromWidget aims the shared
 * raycaster at a camera through the widget's viewport.
 */
using MiteZa.GameModules;
using MiteZa.Core.UI;
using UnityEngine;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Core.Minigames
{
    public class MinigameDefaultInput : InputProfile
    {
        public override bool KeepCached => true;

        private bool isLeft;

        public MinigameDefaultInput()
        {
            GetInputModule().InputActions.MinigameDefaultInput.Leave.performed += OnLeaveAction;
        }

        public override void Initiate()
        {
            base.Initiate();

            isLeft = false;
            GetInputModule().InputActions.MinigameDefaultInput.Enable();
        }

        public override void Suspend()
        {
            base.Suspend();
            GetInputModule().InputActions.MinigameDefaultInput.Disable();
        }

        private void OnLeaveAction(InputAction.CallbackContext argCallbackContext)
        {
            // The unload keeps the minigame active until its scene is gone, so without this flag
            // repeated presses could each start another unload.
            if (isLeft) return;

            GameModulesHandler.GameModules.GetModule<MinigameModule>().BeginUnloadMinigame();
            isLeft = true;
        }

        protected void SetInputFromWidget(Camera camera, Widget widget)
        {
            var mouseInputProvider = InputUtility.RaycastFromWidgetViewport(widget, camera);
            var raycaster = GameModulesHandler.GlobalModules.GetModule<InputModule>().Raycaster;

            raycaster.SetCamera(camera);
            raycaster.SetMouseInputProvider(mouseInputProvider);
            raycaster.SetActive(true);
        }
    }
}
