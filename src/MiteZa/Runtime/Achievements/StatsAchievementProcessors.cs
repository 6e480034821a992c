/*
 * Unlocks two achievements from event buses: max_reputation when the day conclusion state arrives
 * with reputation at least 100, and double_md when an applied sign begins with "Dr.". Start and
 * end add and remove both handlers.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Runtime.EventsBus;

namespace MiteZa.Runtime.Achievements
{
	public class StatsAchievementProcessors : AchievementProcessor
	{
		public override void StartProcessor()
		{
			var eventsModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
			eventsModule.DayFlowEventsBus.OnDayStateChanged += DayStateChanged;
			eventsModule.InteractableEventBus.OnSignDefineApply += OnSignApply;
		}


		public override void EndProcessor()
		{
			var eventsModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
			eventsModule.DayFlowEventsBus.OnDayStateChanged -= DayStateChanged;
			eventsModule.InteractableEventBus.OnSignDefineApply -= OnSignApply;
		}


		private void DayStateChanged(DayState dayState)
		{
			if (dayState is DayConclusionState)
			{
				var reputationModule = GameModulesHandler.GameModules.GetModule<ReputationModule>();
				// Example: reputation 100 unlocks; 99.9 does not.
				if (reputationModule.Reputation >= 100f)
				{
					var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
					achievementModule.UnlockAchievement("max_reputation");
				}
			}
		}


		private void OnSignApply(string argSign)
		{
			// Example: "Dr. X" unlocks; "dr. X" or "Dr X" does not, since the prefix must match
			// exactly.
			if (argSign.StartsWith("Dr."))
			{
				var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
				achievementModule.UnlockAchievement("double_md");
			}
		}
	}
}
