/*
 * Decides at the end of the day whether a night ending plays. If any ending qualifies, the
 * top-priority one starts and the game returns to the main menu when it finishes. Otherwise the
 * machine moves straight on to the night phase.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.MainMenu;
using UnityEngine;
namespace TrustYourDoctor.Core.DayTime
{
	public class EndingSelectionState : DayState
	{
		public override DayState nextState => new NightState();

		public override void Enter()
		{
			Debug.Log("Entered Ending selection state");

			base.Enter();

			var _endingModule = GameModulesHandler.GameModules.GetModule<EndingModule>();
			List<EndingInfo> eligibleEndings = _endingModule.GetEligibleEnding(EndingInfo.EndingCallType.Night).ToList();
			if (eligibleEndings.Any())
			{
				// Flags the running gameplay state as exiting; skipped when there is no game state
				// machine or another state is current.
				if(GameModulesHandler.GlobalModules.TryGetModule<GameStatesModule>(out var gameStatesModule) && gameStatesModule.gameStateMachine)
				{
					var gameplayState = gameStatesModule.gameStateMachine.CurrentState as GameplayState;
					if (gameplayState is not null)
					{
						gameplayState.ExitingGameplayState = true;
					}
				}

				_endingModule.StartEnding(eligibleEndings.GetTopPriority(), () =>
				{
					ToMainMenuActionContainer action = new ToMainMenuActionContainer();
					action.RunTask();
				});
			}
			else
			{

				GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
			}
		}
	}
}
