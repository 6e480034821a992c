/*
 * Starts an ending in two stages. First it marks the current gameplay state as exiting. Then it
 * asks the ending module to play the configured ending, passing a callback that runs the
 * return-to-main-menu command.
 */
using System;
using UnityEngine;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.MainMenu;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class EndingEventAction : ProgrammableEventAction
    {
        [SerializeField] private EndingInfo endingInfo;

        public override void ProcessAction()
        {
            // Each of these checks can fail without error. The ending still starts when there is
            // no game states module, no state machine or no gameplay state.
            if (GameModulesHandler.GlobalModules.TryGetModule<GameStatesModule>(out var gameStatesModule))
            {
                // This uses Unity's implicit bool conversion, so a destroyed state machine counts
                // as missing.
                if (gameStatesModule.gameStateMachine)
                {
                    if (gameStatesModule.gameStateMachine.CurrentState is GameplayState gameplayState)
                    {
                        gameplayState.ExitingGameplayState = true;
                    }
                }
            }
            
            // The async callback is handed to the ending module, and it awaits the main menu
            // command inside that callback.
            GameModulesHandler.GameModules.GetModule<EndingModule>().StartEnding(endingInfo, async () =>
            {
                ToMainMenuActionContainer command = new();
                await command.RunTask();
            });
        }
    }
}
