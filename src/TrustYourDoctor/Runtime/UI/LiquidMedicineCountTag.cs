/*
 * Shows how full the main medicine for one illness category is, as a whole-number percentage. The
 * medicine is looked up once in Awake, and each enable subscribes again to its fill event and
 * refreshes the label at once.
 */
using MiteZa.Core;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;
using TMPro;

namespace TrustYourDoctor.Runtime.UI
{
    public class LiquidMedicineCountTag : MonoBehaviour
    {
        [SerializeField]
        private IllnessCategory illnessCategory;
        [SerializeField]
        private TextMeshProUGUI countText;
        private MainMedicineComponent medicine;
        private void Awake()
        {
            medicine = Singleton<GameInventories>.Instance.medicines.GetMainMedicine(illnessCategory);
            // With no medicine for this category, the label is never updated.
            if (medicine == null) return;
            medicine.OnFillValueChanged += OnMedicineFillChanged;
            OnMedicineFillChanged(medicine.Count);
        }
        private void OnEnable()
        {
            if (!medicine) return;
            // Removing before adding keeps exactly one subscription, since Awake has already
            // subscribed before the first OnEnable.
            medicine.OnFillValueChanged -= OnMedicineFillChanged;
            medicine.OnFillValueChanged += OnMedicineFillChanged;
            OnMedicineFillChanged(medicine.Count);
        }
        private void OnDisable()
        {
            if (medicine) medicine.OnFillValueChanged -= OnMedicineFillChanged;
        }
        private void OnMedicineFillChanged(int argFillValue)
        {
            // The event's value is ignored, and the fraction is read and rounded up instead: 0.423
            // becomes 42.3 and then 43, so any nonzero fill shows at least 1%.
            int count = Mathf.CeilToInt(medicine.AmountAsFraction * 100f);
            countText.text = string.Format("{0}%", count);
        }
    }
}
