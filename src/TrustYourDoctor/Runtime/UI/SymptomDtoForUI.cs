/*
 * UI entry for one symptom, made of an icon plus text parts that are each flagged as a
 * localization key or as literal text. Text joins the parts line by line and translates keys
 * through the global localization module on every read, so it follows the current language. The
 * derived type adds the illness category and symptom that category blocks use to place the entry.
 */
using System.Collections.Generic;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class SymptomDtoForUI
    {
        /// <summary>
        /// Each tuple is (isKey, text). The list passed to SetConditionTexts is stored as given,
        /// and Text requires it to have been set.
        /// </summary>
        private List<(bool, string)> _texts;
        private readonly Sprite _icon;

        public SymptomDtoForUI(Sprite argIcon)
        {
            _icon = argIcon;
        }

        public void SetConditionTexts(List<(bool, string)> argTextKeys)
        {
            _texts = argTextKeys;
        }

        public Sprite Icon => _icon;

        public string Text
        {
            get
            {
                var localizationModule =
                    GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();

                var stringBuilder = new System.Text.StringBuilder();
                // For parts [(true, k), (false, "x")], this builds the translation of k, a line
                // break, then "x" with its own line break, before ToTrimmedString.
                foreach (var (isKey, key) in _texts)
                    stringBuilder.AppendLine(isKey ? localizationModule.GetTranslation(key) : key);

                return stringBuilder.ToTrimmedString();
            }
        }
    }

    public class IllnessCategorySymptomDtoForUI : SymptomDtoForUI
    {
        public readonly Symptom symptom;
        public readonly IllnessCategory illnessCategory;

        /// <summary>
        /// The icon defaults to null for text-only entries.
        /// </summary>
        public IllnessCategorySymptomDtoForUI(IllnessCategory argIllnessCategory, Symptom argSymptom, Sprite argIcon = null) : base(argIcon)
        {
            illnessCategory = argIllnessCategory;
            symptom = argSymptom;
        }
    }
}
