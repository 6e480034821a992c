/*
 * Scene-loading step that creates a fresh save. A new save is made and filled with the save
 * modules the current game mode generates. It is then told New and Start, in that order, with
 * progress 1 after one frame.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.SceneManagement;

namespace TrustYourDoctor.SceneActions
{
	public class InitializeSavesAction : Action
	{
		public override float Progress => _progress;

		private float _progress;

		public override async UniTask Start()
		{
			SaveUtils.NewSave();

			var saveModules = GameModulesHandler.GlobalModules
				.GetModule<Runtime.SaveMap.SavesMapGameModule>()
				.CurrentGameMode.GenerateSaveModules();

			SaveUtils.SaveData.AddModules(saveModules);
			SaveUtils.SaveData.New();
			SaveUtils.SaveData.Start();

			await UniTask.Yield();

			_progress = 1;
		}
	}
}
