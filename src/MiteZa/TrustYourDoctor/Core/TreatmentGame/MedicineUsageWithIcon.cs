/*
 * Holds the icon image and the dose text used to show one medicine's usage.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class MedicineUsageWithIcon : MonoBehaviour
    {
        public Image icon;
        public TMP_Text doseText;
    }
}
