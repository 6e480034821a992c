/*
 * Hint sources that a combo lists to turn an illness into dialogue entries. CategoryHint takes the
 * hints of the illness's dialogue symptom. SymptomWeakHints gathers the weak hints of every
 * dialogue symptom on the illness.
 */
using System.Collections.Generic;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints
{
    [System.Serializable]
    public abstract class SymptomHint
    {
        public abstract List<DialogueEntry> GetHints(Illness argIllness);
    }

    public class CategoryHint : SymptomHint
    {
        public override List<DialogueEntry> GetHints(Illness argIllness)
        {
            // Throws when the illness has no dialogue symptom. A combo using this source needs a
            // condition such as HasDialogueSymptom to stay safe.
            if (!argIllness.TryGetSymptom(out DialogueSymptom dialogueSymptom))
                throw new System.Exception("Symptom must be DialogueSymptom");

            return dialogueSymptom.GetHints();
        }
    }
    public class SymptomWeakHints : SymptomHint
    {
        public override List<DialogueEntry> GetHints(Illness argIllness)
        {
            List<DialogueEntry> symptomHints = new List<DialogueEntry>();
            // Non-dialogue symptoms are skipped and null weak-hint lists are ignored. An illness
            // without dialogue symptoms yields an empty list.
            foreach (Symptom symptom in argIllness.symptoms)
            {
                if (symptom is DialogueSymptom dialogueSymptom)
                {
                    var weakHints = dialogueSymptom.GetWeakHints();
                    if(weakHints != null)
                        symptomHints.AddRange(weakHints);
                }
            }
            return symptomHints;
        }
    }
}
