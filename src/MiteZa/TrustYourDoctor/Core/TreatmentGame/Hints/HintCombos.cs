/*
 * An editor asset holding the hint combos. Each combo is a titled set of conditions, hint sources
 * and a target difficulty, from which HintsModule picks one combo per request.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints
{
    [CreateAssetMenu(fileName = "New HintsCombo", menuName = "TrustYourDoctor/Treatment/Hints/Hints Combo")]
    public class HintCombos : ScriptableObject
    {
        public HintCombo[] combos;
    }

    [System.Serializable]
    public class HintCombo
    {
        [SerializeField] private string hintTitle;
        public string Name => hintTitle;

        /// <summary>
        /// A combo qualifies only when every condition here evaluates true. An empty list always
        /// qualifies.
        /// </summary>
        public PolymorphList<HintComboCondition> condtitions = new PolymorphList<HintComboCondition>();

        public PolymorphList<SymptomHint> hints = new PolymorphList<SymptomHint>();

        /// <summary>
        /// Compared against the requested difficulty by position in the enum. The nearest match
        /// wins, not only an exact one.
        /// </summary>
        public Difficulty comboDifficulty;
    }
}
