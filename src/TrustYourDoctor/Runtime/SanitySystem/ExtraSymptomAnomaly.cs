/*
 * Adds extra symptoms to the patient currently outside, showing them on the character view and
 * appending them to the illness's symptom list. With random set, one configured symptom is chosen;
 * otherwise all of them are used. Hide removes them again and re-applies the illness's own
 * stethoscope symptoms for the same body parts, cached at activation.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using System.Linq;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/ExtraSymptomAnomalyProvider")]
    public class ExtraSymptomAnomaly : AnomalyProvider
    {
        [SerializeField]
        Symptom[] symptoms;
        [SerializeField]
        private bool random;
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            Symptom[] symptoms;

            VisitorProcess vp;
            Symptom[] cachedAudioSymptoms;

            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                var anomaly = (ExtraSymptomAnomaly)BoundProvider;
                // All three conditions must hold: configured symptoms exist, a visitor is outside,
                // and that visitor is a PatientModel. Otherwise Failed is reported and nothing
                // changes.
                if (!anomaly.symptoms.IsNullOrEmpty() && MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess(out vp) && vp.Visitor is PatientModel patient)
                {
                    if (anomaly.random)
                    {
                        var chosenSymptom = anomaly.symptoms.RandomElement();
                        vp.CharacterView.SetSymptom(chosenSymptom);
                        symptoms = new Symptom[] { chosenSymptom };
                    }
                    else
                    {
                        foreach (var symptom in anomaly.symptoms)
                        {
                            vp.CharacterView.SetSymptom(symptom);
                        }
                        symptoms = anomaly.symptoms;
                    }
                    // For each added StethoscopeSymptom, the first existing illness symptom with
                    // the same bodyPart is cached. Added symptoms with no match yield null, which
                    // the Where drops.
                    cachedAudioSymptoms = symptoms
                            .OfType<StethoscopeSymptom>()
                            .Select(s => patient.TreatmentModel.Illness.symptoms.Find(symp => symp is StethoscopeSymptom a && a.bodyPart == s.bodyPart))
                            .Where(s => s)
                            .ToArray();
                    // The cache is built before AddRange, so it can only find symptoms the illness
                    // had before this anomaly.
                    patient.TreatmentModel.Illness.symptoms.AddRange(symptoms);
                }
                else
                {
                    onComplete?.Invoke(AnomalyEndResult.Failed);
                    return;
                }

                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                // Nothing to undo if activation failed, since symptoms stays null. The view check
                // also stops work once the character view has been destroyed.
                if (symptoms.IsNullOrEmpty() || !vp.CharacterView) { return; }
                foreach (var symptom in symptoms)
                {
                    (vp.Visitor as PatientModel).TreatmentModel.Illness.symptoms.Remove(symptom);
                    vp.CharacterView.DeactivateSymptom(symptom);
                }
                // After the added symptoms are deactivated, the cached originals for the same body
                // parts are set on the view again.
                if (!cachedAudioSymptoms.IsNullOrEmpty())
                {
                    foreach (var symptom in cachedAudioSymptoms)
                    {
                        vp.CharacterView.SetSymptom(symptom);
                    }
                }
            }
        }
    }
}
