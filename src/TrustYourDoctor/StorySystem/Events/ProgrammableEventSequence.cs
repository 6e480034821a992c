/*
 * Common base for the story event sequences defined in these files. It adds nothing to Sequence.
 */
using System;
using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public abstract class ProgrammableEventSequence : Sequence
    {
    }
}
