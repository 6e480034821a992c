/*
 * Queues the steps that start a fresh game in a chosen mode. The order is: an optional fade, set
 * the mode, show the loading widget and send a NewGame analytics event, save global data,
 * initialize saves and gameplay modules, load the gameplay scene, enter gameplay state, and hide
 * the loading widget. StopwatchPrintAction is a helper step that logs a stopwatch's elapsed
 * seconds and then restarts it.
 */
using MiteZa.GameModules;
using Cysharp.Threading.Tasks;
using MiteZa.SceneManagement;
using MiteZa.AnalyticsModule;
using UnityEngine;
using TrustYourDoctor.SceneActions;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.UI;

namespace TrustYourDoctor.MainMenu
{
    public class StartNewGameActionContainer : ActionContainer
    {
        public StartNewGameActionContainer(SaveNode.GameMode argGameMode, bool doFade)
        {
            // With doFade, the fade runs first, and ScreenFade is hidden only after the mode is
            // set and the loading widget is shown.
            if (doFade)
            {
                AddAction(new FadeAction());
            }

            AddAction(new InitializeGameMode(argGameMode));
            AddWaiter();

            AddAction(new ShowUIAction("Loading_widget"));
            AddAction(new
                SendAnalyticsEventAction(new DesignEvent("UserActivity", "NewGame")));

            AddWaiter();

            if (doFade)
            {
                AddAction(new DelegateAction(() =>
                {
                    ScreenFade.GetWidget().Hide();
                }));
            }

            // The global save is written before the per-run saves are initialized.
            AddAction(new DelegateAction(SaveUtils.SaveGlobal));

            AddAction(new InitializeSavesAction());
            AddWaiter();

            AddAction(new InitializeGameplayGameModules());
            AddWaiter();

            AddAction(new LoadSceneAction((int)SceneNames.GamePlay));
            AddWaiter();

            AddAction(new SetGameplayStateAction());
            AddAction(new HideUIAction("Loading_widget"));
        }

        public class StopwatchPrintAction : Action
        {
            private System.Diagnostics.Stopwatch _stopwatch;
            private string _title;

            public override float Progress => 1f;

            public StopwatchPrintAction(string title, System.Diagnostics.Stopwatch stopwatch)
            {
                _stopwatch = stopwatch;
                _title = title;
            }

            public override async UniTask Start()
            {
                // Logs, yields one frame, then restarts the stopwatch, so the next print measures
                // from after this frame.
                UnityEngine.Debug.Log($"{_title} {_stopwatch.Elapsed.TotalSeconds} sec");
                
                await UniTask.Yield();
                
                _stopwatch.Restart();
            }
        }
    }
}
