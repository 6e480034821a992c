/*
 * A symptom asset for the stethoscope. It holds an icon sprite, an FMOD sound event, a body part
 * name, an optional view override and a noise power that defaults to 0.25.
 */
using FMODUnity;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Symptoms
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Symptoms/StethoscopeSymptom")]
    public class StethoscopeSymptom : Symptom, IWithIcon
    {
        [field: SerializeField] public float NoisePower { get; private set; } = 0.25f;
        
        public Sprite image;
        public Sprite Icon => image;

        [SerializeField]
        public EventReference symptomSound;

        public string bodyPart;

        public string overrideStethoscopeView;
    }
}
