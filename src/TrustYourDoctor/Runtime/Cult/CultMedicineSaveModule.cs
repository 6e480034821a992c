/*
 * Persists cult medicine counts by rebuilding a name-keyed dictionary from the live game module
 * each time save data is requested, then handing off to the base serialization.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Character;

namespace TrustYourDoctor.Runtime.Cult
{
    public class CultMedicineSaveModule : SaveModule
    {
        public SerializableDictionary<string, int> cultMedicineUsed = new();

        public override string GetJsonSaveData()
        {
            // Cleared first so entries never linger from a previous save; if the game module is
            // missing, an empty dictionary is saved.
            cultMedicineUsed.Clear();

            if (GameModulesHandler.GameModules.TryGetModule<CultMedicineGameModule>(out var cultMedicineGameModule))
            {
                foreach (var (data, value) in cultMedicineGameModule.cultMedicineUsed)
                {
                    cultMedicineUsed.Add(data.characterName.key, value);
                }
            }

            return base.GetJsonSaveData();
        }
    }
}
