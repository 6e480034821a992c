/*
 * Sends the visitor away, then waits until the come path's current character is gone.
 */
using System.Collections;
using MiteZa.Core;
using TrustYourDoctor.Runtime.Level;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class LeaveSequence : Sequence
    {
        private VisitorProcess _visitorProcess;
        private float _delayBetweenMessages = 1f;

        public LeaveSequence(VisitorProcess argVisitorProcess)
        {
            _visitorProcess = argVisitorProcess;
        }

        public override IEnumerator E_Seq()
        {
            _visitorProcess.Visitor.Leave();
            yield return new UnityEngine.WaitUntil(()=>!Singleton<CharacterComePath>.Instance.CurrentCharacter);
        }
    }
}
