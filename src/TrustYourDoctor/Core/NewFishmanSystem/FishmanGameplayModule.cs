/*
 * Tracks which characters are currently fishmen and moves them through transform levels. Start
 * takes ownership of the records held by the save module and subscribes to treatment-end events.
 * After each treatment a fishman is killed, healed, fully transformed or raised one level.
 * Subclasses decide which fishman is chosen for a visit, and TryGetFishman and ForceFishman turn
 * characters into fishmen on demand. Symptom generation and reputation parameters are looked up by
 * the character's current transform level, from assets loaded lazily out of Resources.
 */
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.ListGiver;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.PriestGameplay;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Character;
using UnityEngine;
using MiteZa.GameModules;
using MiteZa.Extensions;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Testing.GlobalTests.Priest;

namespace TrustYourDoctor.Core.NewFishmanSystem
{
    public abstract class FishmanGameplayModule : GameModule
    {
        /// <summary>
        /// Live records keyed by character id. FishmanSaveModule copies this dictionary when
        /// saving, so it is the single source of truth while the game runs.
        /// </summary>
        protected Dictionary<int, FishmanData> fishmanRecords;
        protected Dictionary<int, FishmanGenerationParameters> _generationParameters;
        protected FishmanGameplayParameters _gameplayParameters;

        protected abstract bool GetAvailableFishmen(int requiredTransformLevel, out int outCharacterID,
            out FishmanData outFishmanData);

        public Dictionary<int, FishmanData> FishmanRecords => fishmanRecords;

        protected Dictionary<int, FishmanGenerationParameters> GenerationParameters
        {
            get
            {
                // Built once on first access from every generation asset under the folder.
                // Dictionary.Add throws if two assets share a TransformLevel.
                if (_generationParameters == null)
                {
                    var loadedParams = Resources.LoadAll<FishmanGenerationParameters>("Treatment/Fishman");
                    _generationParameters = new Dictionary<int, FishmanGenerationParameters>(loadedParams.Length);
                    foreach (var param in loadedParams)
                    {
                        _generationParameters.Add(param.TransformLevel, param);
                    }
                }

                return _generationParameters;
            }
        }

        public FishmanGameplayParameters GameplayParameters
        {
            get
            {
                // Uses the implicit bool conversion of Unity objects, so a missing or destroyed
                // asset triggers another load attempt.
                return _gameplayParameters
                    ? _gameplayParameters
                    : _gameplayParameters = Resources.Load<FishmanGameplayParameters>(
                        "Treatment/Fishman/FishmanGameplayParameters");
            }
        }

        /// <summary>
        /// Counts only characters that are fishmen right now. Healed, killed and fully transformed
        /// characters have already been removed from the records.
        /// </summary>
        public int AliveFishmenCount => fishmanRecords.Count;

        /// <summary>
        /// Adds fully transformed characters back into the count. Healed and killed fishmen are
        /// still excluded.
        /// </summary>
        public int AllFishmenCount =>
            AliveFishmenCount + SaveUtils.SaveData.GetModule<FishmanSaveModule>().FullyTransformedCount;

        public override void Start()
        {
            // The save module hands over its dictionary and clears its own field. It returns null
            // when nothing was saved, which is why an empty dictionary is created below.
            fishmanRecords = SaveUtils.SaveData.GetModule<FishmanSaveModule>().GetFishmanRecords();
            if (fishmanRecords == null)
            {
                fishmanRecords = new Dictionary<int, FishmanData>();
            }

            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.OnTreatmentEnd +=
                OnTreatmentEnd;
        }

