/*
 * A queued sequence that flushes input, shows the loading widget, stops coroutines, loads the Game
 * scene, hides all UI, ends the game modules and sets the main menu state, with a waiter between
 * the steps. RestartGameWithCurrentMode runs this teardown and then a StartNewGameActionContainer,
 * without fade, for the same mode.
 */
using MiteZa.GameModules;
using Cysharp.Threading.Tasks;
using MiteZa.SceneManagement;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.SceneActions;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameStates;

namespace TrustYourDoctor.MainMenu
{
    public class RestartGameActionContainer : ActionContainer
    {
        public RestartGameActionContainer()
        {
            AddAction(new FlushInputs());

            AddAction(new ShowUIAction("Loading_widget"));
            AddWaiter();

            AddAction(new StopAllCoroutinesAction());
            AddWaiter();

            AddAction(new LoadSceneAction((int)SceneNames.Game));
            AddWaiter();

            AddAction(new HideAllUIAction());
            AddWaiter();

            AddAction(new EndGameModulesAction());
            AddWaiter();

            AddAction(new SetGameStateAction(new MainMenuState()));
            AddWaiter();
        }

        public static async UniTask RestartGameWithCurrentMode()
        {
            // Read before the teardown runs, because the teardown ends the game modules and resets
            // the state. The mode is then handed to the new-game sequence.
            var currentGameMode = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode.GameModeType;

            var restartContainer = new RestartGameActionContainer();
            await restartContainer.RunTask();

            var startNewGameActionContainer = new StartNewGameActionContainer(currentGameMode, false);
            await startNewGameActionContainer.RunTask();
        }
    }
}
