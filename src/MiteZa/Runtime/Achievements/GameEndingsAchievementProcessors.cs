/*
 * Unlocks the achievement named by each started ending, and for neutral endings also checks for a
 * harmless playthrough. StartProcessor and EndProcessor add and remove the single ending-started
 * handler.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.Cult;
using TrustYourDoctor.Runtime.EventsBus;

namespace MiteZa.Runtime.Achievements
{
	public class GameEndingsAchievementProcessors : AchievementProcessor
	{
		public override void StartProcessor()
		{
			var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
			eventModule.EndingEventBus.OnEndingStarted += OnEndingStarted;
		}


		public override void EndProcessor()
		{
			var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
			eventModule.EndingEventBus.OnEndingStarted -= OnEndingStarted;
		}


		private void OnEndingStarted(EndingInfo argEndingInfo)
		{
			var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
			achievementModule.UnlockAchievement(argEndingInfo.TriggeredAchievementKey);
			if (argEndingInfo.EndingType == EndingInfo.EndingTypeEnum.Neutral)
			{
				var cultMedicineModule = GameModulesHandler.GameModules.GetModule<CultMedicineGameModule>();
				// Counts recorded treatments whose score value is below zero.
				var fatalTreatmentsCount = GameStatistics.GetTreatmentCountByScore(x => x.Value < 0, 29);
				var cultMedicineUsedCount = cultMedicineModule.cultMedicineUsed.Count;
				// did_no_harm needs no negative-score treatments and an empty cult medicine used
				// collection together.
				if (fatalTreatmentsCount <= 0 && cultMedicineUsedCount <= 0)
				{
					achievementModule.UnlockAchievement("did_no_harm");
				}
			}
		}
	}
}
