/*
 * Tutorial action that hides the "TutorialKeyboards" widget and deactivates all navigation input.
 * It mirrors ShowKeyboard, and ActivateAllTutorialInput turns the input back on.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class HideKeyboard : TutorialEventActions
    {
        public override void ProcessAction()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidget("TutorialKeyboards");
            GameModulesHandler.GlobalModules.GetModule<InputModule>().DeactivateAllNavigationInput();
        }
    }
}
