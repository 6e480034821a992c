/*
 * Supplies hint dialogue for an illness's health type: it picks a random hint with a matching
 * illnessHealthType from the hints database and returns its dialogue entries.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints
{
    public class Health : SymptomHint
    {
        public override List<DialogueEntry> GetHints(Illness argIllness)
        {
            return GameModulesHandler.GameModules.GetModule<HintsModule>().HintsDatabase.healthTypeHints
                .Where(x => x.illnessHealthType == argIllness.HealthType)
                .GetRandom().dialogueEntries;
        }
    }
}
