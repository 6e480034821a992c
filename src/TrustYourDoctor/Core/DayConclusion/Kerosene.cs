/*
 * Day-end expenditure that, when restocked, sets the lighting module's next lighting type to the
 * basic lamp. It always reports as used, with usage fixed at one maximum and zero count. Its label
 * is the translated field, or empty when the key is empty.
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
    public class Kerosene : DoctorExpenditureType
    {
        [SerializeField]
        private LocalizedField label;
        public override bool IsUsed => true;

        public override void Restock()
        {
            GameModulesHandler.GameModules.GetModule<LightingGameModule>().nextLightingType = LightingType.BasicLamp;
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
