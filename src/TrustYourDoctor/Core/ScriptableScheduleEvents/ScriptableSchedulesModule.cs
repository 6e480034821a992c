/*
 * Runs every configured schedule whenever the day changes. Setup must supply the schedules before
 * Start. Start subscribes to the day-change bus and then runs the current day right away. End
 * unsubscribes only when the event module can still be found.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.EventsBus;

namespace TrustYourDoctor.Core.ScriptableScheduleEvents
{
    public class ScriptableSchedulesModule : GameModule
    {
        private Schedule[] schedules;
        
        public void Setup(Schedule[] schedules)
        {
            this.schedules = schedules;
        }

        public override void Start()
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().DayFlowEventsBus.OnDayChanged += OnDayChanged;
            // Running right away lets the schedules act on the day already in progress, without
            // waiting for the next change.
            OnDayChanged(GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay());
        }

        public override void End()
        {
            // TryGetModule keeps End from failing when the event module is not registered.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.DayFlowEventsBus.OnDayChanged -= OnDayChanged;
            }
        }

        private void OnDayChanged(int argDay)
        {
            foreach (var schedule in schedules)
            {
                schedule.Begin(argDay);
            }
        }
    }
}
