/*
 * A button that carries one illness category and one dose amount, shows the dose as text, and lets
 * callers tint its image or toggle a highlight object. SetData sets both values together and
 * renames the GameObject to the category name and dose joined by an underscore, so a category
 * named Fever with dose 3 becomes "Fever_3".
 */
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace TrustYourDoctor.Runtime.UI
{
    public class HumorsCircleDoseButton : MonoBehaviour
    {
        [SerializeField]
        private Image highlight;
        [SerializeField]
        private Image image;
        [SerializeField]
        private IllnessCategory illnessCategory;
        [SerializeField]
        private int dose;
        [Header("UI"), SerializeField]
        private TMP_Text doseText;
        public int Dose { get { return dose; } }
        public IllnessCategory IllnessCategory { get { return illnessCategory; } }

        public void SetData(IllnessCategory argIllnessCategory, int argDose)
        {
            illnessCategory = argIllnessCategory;
            dose = argDose;
            doseText.text = dose.ToString();
            name = string.Format("{0}_{1}", argIllnessCategory.name, dose);
        }
        public void SetColor(Color color)
        {
            // Falls back to the Image on this same GameObject when none was assigned in the
            // Inspector.
            if (image is null)
            {
                image = GetComponent<Image>();
            }
            // Any running tween on the image is stopped first, so quick repeated calls don't
            // compete; the new colour then fades in over 0.1 seconds.
            image.DOKill();
            image.DOColor(color, 0.1f);
        }
        public void SetHighlight(bool active)
        {
            highlight.gameObject.SetActive(active);
        }
    }
}
