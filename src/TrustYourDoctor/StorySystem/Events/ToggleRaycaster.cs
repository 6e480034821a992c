/*
 * Tutorial action that turns the input raycaster on or off through the global InputModule.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;
using MiteZa.Core.GameCursor;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ToggleRaycaster : TutorialEventActions
    {
        [SerializeField] private bool raycasterActive;

        public override void ProcessAction()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            
            // Turning it off also cancels and disables the raycaster and clears the cursor stack.
            // Turning it on only reactivates the raycaster and leaves the cursor as it is.
            if (!raycasterActive)
            {
                inputModule.Raycaster.CancelAndDisable();
                GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
            }
            else
            {
                inputModule.Raycaster.SetActive(true);
            }
        }
    }
}
