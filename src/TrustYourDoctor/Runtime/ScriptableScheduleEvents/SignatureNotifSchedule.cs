/*
 * Starts a signature reminder runner on each generated day up to and including lastNotifDay.
 */
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using UnityEngine;

namespace TrustYourDoctor.Runtime.ScriptableScheduleEvents
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Schedules/SignatureNotifSchedule", fileName = "SignatureNotifSchedule")]
    public class SignatureNotifSchedule : Schedule
    {
        [SerializeField]
        private int lastNotifDay = 1;
        public int reminders = 5;

        protected override void GenerateEvent(int argDay)
        {
            // The runner is not stored; the handler its constructor attaches to OnStartToSign
            // keeps it referenced.
            if(argDay<= lastNotifDay)
            new SignatureNotifRunner(reminders);
        }
    }
}
