/*
 * Base for visit steps; callers yield the enumerator from E_Seq to run a step to its end.
 */
using System.Collections;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public abstract class Sequence
    {
        public abstract IEnumerator E_Seq();

    }
}
