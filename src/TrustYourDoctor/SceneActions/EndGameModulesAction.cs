/*
 * A scene action that ends the gameplay module set (GameModules, not GlobalModules) without
 * awaiting anything, then reports full progress.
 */
using MiteZa.SceneManagement;
using UnityEngine;
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;

namespace TrustYourDoctor.SceneActions
{
    public class EndGameModulesAction : Action
    {
        private float _progress;
        public override float Progress => _progress;

        public override async UniTask Start()
        {
            GameModulesHandler.GameModules.End();

            _progress = 1;
        }
    }

}
