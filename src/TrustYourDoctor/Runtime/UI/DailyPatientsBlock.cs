/*
 * Fills the day's income list from the daily records module. The slot pool is emptied, then one
 * slot is taken for each daily record and one for each daily income effector, both passed through
 * the shared IUiIncomeEntry interface. Total income and total reputation change are then written
 * to two labels. Because the pool is emptied first, calling this again replaces the list.
 */
using System.Collections.Generic;
using System.Linq;
using com.MiteZa.Misc;
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.PatientAcceptance;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;


namespace TrustYourDoctor.Runtime.UI
{
    public class DailyPatientsBlock : MonoBehaviour
    {
        [SerializeField]
        private Pool<TreatmentResultSlot> treatmentResultPool;
        [SerializeField]
        private TMP_Text dailyIncomeText;
        [SerializeField]
        private TMP_Text reputationIncreaseText;
        
        public void SetDailyPatients()
        {
            DailyRecordsGameModule dailyRecordsGameModule = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>();
            List<DailyRecord> dailyRecords = dailyRecordsGameModule.DailyRecords;

            treatmentResultPool.ReleaseAll();
            
            foreach (DailyRecord record in dailyRecords)
            {
                AddIncomeEntry(record);
            }

            // Effector income is added up in the same loop that creates its slots. An effector
            // whose TotalIncome has no value adds zero.
            int extraIncome = 0;
            foreach (var incomeEffector in dailyRecordsGameModule.DailyIncomeEffectors)
            {
                extraIncome += incomeEffector.TotalIncome.GetValueOrDefault();
                AddIncomeEntry(incomeEffector);
            }
            
            // For example, records earning 30 and 20 plus an effector adding 10 give "60£".
            int totalIncome = dailyRecords.Sum(r => r.TotalIncome) + extraIncome;
            dailyIncomeText.text = totalIncome + "£";
            
            float totalReputation = dailyRecords.Select(r => r.reputationChange).NotNull().Sum();
            // The section format gives a sign and at most one decimal: 2.54 shows "+2.5", -1 shows
            // "-1", and zero shows "0".
            reputationIncreaseText.text = totalReputation.ToString("+0.#;-0.#;0");

            // Local helper used by both loops. Each call takes the next slot from the pool.
            void AddIncomeEntry(IUiIncomeEntry entry)
            {
                TreatmentResultSlot slot = treatmentResultPool.GetNext();
                slot.SetData(entry);
            }
        }
    }
}
