/*
 * A scene action that stores the chosen game mode on the global saves module, waits one frame,
 * then reports full progress.
 */
using MiteZa.GameModules;
using MiteZa.SceneManagement;
using Cysharp.Threading.Tasks;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.SaveMap;

namespace TrustYourDoctor.SceneActions
{
    public class InitializeGameMode : Action
    {
        /// <summary>
        /// Fixed at construction, so each instance always sets the mode it was built with.
        /// </summary>
        private readonly MiteZa.SaveSystem.SaveNode.GameMode gameModuleType;
        
        private float _progress;
        public override float Progress => _progress;

        public InitializeGameMode(SaveNode.GameMode argGameModeType)
        {
            gameModuleType = argGameModeType;
        }

        public override async UniTask Start()
        {
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().SetGameMode(gameModuleType);
            // Progress stays 0 until the frame after SetGameMode.
            await UniTask.Yield();
            
            _progress = 1;
        }
    }
}
