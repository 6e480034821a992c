/*
 * Debug actions share one contract: whether the action applies now, running it, and a label
 * describing what the next run would do. Most actions reach game state through GameModulesHandler
 * modules or Singleton instances. They recompute availability on each query rather than caching
 * it, so a menu can poll them freely. The creature action removes or spawns depending on whether
 * the creature already exists. The clock action is the only one with mutable state of its own,
 * flipping a flag on each run.
 */
using System;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Lighting;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

namespace TrustYourDoctor.Cheats
{
    /// <summary>
    /// IsAvailable gates the action, GetStateDescription yields its label, and ExecuteCheat
    /// performs it; each subclass decides whether ExecuteCheat rechecks the gate itself.
    /// </summary>
    public abstract class Cheat
    {
        public abstract bool IsAvailable { get; }
        public abstract void ExecuteCheat();
        public abstract string GetStateDescription();
    }
    
    public class CreatureCheat : Cheat
    {
        protected string creatureKey;

        public CreatureCheat(string creatureKey)
        {
            this.creatureKey = creatureKey;
        }

        /// <summary>
        /// Resolves creatureKey to its info through the creatures module; a false result means the
        /// key has no known creature, which makes the whole cheat unavailable.
        /// </summary>
        protected bool HasCreatureInfo(out CreatureInfo outCreatureInfo)
        {
            return GameModulesHandler.GameModules.GetModule<CreaturesModule>().GetCreatureInfo(creatureKey, out outCreatureInfo);
        }
        
        protected bool HasCreature(CreatureInfo creatureInfo, out Creature outCreature)
        {
            return GameModulesHandler.GameModules.GetModule<CreaturesModule>().TryGetCreature(creatureInfo, out outCreature);
        }

        public override bool IsAvailable => HasCreatureInfo(out _);

        /// <summary>
        /// The label names the action the next run takes. For example, with key Fishman and the
        /// creature present it reads Remove Fishman. An unknown key yields an empty string.
        /// </summary>
        public override string GetStateDescription()
        {
            if (!HasCreatureInfo(out var creatureInfo)) return string.Empty;
            return (HasCreature(creatureInfo, out _) ? "Remove" : "Add") + " " + creatureKey;
        }
        
        public override void ExecuteCheat()
        {
            if (!HasCreatureInfo(out var creatureInfo)) return;
            
            var creaturesModule = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
            
            // An existing creature is removed and any possession is cut. The early return keeps
            // the same call from spawning it again.
            if (HasCreature(creatureInfo, out _))
            {
                creaturesModule.RemoveCreature(creatureInfo);
                GameModulesHandler.GameModules.GetModule<PossessionModule>().CutPossession();
                return;
            }

            // The callback looks the creature up again once the spawn reports back and invokes its
            // cheat hook only if that lookup succeeds.
            creaturesModule.SpawnCreature(creatureInfo, 
                () =>
                {
                    if (HasCreature(creatureInfo, out var creature))
                        creature.OnCheat();
                });
            
        }
    }
    
    public class TotemCheat : Cheat
    {
        protected string creatureKey;

        public TotemCheat(string creatureKey)
        {
            this.creatureKey = creatureKey;
        }

        /// <summary>
        /// Available only while no activated totem has this key.
        /// </summary>
        public override bool IsAvailable => !Singleton<TotemsController>.Instance.GetActivatedTotemKeys.Contains(creatureKey);
        
        public override string GetStateDescription()
        {
            return IsAvailable ? "Add " + creatureKey + " totem" : "Remove " + creatureKey + " totem";
        }
        
        public override void ExecuteCheat()
        {
            Singleton<TotemsController>.Instance.GiveTotem(creatureKey);
        }
    }

