/*
 * Shows a quit confirmation popup. "Yes" quits the application, and "No" undoes the last widget
 * command to return to the previous screen. While active, it is registered for UI navigation
 * starting on the yes button. On deactivation it unregisters and empties the cursor stack.
 */
using MiteZa.Core.GameCursor;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class AreYouSureWidget : Widget , INavigationIntiator
    {
        [SerializeField] private Button yes;
        [SerializeField] private Button no;

        public Behaviour FirstSelectableObject => yes;
        
        
        protected override void OnActivate()
        {
            // Listeners are cleared before adding, so activating the popup again does not add
            // duplicate handlers.
            yes.onClick.RemoveAllListeners();
            yes.onClick.AddListener(Quit);
            no.onClick.RemoveAllListeners();
            no.onClick.AddListener(() =>
            {
                var uiManager = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                uiManager.widgetCommand.Undo();
            });
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.RegisterNavigator(this);
        }

        private void Quit()
        {
            Application.Quit();
        }

        protected override void OnDeactivate()
        {
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.UnregisterNavigator(this);
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
        }

        public void OnMoveToBack()
        {
        }

        public void OnMoveToFront()
        {
        }
    }
}
