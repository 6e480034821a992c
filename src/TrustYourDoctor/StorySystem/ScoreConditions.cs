/*
 * Gathers conditions built on accumulated results: daily reputation records, story flags,
 * treatment score statistics, fishman counts and gravedigger kills. StatisticsCondition supplies a
 * comparison type and a target. The treatment variants count scored treatments over a number of
 * days using a subclass predicate and compare that count with the target. The other checks read
 * flags or counters from game modules or the save data when evaluated.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
	[Serializable]
	public class ReputationWorsen : DayConclusionCondition
	{
		public override bool Evaluate()
		{
			var dailyRecords = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>().DailyRecords;
			// Sums the reputation changes in the daily records; an empty record list sums to 0 and
			// does not count as worsening.
			return dailyRecords.Sum(x => x.reputationChange) < 0;
		}
	}
	
	[Serializable]
	public class HasFlagCondition : ICondition
	{
		public string[] requiredFlags;
		
		public bool Evaluate()
		{
			return GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags(requiredFlags);
		}
	}
	
	[Serializable]
	public class HasNoFlagCondition : ICondition
	{
		public string[] bannedFlags;

		/// <summary>
		/// Checks each banned flag with HasFlags, so it fails as soon as any one banned flag is set.
		/// </summary>
		public bool Evaluate()
		{
			var variables = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
			// An empty bannedFlags array passes.
			return !bannedFlags.Any(flag => variables.HasFlags(new[] { flag }));
		}
	}
	
	[Serializable]
	public abstract class StatisticsCondition : ICondition
	{
		public enum Type
		{
			More,
			Less,
			Equals
		}
	
		[SerializeField] protected Type type;
		[SerializeField] protected int target;
	
		public abstract bool Evaluate();
	}

	[Serializable]
	public abstract class TreatmentStatisticsCondition : StatisticsCondition
	{
		[SerializeField] private int daysCount;
		
		protected abstract Func<KeyValuePair<int, float>, bool> Predicate { get; }
		
		public override bool Evaluate()
		{
			var deathCount = GameStatistics.GetTreatmentCountByScore(Predicate, daysCount);

			// Example: type Less with target 2 passes when 0 or 1 matching treatments are counted;
			// an unknown type fails.
			return type switch
			{
				Type.More   => deathCount > target,
				Type.Less   => deathCount < target,
				Type.Equals => deathCount == target,
				_           => false
			};
		}
	}
	
	[Serializable]
	public sealed class DeathStatisticsCondition : TreatmentStatisticsCondition
	{
		protected override Func<KeyValuePair<int, float>, bool> Predicate
		{
			// Counts only scores exactly equal to -3.
			get => x => x.Value == -3f;
		}
	}
	
	[Serializable]
	public sealed class NonDeathStatisticsCondition : TreatmentStatisticsCondition
	{
		protected override Func<KeyValuePair<int, float>, bool> Predicate
		{
			// Counts scores above -3, so this predicate and the death predicate together leave out
			// any score below -3.
			get => x => x.Value > -3f;
		}
	}
	
	[Serializable]
	public class DeadFishmanCondition : StatisticsCondition
	{
		public override bool Evaluate()
		{
			// Passes once the saved KillCount reaches target; target 3 passes at 3 or more kills.
			return SaveUtils.SaveData.GetModule<FishmanSaveModule>().KillCount >= target;
		}
	}
	
	[Serializable]
	public class AllFishmanCondition : StatisticsCondition
	{
		public override bool Evaluate()
		{
			return GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>().AllFishmenCount >= target;
		}
	}
	
	[Serializable]
	public class GravediggerCurrentKillsCondition : ICondition
	{
		[SerializeField]
		[Tooltip("Inclusive")]
		private int minKills;
		[SerializeField]
		[Tooltip("Inclusive")]
		private int maxKills;
		[SerializeField] private string paperKey;
		
		public bool Evaluate()
		{
			var killCount = GameModulesHandler.GameModules.GetModule<TrustYourDoctor.Core.Gravedigger.GravediggerGameModule>().GetKilledPeople(paperKey);
			// Both bounds are inclusive: minKills 1 and maxKills 3 pass for 1, 2 or 3 kills under
			// paperKey.
			return killCount >= minKills && killCount <= maxKills;
		}
	}
}