    public class CassandraWishlistCheat : Cheat
    {
        /// <summary>
        /// Available when the saved event queue is empty or its head is some other path, so the
        /// event is not offered while it already waits first in line.
        /// </summary>
        public override bool IsAvailable => !SaveUtils.SaveData.GetModule<EventSaveModule>().eventPathsQueue.TryPeek(out var path)
                                            || path != "StoryFlows/Story Events/Marketing/Marketing_Cassandra_Wishlist";
        public override void ExecuteCheat()
        {
            // Appends at the back of the saved queue; because availability peeks only at the
            // front, the path can be queued again while another event is ahead of it.
            SaveUtils.SaveData.GetModule<EventSaveModule>().eventPathsQueue.Enqueue("StoryFlows/Story Events/Marketing/Marketing_Cassandra_Wishlist");
        }

        public override string GetStateDescription()
        {
            return "Enqueue casandra wishlist event";
        }
    }

    public class PanaceaCheat : Cheat
    {
        public override bool IsAvailable => !Singleton<GameInventories>.Instance.doctorItems.HasItem("Panacea");
        public override void ExecuteCheat()
        {
            // Repeats the availability check so a direct call never adds Panacea while HasItem
            // reports one.
            if (!Singleton<GameInventories>.Instance.doctorItems.HasItem("Panacea"))
            {
                Singleton<GameInventories>.Instance.AddDoctorItemSimple("Panacea");
            }
        }

        public override string GetStateDescription()
        {
            return "Give Panacea";
        }
    }   
    
    public class LaudanumCheat : Cheat
    {
        public override bool IsAvailable => !Singleton<GameInventories>.Instance.doctorItems.HasItemAll("Laudanum");
        
        public override void ExecuteCheat()
        {
            // Same guard as IsAvailable, so a direct call adds Laudanum only when the HasItemAll
            // check fails.
            if (!Singleton<GameInventories>.Instance.doctorItems.HasItemAll("Laudanum"))
            {
                Singleton<GameInventories>.Instance.AddDoctorItemSimple("Laudanum");
            }
        }

        public override string GetStateDescription()
        {
            return "Give Laudanum";
        }
    }
  
    public class ClockAnomalyCheat : Cheat
    {
        /// <summary>
        /// False before the first run; each run flips it, so runs alternate between the two alarm
        /// types.
        /// </summary>
        private bool isAnomaly;

        public override bool IsAvailable => true;

        public override void ExecuteCheat()
        {
            // The alarm is picked before the flip. The first run, with the flag false, raises
            // GearNightmareAlarmAnomaly, and the second raises ClockAlarmAnomaly.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().TimeEventBus.InvokeAlarmStarted(isAnomaly ? ClockAlarmType.ClockAlarmAnomaly : ClockAlarmType.GearNightmareAlarmAnomaly);
            isAnomaly = !isAnomaly;
        }

        public override string GetStateDescription()
        {
            return isAnomaly ? "Stop clock anomaly" : "Start clock anomaly";
        }
    }
    
    public class LightCarouselCheat : Cheat
    {
        public override bool IsAvailable => true;
        /// <summary>
        /// Yields the lighting type after the current one in enum declaration order, wrapping back
        /// to the first. No current lighting counts as None.
        /// </summary>
        private LightingType NextType
        {
            get
            {
                var currentLighting = GameModulesHandler.GameModules.GetModule<LightingGameModule>().CurrentLighting;
                var currentType = currentLighting == null ? LightingType.None : currentLighting.Type;
                var types = Enum.GetValues(typeof(LightingType)) as LightingType[];
                var currentIndex = types.IndexOf(currentType);
                // Mathf.Repeat wraps the index: with four enum values and the current one at index
                // 3, the value 3 + 1 = 4 repeats to 0.
                return types[(int)Mathf.Repeat(currentIndex + 1, types.Length)];
            }
        }

        public override void ExecuteCheat()
        {
            GameModulesHandler.GameModules.GetModule<LightingGameModule>().SwitchLightType(NextType, true);
        }

        public override string GetStateDescription()
        {
            // Uses the same NextType computation, so the label names the type the next run
            // switches to if lighting has not changed in between.
            return $"Set light to {NextType}";
        }
    }
}
