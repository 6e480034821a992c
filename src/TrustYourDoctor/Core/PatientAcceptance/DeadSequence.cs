/*
 * Plays out a patient's death. It clears the patient's dialogue, triggers the death, hides the
 * medicine card, then waits until the character view reports it is visually dead. Only then is the
 * visitor-dead event raised, and after a further 1.5 seconds the view's game object is destroyed.
 * When the visitor is not a patient, the sequence ends at once.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.MedicineCard;
using UnityEngine;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class DeadSequence : Sequence
    {
        private VisitorProcess _visitorProcess;

        public DeadSequence( VisitorProcess argVisitorProcess)
        {
            _visitorProcess = argVisitorProcess;
        }

        public override IEnumerator E_Seq()
        {
            if (TreatmentUtils.IsPatient(_visitorProcess, out PatientModel patient))
            {
                patient.DialogueModel.Clear();
                patient.Death();

                Singleton<MedicineCardView>.Instance.Hide();

                yield return new WaitUntil(() => _visitorProcess.CharacterView.visuallyDead);

                if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
                {
                    eventGameModule.VisitorEventBus.InvokeVisitorDead();
                }

                yield return new WaitForSeconds(1.5f);
                Object.Destroy(_visitorProcess.CharacterView.gameObject);
            }
        }
    }
}
