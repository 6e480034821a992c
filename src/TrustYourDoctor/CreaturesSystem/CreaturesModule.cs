/*
 * Keeps the creature database and the list of creatures currently spawned in the scene. Spawning
 * runs as a coroutine that goes through each requested info in turn. It skips infos already
 * spawned, finds the matching database entry by key, instantiates its prefab, plays its optional
 * spawn sequence and announces the creature on the creatures bus, then runs the caller's callback.
 * When the day state becomes a conclusion state, every spawned creature is deactivated and
 * destroyed. Setup must supply the database before any spawn or lookup, since those read it
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.CreaturesSystem
{
    public class CreaturesModule : GameModule
    {
        public CreatureInfo[] CreaturesDatabase => creaturesDatabase;

        /// <summary>
        /// Holds the instances this module spawned. Lookups by key or by info search only this
        /// list, so removed creatures are no longer found.
        /// </summary>
        private readonly List<Creature> spawnedCreatures = new List<Creature>();

        private CreatureInfo[] creaturesDatabase;
        
        #region Setup

        public void Setup(CreatureInfo[] creaturesDatabase)
        {
            this.creaturesDatabase = creaturesDatabase;
        }
        
        #endregion
        
        #region GameModules
        public override void Start()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            
            eventModule.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
        }

        public override void End()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChanged;
            }
        }
        
        #endregion

        #region Creature Spawning
        
        public void SpawnCreatures(CreatureInfo[] creatures, Action actionEnd)
        {
            StartCoroutine(E_Spawn(actionEnd, creatures));
        }

        private void OnDayStateChanged(DayState argDayState)
        {
            // Only the conclusion state clears creatures; other day states leave them in place.
            if (argDayState is not DayConclusionState) return;
            
            foreach (var creature in spawnedCreatures)
            {
                // Deactivating before destroying lets each creature run its OnDeactivate hook and
                // raises the deactivated event on the bus.
                creature.Deactivate();
                Destroy(creature.gameObject);
            }
            spawnedCreatures.Clear();
        }


        private IEnumerator E_Spawn(Action onEnd, params CreatureInfo[] creatures)
        {
            CreaturesEventBus creaturesEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().CreaturesEventBus;
            
            foreach (var creatureRefInfo in creatures)
            {
                // If an info with the same key is already spawned, nothing is instantiated, so
                // requesting the same creature twice yields one instance.
                if (spawnedCreatures.Any(c => c.creatureInfo == creatureRefInfo))
                {
                    continue;
                }

                // The database entry supplies the prefab, not the passed info. A passed info whose
                // key is absent from the database is silently skipped.
                var creatureToSpawnInfo = creaturesDatabase.FirstOrDefault(c => c == creatureRefInfo);
                
                if (creatureToSpawnInfo)
                {
                    var spawnedCreature = Instantiate(creatureToSpawnInfo.creaturePrefab);
                    
                    // The creature is added before the spawn sequence yields, so a request for the
                    // same creature that arrives during the sequence is treated as a duplicate.
                    spawnedCreatures.Add(spawnedCreature);

                    if (creatureToSpawnInfo.spawnSequence != null)
                    {
                        yield return creatureToSpawnInfo.spawnSequence.E_Seq(spawnedCreature);
                    }
                    
                    creaturesEventBus.InvokeCreatureAdded(spawnedCreature);
                }
            }

            // Runs once all requested creatures are handled, even when none were spawned.
            onEnd?.Invoke();
        }
        #endregion
        
        public bool GetCreatureInfo(string argCreatureKey, out CreatureInfo outCreatureInfo)
        {
            // Unity's implicit bool operator converts the assigned value, so the result is true
            // only when a matching entry was found.
            return outCreatureInfo = creaturesDatabase.FirstOrDefault(c => c.creatureKey.Equals(argCreatureKey, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasCreature(CreatureInfo argCreatureInfo)
        {
            return TryGetCreature<Creature>(argCreatureInfo, out _);
        }
        
        public bool TryGetCreature(string argCreatureName, out Creature outCreature)
        {
            return (outCreature = spawnedCreatures.FirstOrDefault(x => x.creatureInfo.creatureKey.Equals(argCreatureName, StringComparison.OrdinalIgnoreCase))) != null;
        }
        
        public bool TryGetCreature<T>(string argCreatureName, out T outCreature) where T : Creature
        {
            return (outCreature = spawnedCreatures.FirstOrDefault(x => x.creatureInfo.creatureKey.Equals(argCreatureName, StringComparison.OrdinalIgnoreCase)) as T) != null;
        }

        public bool TryGetCreature<T>(CreatureInfo creatureInfo, out T outCreature) where T : Creature
        {
            return (outCreature = spawnedCreatures.FirstOrDefault(x => x.creatureInfo == creatureInfo) as T) != null;
        }

        public bool IsActive(string argCreatureName)
        {
            return TryGetCreature(argCreatureName, out var localCreature) && localCreature.IsActive;
        }

        /// <summary>
        /// Spawn specific creature and returns process to callback when spawn is done.
        /// </summary>
        /// <param name="argCreature">Creature to spawn.</param>
        /// <param name="onEnd">Callback called when creature is spawned.</param>
        public void SpawnCreature(CreatureInfo argCreature, Action onEnd)
        {
            StartCoroutine(E_Spawn(onEnd, argCreature));
        }

        public void RemoveCreature(CreatureInfo argCreature)
        {
            var creature = spawnedCreatures.FirstOrDefault(c => c.creatureInfo == argCreature);

            if (!creature) return;
            
            spawnedCreatures.Remove(creature);
            Destroy(creature.gameObject);
        }
    }
}
