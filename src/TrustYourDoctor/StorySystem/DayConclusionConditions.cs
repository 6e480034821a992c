/*
 * Story conditions that judge the day from the daily records module. Some compare the share of
 * cured or worsened results against a percentage. Others compare counts of dead or healed results
 * against a target, and one checks whether reputation changes summed to a positive total. A result
 * of 1 or more counts as healed, -1 or less as ill, and -3 or less as dead.
 */
using System;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
	[System.Serializable]
	public abstract class DayConclusionCondition : ICondition
	{
		public abstract bool Evaluate();
	}

	[Serializable]
	public class DayPatientsCured : DayConclusionCondition
	{
		[SerializeField] private int targetPercent;

		public override bool Evaluate()
		{
			var dailyRecordsModule = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>();

			var totalCount = dailyRecordsModule.DailyRecords.Count;
			var healCount = dailyRecordsModule.DailyRecords.Count(x => x.result >= 1);

			// Example: 3 healed out of 4 records gives 75, which meets a target of 75. With no
			// records the percentage is 0, so only a target of 0 or less passes.
			var percentCured = totalCount == 0 ? 0 : (float) healCount / totalCount * 100;
			return percentCured >= targetPercent;
		}
	}

	[Serializable]
	public class DayPatientsIll : DayConclusionCondition
	{
		[SerializeField] private int targetPercent;

		public override bool Evaluate()
		{
			var dailyRecordsModule = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>();

			var totalCount = dailyRecordsModule.DailyRecords.Count;
			// Every result of -3 or below is also -1 or below, so dead patients count as ill here
			// too.
			var healCount = dailyRecordsModule.DailyRecords.Count(x => x.result <= -1);

			var percentCured = totalCount == 0 ? 0 : (float) healCount / totalCount * 100;
			return percentCured >= targetPercent;
		}
	}
	
	[Serializable]
	public class DayPatientsDead : DayConclusionCondition
	{
		[SerializeField] private int target;

		public override bool Evaluate()
		{
			var dailyRecordsModule = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>();
			var deadCount = dailyRecordsModule.DailyRecords.Count(x => x.result <= -3);
			return deadCount >= target;
		}
	}

	[Serializable]
	public class DayMinimumHealCount : DayConclusionCondition
	{
		[SerializeField] private bool invert;
		[SerializeField] private int targetCount = 1;

		public override bool Evaluate()
		{
			var healCount = GameModulesHandler.GameModules
				.GetModule<DailyRecordsGameModule>()
				.DailyRecords
				.Count(x => x.result >= 1);

			return invert != (healCount >= targetCount);
		}
	}

	[Serializable]
	public class ReputationImprove : DayConclusionCondition
	{
		public override bool Evaluate()
		{
			var reputationDifference = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>()
				.DailyRecords
				.Sum(x => x.reputationChange);

			// No records sum to 0, which does not count as an improvement.
			return reputationDifference > 0;
		}
	}
}
