/*
 * Scene-side singleton that forwards Unity's Update, OnGUI and OnDrawGizmos to GameModulesHandler
 * and runs coroutines for modules. On destroy it flags the global modules to end.
 */
using MiteZa.Core;

namespace MiteZa.GameModules
{
    public class GameModuleManager : Singleton<GameModuleManager>
    {
        protected override void OnDestroy()
        {
            GameModulesHandler.GlobalModules.End();
            base.OnDestroy();
        }

        private void Update() => GameModulesHandler.TickModules();

        private void OnGUI() => GameModulesHandler.ModulesGUI();

        private void OnDrawGizmos() => GameModulesHandler.ModulesGizmos();

        public void TryStopCoroutine(UnityEngine.Coroutine coroutine)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }
    }
}
