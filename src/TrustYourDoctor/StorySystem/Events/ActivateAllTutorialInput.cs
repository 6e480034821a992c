/*
 * Tutorial step that re-enables every navigation input through the global InputModule, the
 * counterpart of HideKeyboard's DeactivateAllNavigationInput call.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ActivateAllTutorialInput : TutorialEventActions
    {
        public override void ProcessAction()
        {
            GameModulesHandler.GlobalModules.GetModule<InputModule>().ActivateAllNavigationInput();
        }
    }
}
