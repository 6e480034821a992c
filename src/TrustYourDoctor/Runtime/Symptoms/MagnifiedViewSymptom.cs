/*
 * A symptom asset shown in the magnified view; its image sprite doubles as its icon.
 */
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Symptoms
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Symptoms/MagnifiedViewSymptom")]
    public class MagnifiedViewSymptom : Symptom, IWithIcon
    {
        public Sprite image;
        
        public Sprite Icon => image;
    }
}
