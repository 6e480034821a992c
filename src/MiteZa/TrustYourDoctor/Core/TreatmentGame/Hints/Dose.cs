/*
 * Supplies hint dialogue for an illness's dose: it picks a random dose hint whose dose equals the
 * illness dose and returns that hint's dialogue entries.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints
{
    public class Dose : SymptomHint
    {
        public override List<DialogueEntry> GetHints(Illness argIllness)
        {
            return GameModulesHandler.GameModules.GetModule<HintsModule>().HintsDatabase.doseHints
                .Where(x => x.dose == argIllness.Dose)
                .GetRandom().dialogueEntries;
        }
    }
}
