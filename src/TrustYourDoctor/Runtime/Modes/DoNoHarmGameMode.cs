using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using MiteZa.GameModules;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.EndlessMode;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.Achievements;
using TrustYourDoctor.TextSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.NewFishmanSystem;
using TrustYourDoctor.Runtime.Pet;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class DoNoHarmGameMode : GameMode
    {
        private GameModeCommonData _commonData;
        public override LightingType InitialLighting => LightingType.EndlessLamp;

        public override MiteZa.SaveSystem.SaveNode.GameMode GameModeType => MiteZa.SaveSystem.SaveNode.GameMode.DoNoHarmMode;

        public override GameModeCommonData GameDataReferences => _commonData;

        public override string GetModeTitleKey()
        {
            return "UI/DoNoHarmMode_Title";
        }

        public DoNoHarmGameMode()
        {
            _commonData = Resources.Load<GameModeCommonData>("GameModeData/DoNoHarmModeData");
            GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().LazyAddProcessor(new DoNoHarmAchievementProcessor());
            AudioManager.instance.SetAmbientMusic(AudioManager.instance.references.ambienceMusic, false);
        }

        public override SaveModule[] GenerateSaveModules()
        {
            return new SaveModule[]
            {
                new TrustYourDoctor.Runtime.SaveModules.DoNoHarmModeSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.CharactersSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.GlobalVariablesSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.InventorySaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.OfficeStateSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.CodexSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.EventSaveModule(),
                new SanitySaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.PlayerSaveModule(),
                new FishmanSaveModule(),
                new PetSaveModule()
#if UNITY_EDITOR
                , new TimeModuleForDebugSaveModule()
#endif
            };
        }
        
        public override GameModule[] GenerateGameModules()
        {
            CreaturesModule creaturesModule = ScriptableObject.CreateInstance<CreaturesModule>();
            creaturesModule.Setup(Resources.LoadAll<CreatureInfo>("DoNoHarmModeCreatures"));

            EndlessEventsModule endlessModule = ScriptableObject.CreateInstance<EndlessEventsModule>();
            endlessModule.Setup(Resources.Load<EndlessEventsDatabase>("DoNoHarmMode/DoNoHarm_Events"));
            
            return new GameModule[]
            {
                ScriptableObject.CreateInstance<GlobalGameVariablesModule>(),
                ScriptableObject.CreateInstance<EventGameModule>(),
                ScriptableObject.CreateInstance<TrustYourDoctor.Core.Usables.UsablesModule>(),
                ScriptableObject.CreateInstance<VisitorModule>(),
                ScriptableObject.CreateInstance<MinigameModule>(),
                ScriptableObject.CreateInstance<IllnessCodexGameModule>(),
                ScriptableObject.CreateInstance<DragAndDropModule>(),
                ScriptableObject.CreateInstance<CameraModule>(),
                creaturesModule,
                ScriptableObject.CreateInstance<PossessionModule>(),
                ScriptableObject.CreateInstance<TextModule>(),
                ScriptableObject.CreateInstance<OfficeVisualsGameModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.TreatmentModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.SyringeModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.SymptomsGenerationModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints.HintsModule>(),
                ScriptableObject.CreateInstance<EndlessModeGameTimeModule>(),
                ScriptableObject.CreateInstance<EndingModule>(),
                ScriptableObject.CreateInstance<SanityModule>(),
                
                ScriptableObject.CreateInstance<EndlessFishmanModule>(),
                ScriptableObject.CreateInstance<PetModule>(),
#if UNITY_EDITOR
                ScriptableObject.CreateInstance<TimeModuleForDebug>(),
#endif
                ScriptableObject.CreateInstance<DoNoHarmModule>(),
                ScriptableObject.CreateInstance<EndlessInitiatorModule>(),
                //endless mode  
                endlessModule,
            };
        }

        public override DayState GetInitialState()
        {
            var gameState = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState as GameplayState;
            return new DoNoHarmMorningState(gameState.IsLoaded);
        }
    }
}
