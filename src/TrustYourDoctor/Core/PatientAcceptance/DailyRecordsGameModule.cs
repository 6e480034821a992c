/*
 * Keeps a per-day ledger of finished treatments and extra income entries, and turns each into
 * coins. Start subscribes to treatment-end and day-state events, and End removes the same
 * handlers. Each finished treatment becomes a DailyRecord, and a positive total from it is added
 * to the global coin count. AddIncomeEffector credits its entry's total at once. Entering a
 * working state snapshots reputation and sanity, and ResetDailyRecords empties both lists for the
 * next day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class DailyRecordsGameModule : GameModule
    {
        /// <summary>
        /// Assigned in Start, so Start must run before ResetDailyRecords or the treatment handler
        /// touches this list.
        /// </summary>
        public List<DailyRecord> DailyRecords { get; private set; }
        private float _dayStartReputation;
        public float DayStartReputation => _dayStartReputation;
        private float _dayStartSanity;
        public float DayStartSanity => _dayStartSanity;
        public List<IUiIncomeEntry> DailyIncomeEffectors = new List<IUiIncomeEntry>();
        
        public override void Start()
        {
            DailyRecords = new List<DailyRecord>();
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
            {
                eventGameModule.VisitorEventBus.OnTreatmentEnd += HandleTreatmentEnd;
                eventGameModule.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
            }
        }

        public override void End()
        {
            if (!GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule)) return;
            eventGameModule.VisitorEventBus.OnTreatmentEnd -= HandleTreatmentEnd;
            eventGameModule.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChanged;
        }
        
        public void AddIncomeEffector(IUiIncomeEntry entry)
        {
            DailyIncomeEffectors.Add(entry);

            // A null total counts as zero, and the amount is added to the coins straight away,
            // with no check that it is positive.
            var income = entry.TotalIncome.GetValueOrDefault();
            var globalModule = GameModulesHandler.GameModules.GetModule<GameVariables.GlobalGameVariablesModule>();
            globalModule.SetCoins(income + globalModule.GetCoins());
        }
            
        /// <summary>
        /// Builds the record from the finished treatment. dayIncome applies only when the score is
        /// above zero, and the int casts truncate. Example: income 10, multiplier 1.5,
        /// additionalIncome 2 and dayIncome 3 give baseIncome (int)(15 + 2 + 3) = 20, and a
        /// reputation income of 4 gives (int)(4 * 1.5) = 6.
        /// </summary>
        private void HandleTreatmentEnd(TreatmentModel argTreatmentModel)
        {
            var (treatmentIncome,treatmentReputationIncome) = argTreatmentModel.GetTreatmentIncome();
            float dayIncome = argTreatmentModel.TreatmentScore > 0 ? argTreatmentModel.additionalIncomeIfTreated : 0f;
            var dailyRecord = new DailyRecord
            {
                icon = argTreatmentModel.patientModel.CharacterInfo.characterProfilePicture,
                fullName = argTreatmentModel.patientModel.CharacterInfo.characterName,
                result = (int)argTreatmentModel.TreatmentScore,
                baseIncome = (int)(treatmentIncome * argTreatmentModel.incomeMultiplier + argTreatmentModel.additionalIncome
                             + dayIncome),
                reputationIncome = (int)(treatmentReputationIncome * argTreatmentModel.incomeMultiplier),
                reputationChange = argTreatmentModel.GetTreatmentReputation(),
            };
            DailyRecords.Add(dailyRecord);
            Debug.Log($"base Income:{treatmentIncome}, reputationIncome: {treatmentReputationIncome}");
            var totalTreatmentIncome = dailyRecord.baseIncome + dailyRecord.reputationIncome;
            // Only a positive total reaches the coins, so a loss is kept in the ledger but never
            // subtracted; the example above adds 26 coins.
            if (totalTreatmentIncome > 0)
            {
                var globalModule = GameModulesHandler.GameModules.GetModule<GameVariables.GlobalGameVariablesModule>();
                var coins = globalModule.GetCoins();
                globalModule.SetCoins(coins + totalTreatmentIncome);
            }
        }
        
        public void ResetDailyRecords()
        {
            DailyRecords.Clear();
            DailyIncomeEffectors.Clear();
        }

        /// <summary>
        /// Runs on every day-state change but acts only for working states, and overwrites the
        /// snapshots each time one begins.
        /// </summary>
        private void OnDayStateChanged(DayState argDayState)
        {
            if (argDayState is not IWorkingState) return;
            _dayStartReputation = GameModulesHandler.GameModules.GetModule<ReputationModule>().Reputation;
            _dayStartSanity = GameModulesHandler.GameModules.GetModule<SanityModule>().SanityValue;
            Debug.Log($"DSS Day Start Sanity: {_dayStartSanity}");
        }

        /// <summary>
        /// Replaces both lists with assets loaded from the Resources folder "TEMP"; no coins are
        /// credited for them.
        /// </summary>
        public void E_SetTestingData()
        {
            DailyRecords = Resources.LoadAll<DailyRecordDataObject>("TEMP").Select(r=>r.record).ToList();
            DailyIncomeEffectors = Resources.LoadAll<IncomeEntryDataObject>("TEMP").Cast<IUiIncomeEntry>().ToList();
        }
    }

    [Serializable]
    public class DailyRecord : IUiIncomeEntry
    {
        public Sprite icon;
        public LocalizedField fullName;
        public int result;
        public int baseIncome;
        public int reputationIncome;
        public float reputationChange;
        /// <summary>
        /// Sum of both income parts. The explicit interface member wraps it as a nullable that is
        /// never null.
        /// </summary>
        public int TotalIncome => baseIncome + reputationIncome;

        public string Income
        {
            get
            {
                // No base income gives an empty string, even when reputation income is positive.
                // Example: 20 and 6 give "20 + 6 $", and 20 and 0 give "20 $".
                if(baseIncome<=0) return "";
                var strBuilder = new System.Text.StringBuilder();
                strBuilder.Append(baseIncome);
                if (reputationIncome > 0)
                {
                    strBuilder.Append($" + {reputationIncome}");
                }
                strBuilder.Append(" $");
                return strBuilder.ToString();
            }
        }

        public LocalizedField Header => fullName;
        public LocalizedField Result
        {
            get
            {
                // Copied into a float local because the helper takes the score by in reference,
                // which needs a variable of that type.
                float score = result;
                return TreatmentUtils.TreatmentScoreAsLocalizedField(in score);
            }
        }
        public float? ReputationChange => reputationChange;
        int? IUiIncomeEntry.TotalIncome => TotalIncome;
        public Sprite Icon => icon;
    }
}
