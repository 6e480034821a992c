/*
 * Scene-loading step that switches the global game state machine to a state given at construction,
 * then reports progress 1 after one frame.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SceneManagement;
using TrustYourDoctor.Core.GameStates;

namespace TrustYourDoctor.SceneActions
{
	public class SetGameStateAction : Action
	{
		public override float Progress => _progress;

		private float _progress;
		private readonly GameState _gameState;

		public SetGameStateAction(GameState argGameState)
		{
			_gameState = argGameState;
		}

		public override async UniTask Start()
		{
			GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.SetState(_gameState);
            
			await UniTask.Yield();

			_progress = 1;
		}
	}
}
