/*
 * Publishes day-cycle changes: the new DayState and the new day number. Each raise does nothing
 * when nothing is subscribed.
 */
using System;

using TrustYourDoctor.Core.DayTime;

namespace TrustYourDoctor.Runtime.EventsBus
{
    public class DayFlowEventsBus
    {
        public event Action<DayState> OnDayStateChanged;
        public event Action<int> OnDayChanged;

        public void InvokeChangeDayState(DayState argDayState)
        {
            OnDayStateChanged?.Invoke(argDayState);
        }

        /// <summary>
        /// Raises OnDayChanged with the given day.
        /// </summary>
        public void InvokeDayIncreased(int day)
        {
            OnDayChanged?.Invoke(day);
        }
    }
}
