/*
 * Bootstraps the module system when play starts directly in the Game scene, before that scene
 * loads. It creates a persistent manager object and registers modules by type into two groups:
 * global (input, localization) and game (events, camera). The global group is started before the
 * game group. Then it picks the first language and the dev input profile, and schedules a camera
 * focus through the manager.
 */
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.SceneManagement;

[DefaultExecutionOrder(-99999)]
public class DepLoader : MonoBehaviour
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Init()
    {
        var active_scene = SceneManager.GetActiveScene();
        // Returns unless the scene active at startup is valid and named "Game", so nothing is set
        // up when play starts from any other scene.
        if (!active_scene.IsValid() || active_scene.name != "Game") return;
        
        Debug.Log(active_scene.name);

        AddModules();
    }

    private static void AddModules()
    {
        var gameModuleManager = new GameObject("Game Modules Manager");
        gameModuleManager.AddComponent<GameModuleManager>();
        // Keeps the manager object alive across later scene loads.
        DontDestroyOnLoad(gameModuleManager);

        GameModulesHandler.GameModules.AddModule(typeof(EventGameModule));
        GameModulesHandler.GameModules.AddModule(typeof(CameraModule));

        GameModulesHandler.GlobalModules.AddModule(typeof(InputModule));
        GameModulesHandler.GlobalModules.AddModule(typeof(LocalizationModule));

        // Modules are only fetched and configured after both groups have been started.
        GameModulesHandler.GlobalModules.Start();

        GameModulesHandler.GameModules.Start();
        
        GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().SetLanguage(0);
        
        GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfile<DevInputProfile>();
        
        // Camera focus goes through the manager singleton with a delay argument of 1 instead of
        // running right away.
        GameModuleManager.Instance.DoAfterUnscaledTime(1, () =>
        {
            GameModulesHandler.GameModules.GetModule<CameraModule>().FocusCamera();
        });
        Debug.Log("A");
    }
}
