/*
 * A ScriptableObject asset that, on a scheduled day, takes the first entry whose day list holds
 * that day and starts a GlitchRunner with it. Days that no entry lists produce no glitches.
 */
using System.Linq;
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using TrustYourDoctor.Runtime.SanitySystem.Glitches;
using UnityEngine;

namespace TrustYourDoctor.Runtime.ScriptableScheduleEvents
{
    
    [CreateAssetMenu(menuName = "TrustYourDoctor/Schedules/GlitchSchedule", fileName = "DailyGlitchesSchedule")]
    public class DailyGlitchesSchedule : Schedule
    {
        public Schedule[] schedules;

        protected override void GenerateEvent(int argDay)
        {
            // Entries are checked in array order, so when two entries list the same day the
            // earlier one wins.
            if (schedules.FirstOrDefault(s => s.days.Contains(argDay)) is not { } nextSchedule)
                return;

            new GlitchRunner(nextSchedule);
        }

        [System.Serializable]
        public class Schedule
        {
            public int[] days;
            public int count;
            [Tooltip("Negative means glitch stays for the whole time the patient is inside")]
            public float realtimeGlitchDuration = 5;
        }
    }
}
