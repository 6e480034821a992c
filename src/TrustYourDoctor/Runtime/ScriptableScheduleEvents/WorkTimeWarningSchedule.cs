/*
 * Picks the warning for a day and starts a WorkTimeWarningRunner with that entry's start time and
 * sound.
 */
using System;
using System.Linq;
using FMODUnity;
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using TrustYourDoctor.Core.TimeModule;
using UnityEngine;

namespace TrustYourDoctor.Runtime.ScriptableScheduleEvents
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Schedules/WorktimeWarningSchedule", fileName = "DialogueSkipNotifSchedule")]
    public class WorkTimeWarningSchedule : TrustYourDoctor.Core.ScriptableScheduleEvents.Schedule
    {
        [Serializable]
        public class Schedule
        {
            public int firstDay;
            public int lastDay;
            public TimeRange startTime;
            public EventReference sound;
        }

        [SerializeField] private Schedule[] schedules;

        protected override void GenerateEvent(int argDay)
        {
            // Day ranges are inclusive and the first match in array order wins: with ranges 1–3
            // and 3–5, day 3 uses the first entry. If nothing matches, there is no warning that
            // day.
            var schedule = schedules.FirstOrDefault(s => argDay >= s.firstDay && argDay <= s.lastDay);
            if(schedule == null) {
                return;
            }

            new WorkTimeWarningRunner(schedule.startTime, schedule.sound);
        }
    }
}
