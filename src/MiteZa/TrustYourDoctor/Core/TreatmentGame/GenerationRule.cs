/*
 * Asset holding one recipe of symptom pickers. A rule is usable when at least one of its pickers
 * is. ToString shows the asset name, not the title field.
 */
using UnityEngine;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [CreateAssetMenu(fileName = "New GenerationRule", menuName = "TrustYourDoctor/Treatment/Generation/Generation rule")]
    public class GenerationRule : ScriptableObject 
    {
        [SerializeField] private string title;
        public PolymorphList<SymptomPicker> symptomPickers = new PolymorphList<SymptomPicker>();
        
        public bool Available() => symptomPickers.Any(p => p.Available());
        public override string ToString() => name;
    }
}
