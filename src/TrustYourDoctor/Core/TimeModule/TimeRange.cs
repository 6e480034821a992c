/*
 * Hour-and-minute value whose arithmetic wraps within one 24-hour day.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.TimeModule
{
    [Serializable]
    public class TimeRange
    {
        public int hours;
        public int minutes;

        public TimeRange() { }
        public TimeRange(int hours, int minutes) { this.hours = hours; this.minutes = minutes; }
        public TimeRange((int, int) range) : this(range.Item1, range.Item2) { }

        public static TimeRange operator +(TimeRange a, TimeRange b)
        {
            // For 23:45 + 0:30, the 75 minutes carry one hour, giving (23 + 1) % 24 = 0, so the
            // result is 0:15.
            var totalMinutes = a.minutes + b.minutes;

            int carry = totalMinutes / 60;
            int minutes = totalMinutes % 60;

            return new TimeRange(
                (a.hours + b.hours + carry) % 24,
                minutes);
        }

        public static TimeRange operator -(TimeRange a, TimeRange b)
        {
            int totalA = a.hours * 60 + a.minutes;
            int totalB = b.hours * 60 + b.minutes;
            int diff = totalA - totalB;

            // Negative differences wrap through midnight: 1:00 - 23:30 is 60 - 1410 = -1350, and
            // adding 1440 gives 90 minutes, so 1:30.
            if (diff < 0)
                diff += 1440;

            int hours = diff / 60;
            int minutes = diff % 60;

            return new TimeRange(hours, minutes);
        }

    }
}
