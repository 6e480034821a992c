/*
 * Game module holding the running game's global variables: day, coins, day seed, story flags and
 * scribbles. Start must run first, because it takes the variables DTO and both flag containers
 * from the global variables save module. The save getters return the held variables DTO and fresh
 * DTOs built from the two flag containers. Flags and scribbles share the FlagsVariableContainer
 * logic, but only scribble changes raise events. Coin changes notify a single callback chain that
 * callers can append to or replace.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using System;
using System.Linq;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.SaveSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.GameVariables
{
    public class GlobalGameVariablesModule : GameModule
    {   
        public static DateTime StoryStartDate => new DateTime(1889, 3, 1);
        
        private GlobalVariables_DTO globalVariables;
        private FlagsVariableContainer flagsContainer;
        private FlagsVariableContainer scribblesContainer;

        public event Action<string[]> OnScribblesAdded;
        public event Action<string[]> OnScribblesRemoved;

        /// <summary>
        /// A plain delegate rather than an event, so OnCoinsChanged can also replace every earlier
        /// subscriber.
        /// </summary>
        private Action<int> OnCoinsChangedAction;
        
        public GameStatistics gameStatistics = new GameStatistics();
        
        public FlagsVariableContainer.DTO GetFlagsSaveDTO()
        {
            return flagsContainer.GetDTO();
        }
        
        public FlagsVariableContainer.DTO GetScribblesSaveDTO()
        {
            return scribblesContainer.GetDTO();
        }

        public GlobalVariables_DTO GetGlobalVariablesSaveDTO()
        {
            return globalVariables;
        }

        public override void Start()
        {
            var save = SaveUtils.SaveData.GetModule<GlobalVariablesSaveModule>();

            if (save == null)
            {
                // Throws when the save lacks this module's data; otherwise every field here would
                // stay unassigned.
                throw new Exception("GlobalGameVariablesModule not added to SaveData. Check out the code");
            }
            
            globalVariables = save.GlobalVariables;
            flagsContainer = save.Flags;
            scribblesContainer = save.ScribbleFlags;
        }

        /// <summary>
        /// Return true if all flags have been set to true
        /// </summary>
        public bool HasFlags(params string[] argFlags)
        {
            // An empty argument list returns true, since All over no items is true.
            return argFlags.All(x => flagsContainer.GetVariable(x));
        }
        
        public void AddFlags(params string[] argFlags)
        {
            foreach (var flag in argFlags)
            {
                flagsContainer.SetVariable(flag, true);
            }
        }
        
        public void RemoveFlags(params string[] argFlags)
        {
            foreach (var flag in argFlags)
            {
                flagsContainer.SetVariable(flag, false);
            }
        }

        /// <summary>
        /// Return true if all scribbles have been set to true
        /// </summary>
        public bool HasScribbles(params string[] argScribbles)
        {
            // As with flags, calling with no arguments returns true.
            return argScribbles.All(x => scribblesContainer.GetVariable(x));
        }
        
        public void AddScribbles(params string[] argScribbles)
        {
            foreach (var scribble in argScribbles)
            {
                scribblesContainer.SetVariable(scribble, true);
            }
            
            // Raised with the full argument list after all are set, including any that were
            // already present.
            OnScribblesAdded?.Invoke(argScribbles);
        }
        
        public void RemoveScribbles(params string[] argScribbles)
        {
            foreach (var scribble in argScribbles)
            {
                scribblesContainer.SetVariable(scribble, false);
            }
            
            // Raised with every argument, whether or not it was present before.
            OnScribblesRemoved?.Invoke(argScribbles);
        }
        
        public int GetCurrentDay() => globalVariables.day;

        public void SetNextDay()
        {
            var currentDay = GetCurrentDay();
            // Day 1 becomes 2. The DTO default starts the count at 1.
            SetCurrentDay(currentDay + 1);
        }
        
        public void SetCurrentDay(int argDay)
        {
            globalVariables.day = argDay;
        }

        public int GetCoins() => globalVariables.coins;
        
        public void SetCoins(int argCoins)
        {
            globalVariables.coins = argCoins;
            // Listeners receive the new total, not the difference.
            OnCoinsChangedAction?.Invoke(argCoins);
        }
        
        /// <summary>
        /// With argOverrideAction true, the given callback replaces every earlier one, and passing
        /// null then clears them all. Otherwise the callback is appended.
        /// </summary>
        public void OnCoinsChanged(Action<int> argCoinsChangeAction, bool argOverrideAction = false)
        {
            if (argOverrideAction)
            {
                OnCoinsChangedAction = argCoinsChangeAction;
                return;
            }
            
            OnCoinsChangedAction += argCoinsChangeAction;
        }
        
        public int GetSeed()
        {
            // -1 means no seed has been chosen yet. The first call picks one, and later calls
            // return it until SetNewSeed runs again.
            if (globalVariables.daySeed == -1)
            {
                SetNewSeed();
            }
            
            return globalVariables.daySeed;
        }

        public int SetNewSeed()
        {
            // Derives the seed from the current Unix timestamp, reduced modulo the constant before
            // the cast to int. Two calls made at the same timestamp give the same seed.
            int seed = (int)(DateTime.Now.ToUnixTimeStamp() % 2147383647d);
            globalVariables.daySeed = seed;
            return seed;
        }
    }

    [Serializable]
    public class GlobalVariables_DTO
    {
        public int coins;
        public int day = 1;
        /// <summary>
        /// -1 is the no-seed-yet value that GetSeed checks for.
        /// </summary>
        public int daySeed = -1;
        public float reputation = 20f;
    }
}
