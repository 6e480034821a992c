/*
 * Queues the return to the main menu. The steps are: flush inputs, show the loading widget, hide
 * any screen fade, stop coroutines, load the main menu scene, hide all UI, set the main menu
 * state, hide the loading widget, and end the game modules last.
 */
using MiteZa.GameModules;
using Cysharp.Threading.Tasks;
using MiteZa.SceneManagement;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.SceneActions;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;

namespace TrustYourDoctor.MainMenu
{
    public class ToMainMenuActionContainer : ActionContainer
    {
        public ToMainMenuActionContainer()
        {
            AddAction(new FlushInputs());
            
            AddAction(new ShowUIAction("Loading_widget"));
            AddWaiter();

            AddAction(new DelegateAction(() =>
            {
                ScreenFade.GetWidget().Hide();
            }));

            AddAction(new StopAllCoroutinesAction());
            AddWaiter();

            AddAction(new LoadSceneAction((int)SceneNames.MainMenu));
            AddWaiter();
            
            AddAction(new HideAllUIAction());
            AddWaiter();

            AddAction(new SetGameStateAction(new MainMenuState()));
            AddWaiter();

            AddAction(new HideUIAction("Loading_widget"));
            AddWaiter();

            // Here game modules end only after the main menu state is set, whereas the restart
            // sequence ends them before setting that state.
            AddAction(new EndGameModulesAction());
            AddWaiter();
        }
    }
}