        /// <summary>
        /// Only patients with a fishman record are handled. The checks run in order: death first,
        /// then healing, then full transformation, and otherwise the level rises by one.
        /// </summary>
        protected void OnTreatmentEnd(TreatmentModel argTreatmentModel)
        {
            PatientModel patientModel = argTreatmentModel.patientModel;
            if (!fishmanRecords.TryGetValue(patientModel.CharacterInfo.Id, out var fishmanData))
                return;

            FishmanSaveModule fishmanSaveModule = SaveUtils.SaveData.GetModule<FishmanSaveModule>();
            // A killed fishman is archived with the level it had when it died and stops being a
            // fishman.
            if (patientModel.TreatmentModel.IsDead)
            {
                fishmanSaveModule.RegisterDeadFishmen(patientModel.CharacterInfo
                    .Id, new KilledFishmanData()
                {
                    transformLevelWhenKilled = fishmanData.transformLevel
                });

                fishmanRecords.Remove(patientModel.CharacterInfo.Id);
                return;
            }

            // A treatment score of 3 or more heals the fishman. The exception is when the priest's
            // notes hold a completed treatment entry for this character; that case falls through
            // to the transform steps below.
            if (patientModel.TreatmentModel.TreatmentScore >= 3f)
            {
                ListData data = null;
                if (GameModulesHandler.GameModules.TryGetModule<PriestGameModule>(out var priest))
                    data = priest.GetPriestNotes();


                if (data == null || !data.paperData.Any(priesData =>
                        priesData is PriestTreatmentData priestTreatmentData && priestTreatmentData.character ==
                        patientModel.CharacterInfo
                        && priestTreatmentData.isComplete))
                {
                    fishmanRecords.Remove(patientModel.CharacterInfo.Id);
                    fishmanSaveModule.RegisterHealedFishmen(patientModel.CharacterInfo.Id,
                        new HealedFishmanData()
                        {
                            transformLevelWhenHealed = fishmanData.transformLevel
                        });
                    // A healed character goes back into the character queue and no longer counts
                    // as a fishman.
                    SaveUtils.SaveData.GetModule<CharactersSaveModule>()
                        .Characters.AddToQueue(patientModel.CharacterInfo.Id, false, true);

                    GameModulesHandler.GameModules.GetModule<EventGameModule>().FishmanEventBus
                        .InvokeFishmanHealed(patientModel.CharacterInfo);
                    return;
                }
            }

            // At level 3 the character leaves the records as fully transformed instead of rising
            // further.
            if (fishmanData.transformLevel == 3)
            {
                fishmanSaveModule.RegisterFullyTransformedCharacter(patientModel.CharacterInfo.Id);
                fishmanRecords.Remove(patientModel.CharacterInfo.Id);
                return;
            }

            // fishmanData is the object stored in the dictionary, so this changes the live record
            // directly. For example, level 1 becomes 2.
            fishmanData.transformLevel++;
        }


        /// <summary>
        /// Thin wrapper over the subclass's GetAvailableFishmen. The default of -1 means any
        /// transform level.
        /// </summary>
        protected bool TryGetRandomFishman(out FishmanData fishmanCharacter, out int id,
            int requiredTransformLevel = -1)
        {
            if (GetAvailableFishmen(requiredTransformLevel, out id, out fishmanCharacter))
            {
                return true;
            }

            id = 0;
            fishmanCharacter = null;
            return false;
        }

        protected bool TryGetRandomFishman(out FishmanData fishmanCharacter, out CharacterInfoObject character)
        {
            if (TryGetRandomFishman(out fishmanCharacter, out int id, -1))
            {
                character = SaveUtils.SaveData.GetModule<CharactersSaveModule>()
                    .Characters.GetCharacterByID(id);
                return true;
            }

            character = null;
            return false;
        }

        /// <summary>
        /// Removes the character from the queue, adds a level-1 record and clears any earlier
        /// healed entry, so a healed character can become a fishman again. Dictionary.Add throws if
        /// the character is already a fishman, so callers check ContainsKey first.
        /// </summary>
        protected FishmanData MakeFishman(CharacterInfoObject character)
        {
            SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters.RemoveFromQueue(character.Id);
            var result = new FishmanData();
            fishmanRecords.Add(character.Id, result);

            SaveUtils.SaveData.GetModule<FishmanSaveModule>()
                .RemoveHealedFishman(character.Id);

            GameModulesHandler.GameModules.GetModule<EventGameModule>().FishmanEventBus
                .InvokeCharacterBecameFishman(character);
            return result;
        }

        protected (CharacterInfoObject, FishmanData) MakeNewFishman()
        {
            var character = SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters
                .GetNextCharacter();
            return (character, MakeFishman(character));
        }

