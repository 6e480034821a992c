/*
 * Liquid medicine bound to one illness category, whose name key also serves as the medicine's
 * localization key.
 */
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public sealed class MainMedicineComponent : LiquidMedicineComponent
    {
        [Header("Medicine Info")]
        public IllnessCategory illnessCategory;
        public SpriteRenderer icon;
        public override string GetLocalizationKey() => illnessCategory.itemName.key;
    }
}
