/*
 * Pet save data, keyed by pet name. A new save holds one pet, Owl, in the Inside state. Before
 * serializing, the dictionary is replaced with the current contents of the pet module.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;

namespace TrustYourDoctor.Runtime.Pet
{
    [System.Serializable]
    public class PetSaveModule : SaveModule
    {
        public SerializableDictionary<string, PetModel> pets = new SerializableDictionary<string, PetModel>();

        public override void New()
        {
            pets.Add("Owl", new PetModel() {petState = PetState.Inside});
        }

        public override string GetJsonSaveData()
        {
            var petModule = GameModulesHandler.GameModules.GetModule<PetModule>();
            // Cleared first so pets no longer in the module are not written to the save.
            pets.Clear();
            foreach (var (key, value) in petModule.pets)
            {
                pets.Add(key, value);
            }

            return base.GetJsonSaveData();
        }
    }
}
