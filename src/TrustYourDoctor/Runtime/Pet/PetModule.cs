/*
 * Game module that spawns pets and tracks their models by name. Start subscribes to the global
 * game state machine and loads PetParameters from Resources. Whenever the state becomes a
 * GameplayState, it spawns every pet stored in the save data. SpawnPet instantiates the pet's view
 * and path prefabs and lets the view wire itself to the model, and RemovePet asks an existing pet
 * to leave.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameStates;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Pet
{
    public class PetModule : GameModule
    {
        /// <summary>
        /// Models keyed by pet name. RemovePet only kicks the pet out and leaves its entry here, so
        /// a later SpawnPet with that name returns early.
        /// </summary>
        public readonly Dictionary<string, PetModel> pets = new();
        
        private PetParameters _petParameters;

        public override void Start()
        {
            // PetParameters is loaded here and must be present before SpawnPet runs.
            GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentStateChanged += OnStateChanged;
            _petParameters = Resources.Load<PetParameters>("PetParameters");
        }

        public override void End()
        {
            GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentStateChanged -= OnStateChanged;
        }

        private void OnStateChanged(GameState argState)
        {
            // Every switch into a GameplayState respawns saved pets; the ContainsKey check in
            // SpawnPet keeps repeated switches from creating duplicates.
            if (argState is not GameplayState) return;

            foreach ((string petName, PetModel petModel) in SaveUtils.SaveData.GetModule<PetSaveModule>().pets)
            {
                SpawnPet(petName, petModel);
            }
        }

        public void SpawnPet(string argPetName, PetModel argPetModel = null)
        {
            if (pets.ContainsKey(argPetName)) return;
            
            // A pet with no saved model starts inside.
            argPetModel ??= new PetModel()
            {
                petState = PetState.Inside
            };
            
            PetInfo petInfo = _petParameters.GetPet(argPetName);

            // Each pet gets its own view and path instances from the prefabs in its PetInfo; the
            // view connects itself to the model and the path in Initialize.
            PetView petView = Object.Instantiate(petInfo.petViewPrefab);
            PetComePath petPath = Object.Instantiate(petInfo.petComePath);

            petView.Initialize(argPetModel, petPath);

            pets.Add(argPetName, argPetModel);
        }

        /// <summary>
        /// Has no effect for unknown names, or while the model is locked.
        /// </summary>
        public void RemovePet(string argPetName)
        {
            if (pets.TryGetValue(argPetName, out PetModel pet))
            {
                pet.KickOut();
            }
        }
    }
}