        /// <summary>
        /// With a given character, it makes that character a fishman unless it already is one. With
        /// no character, it reuses a random available fishman, or else creates a new one from the
        /// queue, and writes the result back through the ref parameter.
        /// </summary>
        public void ForceFishman(ref CharacterInfoObject character)
        {
            if (character)
            {
                if (!fishmanRecords.ContainsKey(character.Id))
                    MakeFishman(character);
            }
            else
            {
                if (TryGetRandomFishman(out FishmanData data, out character))
                    return;
                (var create, _) = MakeNewFishman();
                character = create;
            }
        }

        /// <summary>
        /// Returns false when no Fishman creature is registered. When the creature can spread
        /// disease, a fresh fishman is created up front, even if a specific character was passed in
        /// and ends up being returned instead.
        /// </summary>
        public bool TryGetFishman(ref CharacterInfoObject character)
        {
            if (!GameModulesHandler.GameModules.GetModule<CreaturesModule>()
                    .TryGetCreature<FishmanCreature>("Fishman", out FishmanCreature creature))
            {
                return false;
            }

            (CharacterInfoObject create, FishmanData _) new_random_fishman =
                (default, default);


            if (creature.CanSpreadDisease())
                new_random_fishman = MakeNewFishman();

            if (character)
            {
                if (fishmanRecords.ContainsKey(character.Id))
                    return true;
                if (creature.CanBeFishman())
                {
                    MakeFishman(character);
                    return true;
                }

                return false;
            }
            else
            {
                if (creature.CanBeFishman())
                {
                    // The fishman created by spreading is preferred. Otherwise the method falls
                    // back to a random existing fishman, and then to a newly created one.
                    if (new_random_fishman.create != null)
                    {
                        character = new_random_fishman.create;
                        return true;
                    }

                    if (TryGetRandomFishman(out FishmanData data, out character))
                        return true;
                    (character, data) = MakeNewFishman();
                    return true;
                }

                return false;
            }
        }

        //selects probable symptoms from which a creature with some parameters might have
        public List<Symptom> GenerateSymptoms(Illness illness, Difficulty difficulty,
            PatientModel patientModel)
        {
            // The indexers throw if the patient is not a fishman or no generation asset exists for
            // its level.
            var fishmanData = fishmanRecords[patientModel.CharacterInfo.Id];
            var generation = GenerationParameters[fishmanData.transformLevel]
                .GetClosestGenerations(difficulty)
                .TryRandomElement();
            if (generation == null)
                return new List<Symptom>();
            // Each picker contributes at most one symptom. Pickers that return nothing are dropped
            // through Symptom's implicit bool conversion.
            return generation.generationRules
                .SelectMany(
                    r => r.symptomPickers.Select(
                        p => p.GetSymptom(illness)
                    )).Where(s => s).ToList();
        }

        public FishmanParameter GetFishmanParameters(CharacterInfoObject character)
        {
            // First throws when no parameter entry matches the character's level; the indexer
            // throws for a non-fishman.
            return GameplayParameters.parameters.First(p =>
                p.TransformLevel == fishmanRecords[character.Id].transformLevel);
        }

        public FishmanGenerationParameters GetGenerationParameters(int transformLevel)
        {
            if (!GenerationParameters.TryGetValue(transformLevel, out FishmanGenerationParameters parameters))
                return null;

            return parameters;
        }


        public int GetTransformLevel(CharacterInfoObject argCharacter)
        {
            return GetTransformLevel(argCharacter.Id);
        }

        public int GetTransformLevel(int argCharacterId)
        {
            // Returns 0 for a non-fishman, and also before Start has created the records.
            if (fishmanRecords == null || !fishmanRecords.TryGetValue(argCharacterId, out FishmanData fishmanData))
                return 0;

            return fishmanData.transformLevel;
        }

        public void SetTransformLevel(CharacterInfoObject character, Difficulty argDifficulty)
        {
            if (!fishmanRecords.TryGetValue(character.Id, out var fishmanData))
            {
                Debug.LogError("Tried to set fishman level for a non fishman!!!!");
                return;
            }

            // Replaces whatever level the character had with the one configured for the
            // difficulty.
            fishmanData.transformLevel = GameplayParameters.GetTransformLevel(argDifficulty);
        }
    }
}
