/*
 * Game state for active play. Enter starts a fresh session record and may report a replay to
 * analytics. It then clears the cursor stack, adds and starts the day flow and lighting modules,
 * focuses the camera on its default point and starts the achievement processors. Exit removes
 * those processors after the base exit. IsLoaded keeps the flag given at construction, and
 * ExitingGameplayState is reset to false on every Enter.
 */
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.SessionInfo;
using TrustYourDoctor.Core.Subroutines;
using MiteZa.Runtime.Achievements;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.AnalyticsModule;
using UnityEngine;
using MiteZa.SaveSystem;
using static MiteZa.SaveSystem.SaveNode;

namespace TrustYourDoctor.Core.GameStates
{
    public class GameplayState : GameState
    {
        public SessionData SessionData { get; private set; }
        public bool ExitingGameplayState { get; set; }
        public bool IsLoaded => isLoaded;

        private bool isLoaded;

        public GameplayState(bool isLoaded)
        {
            this.isLoaded = isLoaded;
        }

        public override void Enter()
        {
            // A new SessionData on each Enter, so nothing carries over from an earlier session.
            SessionData = new SessionData();
            ExitingGameplayState = false;

            SendReplayAnalytics();

            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
            
            // Each module is started immediately after it is added.
            GameModulesHandler.GameModules.AddModule(typeof(DayFlowGameModule)).Start();
            
            GameModulesHandler.GameModules.AddModule(typeof(LightingGameModule)).Start();
            GameModulesHandler.GameModules.GetModule<CameraModule>().FocusCamera(FixedCamera.FocusPointsType.Default);
            
            GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().StartProcessors();
        }

        public override void Exit()
        {
            base.Exit();
            
            GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().RemoveAllProcessor();
        }

        private void SendReplayAnalytics()
        {
            var save = SaveUtils.GlobalSave.GetModule<AnalyticsSaveModule>();
            // Sends the replay event only when the analytics save exists, that save records a
            // finished game, and the analytics module is present. Otherwise nothing is sent.
            if (save != null && save.FinishedGameOnce &&
                GameModulesHandler.GlobalModules.TryGetModule<AnalyticsGameModule>(out var gameModule))
            {
                gameModule.TriggerEvent(new DesignEvent("Session", "ReplayedGame"));
            }
        }
    }
}
