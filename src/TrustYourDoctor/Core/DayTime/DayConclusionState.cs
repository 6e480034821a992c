/*
 * Runs the end-of-day step for the player's report. Entering starts the day timer, switches input
 * to the conclusion profile and empties the cursor stack at once. At the end of the frame it
 * builds the conclusion data, shows its widget and tells analytics the day ended. Leaving hides
 * the widget, and ending selection comes next.
 */
using System;
using MiteZa.AnalyticsModule;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

namespace TrustYourDoctor.Core.DayTime
{
    /// <summary>
    /// State that lets the player change his report based on the report stamp and what has been decided in the visitors
    /// </summary>
    [Serializable]
    public class DayConclusionState : DayState
    {
        public override DayState nextState => new EndingSelectionState();

        public override void Enter()
        {
            GameModulesHandler.GameModules.GetModule<TimeGameModule>().StartDayTimer(this);

            // Deferred to the end of the frame, so the input profile and cursor reset below are
            // applied before the conclusion is built and its widget is shown.
            GameModuleManager.Instance.DoAtTheEndOfFrame(() =>
            {
                var conclusionModule = GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>();
                conclusionModule.InitDayConclusion();

                GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget(nameof(DayConclusionWidget), null);

                // Analytics is optional here: without that module the day end is simply not
                // reported.
                if (GameModulesHandler.GlobalModules.TryGetModule(out AnalyticsGameModule analyticsModule))
                {
                    analyticsModule.OnDayEnded();
                }
            });

            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfile<DayConclusionInputProfile>();
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
        }

        public override void Exit()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidget(nameof(DayConclusionWidget));
        }
    }
}
