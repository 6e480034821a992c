/*
 * Queues the startup sequence in the constructor. It hides the render-pipeline debug UI and sets
 * up the module manager. Then come the global modules and the audio manager prefab, the splash
 * screens, a loading widget shown around the scene load, and finally the main menu state. The
 * manager step comes before the global modules because GameModule routes its coroutines through
 * the GameModuleManager singleton.
 */
using MiteZa.SceneManagement;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.SceneActions;
using UnityEngine;
using UnityEngine.Rendering;

namespace MiteZa.TrustYourDoctor.Boostrap
{
    public class BoostrapActionContainer : ActionContainer
    {
        public BoostrapActionContainer()
        {
            AddAction(new DelegateAction(() =>
            {
                DebugManager.instance.enableRuntimeUI = false;
            }));
            AddAction(new InitializeGameModuleManagerAction());

            AddWaiter();
            AddAction(new InitializeGlobalGameModules());
            AddAction(new DelegateAction(() =>
            {
                Object.Instantiate(Resources.Load<AudioManager>("Prefabs/Audio Manager")); 
            }));

            AddWaiter();
            AddAction(new SplashScreens());

            AddWaiter();

            AddAction(new ShowUIAction("Loading_widget"));
            AddWaiter();
            
            AddAction(new LoadSceneAction(1, null, true));
            AddWaiter();
            AddAction(new HideUIAction("Loading_widget"));
            AddWaiter();
            
            AddAction(new SetGameStateAction(new MainMenuState()));
            
        }
    }
}
