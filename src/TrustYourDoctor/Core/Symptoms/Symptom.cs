/*
 * Abstract asset base for symptoms, carrying only a localized display name.
 */
using MiteZa.Core.Localization;
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms
{
    public abstract class Symptom : ScriptableObject
    {
        [field: SerializeField] public LocalizedField SymptomName { get; private set; }
    }
}
