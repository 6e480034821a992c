/*
 * Game-over screen for endless mode. When its context is set, it fills the localized texts with
 * total patients, score and play time as minutes and seconds, and wires the menu and replay
 * buttons. Activation plays the game-over sound.
 */
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.MainMenu;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class GameOverWidget : Widget
    {
        [SerializeField]
        private LocalizedText patientsCountText;

        [SerializeField]
        private LocalizedText scoreText;

        [SerializeField]
        private LocalizedText playTimeText;

        [SerializeField]
        private Button menuButton;

        [SerializeField]
        private Button replayButton;

        protected override void OnContextSet()
        {
            base.OnContextSet();

            var endlessModule = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>();
            patientsCountText.SetFormatting(endlessModule.TotalPatients);
            scoreText.SetFormatting(endlessModule.Score);
            playTimeText.SetFormatting(GameModulesHandler.GameModules.GetModule<EndlessModeGameTimeModule>().RealTimeSinceBeginning.SecondsTo_MM_SS());

            // Listeners are cleared before each add, so setting the context again leaves exactly
            // one handler per button.
            menuButton.onClick.RemoveAllListeners();
            menuButton.onClick.AddListener(ToMainMenu);
            replayButton.onClick.RemoveAllListeners();
            replayButton.onClick.AddListener(RestartGame);
        }

        protected override void OnActivate()
        {
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.endlessGameOver);
        }

        private async void ToMainMenu()
        {
            // Both buttons are unhooked before the awaited action, so no further click on either
            // can start a second transition.
            menuButton.onClick.RemoveAllListeners();
            replayButton.onClick.RemoveAllListeners();
            ToMainMenuActionContainer toMainMenuAction = new ToMainMenuActionContainer();
            await toMainMenuAction.RunTask();
        }

        private async void RestartGame()
        {
            menuButton.onClick.RemoveAllListeners();
            replayButton.onClick.RemoveAllListeners();
            await RestartGameActionContainer.RestartGameWithCurrentMode();
        }
    }
}
