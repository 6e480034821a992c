/*
 * Collects small serializable ICondition checks that read live game state when Evaluate is called:
 * coin totals, the current day, inventories, the current lighting and creatures. Each check
 * queries a module through GameModulesHandler or the GameInventories singleton, so the answer
 * reflects the moment of evaluation. Several checks take an invert flag that flips the outcome.
 */
using System;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
	[Serializable]
	public class CoinCondition : ICondition
	{
		public int requiredCoins;

		public bool Evaluate()
		{
			// The comparison is inclusive: 10 coins pass a requirement of 10.
			return GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCoins() >= requiredCoins;
		}
	}

	[Serializable]
	public class DayCondition : ICondition
	{
	    [Tooltip("Inclusive")]
	    public int minDay;
	    [Tooltip("Exclusive")]
		public int maxDay;

		public bool Evaluate()
		{
			var day = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
			// The range is half-open: minDay 3 and maxDay 5 pass on days 3 and 4 only, and a
			// maxDay not above minDay never passes.
			return day >= minDay && day < maxDay;
		}
	}

	[Serializable]
	public class ConcreteDayCondition : ICondition
	{
		public int day;

		public bool Evaluate()
		{
			return GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay() == day;
		}
	}
	
	[Serializable]
	public class HasMedicineCondition : ICondition
	{
		public bool Evaluate()
		{
			return GameInventories.Instance.medicines.AnyMedicineLeft;
		}
	}

	[Serializable]
	public class HasLightingCondition : ICondition
	{
		public bool Evaluate()
		{
			// Passes whenever any lighting is currently set.
			return GameModulesHandler.GameModules.GetModule<LightingGameModule>().CurrentLighting != null;
		}
	}
	
	[Serializable]
	public class HasItemCondition : ICondition
	{
		[SerializeField] private bool invert;
		[SerializeField] private GameItemInfo item;
		
		public bool Evaluate()
		{
			var hasItem = GameInventories.Instance.doctorItems.HasItem(item.itemKey);
			// The inequality acts as an exclusive or: with invert false it passes when the item is
			// held, and with invert true it passes when the item is not held.
			return invert != hasItem;
		}
	}
	
	[Serializable]
	public class HasMoneyCondition : ICondition
	{
		[SerializeField] private int amount;
		
		public bool Evaluate()
		{
			return GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCoins() >= amount;
		}
	}
	
	[Serializable]
	public class HasAnyDiagnosisToolCondition : ICondition
	{
		public bool Evaluate()
		{
			return GameInventories.Instance.toolBox.HasAnyTool;
		}
	}
	
	[Serializable]
	public abstract class CreatureCondition : ICondition
	{
		[SerializeField] protected CreatureInfo creatureInfo;
	
		public abstract bool Evaluate();
	}
	
	[Serializable]
	public class HasCreatureCondition : CreatureCondition
	{
		public bool invertResult;
		
		public override bool Evaluate()
		{
			CreaturesModule module = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
			// invertResult selects between the creature check and its negation.
			return !invertResult ? module.HasCreature(creatureInfo) : !module.HasCreature(creatureInfo);
		}
	}
	
	[Serializable]
	public class ActiveCreatureCondition : CreatureCondition
	{
		public bool invertResult;

		public override bool Evaluate()
		{
			CreaturesModule module = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
			// Checks by creatureKey rather than by the CreatureInfo itself; invertResult flips the
			// answer.
			return !invertResult ? module.IsActive(creatureInfo.creatureKey) : !module.IsActive(creatureInfo.creatureKey);
		}
	}
}
