/*
 * One branch of a BranchedEventSequence. It holds the conditions that gate it, the sequence it
 * runs, and the actions run before and after that sequence.
 */
using System;
using System.Linq;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class SequenceBranch
    {
        /// <summary>
        /// All of these must pass for the branch to run.
        /// </summary>
        [SerializeField] private PolymorphList<ICondition> conditions;
        [PolymorphEditor]
        [SerializeReference] public ProgrammableEventSequence stepSequence;

        public bool Evaluate()
        {
            // With no conditions, All returns true, so an empty branch always passes.
            return conditions.All(cond => cond.Evaluate());
        }
        
        [Space]
        public PolymorphList<ProgrammableEventAction> stepStartActions = new PolymorphList<ProgrammableEventAction>();
        public PolymorphList<ProgrammableEventAction> stepEndActions = new PolymorphList<ProgrammableEventAction>();
    }
}
