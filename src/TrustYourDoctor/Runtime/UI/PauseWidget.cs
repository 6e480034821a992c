/*
 * A pause menu that binds its buttons again each time it activates. Resume undoes the latest
 * widget command, settings and quit open other widgets through that command, and main menu runs
 * the return-to-menu action. Activation also switches to the UI input profile, clears the cursor
 * stack, raises pause-entered, turns off book input when the camera is focused on the book, and
 * registers for UI navigation. Deactivation sets time scale back to 1, restores the previous input
 * profile, unregisters navigation and raises pause-exited.
 */
using Cysharp.Threading.Tasks;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.MainMenu;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InputSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class PauseWidget : Widget, INavigationIntiator
    {
        /// <summary>
        /// UI navigation starts from the resume button.
        /// </summary>
        public Behaviour FirstSelectableObject => resumeButton;

        [SerializeField]
        private Button resumeButton, mainMenuButton, quitButton, settingsButton, ondemandDialogueEditorButton;
        
        /// <summary>
        /// No action is taken when navigation moves this widget to the back or the front.
        /// </summary>
        public void OnMoveToBack() { }

        public void OnMoveToFront() { }

        protected override void OnActivate()
        {
            // Clearing before adding keeps a single listener on each button, even though
            // OnActivate runs every time the widget is shown.
            resumeButton.onClick.RemoveAllListeners();
            resumeButton.onClick.AddListener(() =>
            {
	            // Resume reverses the most recent widget command instead of hiding a widget by
	            // key.
	            GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Undo();
            });

            mainMenuButton.onClick.RemoveAllListeners();
            mainMenuButton.onClick.AddListener(ToMainMenu);

            settingsButton.onClick.RemoveAllListeners();
            settingsButton.onClick.AddListener(() =>
            {
                SettingsModel model = GameModulesHandler.GlobalModules.GetModule<SettingsGameModule>().Model;
                // Opens the "Settings" widget with the current settings model passed as its second
                // argument.
                GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Execute(
                    new Argument("Settings", "Untitled"),
                    new Argument(model, "Untitled"));
            });

            quitButton.onClick.RemoveAllListeners();
            quitButton.onClick.AddListener(() =>
            {
                GameModulesHandler.GlobalModules.GetModule<UIModule>()
                               .widgetCommand.Execute(new Argument("AreYouSure", "Untitled"));
            });

            // The editor button is only wired if it is active when the pause menu activates.
            if (ondemandDialogueEditorButton.gameObject.activeSelf)
            {
                ondemandDialogueEditorButton.onClick.RemoveAllListeners();
                ondemandDialogueEditorButton.onClick.AddListener(() =>
                {
	                GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Execute(
	                                          new Argument("_dialogueEditor", "Untitled"));
                });
            }

            InputModule inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.SetInputProfile<UIInputProfile>();
            GameModulesHandler.GlobalModules.GetModule<MiteZa.Core.GameCursor.CursorModule>().ClearCursorStack();
            GameModulesHandler.GameModules.GetModule<EventGameModule>().UIEventBus.InvokePauseEntered();

            // Book input is turned off only when pausing while the camera is on the book.
            if (GameModulesHandler.GameModules.GetModule<CameraModule>().CurrentFocusPoint.cameraFocusType == FixedCamera.FocusPointsType.Book)
            {
                inputModule.CompositeInput.DeactivateBookInputModule();
            }

            // Must stay paired with UnregisterNavigator in OnDeactivate.
            inputModule.UINavigation.RegisterNavigator(this);
        }
        protected override void OnDeactivate()
        {
            // Time scale is set to 1 whatever it was before the pause.
            Time.timeScale = 1f;
            if (GameModulesHandler.GlobalModules.TryGetModule<MiteZa.Core.GameCursor.CursorModule>(out MiteZa.Core.GameCursor.CursorModule cursorModule))
            cursorModule.ClearCursorStack();
            if (GameModulesHandler.GlobalModules.TryGetModule<InputModule>(out InputModule inputModule))
            {
	            inputModule.SetToPreviousInputProfile();
	            inputModule.UINavigation.UnregisterNavigator(this);
            }
            // GetModule is used here without a Try guard, unlike the cursor and input modules
            // above.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().UIEventBus.InvokePauseExited();
        }
        /// <summary>
        /// Made async void so it can be used as a button listener; RunTask is passed null.
        /// </summary>
        private async void ToMainMenu()
        {
            ToMainMenuActionContainer toMainMenuAction = new ToMainMenuActionContainer();
            await toMainMenuAction.RunTask(null);
        }
    }
}
