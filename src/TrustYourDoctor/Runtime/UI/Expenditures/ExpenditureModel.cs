/*
 * Tracks how many units of each expenditure info a player selects. Subclass constructors fill the
 * shared dictionary with zero counts, and the selection methods then change those counts and raise
 * the success or failed events. TryAdd and SetAutoCheck measure affordability as the current coins
 * minus the day conclusion module's checked price. Buy turns the final counts into restocks and
 * achievement unlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using TrustYourDoctor.Core.DayConclusion;
using static TrustYourDoctor.Core.DayConclusion.DoctorExpenditureData;
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.Expenditures
{
	public abstract class ExpenditureModel
	{
		public event Action<DoctorExpenditureInfo> OnSwitchSuccess;
		public event Action<DoctorExpenditureInfo> OnSwitchFailed;

		protected readonly Expenditure expenditure;
		/// <summary>
		/// Keys are registered by subclass constructors and values are selected counts. Indexer
		/// lookups on infos that were never registered throw KeyNotFoundException.
		/// </summary>
		protected readonly Dictionary<DoctorExpenditureInfo, int> expenditureInfos = new();

		protected ExpenditureModel(Expenditure expenditure)
		{
			this.expenditure = expenditure;
		}

		public string ExpenditureId => expenditure.titleForEditor;
		public LocalizedField Title => expenditure.title;
		public Sprite Icon => expenditure.icon;
		public string Group => expenditure.group;
		public int ExpendituresCount => expenditureInfos.Count;
		public ExpenditureItemView OverrideView => expenditure.overrideDefaultView;

		/// <summary>
		/// Each info's price is counted once whatever its count, so infos priced 5 and 3 give 8
		/// even when neither is selected.
		/// </summary>
		public int GetPrice()
		{
			int price = 0;
			foreach ((DoctorExpenditureInfo expenditureInfo, int _) in expenditureInfos)
			{
				price += expenditureInfo.price;
			}

			return price;
		}

		/// <summary>
		/// For example, an info priced 5 with count 2 plus one priced 3 with count 0 gives 10.
		/// </summary>
		public int GetCheckedPrice()
		{
			int price = 0;
			foreach ((DoctorExpenditureInfo expenditureInfo, int count) in expenditureInfos)
			{
				if (count > 0)
				{
					price += expenditureInfo.price * count;
				}
			}

			return price;
		}

		public DoctorExpenditureInfo GetExpenditureAt(int argIndex)
		{
			// The index follows the dictionary's enumeration order, and an index out of range
			// throws.
			return expenditureInfos.ElementAt(argIndex).Key;
		}

		public void Add(DoctorExpenditureInfo argExpenditureInfo)
		{
			GlobalGameVariablesModule variablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
			DayConclusionGameModule conclusionModule = GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>();

			int balance = variablesModule.GetCoins();
			int checkedExpenses = conclusionModule.GetCheckedPrice();

			// Unlike TryAdd, this increments without checking whether the coins cover the price.
			expenditureInfos[argExpenditureInfo]++;
			OnSwitchSuccess?.Invoke(argExpenditureInfo);
		}

		public void TryAdd(DoctorExpenditureInfo argExpenditureInfo)
		{
			GlobalGameVariablesModule variablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
			DayConclusionGameModule conclusionModule = GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>();

			int balance = variablesModule.GetCoins();
			int checkedExpenses = conclusionModule.GetCheckedPrice();
			// These are the free coins: 100 coins with 70 already checked leaves 30. An info
			// priced 30 succeeds, while one priced 31 raises OnSwitchFailed and leaves its count
			// unchanged.
			int diff = balance - checkedExpenses;

			if (diff >= argExpenditureInfo.price)
			{
				expenditureInfos[argExpenditureInfo]++;
				OnSwitchSuccess?.Invoke(argExpenditureInfo);
			}
			else
			{
				OnSwitchFailed?.Invoke(argExpenditureInfo);
			}
		}

		public void TrySubtract(DoctorExpenditureInfo argExpenditureInfo)
		{
			// There is no lower bound here, and OnSwitchSuccess is raised every time.
			expenditureInfos[argExpenditureInfo]--;
			OnSwitchSuccess?.Invoke(argExpenditureInfo);
		}

		public bool AllSelectableSelected()
		{
			foreach ((DoctorExpenditureInfo expenditureInfo, int count) in expenditureInfos)
			{
				// Only infos whose type is in use are required, so an empty dictionary returns
				// true.
				if (expenditureInfo.type.IsUsed && count < 1)
				{
					return false;
				}
			}

			return true;
		}

		public void SelectAll()
		{
			// The loop iterates over a copy because TryAdd writes to expenditureInfos, and writing
			// to the dictionary being enumerated would invalidate the enumerator.
			foreach ((DoctorExpenditureInfo expenditureInfo, int count) in new Dictionary<DoctorExpenditureInfo, int>(expenditureInfos))
			{
				if (expenditureInfo.type.IsUsed && count == 0)
				{
					TryAdd(expenditureInfo);
				}
			}
		}

		public void DeselectAll()
		{
			foreach ((DoctorExpenditureInfo expenditureInfo, int count) in new Dictionary<DoctorExpenditureInfo, int>(expenditureInfos))
			{
				// Only counts of exactly 1 are decremented, so a count of 2 stays as it is.
				if (count == 1)
				{
					TrySubtract(expenditureInfo);
				}
			}
		}

		public int SelectedCount(DoctorExpenditureInfo argExpenditureInfo)
		{
			return expenditureInfos[argExpenditureInfo];
		}

		public void SetAutoCheck()
		{
			Debug.Log($"Set auto check {expenditure.GetType()}");

			if (!expenditure.isAutoCheck)
			{
				return;
			}

			GlobalGameVariablesModule variablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
			DayConclusionGameModule conclusionModule = GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>();

			List<DoctorExpenditureInfo> expendituresToCheck = new();
			foreach ((DoctorExpenditureInfo expenditureInfo, int _) in expenditureInfos)
			{
				// Free or negative-priced infos are always selected, with no balance check.
				if (expenditureInfo.price <= 0)
				{
					expendituresToCheck.Add(expenditureInfo);
					continue;
				}

				// Counts are written only after this loop, so every priced info is compared
				// against the same free coins. With 30 free coins, two infos at 20 both qualify.
				int balance = variablesModule.GetCoins();
				int checkedExpenses = conclusionModule.GetCheckedPrice();
				int diff = balance - checkedExpenses;

				if (diff >= expenditureInfo.price)
				{
					expendituresToCheck.Add(expenditureInfo);
				}
			}

			foreach (DoctorExpenditureInfo checkedExpenditureInfo in expendituresToCheck)
			{
				// The count is set to 1 rather than incremented, and no success event is raised.
				expenditureInfos[checkedExpenditureInfo] = 1;
			}
		}

		/// <summary>
		/// Restocks once per selected unit. The achievement unlocks only when the count is above zero.
		/// </summary>
		public void Buy()
		{
			foreach ((DoctorExpenditureInfo expenditureInfo, int count) in expenditureInfos)
			{
				for (int i = 0; i < count; i++)
				{
					// A count of zero or below skips the loop and does not restock.
					expenditureInfo.type.Restock();
				}

				if (count > 0 && !string.IsNullOrWhiteSpace(expenditureInfo.triggeredAchievementKey))
				{
					// Achievements are looked up in the global modules rather than the game
					// modules.
					GameModulesHandler.GlobalModules
					                  .GetModule<AchievementsModule>()
					                  .UnlockAchievement(expenditureInfo.triggeredAchievementKey);
				}
			}
		}
	}
}
