/*
 * Story actions for the doctor's inventory, the lighting system and spawning objects in the scene.
 * Items are given, ensured and removed through the inventories singleton. The current light is
 * switched or refuelled through the lighting module. A prefab is instantiated under a named world
 * point, or with no parent.
 */
using System;
using System.Linq;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.EventsBus;
using Object = UnityEngine.Object;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class GiveItem : ProgrammableEventAction
    {
        [SerializeField] string gameItemName;

        public override void ProcessAction() => Singleton<GameInventories>.Instance.AddDoctorItemSimple(gameItemName);
    }

    [Serializable]
    public class GiveLight : ProgrammableEventAction
    {
        [SerializeField] private LightingType lightType;
        /// <summary>
        /// Defaults to true. It is passed together with the light type to the lighting module.
        /// </summary>
        [SerializeField] private bool isLit = true;

        public override void ProcessAction() =>
            GameModulesHandler.GameModules.GetModule<LightingGameModule>().SwitchLightType(lightType, isLit);
    }

    [Serializable]
    public class AddFuelToLight : ProgrammableEventAction
    {
        [SerializeField] private float fuelToAdd;

        public override void ProcessAction() => 
            AddFuel(GameModulesHandler.GameModules.GetModule<LightingGameModule>());

        /// <summary>
        /// Adds fuel to the current light, capped at the maximum duration stored for that light's
        /// type, and may switch an empty light back on.
        /// </summary>
        private void AddFuel(LightingGameModule lightingGameModule)
        {
            // With no current light, nothing changes and no event is raised.
            if (lightingGameModule.CurrentLighting == null)
            {
                Debug.LogError("Current lighting is null!");
                return;
            }

            float currentLighting = lightingGameModule.CurrentLighting.Duration;
            // A negative remaining duration counts as zero before the fuel is added.
            float desiredDuration = Mathf.Max(currentLighting, 0) + fuelToAdd;
            // Needs an entry for the current type in the lighting tools data, because LINQ First
            // throws when nothing matches.
            float maxDuration = lightingGameModule.LightingToolsData.First(d => d.type == lightingGameModule.CurrentLighting.Type).duration;
            // Example: 5 left, 20 fuel and a max of 15 gives 15. With -3 left, 10 fuel and a max
            // of 15, the result is 10. The lower bound of 0 also catches a negative fuelToAdd.
            float actualDuration = Mathf.Clamp(desiredDuration, 0, maxDuration);
            
            lightingGameModule.CurrentLighting.Duration = actualDuration;
            // The event reports the fuel requested, not the amount actually applied after
            // clamping.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.InvokeOnLightTimeAdded(fuelToAdd);

            // currentLighting still holds the value from before refuelling. The light is switched
            // on only when it is off, had no time left and allows switching.
            if (lightingGameModule.CurrentLighting.IsOn == false && currentLighting <= 0 &&
                lightingGameModule.CurrentLighting.CanSwitch)
            {
                lightingGameModule.CurrentLighting.Switch();
            }
        }
    }

    [Serializable]
    public class EnsureItem : ProgrammableEventAction
    {
        [SerializeField] private GameItemInfo item;

        public override void ProcessAction()
        {
            // The item is added only when the doctor has no item with that key, so running the
            // action again adds no second copy.
            if (!Singleton<GameInventories>.Instance.doctorItems.HasItem(item.itemKey))
            {
                Singleton<GameInventories>.Instance.AddDoctorItemSimple(item);
            }
        }
    }
    
    [Serializable]
    public class RemoveItem : ProgrammableEventAction
    {
        [SerializeField] string gameItemName;

        public override void ProcessAction() => Singleton<GameInventories>.Instance.RemoveDoctorItem(gameItemName);
    }

    [Serializable]
    public class SpawnGameObject : ProgrammableEventAction
    {
        [SerializeField] private GameObject prefab;
        [SerializeField] private string worldPoint;

        /// <summary>
        /// With a non-blank world point that resolves to at least one point, the prefab is spawned
        /// under a random one of them. Otherwise it is instantiated with no parent.
        /// </summary>
        public override void ProcessAction()
        {
            if (!string.IsNullOrWhiteSpace(worldPoint))
            {
                if (Core.Landmarks.WorldPoints.TryGetPoints(worldPoint).IsNullOrEmpty() == false)
                {
                    // The points are looked up a second time here; the result of the check above
                    // is not reused.
                    Object.Instantiate(prefab, Core.Landmarks.WorldPoints.TryGetPoints(worldPoint).RandomElement());
                    return;
                }
            }
            
            Object.Instantiate(prefab);
        }
    }
}
