/*
 * Story subroutine asset that runs only when its conditions pass: all of them by default, or at
 * least one when any is set. Each programmable step fires its start actions, waits for its
 * sequence coroutine if it has one, and then fires its end actions, one step after another.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.Subroutines;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;

namespace TrustYourDoctor.Core.MiniEvents
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Story/Event/MiniEvent")]
    public class MiniEvent:SubroutineBase
    {
        [SerializeField]
        private PolymorphList<ICondition> conditions = new PolymorphList<ICondition>();

        [SerializeField]
        [Tooltip("CAREFUL! If true, even one succesfull condition starts the event")]
        private bool any;

        [SerializeField] public List<ProgrammableStep> programmableSteps = new List<ProgrammableStep>();

        public bool Evaluate()
        {
            // With an empty condition list, Any returns false and All returns true. An empty list
            // therefore blocks the event when any is set and lets it run otherwise.
            if (any)
                return conditions.Any(c => c.Evaluate());

            return conditions.All(c => c.Evaluate());
        }

        public override IEnumerator BeginSubroutine(SubroutineContext context)
        {
            if (!Evaluate())
                yield break;

            foreach (var step in programmableSteps)
            {
                foreach (var action in step.stepStartActions) action?.ProcessAction();

                if (step.stepSequence != null)
                    yield return step.stepSequence.E_Seq();

                foreach (var action in step.stepEndActions)
                    action?.ProcessAction();
            }
        }
    }
}
