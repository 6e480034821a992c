/*
 * A punishment effect that starts a medicine manipulator effect at a level based on current
 * sanity, and resets the medicines on end.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenuAttribute(menuName = "TrustYourDoctor/Sanity/Punishment/Medicines")]
    public sealed class ManipulatorMedicineEffect : ManipulatorEffect
    {
        public override void StartEffect()
        {
            // Sanity is read only at start, so later changes keep the chosen level until the
            // effect is started again.
            float sanity = GameModulesHandler.GameModules.GetModule<SanityModule>().SanityValue;
            int effectId;

            // Sanity of 60 or below picks 1, above 60 up to 80 picks 2, and anything higher picks
            // 3. For example, 75 gives 2 and 80.5 gives 3.
            switch (sanity)
            {
                case var _ when sanity <= 60:
                    effectId = 1;
                    break;
                case var _ when sanity <= 80:
                    effectId = 2;
                    break;
                default:
                    effectId = 3;
                    break;
            }

            Singleton<GameInventories>.Instance.medicines.StartManipulatorEffect(effectId);
        }

        public override void EndEffect()
        {
            Singleton<GameInventories>.Instance.medicines.ResetManipulatorEffect();
        }
    }
}
