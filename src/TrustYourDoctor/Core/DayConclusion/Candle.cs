/*
 * Day-end expenditure that, when restocked, sets the lighting module's next lighting type to the
 * type configured on this entry. It always reports as used, with usage fixed at a maximum of one
 * and a count of zero. Its label is the translated field, or empty when no key is set.
 */
using System;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using Evdevel.UI.Animator;
using TrustYourDoctor.Core.Lighting;
using UnityEngine;

namespace TrustYourDoctor.Core.DayConclusion
{
    [Serializable]
    public class Candle : DoctorExpenditureType
    {
        [SerializeField]
        private LightingType lightingType;
        [SerializeField]
        private LocalizedField label;
        public override bool IsUsed => true;
        public override void Restock()
        {
            GameModulesHandler.GameModules.GetModule<LightingGameModule>().nextLightingType = lightingType;
        }
        public override (int maxcount, int count) GetUsageInfo()
        {
            return (1, 0);
        }
        public override string Label(bool ticked)
        {
            if (string.IsNullOrEmpty(label.key))
            {
                return string.Empty;
            }
            return label.GetTranslation();
        }
    }
}
