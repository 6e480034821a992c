/*
 * Keeps a per-character count of cult medicine uses during play, seeded at Start from the save
 * module's name-keyed counts. Saved names are resolved back to character objects through the
 * characters save module. Queries can total the counts by gender and with characters excluded, and
 * each use increments a character's entry.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Character;

namespace TrustYourDoctor.Runtime.Cult
{
    public class CultMedicineGameModule : GameModule
    {
        /// <summary>
        /// Keyed by character object at runtime; CultMedicineSaveModule converts these keys to name
        /// keys when saving.
        /// </summary>
        public readonly Dictionary<CharacterInfoObject, int> cultMedicineUsed = new();

        public override void Start()
        {
            var cultMedicineUsed = SaveUtils.SaveData.GetModule<CultMedicineSaveModule>().cultMedicineUsed;

            foreach (var (characterName, count) in cultMedicineUsed)
            {
                var character = SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters.GetCharacterByName(characterName);
                this.cultMedicineUsed.Add(character, count);
            }
        }

        /// <summary>
        /// Gender.None means no gender filter, and a null or empty exclude list means no exclusion.
        /// Example: with A (male) = 2 and B (female) = 3, passing Female gives 3, and passing None
        /// while excluding B gives 2.
        /// </summary>
        public int CultMedicineUseCount(Gender argGender = Gender.None, CharacterInfoObject[] excludeCharacters = null)
        {
            return cultMedicineUsed.Sum(useInfo =>
                (argGender == Gender.None || argGender == useInfo.Key.characterGender) && 
                (excludeCharacters.IsNullOrEmpty() || !excludeCharacters.Contains(useInfo.Key)) ? useInfo.Value : 0);
        }

        /// <summary>
        /// True once a character has any entry, which UseCultMedicine always creates with a count
        /// of at least 1.
        /// </summary>
        public bool CultMedicineUsedForCharacter(CharacterInfoObject argCharacter)
        {
            return cultMedicineUsed.ContainsKey(argCharacter);
        }

        public void UseCultMedicine(CharacterInfoObject argCharacter)
        {
            // On a miss, value is the default 0, so a first use stores 1 and a character at 2
            // moves to 3.
            if (!cultMedicineUsed.TryGetValue(argCharacter, out var value))
                cultMedicineUsed.Add(argCharacter, 0);

            cultMedicineUsed[argCharacter] = value + 1;
        }
    }
}
