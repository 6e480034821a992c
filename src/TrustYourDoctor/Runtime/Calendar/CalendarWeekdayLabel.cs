/*
 * Pooled weekday header whose localized text uses a key built from the abbreviated weekday name.
 * Release returns it to the pool that assigned Pool.
 */
using MiteZa.Core.Localization;
using com.MiteZa.Misc;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Calendar
{
    public class CalendarWeekdayLabel : MonoBehaviour, IPoolItem<CalendarWeekdayLabel>
    {
        [SerializeField]
        private LocalizedText text;

        public Pool<CalendarWeekdayLabel> Pool { get; set; }
        public void Release()
        {
            Pool.Release(this);
        }

        public void SetWeekdayKey(string abbreviatedWeekdayName)
        {
            // Uses the same key prefix as the month names set by the calendar view.
            text.SetKey("Calendar/" + abbreviatedWeekdayName);
        }
    }
}
