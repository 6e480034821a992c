/*
 * Spreads a day's scheduled glitches across the work-time range and fires them one by one. The
 * constructor computes one target time per glitch. It then waits for the first visitor process to
 * start before it listens to minute ticks. On each tick, if no glitch is running and the game
 * clock has passed the next target, it asks the possession module to start a glitch. On success it
 * arms a real-time timer that cuts the glitch. After the glitch for the last target has been cut,
 * the runner ends itself, which unsubscribes it and cuts any running glitch.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.ScriptableScheduleEvents;

namespace TrustYourDoctor.Runtime.SanitySystem.Glitches
{
    public class GlitchRunner : EventRunnerBase
    {
        private TimeGameModule timeModule;
        private DailyGlitchesSchedule.Schedule schedule;
        private UnityEngine.Coroutine timerRoutine;

        private float[] timeStamps;
        private int progress = 0;
        
        public GlitchRunner(DailyGlitchesSchedule.Schedule schedule)
        {
            this.schedule = schedule;
            // With a non-positive count nothing is computed or subscribed, so the runner never
            // reacts to time.
            if(schedule.count <= 0)
                return;
            Setup();
        }

        private void Setup()
        {
            timeModule = GameModulesHandler.GameModules.GetModule<TimeGameModule>();

            var timeRange = timeModule.DayStateTimeRanges
                .Find(r => r.stateType.Type == typeof(WorkTimeState));
            // Without a work-time range, timeStamps stays null and no subscription is made, so
            // OnMinsUpdated is never reached.
            if (timeRange == null)
                return;
            
            var range = TimeGameModule.TimeToSeconds(timeRange.endTime - timeRange.beginTime);
            // Dividing by count + 1 spaces the stamps one timeslot apart from the range start. For
            // a 32400 s range and count 2, timeslot is 10800, and the stamps are begin + 0 +
            // offset and begin + 10800 + offset, where each offset is timeslot.RandomAround(0.2f).
            var timeslot = range / (schedule.count + 1);
            timeStamps = new float[schedule.count];
            for (int i = 0; i < schedule.count; i++)
                timeStamps[i] = TimeGameModule.TimeToSeconds(timeRange.beginTime) 
                                + timeslot * i
                                + timeslot.RandomAround(0.2f);
            
            GameModulesHandler.GameModules.GetModule<EventGameModule>()
                .ProcessGenerationEventBus.OnProcessStart += OnProcessStart;
        }

        private void OnProcessStart(Core.PatientAcceptance.VisitorProcess _)
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.ProcessGenerationEventBus.OnProcessStart -= OnProcessStart;
            
            // Minute polling starts only after the first visitor process. The handler removes
            // itself first, so later processes don't stack subscriptions.
            eventModule.TimeEventBus.OnMinuteUpdated += OnMinsUpdated;
        }
        
        private void OnMinsUpdated(int _)
        {
            // progress indexes the next stamp. It stays in range because End unsubscribes this
            // handler once the glitch that brings progress to timeStamps.Length is cut. A pending
            // timer blocks new glitches, and a target that can't be met is retried every minute.
            if(timerRoutine == null && timeModule.ElapsedGameSeconds >= timeStamps[progress])
                DoGlitch();
        }

        ~GlitchRunner()
        {
        }

        protected override void End()
        {
            base.End();
            StopGlitch();

            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModule))
            {
                eventModule.TimeEventBus.OnMinuteUpdated -= OnMinsUpdated;
                eventModule.ProcessGenerationEventBus.OnProcessStart -= OnProcessStart;
            }

            timeModule = null;
            schedule = null;
        }

        private void DoGlitch()
        {
            // No glitch starts while a creature named Manipulator exists and is active. progress
            // is not advanced, so the same stamp is tried again on the next minute.
            if (!GameModulesHandler.GameModules.GetModule<CreaturesModule>()
                    .TryGetCreature("Manipulator", out var view) ||
                !view.IsActive)
            {
                if (GameModulesHandler.GameModules.GetModule<PossessionModule>().StartGlitch())
                {
                    // progress moves on only when the possession module accepted the glitch.
                    progress++;
                    timerRoutine = Singleton<GameModuleManager>.Instance.DoAfterTime(
                        schedule.realtimeGlitchDuration.RandomAround(0.1f),
                        OnGlitchEnd
                    );
                }
            }
        }
        
        private void OnGlitchEnd()
        {
            timerRoutine = null;
            GameModulesHandler.GameModules.GetModule<PossessionModule>().CutGlitch();

            // Ends the runner once the last scheduled glitch has been cut.
            if (progress >= timeStamps.Length)
                End();
        }

        private void StopGlitch()
        {
            // Cuts only when a timer is pending, so the End call made from OnGlitchEnd doesn't cut
            // a second time.
            if (timerRoutine != null)
            {
                GameModulesHandler.GameModules.GetModule<PossessionModule>().CutGlitch();
                Singleton<GameModuleManager>.Instance.StopCoroutine(timerRoutine);
                timerRoutine = null;
            }
        }
    }
}
