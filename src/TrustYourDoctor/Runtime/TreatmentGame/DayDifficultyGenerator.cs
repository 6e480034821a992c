using System;
using System.Linq;
using MiteZa;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;
namespace TrustYourDoctor.Runtime.TreatmentGame
{
    /// <summary>
    /// Generates difficulty that corresponds to the day number.
    /// </summary>
    [CreateAssetMenu(menuName = "TrustYourDoctor/Treatment/DifficultyGenerator/DayDifficultyGenerator")]
    public class DayDifficultyGenerator : DifficultyGenerator, IDifficultyProvider
    {
        [SerializeField]
        DayDifficulty[] difficulty = Array.Empty<DayDifficulty>();
        [SerializeField]
        DayDifficulty[] fishmanDifficulty = Array.Empty<DayDifficulty>();

        bool _isDirty = true;

        /// <summary>
        /// Returns the asset itself, so every caller shares the same tables and dirty flag.
        /// </summary>
        public override IDifficultyProvider GetProvider() => this;

        public Difficulty GetDifficulty(bool argIsFishman)
        {
            Validate();

            var day = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            // Ranges are checked in array order and both ends are inclusive, so overlaps resolve
            // to the earlier entry: with ranges 1–3 and 3–5, day 3 uses 1–3.
            var dayDifficulty = (argIsFishman ? fishmanDifficulty : difficulty).FirstOrDefault(s => day >= s.minDay && day <= s.maxDay);
            // When the chosen table is empty or no range covers the day, any enum value can be
            // returned.
            if (dayDifficulty == null)
                return ((Difficulty[]) Enum.GetValues(typeof(Difficulty))).RandomElement();

            return dayDifficulty.difficultySelector.GetRandomDifficulty();
        }

        void OnValidate()
        {
            _isDirty = true;
        }

        /// <summary>
        /// Validates the selectors in both tables so that neither table is skipped, whichever one
        /// the current request uses.
        /// </summary>
        void Validate()
        {
            if(!_isDirty) return;

            foreach (var dayDifficulty in difficulty)
            {
                dayDifficulty.difficultySelector.Validate();
            }
            
            foreach (var dayDifficulty in fishmanDifficulty)
            {
                dayDifficulty.difficultySelector.Validate();
            }
        }

        [Serializable]
        class DayDifficulty
        {
            [Tooltip("Inclusive")]
            public int minDay;
            
            [Tooltip("Inclusive")]
            public int maxDay;
            public DifficultySelector difficultySelector;
        }
    }
}
