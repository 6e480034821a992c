/*
 * Builds a codex page from a fixed set of generation rules. Two collectors gather symptom entries
 * once, at Start. Category entries go into the category block that matches their illness category,
 * and icon entries fill a fixed row of image blocks in order. The image blocks carry localized
 * text, so they are refilled whenever the language changes, while category blocks are filled only
 * once. The language subscription made in Start is removed in OnDestroy.
 */
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class FishmanTransformLevelCodexWidget : MonoBehaviour
    {
        [Header("Rules")] [SerializeField] private GenerationRule[] possibleGenerationRules;

        [Header("Collectors")] [SerializeField]
        private FishmanSymptomCollector categorySymptomCollector;

        [SerializeField] private FishmanSymptomCollector imagedSymptomCollector;

        [Header("UI")] [SerializeField] private FishmanConcreteCategorySymptomBlock[] categoryBlocks;
        [SerializeField] private FishmanImageSymptomBlock[] imagedSymptomBlock;

        private void Start()
        {
            categorySymptomCollector.CollectSymptoms(possibleGenerationRules);
            imagedSymptomCollector.CollectSymptoms(possibleGenerationRules);

            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            localizationModule.OnLanguageUpdated += UpdateLocalizableUI;

            // UpdateUI appends to the category blocks, so calling it again would add every entry a
            // second time.
            UpdateUI();
            UpdateLocalizableUI();
        }

        private void OnDestroy()
        {
            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            localizationModule.OnLanguageUpdated -= UpdateLocalizableUI;
        }

        public void UpdateUI()
        {
            UpdateCategoryBlocks();
        }

        private void UpdateLocalizableUI()
        {
            UpdateImagedSymptomsBlock();
        }

        private void UpdateCategoryBlocks()
        {
            foreach (var dto in categorySymptomCollector.symptomDtoForUis)
            {
                // Entries that are not category entries are ignored.
                if (dto is not IllnessCategorySymptomDtoForUI category) continue;

                var illnessCategory = category.illnessCategory;

                // First throws if no block is configured for the entry's category.
                var block = categoryBlocks.First(x => x.Is(illnessCategory));
                block.AddSymptom(category.symptom);
            }
        }

        private void UpdateImagedSymptomsBlock()
        {
            var counter = 0;
            foreach (var dto in imagedSymptomCollector.symptomDtoForUis)
            {
                // Entries beyond the number of image blocks are dropped after an error is logged.
                // For example, five entries with three blocks fill blocks 0 to 2 and then stop.
                if (counter >= imagedSymptomBlock.Length)
                {
                    Debug.LogError("Required more imagedSymptomBlock");
                    return;
                }

                // Text is rebuilt through the localization module on each read, so refreshing
                // after a language change shows the new translations.
                imagedSymptomBlock[counter].SetImage(dto.Icon);
                imagedSymptomBlock[counter].SetText(dto.Text);
                counter++;
            }
        }
    }
}
