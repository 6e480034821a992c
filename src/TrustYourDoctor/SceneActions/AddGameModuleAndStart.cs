/*
 * Scene-loading step that registers one given module with the gameplay modules, starts it, waits
 * one frame, then reports progress 1.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SceneManagement;

namespace TrustYourDoctor.SceneActions
{
	public class AddGameModuleAndStart : Action
	{
		public override float Progress => _progress;

		private float _progress;
		private GameModule _module;

		public AddGameModuleAndStart(GameModule gameModule)
		{
			_module = gameModule;
		}

		public override async UniTask Start()
		{
			GameModulesHandler.GameModules.AddModule(_module);
			_module.Start();

			await UniTask.Yield();

			_progress = 1;
		}
	}
}
