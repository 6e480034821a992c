/*
 * Analytics backend contract with an initialization step and a method that triggers events.
 */
namespace MiteZa.AnalyticsModule
{
	public interface IAnalyticsAdapter
	{
		public void Initialize();
		public void TriggerEvent(Event argEvent);
	}
}
