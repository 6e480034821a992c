/*
 * Keeps a registry of usables by unique name and runs one at a time. StartUsing launches E_Use,
 * which records the current usable, raises OnStartedUse and waits on the usable's own usage loop
 * before clearing the state and raising OnEndUse. Starting another usable while one runs first
 * force-stops the current one, when that is allowed.
 */
using MiteZa.GameModules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.DayTime;
using UnityEngine;

namespace TrustYourDoctor.Core.Usables
{
    public class UsablesModule : GameModule
    {
        public event Action<IUsable> OnStartedUse;
        public event Action<IUsable> OnEndUse;
        public event Action<IUsable> OnUsableForceStopped;
        
        IUsable currentUsable;
        Coroutine currentUseRoutine;
        Coroutine currentUsageLoop;
        Dictionary<string, IUsable> usables = new Dictionary<string, IUsable>();

        public IUsable Current => currentUsable;

        public bool TryGetUsable(string name, out IUsable outUsable)
        {
            // Falls back to a prefix match; on success, the result is the first key in dictionary
            // enumeration order that starts with name.
            if (usables.TryGetValue(name, out outUsable))
                return true;

            IUsable usable = null;

            bool retVal =
                usables.Any(
                    u =>
                    {
                        usable = u.Value;
                        return u.Key.StartsWith(name);
                    });

            outUsable = usable;
            
            return retVal;
        }

        public static bool IsUsableByStrategy(IUsable usable)
        {
            var strategy = usable.UsabilityStrategy;

            // No strategy means always usable, and an unknown strategy type means never; a
            // strategy implementing both interfaces is judged by day state.
            return strategy switch
            {
                IUsableStrategy<DayState> dayStateStrategy => dayStateStrategy.IsUsable(GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.CurrentState),
                IParamlessStrategy paramlessStrategy => paramlessStrategy.IsUsable(),
                null => true,
                _ => false
            };
        }
    
        public void Register(IUsable usableObject)
        {
            if (string.IsNullOrWhiteSpace(usableObject.UniqueName)) return;

            // Dictionary.Add throws on a duplicate name. Blank names are skipped, so such usables
            // can only be started by reference.
            usables.Add(usableObject.UniqueName, usableObject);
        }

        public void Remove(IUsable usable)
        {
            if (string.IsNullOrWhiteSpace(usable.UniqueName)) return;

            // Removal is by name alone, so it drops whatever is registered under that name.
            usables.Remove(usable.UniqueName);
        }

        public void StartUsing(string usableName)
        {
            if (!TryGetUsable(usableName, out var usable))
            {
                Debug.LogError($"Could not find usable {usableName}");
                return;
            }

            StartUsing(usable);
        }

        public void StopUsing(string usableName)
        {
            // Unlike StartUsing by name, a usable that is not found is ignored here without
            // logging.
            if (TryGetUsable(usableName, out var usable))
                StopUsing(usable);
        }

        public void StartUsing(IUsable usable)
        {
            if (currentUsable == null)
            {
                // A usable rejected by its strategy is dropped without raising any event.
                if(IsUsableByStrategy(usable))
                    currentUseRoutine = StartCoroutine(E_Use(usable));

                return;
            }

            // A running usable that cannot be force-stopped blocks every new start, including a
            // restart of itself; passing the current usable again force-stops it and restarts it.
            if(currentUsable.CanBeForceStopped == false) return;
            if(!IsUsableByStrategy(usable)) return;
            
            currentUsable.OnForceStopped();

            OnUsableForceStopped?.Invoke(currentUsable);
            
            // Stopping E_Use here means the stopped usable never receives OnEndUse, only
            // OnUsableForceStopped.
            StopCoroutine(currentUseRoutine);
            if (currentUsageLoop != null) StopCoroutine(currentUsageLoop);
            currentUseRoutine = StartCoroutine(E_Use(usable));
        }

        IEnumerator E_Use(IUsable usable)
        {
            // StartCoroutine runs this up to its first yield straight away, so currentUsable is
            // set before StartUsing returns.
            currentUsable = usable;
            
            OnStartedUse?.Invoke(usable);
            
            currentUsageLoop = StartCoroutine(usable.E_UsageLoop());
            yield return currentUsageLoop;
            currentUsageLoop = null;

            currentUsable = null;
            currentUseRoutine = null;
            
            OnEndUse?.Invoke(usable);
        }

        public void StopUsing(IUsable usableObject)
        {
            // Only the running usable can be stopped, and CanBeForceStopped is not consulted on
            // this path.
            if (currentUsable != usableObject)
                return;

            currentUsable.OnForceStopped();
            OnUsableForceStopped?.Invoke(currentUsable);
            
            StopCoroutine(currentUseRoutine);
            if (currentUsageLoop != null) StopCoroutine(currentUsageLoop);
            currentUsageLoop = null;
            currentUsable = null;
        }
    }
}
