/*
 * UI block that fills one physical symptom's image, localized name and cure name from the given
 * data. When an indicator is assigned, it is keyed as Codex_ followed by the symptom's name.
 */
using MiteZa.Core.Localization;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    public class PhysicalSymptomBlock : MonoBehaviour
    {
        [SerializeField] private Image symptomImage;
        [SerializeField] private LocalizedText symptomName;
        [SerializeField] private FormattedLocalizedText symptomCureName;
        [SerializeField] private CodexIndicator indicator;

        public Image SymptomImage => symptomImage;

        public void SetSymptom(PhysicalSymptom argSymptom, LocalizedField cureName)
        {
            symptomImage.sprite = argSymptom.image;
            symptomName.SetField(argSymptom.SymptomName);
            // The cure is added to the formatted text by its localization key, not as a finished
            // string.
            symptomCureName.AddLocalizedFields(cureName.key);
            if (indicator)
            {
                // For example, a symptom asset named Fever gives the key Codex_Fever.
                indicator.SetIndicatorKey($"Codex_{argSymptom.name}");
            }
        }
    }
}
