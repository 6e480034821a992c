/*
 * Fills a category panel with the category's icon and name and one text entry for each symptom
 * that the treatment module's symptoms database lists for that category. It then shows a tutorial
 * note only when the codex tutorial has one keyed to this category.
 */
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using TrustYourDoctor.Core.Illnesses;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class CategorySymptomsBlock : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text categoryNameText;
        [SerializeField] private TMP_Text tutorialText;

        [Header("Templates")] [SerializeField] private TMP_Text titleTemplate;

        public void SetCategory(IllnessCategory argCategory)
        {
            icon.sprite = argCategory.icon;
            categoryNameText.text = argCategory.name;

            // First throws if no database entry matches the category, so every category passed in
            // needs an entry there.
            var symptoms = GameModulesHandler.GameModules.GetModule<TreatmentModule>()
                .SymptomsDatabase.illnessCategorySymptoms.First(x => x.argIllnessCategory == argCategory).symptoms;

            foreach (var symptom in symptoms)
            {
                // Each clone is parented under this block and activated explicitly, so the
                // template itself can stay inactive.
                var title = Instantiate(titleTemplate, transform);
                title.text = symptom.SymptomName.GetTranslation();
                title.gameObject.SetActive(true);
            }

            // The label is hidden first so it stays hidden when there is no note. For a category
            // named "X" the lookup key is "category_X".
            tutorialText.gameObject.SetActive(false);
            var isNoteExist =
                GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().codexTutorial.TryGetTutorialNote(
                    "category_" + argCategory.name, out var tutorialNote);
            if (isNoteExist)
            {
                tutorialText.gameObject.SetActive(true);
                tutorialText.text = tutorialNote.noteText;
            }
        }
    }
}
