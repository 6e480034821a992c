/*
 * Rolls fishman and disease-spread chances for endless play from two curves keyed by the total
 * patient count of EndlessBaseModule. The count is read on every call, so no event subscriptions
 * or cached state are needed.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Creatures
{
    public class EndlessFishmanCreature : FishmanCreature
    {
        [SerializeField]
        private AnimationCurve fishmanChanceCurve;

        [SerializeField]
        private AnimationCurve spreadChanceCurve;

        /// <summary>
        /// Always returns true; it lets the expression-bodied checks declare count inline.
        /// </summary>
        private bool PatientsCount(out int count)
        {
            var endlessGameModeModule = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>();
            count = endlessGameModeModule.TotalPatients;
            return true;
        }
        /// <summary>
        /// Curve values are percentages, so a value of 20 at the current count becomes a 0.2 chance
        /// before the roll.
        /// </summary>
        public override bool CanBeFishman()
            => PatientsCount(out var count) && MathExtensions.RandomChance(fishmanChanceCurve.Evaluate(count) * 0.01f);

        public override bool CanSpreadDisease()
            => PatientsCount(out var count) && MathExtensions.RandomChance(spreadChanceCurve.Evaluate(count) * 0.01f);

        private void OnEnable()
        {
            Activate();
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate()
        {
        }
    }
}
