/*
 * Supplies the endless-mode anomaly roll for the manipulator creature.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Creatures
{
    public class EndlessManipulatorCreature : ManipulatorCreature
    {
        [Header("Endless manipulator data")]
        [SerializeField]
        private AnimationCurve anomalyChance;

        /// <summary>
        /// The curve maps TotalPatients to a percentage; for example, a value of 15 becomes a 0.15
        /// chance passed to RandomChance.
        /// </summary>
        protected override bool CheckAnomalyChance()
        {
            var endlessGameModeModule = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>();
            return MathExtensions.RandomChance(anomalyChance.Evaluate(endlessGameModeModule.TotalPatients) * 0.01f);
        }
    }
}
