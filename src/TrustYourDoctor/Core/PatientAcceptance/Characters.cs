using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;
using Random = System.Random;

namespace TrustYourDoctor.Core.PatientAcceptance 
{
    /// <summary>
    /// The daily visitor queue. Only the IDs and the cursor are serialized; the character lookup is
    /// rebuilt from Resources.
    /// </summary>
    [Serializable]
    public class Characters 
    {
        // Non-serialized dictionary of characters
        // ID : Character
        private Dictionary<int, CharacterInfoObject> characters;
        
        // characterIDs is the serialized list of character IDs
        [SerializeField]
        private List<int> characterIDs = null;
        
        // position is the current position in the characterIDs list
        [SerializeField]
        private int position = 0;

        // _initd is used to prevent double initialization
        [NonSerialized]
        private bool _initd = false;

        public Characters()
        {
            
        }

        public void Init()
        {
            // The flag is NonSerialized, so it is false again after loading and Init rebuilds the
            // lookup.
            if (_initd)
                return;

            _initd = true;

            IEnumerable<CharacterInfoObject> characterInfos = null;

            if (characters == null)
            {
                characterInfos = Resources.LoadAll<CharacterInfoObject>("Character");
                characters = characterInfos.ToDictionary(c => c.Id, c => c);
            }

            // A queue loaded from a save is kept; a new one is generated only when the loaded
            // queue is empty.
            if (characterIDs.IsNullOrEmpty())
            {
                if (characterInfos == null)
                {
                    characterInfos = characters.Values;
                }

                GenerateVisitorQueue(characterInfos);
            }
        }

        private void GenerateVisitorQueue(IEnumerable<CharacterInfoObject> argCharacter)
        {
            var charSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            var treatmentModule = GameModulesHandler.GameModules.GetModule<TreatmentModule>();
            var fishmanGameModule = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
            var fishmanSaveModule = SaveUtils.SaveData.GetModule<FishmanSaveModule>();
            var gameVarsModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            var currentDay = gameVarsModule.GetCurrentDay();
            // Excluded are villagers who cannot be random patients, who are dead, or whose fishman
            // transformation has begun or finished.
            var charactersArray = argCharacter.Where(c =>
                Compat_CanBeRandomPatient(charSaveModule, c.Id) && fishmanGameModule.GetTransformLevel(c) <= 0
                                                       && !treatmentModule.IsDead(c.Id)
                                                       && !fishmanSaveModule.IsFullyTransformed(c.Id)).ToArray();
            // The shuffle happens before the stable sort, so characters who tie on days since
            // their last visit end up in random order.
            charactersArray.ShuffleInPlace();

            if (charSaveModule.HasDayData)
            {
                // Say, if, on day 8; we have character A who has 0 days left to reschedule, character B who has 7 days left to reschedule.
                // We want to prioritize character A, so, sorting in descending order. We reverse the calculation.
                // This is used for a subset of characters from the previous day.
                characterIDs = charactersArray.OrderByDescending(c => 
                        currentDay - charSaveModule.LastVisitDay(c.Id))
                    .Select(c => c.Id).ToList();
            }
            else
            {
                // We are on the first day. There is no DayData, so, this is an older save. On the first day, we just prioritise the characters in order.
                characterIDs = charactersArray.Select(c => c.Id).ToList();
            }

            // The cursor is reset because the old position has no meaning in the new list.
            position = 0;

            // Ok, after this, our day data is useless. Let's clear it.
            charSaveModule.randomPatientFlags = null;
        }

        private bool Compat_CanBeRandomPatient(CharactersSaveModule saveModule, int charID)
        {
            // Flags from the save take priority. An ID with no saved flag falls back to the
            // asset's default.
            if (!saveModule.randomPatientFlags.IsNullOrEmpty())
            {
                // Take info from save data if it's present
                if (saveModule.randomPatientFlags.TryGetValue(charID, out var value))
                    return value;
            }

            // Take info from original character otherwise
            return characters[charID].CanBeRandomPatient;
        }

        // returns next character from queue
        // if queue ends - restarts it
        public CharacterInfoObject GetNextCharacter()
        {
            // This throws if the queue is empty, because IncrPosition keeps position at 0 when
            // there are no entries.
            CharacterInfoObject character = characters[characterIDs[position]];
            IncrPosition(1);
            return character;
        }
        
        // returns next character from list and removes it
        public CharacterInfoObject ExtractNextCharacter()
        {
            CharacterInfoObject character =  characters[characterIDs[position]];
            characterIDs.RemoveAt(position);
            // Removing an entry moves the next one into position; an increment of 0 only wraps the
            // cursor back to 0 when the tail has been removed.
            IncrPosition(0);
            return character;
        }

        public bool RemoveFromQueue(int argCharacterId)
        {
            int indexOf = characterIDs.IndexOf(argCharacterId);
            if (indexOf < 0)
            {
                return false;
            }
            
            characterIDs.RemoveAt(indexOf);
            // If an entry before the cursor is removed, the cursor moves back one so it still
            // points at the same next character.
            IncrPosition(indexOf < position ? -1 : 0);
            return true;
        }

        public bool AddToQueue(int argCharacterId, bool addUnchecked = false, bool checkOriginalState = true)
        {
            if (addUnchecked)
            {
                // Unchecked adds skip every rule, duplicates included.
                characterIDs.Add(argCharacterId);
                return true;
            }

            // When checkOriginalState is false, the asset's CanBeRandomPatient flag is ignored,
            // but the duplicate, death and transformation checks still apply.
            if ((!checkOriginalState || characters[argCharacterId].CanBeRandomPatient)
                            && !characterIDs.Contains(argCharacterId)
                            && !GameModulesHandler.GameModules.GetModule<TreatmentModule>().IsDead(argCharacterId)
                            && GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>()
                                .GetTransformLevel(argCharacterId) <= 0
                            && !SaveUtils.SaveData.GetModule<FishmanSaveModule>()
                                .IsFullyTransformed(argCharacterId))
            {
                characterIDs.Add(argCharacterId);
                return true;
            }
            return false;
        }

        public CharacterInfoObject GetCharacterByID(int argCharacterId)
        {
            if (characters.TryGetValue(argCharacterId, out CharacterInfoObject character))
                return character;
            return null;
        }

        public CharacterInfoObject GetCharacterByName(string argNameKey)
        {
            return characters.Values.FirstOrDefault(c => c.characterName.key == argNameKey);
        }
        
        // returns random character from QUEUE
        public CharacterInfoObject GetRandomCharacter(bool fromAvailable = true)
        {
            return fromAvailable
                ? characters[characterIDs.RandomElement()]
                : characters.Values.RandomElement();
        }

        // increases current position for argIncr
        private void IncrPosition(int argIncr)
        {
            // Mathf.Repeat wraps around in both directions. With 5 entries, for example, 4+1 gives
            // 0 and 0-1 gives 4. With 0 entries the result is 0.
            position = characterIDs.Count == 0 ? 0 : (int) Mathf.Repeat(position + argIncr, characterIDs.Count);
        }
    }
}
