/*
 * Asset of tuning values mapping a treatment score to a reputation change and reputation to
 * income. The score is run through reputationCurve and scaled by changeValue. Income takes
 * baseIncomePercent of the base with integer math, then scales it by reputation out of 100 and
 * rounds.
 */
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Reputation
{
    [CreateAssetMenu(fileName = "New ReputationTreatmentParameters", 
        menuName = "TrustYourDoctor/Treatment/Reputation Parameters")]
    public class ReputationTreatmentParameters : ScriptableObject
    {
        [Header("Reputation By Treatment Score")]
        [SerializeField] private float changeValue;
        [SerializeField] private AnimationCurve reputationCurve;
        [Header("Income by reputation")]
        [SerializeField] [Range(0,100)] private int baseIncomePercent;
        /// <summary>
        /// Example: a curve value of 0.5 with changeValue 4 gives a change of 2.
        /// </summary>
        public float GetReputationChangeByTreatmentScore(float argScore)
        {
            return reputationCurve.Evaluate(argScore) * changeValue;
        }

        public int GetReputationIncome(int argBaseIncome)
        {
            ReputationModule reputation = GameModulesHandler.GameModules.GetModule<ReputationModule>();
            // Integer division truncates, for example 333 at 10 percent gives 33, not 33.3.
            int payrollFromReputation = argBaseIncome * baseIncomePercent / 100;
            float reputationProportion = reputation.Reputation / 100f;
            // Example: base 1000 at 30 percent is 300, and reputation 50 makes it 150.
            return Mathf.RoundToInt(payrollFromReputation * reputationProportion);
        }
    }

}
