/*
 * A punishment effect that registers itself as the medicine card view's manipulator on start and
 * clears that slot on end.
 */
using MiteZa.Core;
using TrustYourDoctor.Runtime.MedicineCard;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Punishment/Medcard")]
    public sealed class ManipulatorMedcardEffect : ManipulatorEffect
    {
        public override void StartEffect()
        {
            Singleton<MedicineCardView>.Instance.MedCardManipulatorAffect = this;
        }

        public override void EndEffect()
        {
            // Clears the slot whichever effect set it.
            Singleton<MedicineCardView>.Instance.MedCardManipulatorAffect = null;
        }
    }
}
