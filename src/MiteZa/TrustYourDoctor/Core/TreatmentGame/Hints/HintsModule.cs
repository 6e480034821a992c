/*
 * Produces the hint dialogue for an illness. It filters the loaded combos to those whose
 * conditions all hold and keeps the ones nearest the requested difficulty. One of those is picked
 * at random, and the entries from each of its hint sources are concatenated. Start must have
 * loaded the assets before GetHints runs.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;


namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints
{
    public class HintsModule : GameModule
    {
        HintsDatabase _hintsDatabase;
        HintCombos _hintCombos;

        public HintsDatabase HintsDatabase => _hintsDatabase;
        public HintCombos HintCombos => _hintCombos;

        public override void Start()
        {
            // Both assets are loaded from Resources paths. GetCombo reads _hintCombos without a
            // null check, so a missing asset makes GetHints throw.
            _hintsDatabase = Resources.Load<HintsDatabase>("Treatment/HintsDatabase");
            _hintCombos = Resources.Load<HintCombos>("Treatment/HintCombos");
        }

        public List<DialogueEntry> GetHints(Illness argIllness, Difficulty argDifficulty)
        {
            List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();

            HintCombo combo = GetCombo(argIllness, argDifficulty);
            // Returns null rather than an empty list when nothing qualifies or the chosen combo
            // has no hint sources. Callers must check for null.
            if (combo is null || combo.hints.IsNullOrEmpty())
                return null;
            foreach (var baseHint in combo.hints)
            {
                var newEntries = baseHint.GetHints(argIllness);
                // A source that yields nothing is skipped, so the result can still be an empty
                // list.
                if(!newEntries.IsNullOrEmpty())
                    dialogueEntries.AddRange(newEntries);
            }
            
            return dialogueEntries;
        }

        private HintCombo GetCombo(Illness argIllness, Difficulty argDifficulty)
        {
            // Lazily filtered. The condition checks run during the foreach below.
            var comboList = _hintCombos.combos.Where(x => x.condtitions.All(c => c.Evaluate(argIllness)));

            int diffIndex = (int)argDifficulty;
            int bestDifference = int.MaxValue;
            List<HintCombo> similarDiffCombos = new List<HintCombo>();

            foreach (var combo in comboList)
            {
                int comboDiffIndex = (int)combo.comboDifficulty;
                int diff = Mathf.Abs(diffIndex - comboDiffIndex);

                // Tracks the closest distance seen so far and keeps every combo tied at it. For
                // example, with requested index 2 and combos at 1, 3 and 4, the distances are 1, 1
                // and 2, so the combos at 1 and 3 are kept.
                if (diff < bestDifference)
                {
                    bestDifference = diff;
                    similarDiffCombos.Clear();
                }

                if (diff == bestDifference)
                {
                    similarDiffCombos.Add(combo);
                }
            }
            // When no combo passes the filter, this list is empty, and the result then depends on
            // GetRandom. GetHints handles a null result.
            return similarDiffCombos.GetRandom();
        }
    }
}
