/*
 * A pooled row that shows one patient's treatment result from an IUiIncomeEntry: header, result,
 * income with a £ suffix, an optional icon and a signed reputation change. Release hands the slot
 * back to the Pool assigned to it.
 */
using com.MiteZa.Misc;
using MiteZa.Core.Localization;
using TMPro;
using TrustYourDoctor.Core.DayConclusion;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class TreatmentResultSlot : MonoBehaviour, IPoolItem<TreatmentResultSlot>
    {
        [SerializeField] private Image patientIcon;
        [SerializeField] private LocalizedText PatientFullNameText;
        [SerializeField] private LocalizedText resultText;
        [SerializeField] private TMP_Text givenMoneyText;
        [SerializeField] private LocalizedText reputationChangeText;

        public void SetData(IUiIncomeEntry argIncomeEntry)
        {
            PatientFullNameText.SetField(argIncomeEntry.Header);
            resultText.SetField(argIncomeEntry.Result);
            
            var income = argIncomeEntry.TotalIncome;
            var repChange = argIncomeEntry.ReputationChange;
            
            // With no income value the text is emptied, which clears anything left from the slot's
            // previous use.
            givenMoneyText.text = income.HasValue 
                ? $"{income.Value}£" 
                : string.Empty;
            
            // The sprite is replaced only when both the image and the entry's icon exist.
            // Otherwise the previous sprite stays.
            if (patientIcon && argIncomeEntry.Icon)
            {
                patientIcon.sprite = argIncomeEntry.Icon;
            }

            if (repChange.HasValue && reputationChangeText)
            {
                // The three-part format prints positives with a plus sign, negatives with a minus
                // sign and zero as "0", with at most one decimal. For example, 3 gives "+3", -1.5
                // gives "-1.5" and 0 gives "0".
                reputationChangeText.SetFormatting(repChange.Value.ToString("+0.#;-0.#;0"));
            }
            else
            {
                reputationChangeText.SetField(null);
            }
        }

        /// <summary>
        /// Assigned by the owning pool. Release relies on it being set.
        /// </summary>
        public Pool<TreatmentResultSlot> Pool { get; set; }
        public void Release()
        {
            Pool.Release(this);
        }
    }
}
