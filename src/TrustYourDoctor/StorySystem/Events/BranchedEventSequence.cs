/*
 * Runs a sequence of configured branches, picked by branchType, each branch a SequenceBranch whose
 * conditions decide whether it runs. In First mode only the first branch whose conditions all pass
 * runs. In Any mode every passing branch runs one after another, in array order. E_DoBranch wraps
 * each chosen branch: its start actions, then its step sequence, then its end actions.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class BranchedEventSequence : ProgrammableEventSequence
    {
        /// <summary>
        /// Chooses between running only the first passing branch and running every passing branch.
        /// Any other value runs no branch.
        /// </summary>
        [SerializeField] private BranchSelectionType branchType;
        /// <summary>
        /// Checked in array order, so order sets priority in First mode and run order in Any mode.
        /// </summary>
        [SerializeField] private SequenceBranch[] sequenceBranches;

        public override IEnumerator E_Seq()
        {
            if (branchType == BranchSelectionType.First)
            {
                // Stops at the first branch whose Evaluate returns true, so later branches are not
                // evaluated.
                var firstSatisfiedBranch =
                    sequenceBranches.FirstOrDefault(sb => sb.Evaluate());

                // No branch passed, so the sequence ends without running anything.
                if (firstSatisfiedBranch == null)
                    yield break;

                yield return E_DoBranch(firstSatisfiedBranch);
            }
            else if (branchType == BranchSelectionType.Any)
            {
                var satisfiedBranches = sequenceBranches
                    .Where(sb => sb.Evaluate());

                // No branch passed, so the sequence ends at once.
                if (satisfiedBranches.Any() == false)
                    yield break;

                foreach (var satisfiedBranch in satisfiedBranches)
                {
                    yield return E_DoBranch(satisfiedBranch);
                }
            }
        }

        /// <summary>
        /// Runs one branch in a fixed order. Start actions fire at once, then the step sequence is
        /// yielded, and end actions fire only after it resumes. Internal and static so other
        /// sequences can run a branch without an instance of this class.
        /// </summary>
        internal static IEnumerator E_DoBranch(SequenceBranch sb)
        {
            foreach (var stepStartAction in sb.stepStartActions)
            {
                stepStartAction.ProcessAction();
            }

            yield return sb.stepSequence.E_Seq();

            foreach (var stepEndAction in sb.stepEndActions)
            {
                stepEndAction.ProcessAction();
            }
        }
    }
}
