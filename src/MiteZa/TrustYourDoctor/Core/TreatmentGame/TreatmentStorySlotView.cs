/*
 * Draws one row of the treatment story: its number, one child per medicine used, the clamped score
 * delta as text, and a fill tinted from a gradient. Medicine children are cloned from templates
 * under container and tracked in _usedMedicines. Each new slot destroys the old children before
 * adding its own. OnEnable resets the row to an empty look until SetTreatmentSlot is called.
 */
using System.Collections.Generic;
using MiteZa.Core.Localization;
using Evdevel.Extensions;
using TMPro;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class TreatmentStorySlotView : MonoBehaviour
    {
        [SerializeField] TMP_Text effectText;
        [SerializeField] TMP_Text indexText;
        [SerializeField] Image fillImage;
        [SerializeField] Gradient colorByScore;

        [SerializeField] RectTransform container;
        [SerializeField] LocalizedText medicineUsageJustText;
        [SerializeField] MedicineUsageWithIcon medicineUsageWithIcon;

        /// <summary>
        /// Owned by this view. Only objects instantiated here go in, and ClearUsedMedicines
        /// destroys and forgets them all.
        /// </summary>
        readonly List<GameObject> _usedMedicines = new List<GameObject>();
        
        void OnEnable()
        {
            fillImage.gameObject.SetActive(false);
            ClearUsedMedicines();
            effectText.text = "";
        }

        public void SetTreatmentSlot(TreatmentSlot argTreatmentSlot)
        {
            ClearUsedMedicines();
            foreach (TreatmentSlot.SlotMedicine medicineSlot in argTreatmentSlot.slotMedicines)
            {
                // Main medicines get an icon row. Any other medicine gets a text row keyed by its
                // ToString.
                if (medicineSlot.medicine is MainMedicine mainMedicine)
                {
                    AddUsedMedicineWithIcon(mainMedicine, argTreatmentSlot.usedSyringe, argTreatmentSlot.isUsedByPatient);
                }
                else
                {
                    AddUsedMedicineJustText(medicineSlot);

                }
            }
            
            // Shows the delta clamped to ±3 with a sign and at most one decimal. 4.5 shows "+3",
            // -0.5 shows "-0.5", and 0 shows "0".
            effectText.text = $"{Mathf.Clamp(argTreatmentSlot.scoreDelta, -3f, 3f):+0.#;-0.#;0}";
            // The gradient is sampled at the unclamped delta normalized over -3..3. The alpha is
            // then fixed at 0.8, whatever the gradient holds.
            float wsf = argTreatmentSlot.scoreDelta.Normalized(-3f, 3f);
            fillImage.gameObject.SetActive(true);
            var color = colorByScore.Evaluate(wsf);
            fillImage.color = new Color(color.r, color.g, color.b, 0.8f);
        }

        void ClearUsedMedicines()
        {
            foreach (GameObject gameObject in _usedMedicines)
            {
                Destroy(gameObject);
            }
            _usedMedicines.Clear();
        }
        
        void AddUsedMedicineJustText(TreatmentSlot.SlotMedicine medicineSlot)
        {
            LocalizedText justText = Instantiate(medicineUsageJustText, container);
            // Activated explicitly so the copy shows even when the template object is kept
            // inactive.
            justText.gameObject.SetActive(true);
            _usedMedicines.Add(justText.gameObject);
            // The medicine's ToString text is used directly as the localization key.
            justText.SetKey(medicineSlot.medicine.ToString());
        }

        void AddUsedMedicineWithIcon(MainMedicine argMedicine, GameItem usedSyringe, bool usedByPatient)
        {
            MedicineUsageWithIcon medicine = Instantiate(medicineUsageWithIcon, container);
            medicine.gameObject.SetActive(true);
            _usedMedicines.Add(medicine.gameObject);
            medicine.icon.sprite = argMedicine.illnessCategory.icon;
            // Dose text starts hidden and is shown only when the big syringe was used or the
            // patient dosed themselves.
            medicine.doseText.gameObject.SetActive(false);
            if ((usedSyringe != null && usedSyringe.gameItemInfo.itemKey == "big_syringe") || usedByPatient)
            {
                medicine.doseText.gameObject.SetActive(true);
                medicine.doseText.text = argMedicine.Amount.ToString();
            }
        }

        public void SetIndex(int argIndex)
        {
            indexText.text = argIndex.ToString();
        }
    }
}
