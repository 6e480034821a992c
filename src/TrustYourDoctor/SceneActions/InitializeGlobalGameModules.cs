/*
 * Scene-loading step that adds and starts the global modules, then reports progress 1 after
 * yielding one frame.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SceneManagement;

namespace TrustYourDoctor.SceneActions
{
	public class InitializeGlobalGameModules : Action
	{
		public override float Progress => _progress;

		private float _progress;

		public override async UniTask Start()
		{
			GameModulesHandler.AddGlobalModules();

			GameModulesHandler.GlobalModules.Start();

            await UniTask.Yield();

            _progress = 1;
		}
	}
}
