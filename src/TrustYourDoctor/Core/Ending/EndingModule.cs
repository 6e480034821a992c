/*
 * Loads every EndingInfo asset from Resources at Start, then lets callers list the endings whose
 * call type matches and whose conditions pass, and start one of them. Starting an ending records
 * analytics when that module exists and announces the ending on the event bus. It then switches
 * the game state machine to the ending's cutscene, passing along the caller's completion callback.
 * Start must run before the other methods, since they all read the loaded array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.AnalyticsModule;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;
using MiteZa.SaveSystem;

namespace TrustYourDoctor.Core.Ending
{
    public class EndingModule : GameModule
    {
        private const string EndingsPath = "StoryFlows/Endings";
        private EndingInfo[] gameEndings;

        public override void Start()
        {
            gameEndings = Resources.LoadAll<EndingInfo>(EndingsPath);
        }

        public IEnumerable<EndingInfo> GetEligibleEnding(EndingInfo.EndingCallType endingCallType)
        {
            // Deferred query: conditions are re-evaluated each time the result is enumerated, and
            // results keep asset load order rather than priority order.
            return gameEndings.Where(x => x.CallType == endingCallType && x.Evaluate());
        }

        public void StartEnding(string argKey, Action argOnEnd = null)
        {
            // The key must exactly match a loaded ending; First throws otherwise.
            EndingInfo endingInfo = gameEndings.First(x => x.Key == argKey);
            StartEnding(endingInfo, argOnEnd);
        }

        public void StartEnding(EndingInfo endingInfo, Action argOnEnd = null)
        {

            #region Analytics

            if (GameModulesHandler.GlobalModules.TryGetModule<AnalyticsGameModule>(out var module))
            {
                // The reached-ending count is updated and saved only when the global save holds an
                // analytics module.
                AnalyticsSaveModule saveData = SaveUtils.GlobalSave.GetModule<AnalyticsSaveModule>();

                if (saveData != null)
                {
                    saveData.ReachedAnEnding();
                    SaveUtils.SaveGlobal();
                }
                
                // The design event path is Ending followed by the ending key, with the current day
                // as its value.
                module.TriggerEvent(new DesignEvent(new string[] { "Ending", endingInfo.Key })
                {
                    Value = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay()
                });
            }

            #endregion
            
            // Listeners hear about the ending before the state changes to its cutscene.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().EndingEventBus
                .InvokeEndingStarted(endingInfo);
            GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.SetState(
                new CutsceneState(endingInfo.CutsceneInfo, argOnEnd, true, false));
        }
    }
}
