/*
 * Tutorial action that shows the "TutorialKeyboards" widget for one key and enables navigation
 * input for that same key, so the prompt matches the usable button. HideKeyboard reverses both
 * steps.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ShowKeyboard : TutorialEventActions
    {
        [SerializeField] private KeyCode keyCode;

        public override void ProcessAction()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("TutorialKeyboards", keyCode);
            GameModulesHandler.GlobalModules.GetModule<InputModule>().ActivateNavigationButton(keyCode);
        }
    }
}
