/*
 * Broadcasts clock events: hour and minute updates as separate ints, a full time set as hour and
 * minute together, and an alarm start by ClockAlarmType.
 */
using System;
using TrustYourDoctor.Core.TimeModule;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class TimeEventBus
	{
		public event Action<int> OnHourUpdated;
		public event Action<int> OnMinuteUpdated;
		public event Action<int, int> OnTimeSet;
		public event Action<ClockAlarmType> OnAlarmStarted;

		public void InvokeAlarmStarted(ClockAlarmType clockAlarmObject) => OnAlarmStarted?.Invoke(clockAlarmObject);

		public void InvokeHourUpdated(int hour) => OnHourUpdated?.Invoke(hour);

		public void InvokeMinuteUpdated(int minute) => OnMinuteUpdated?.Invoke(minute);

		public void InvokeTimeSet(int hour, int minute) => OnTimeSet?.Invoke(hour, minute);
	}
}
