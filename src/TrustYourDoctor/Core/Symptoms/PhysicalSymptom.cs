/*
 * A symptom asset whose Icon is the serialized image sprite.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Symptoms/PhysicalSymptom")]
    public class PhysicalSymptom : Symptom, IWithIcon
    {
        public Sprite image;

        public Sprite Icon => image;
    }
}
