/*
 * Scene-loading step that reads the current game mode from the saves map module and adds the
 * gameplay modules for that mode. It then starts them all and reports progress 1 after a one-frame
 * yield.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SceneManagement;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Runtime.SaveMap;

namespace TrustYourDoctor.SceneActions
{
	public class InitializeGameplayGameModules : Action
	{
		public override float Progress => _progress;

		private float _progress;

		public override async UniTask Start()
		{
			GameMode gameMode = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode;

			GameModulesHandler.AddModulesForGameplay(gameMode);
			GameModulesHandler.GameModules.Start();

			await UniTask.Yield();

			_progress = 1;
		}
	}
}
