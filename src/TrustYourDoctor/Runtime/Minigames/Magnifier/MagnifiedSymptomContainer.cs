/*
 * Activate enables the container and then each MicropartSymptomView in its list. The symptom and
 * hidesBackground fields are public and are not read by this class.
 */
using Evdevel;
using TrustYourDoctor.Core.Body;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Runtime.DiagnosisTools;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MagnifiedSymptomContainer : MonoBehaviour
    {
        [SerializeField] public MagnifiedViewSymptom symptom;
        [SerializeField] private MicropartSymptomView[] symptomViews;
        public bool hidesBackground;

        public void Activate()
        {
            gameObject.SetActive(true);
            foreach (var symptomView in symptomViews)
            {
                symptomView.gameObject.SetActive(true);
            }
        }
    }
}
