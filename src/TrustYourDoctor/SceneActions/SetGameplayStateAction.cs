/*
 * Scene-loading step that enters gameplay. A loaded game goes straight to a gameplay state. A new
 * game first plays the game mode's initial cutscene, when there is one, and switches to gameplay
 * once that cutscene completes.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SceneManagement;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Runtime.SaveMap;

namespace TrustYourDoctor.SceneActions
{
	public class SetGameplayStateAction : Action
	{
		public override float Progress => _progress;

		private float _progress;
		private readonly bool isLoaded;

		public SetGameplayStateAction(bool isLoaded = false)
		{
			this.isLoaded = isLoaded;
		}

		public override async UniTask Start()
		{
			GameState gameState;

			if (isLoaded)
			{
				gameState = new GameplayState(isLoaded);
			}
			else
			{
				var module = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
				var cutscene = module.CurrentGameMode.GetInitialCutscene();

				if (cutscene == null)
				{
					gameState = new GameplayState(isLoaded);
				}
				else
				{
					// Runs as the cutscene's completion callback; isLoaded is false on this
					// branch, so it sets GameplayState(false).
					void CompleteAction()
					{
						var stateModule = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>();
						stateModule.gameStateMachine.SetState(new GameplayState(isLoaded));
					}

					gameState = new CutsceneState(cutscene, CompleteAction, true, true);
				}
			}

			GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.SetState(gameState);

			await UniTask.Yield();

			_progress = 1;
		}
	}
}
