/*
 * Makes the process's visitor arrive, then holds the calling coroutine for a fixed three seconds
 * before the visit continues.
 */
using System.Collections;
using UnityEngine;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class ArriveSequence : Sequence
    {
        private VisitorProcess _visitorProcess;

        public ArriveSequence(VisitorProcess argVisitorProcess)
        {
            _visitorProcess = argVisitorProcess;
        }

        public override IEnumerator E_Seq()
        {
            _visitorProcess.Visitor.Arrive();
            yield return new WaitForSeconds(3f);
        }
    }
}
