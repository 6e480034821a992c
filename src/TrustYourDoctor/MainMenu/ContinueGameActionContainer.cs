/*
 * Queues the steps that resume a saved game: show the loading widget, set the save's game mode,
 * load saves and log an analytics event, initialize gameplay modules, load a scene, enter the
 * loaded gameplay state, and hide the widget. AddWaiter calls split these into stages.
 */
using MiteZa.SceneManagement;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.SceneActions;
using MiteZa.AnalyticsModule;

namespace TrustYourDoctor.MainMenu
{
    public class ContinueGameActionContainer : ActionContainer
    {
        public ContinueGameActionContainer(SaveNode argNode)
        {
            AddAction(new ShowUIAction("Loading_widget"));

            AddAction(new InitializeGameMode(argNode.gameMode));

            AddWaiter();

            AddAction(new LoadSavesAction(argNode));
            AddAction(new SendAnalyticsEventAction(new DesignEvent(new[] { "UserActivity", "Continue" })));
            AddWaiter();

            AddAction(new InitializeGameplayGameModules());
            AddWaiter();

            AddAction(new LoadSceneAction(2, null, true));
            AddWaiter();

            AddAction(new SetGameStateAction(new GameplayState(isLoaded: true)));

            AddAction(new HideUIAction("Loading_widget"));
        }
    }
}
