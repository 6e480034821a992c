/*
 * Scene-loading step that resumes a chosen save node. It marks the node as current in the saves
 * map and loads that node's slot file. It then adds the current game mode's save modules before
 * starting the save data.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.SceneManagement;
using TrustYourDoctor.Runtime.SaveMap;

namespace TrustYourDoctor.SceneActions
{
	public class LoadSavesAction : Action
	{
		public override float Progress => _progress;

		private float _progress;

		private SaveNode node;

		public LoadSavesAction(SaveNode argNode)
		{
			node = argNode;
		}

		public override async UniTask Start()
		{
			var saveMapModule = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
			// The node is set first, ahead of the slot load and ahead of reading CurrentGameMode
			// below.
			saveMapModule.SetCurrentNode(node);

			SaveUtils.LoadFromSlot(node.fileName);
			SaveUtils.SaveData.Continue();

			var saveModules = saveMapModule.CurrentGameMode.GenerateSaveModules();
			SaveUtils.SaveData.AddModules(saveModules, true);

			SaveUtils.SaveData.Start();

			await UniTask.Yield();

			_progress = 1;
		}
	}
}
