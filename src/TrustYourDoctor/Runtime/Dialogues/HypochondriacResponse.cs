/*
 * Reuses the default response selection but turns improvements into worsening, so this patient
 * type reacts to getting better as if it were getting worse.
 */
using TrustYourDoctor.Core.Dialogues;

namespace TrustYourDoctor.Runtime.Dialogues
{
    [System.Serializable]
    public class HypochondriacResponse : ShowDefaultResponse
    {
        #region Methods

        public override IDialogueEntry GetResponseEntry(float argScoreDelta, float argScore, float? argPreviousDelta)
        {
            // Flip negative and positive reaction!
            if (argScoreDelta > 0)
            {
                argScoreDelta *= -1f;
            }
            // The previous delta is flipped the same way, so two improvements in a row reach the
            // consecutive-negative lines.
            if (argPreviousDelta.HasValue && argPreviousDelta.Value > 0)
            {
                argPreviousDelta *= -1f;
            }
            return base.GetResponseEntry(argScoreDelta, argScore, argPreviousDelta);
        }

        #endregion
    }
}
