/*
 * Owns the single current LightingTool for the office. On Start it reads the per-type tool data
 * from the current game mode, then restores the saved light with its remaining charge or falls
 * back to the mode's initial lighting. After that it follows the day flow: a morning or tutorial
 * state applies any pending purchase and turns an off light back on, and a day conclusion hands
 * end-of-day handling to the current tool. A light-finished event clears CurrentLighting;
 * SwitchLightType raises that event itself before building a replacement.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Tutorial;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    public class LightingGameModule : GameModule
    {
        /// <summary>
        /// Looked up by type with First, so every type that can be created or restocked needs an
        /// entry here, or the lookup throws.
        /// </summary>
        private List<LightingToolStaticData.LightingToolData> lightingToolsData;
        /// <summary>
        /// A pending purchase that RestockLighting consumes; it is reset to None whether the
        /// purchase was applied or rejected as a mismatch.
        /// </summary>
        public LightingType nextLightingType;
        public List<LightingToolStaticData.LightingToolData> LightingToolsData => lightingToolsData;
        public LightingTool CurrentLighting { get; set; }

        public bool GetCommunalState => CurrentLighting != null && CurrentLighting.IsOn;

        public override void Start()
        {
            // Must be filled before LoadLightData, because CreateNewLight reads the duration and
            // prefab for the type from this list.
            lightingToolsData = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode.GameDataReferences
                .lightingToolData.LightingTooslData;

            LoadLightData();

            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.DayFlowEventsBus.OnDayStateChanged += OnDayStateChange;
            eventModule.LightingEventBus.OnLightFinished += OnLightFinished;
        }

        private void OnLightFinished()
        {
            CurrentLighting = null;
        }

        private void OnDayStateChange(DayState argState)
        {
            if (argState is MorningState or TutorialState)
            {
                // The restock runs first so that a light bought for today exists before the check
                // below; Switch only turns a light on while its Duration is above zero, so an
                // exhausted light stays off.
                RestockLighting();

                //Turn back on when next day is started
                if (CurrentLighting is { IsOn: false }) CurrentLighting.Switch();
                return;
            }

            if (argState is DayConclusionState)
            {
                // Lamps switch off here, and a basic lamp also spends one day of charge.
                CurrentLighting?.HandleEndOfDay();
                return;
            }
        }

        public void RestockLightingManual(LightingType lightingType)
        {
            nextLightingType = lightingType;
            RestockLighting();
        }

        private void RestockLighting()
        {
            // None means nothing is pending, so no light is created or extended.
            if (nextLightingType == LightingType.None) return;

            // With no current light, such as after a finished event, the purchase builds a fresh
            // light with the full duration for its type.
            if (CurrentLighting == null)
            {
                CreateNewLight(nextLightingType);
            }
            else if (CurrentLighting.Type == nextLightingType)
            {
                // A repeat purchase of the same type adds one full duration to what remains. For
                // example, 2 remaining plus a data duration of 3 gives 5.
                CurrentLighting.Duration +=
                    lightingToolsData.First(t => t.type == nextLightingType)
                        .duration; //No effect for endless but whatever (its inifinite already)
            }
            else
            {
                // Only logged; the purchase is still dropped when nextLightingType is reset below.
                Debug.LogError(
                    $"Lighting purchase type mismatch: requested {nextLightingType}, current light: {CurrentLighting.Type}");
            }

            nextLightingType = LightingType.None;
        }

        private void LoadLightData()
        {
            // The save module may be missing, or it may have no lighting entry; both cases take
            // the fallback path.
            var lightSaveModuleData = SaveUtils.SaveData.GetModule<OfficeStateSaveModule>()?.LightingSave;
            if (lightSaveModuleData is null)
            {
                var gameMode = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode;
                var initialLight = gameMode?.InitialLighting;
                Debug.Log($"Light is {initialLight}");
                // With no game mode or no initial lighting this passes None, and CreateNewLight
                // then creates nothing, so CurrentLighting stays null.
                CreateNewLight(initialLight ?? LightingType.None);
                return;
            }

            // The saved charge becomes the duration. A saved charge of 0 or less gives a light
            // that is created but switched off.
            CreateNewLight(lightSaveModuleData.type, lightSaveModuleData.charge);
        }

        private LightingTool MakeLightTool(LightingType type)
        {
            // The candle types get the DayFlowGameModule. Any other type yields null, which
            // CreateNewLight treats as nothing to create.
            return type switch
            {
                LightingType.BasicLamp => new BasicLamp(),
                LightingType.EndlessLamp => new EndlessLamp(),
                LightingType.WhiteCandle => new WhiteCandle(
                    GameModulesHandler.GameModules.GetModule<DayFlowGameModule>()),
                LightingType.BlueCandle => new PriestCandle(
                    GameModulesHandler.GameModules.GetModule<DayFlowGameModule>()),
                LightingType.GreenCandle => new WitchCandle(
                    GameModulesHandler.GameModules.GetModule<DayFlowGameModule>()),
                _ => null
            };
        }

        public void SwitchLightType(LightingType type, bool isOn = true)
        {
            // Asking for the type already in use does nothing, so the light keeps its remaining
            // duration.
            if (CurrentLighting != null && CurrentLighting.Type == type)
                return;

            // OnLightFinished clears CurrentLighting before the new light is set. Listeners such
            // as LightDepEmission first show the off colour, and then assigning IsOn on the new
            // light sends its state.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.InvokeOnLightFinished();

            CreateNewLight(type, isOn: isOn);
        }

        private void CreateNewLight(LightingType type, float? duration = null, bool isOn = true)
        {
            if (type == LightingType.None)
                return;

            var lightTool = MakeLightTool(type);

            if (lightTool == null)
                return;

            var lampData = lightingToolsData.First(t => t.type == type);

            // Without a saved charge, the full duration from the type's data is used.
            duration ??= lampData.duration;
            
            lightTool.SetData(duration.Value);
            
            lightTool.Init();

            CurrentLighting = lightTool;
            // Assigning through IsOn raises the switch event, so listeners learn the new state. A
            // light is only on when it was asked to be and still has charge.
            CurrentLighting.IsOn = isOn && duration.Value > 0;

            // A new prefab instance is spawned each time a light is created.
            Object.Instantiate(lampData.prefab);
        }
    }
}
