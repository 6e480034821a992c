/*
 * Runs the end-of-day spending step. InitDayConclusion sends the day's income to analytics, builds
 * models from the expenditures whose conditions hold, and auto-checks the first model of each
 * group. The UI can then read expenditureModels and GetCheckedPrice. FinalizeDayConclusion charges
 * the checked total, calls Buy on every model and advances the day state machine. Setup must run
 * first, because both assets are read from its fields. TryGetHappenedStuff separately picks one
 * end-of-day event and records non-repeatable picks in the save data.
 */
using System;
using System.Linq;
using MiteZa.AnalyticsModule;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Bankruptcy;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.UI.Expenditures;
using UnityEngine;

namespace TrustYourDoctor.Core.DayConclusion
{
    public class DayConclusionGameModule : GameModule
    {
        private bool testMode = false;

        private DayConclusionStuffHappened stuffHappened = null;
        
        private DoctorExpenditureData expenditureData;
        
        public DoctorExpenditureData ExpenditureData => expenditureData;

        /// <summary>
        /// Filled by InitDayConclusion and set back to null by Buy, so GetCheckedPrice and
        /// PayExpenditure must run between those two calls.
        /// </summary>
        public ExpenditureModel[] expenditureModels;

        public void Setup(DayConclusionStuffHappened stuffHappened, DoctorExpenditureData expenditureData)
        {
            this.stuffHappened = stuffHappened;
            this.expenditureData = expenditureData;
        }

        public void InitDayConclusion()
        {
            SendCoinAnalytics();

            expenditureModels = expenditureData.doctorExpenditures
                .Where(x => testMode || x.IsConditionsTrue())
                .Select(CreateModel)
                .ToArray();

            // CREATE AUTO SELECT BASED ON EXPENDITURE GROUP
            var triggeredGroups = new System.Collections.Generic.List<string>();

            // Only the first model of each non-blank group gets SetAutoCheck, because that group
            // is then recorded. Blank groups are never recorded, so every blank-group model gets
            // it. Example: groups A, A, empty, B auto-check the first, third and fourth models.
            foreach (var expenditureModel in expenditureModels)
            {
                if (!triggeredGroups.Contains(expenditureModel.Group))
                {
                    expenditureModel.SetAutoCheck();

                    if (!string.IsNullOrWhiteSpace(expenditureModel.Group))
                    {
                        triggeredGroups.Add(expenditureModel.Group);
                    }
                }
            }

            if (testMode)
            {
                GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().SetCoins(120);
            }
        }

        private static ExpenditureModel CreateModel(DoctorExpenditureData.Expenditure expenditure)
        {
            // CountedExpenditure derives from SingleExpenditure, so its arm has to stay above the
            // SingleExpenditure arm. Otherwise counted entries would get a SingleExpenditureModel.
            return expenditure switch
            {
                DoctorExpenditureData.CountedExpenditure countedExpenditure =>
                    new CountedExpenditureModel(countedExpenditure),
                DoctorExpenditureData.SingleExpenditure singleExpenditure => new SingleExpenditureModel(
                    singleExpenditure),
                DoctorExpenditureData.MultipleExpenditure multipleExpenditure => new MultipleExpenditureModel(
                    multipleExpenditure),
                _ => throw new System.Exception("Cannot create model for expenditure")
            };
        }

        /// <summary>
        /// Returns total cost of checked expenditures.
        /// </summary>
        public int GetCheckedPrice(params string[] exceptedGroups)
        {
            // Models whose group is named in exceptedGroups are left out, but blank-group models
            // always count. Example: checked prices A 5, B 3 and ungrouped 2 give 10 with no
            // arguments and 7 with "B".
            int price = 0;

            foreach (var expenditureModel in expenditureModels)
            {
                string group = expenditureModel.Group;

                if (!string.IsNullOrWhiteSpace(group) && exceptedGroups.Contains(@group))
                {
                    continue;
                }

                price += expenditureModel.GetCheckedPrice();
            }

            return price;
        }

        public void FinalizeDayConclusion()
        {
            Debug.Log("Finalize Day conclusion");
            // Payment must come before Buy, because Buy clears the models that GetCheckedPrice
            // reads.
            PayExpenditure();
            Buy();
            GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
        }

        /// <summary>
        /// Make purchases
        /// </summary>
        public void Buy()
        {
            // Clearing the models at the end makes a second call return here without buying twice.
            if (!GameStatesModule.IsGameplay || expenditureModels == null)
            {
                return;
            }

            foreach (var expenditureModel in expenditureModels)
            {
                expenditureModel.Buy();
            }

            expenditureModels = null;
        }

        /// <summary>
        /// Pay for selected expenditures 
        /// </summary>
        private void PayExpenditure()
        {
            int expenditurePrice = GetCheckedPrice();
            var globalGameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            int currentCoins = globalGameVariablesModule.GetCoins();
            // The checked total is subtracted directly and this method applies no floor, so the
            // stored coins can go below zero.
            globalGameVariablesModule.SetCoins(currentCoins - expenditurePrice);
        }

        #region Analytics

        private void SendCoinAnalytics()
        {
            if (testMode || !GameModulesHandler.GameModules.TryGetModule(out DailyRecordsGameModule dailyRecordsGameModule))
            {
                return;
            }
            
            // Effectors with no TotalIncome count as zero. The sum of both sources becomes the
            // value of a Day_N/Income design event.
            int dailyIncome = dailyRecordsGameModule.DailyIncomeEffectors.Sum(e => e.TotalIncome.GetValueOrDefault()) + dailyRecordsGameModule.DailyRecords.Sum(x => x.TotalIncome);
            var globalGameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>().TriggerEvent(new DesignEvent(new []{$"Day_{globalGameVariablesModule.GetCurrentDay()}", "Income"})
            {
                Value = dailyIncome,
            });
        }

        #endregion
        
        #region Stuffs

        public bool TryGetHappenedStuff(out Stuff outStuff)
        {
            outStuff = null;
            // An unassigned asset reference converts to false, so no stuff is offered.
            if (!stuffHappened)
            {
                return false;
            }
            
            if (testMode)
            {
                // Test mode skips the conditions and the save record, and returns the entry with
                // the longest translated text.
                outStuff = stuffHappened.stuffs
                    .OrderByDescending(s => s.localizedField.GetTranslation().Length.Debug())
                    .FirstOrDefault();

                return outStuff != null;
            }
            
            
            DayConclusionSaveModule dayConclusionSaveModule = SaveUtils.SaveData.GetModule<DayConclusionSaveModule>();
            

            // A stuff qualifies when all its conditions evaluate true, with an empty list counting
            // as true. It must also be repeatable, or have an Id not yet in calledStuffs.
            Stuff[] possibleStuffs = stuffHappened.stuffs.Where(x => x.conditions.All(c => c.Evaluate()) && (x.repeatable || (!x.repeatable && !dayConclusionSaveModule.calledStuffs.Contains(x.Id)))).ToArray();
           

            if (possibleStuffs.Length == 0)
            {
                return false;
            }

            // Only the highest priority tier is kept, and one entry from it is chosen at random.
            // With priorities 1, 3 and 3, either 3 can come back.
            int maxPriority = possibleStuffs.Max(x => x.priority);
            var orderedStuffs = possibleStuffs.Where(x => x.priority == maxPriority);
            outStuff = orderedStuffs.GetRandom();
            // Recording the Id keeps a non-repeatable stuff out of every later call that uses the
            // same save data.
            if (!outStuff.repeatable)
            {
                dayConclusionSaveModule.calledStuffs.Add(outStuff.Id);
            }
            return true;
        }

        #endregion
    }
}
