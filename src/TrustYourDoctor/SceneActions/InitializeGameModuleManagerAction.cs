using MiteZa.GameModules;
using MiteZa.SceneManagement;
using UnityEngine;
using Cysharp.Threading.Tasks;
using TrustYourDoctor.Runtime.SaveModules;

namespace TrustYourDoctor.SceneActions
{
    /// <summary>
    /// Creates the persistent game module manager object.
    /// It is what keeps the game modules alive through the life of the game.
    /// </summary>
    public class InitializeGameModuleManagerAction : Action
    {
        private float _progress;
        public override float Progress => _progress;

        public override async UniTask Start()
        {
            // DontDestroyOnLoad keeps this object across scene loads; running this action twice
            // would create a second manager.
            var go = new GameObject("Game Modules Manager");
            go.AddComponent<GameModuleManager>();
            GameObject.DontDestroyOnLoad(go);
            
            await UniTask.Yield();
            _progress = 1;
        }
    }
}
