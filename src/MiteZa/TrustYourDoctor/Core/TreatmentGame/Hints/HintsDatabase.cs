/*
 * An editor asset of dialogue hint lists. One group is keyed by difficulty and illness health
 * type, the other by difficulty and dose. The asset is reachable through
 * HintsModule.HintsDatabase.
 */
using System.Collections.Generic;
using TrustYourDoctor.Core.Dialogues;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints
{
    [CreateAssetMenu(fileName = "New HintsDatabase", menuName = "TrustYourDoctor/Treatment/Hints/Hints Database")]
    public class HintsDatabase : ScriptableObject
    {
        public HealthTypeHints[] healthTypeHints;
        public DoseHints[] doseHints;
    }

    [System.Serializable]
    public class HealthTypeHints
    {
        public Difficulty difficulty;
        public IllnessHealthType illnessHealthType;
        public List<DialogueEntry> dialogueEntries;
    }
    [System.Serializable]
    public class DoseHints
    {
        public Difficulty difficulty;
        public IllnessDose dose;
        public List<DialogueEntry> dialogueEntries;
    }
}
