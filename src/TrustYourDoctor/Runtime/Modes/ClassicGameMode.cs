using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using MiteZa.GameModules;
using Testing.GlobalTests.Priest;
using Testing.GlobalTests.Sheriff;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Bankruptcy;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Tutorial;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.Newspaper;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.Cult;
using TrustYourDoctor.TextSystem;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Pet;
using TrustYourDoctor.Runtime.Weather;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class ClassicGameMode : GameMode, ITimedGameMode
    {
        private GameModeCommonData _commonData;

        public override LightingType InitialLighting => LightingType.BasicLamp;

        public override MiteZa.SaveSystem.SaveNode.GameMode GameModeType => MiteZa.SaveSystem.SaveNode.GameMode.ClassicMode;

        public override SaveModule[] GenerateSaveModules()
        {
            return new SaveModule[]
            {
                new TrustYourDoctor.Runtime.SaveModules.CharactersSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.GlobalVariablesSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.InventorySaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.OfficeStateSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.BaseCharactersSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.CodexSaveModule(),
                new DayConclusionSaveModule(),
                new TrustYourDoctor.Runtime.SaveModules.EventSaveModule(),
                new TrustYourDoctor.Runtime.Cult.CultMedicineSaveModule(),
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
            DayConclusionGameModule module = ScriptableObject.CreateInstance<DayConclusionGameModule>();
            module.Setup(
                Resources.Load<DayConclusionStuffHappened>("StuffHappened"),
                Resources.Load<DoctorExpenditureData>("Classic_Expenditures"));

            ScriptableSchedulesModule scriptableScheduleModule = ScriptableObject.CreateInstance<ScriptableSchedulesModule>();
            scriptableScheduleModule.Setup(Resources.LoadAll<Schedule>("ClassicModeSchedules"));
            
            TrustYourDoctor.StorySystem.GameStoryModule storyModule = ScriptableObject.CreateInstance<TrustYourDoctor.StorySystem.GameStoryModule>();
            storyModule.Setup(Resources.Load<StoryCalendar>("StoryCalendars/Classic_Calendar"));
            
            CreaturesModule creaturesModule = ScriptableObject.CreateInstance<CreaturesModule>();
            creaturesModule.Setup(Resources.LoadAll<CreatureInfo>("ClassicModeCreatures"));

            return new GameModule[]
            {
                ScriptableObject.CreateInstance<GlobalGameVariablesModule>(),
                ScriptableObject.CreateInstance<EventGameModule>(),
                ScriptableObject.CreateInstance<TrustYourDoctor.Core.Usables.UsablesModule>(),
                ScriptableObject.CreateInstance<VisitorModule>(),
                ScriptableObject.CreateInstance<MinigameModule>(),
                storyModule,
                ScriptableObject.CreateInstance<IllnessCodexGameModule>(),
                ScriptableObject.CreateInstance<DragAndDropModule>(),
                ScriptableObject.CreateInstance<CameraModule>(),
                ScriptableObject.CreateInstance<NewspaperGameModule>(),
                ScriptableObject.CreateInstance<SheriffModule>(),
                creaturesModule,
                ScriptableObject.CreateInstance<PossessionModule>(),
                ScriptableObject.CreateInstance<TextModule>(),
                ScriptableObject.CreateInstance<DailyRecordsGameModule>(),
                ScriptableObject.CreateInstance<OfficeVisualsGameModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.TreatmentModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.SyringeModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.SymptomsGenerationModule>(),
                ScriptableObject.CreateInstance<MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints.HintsModule>(),
                ScriptableObject.CreateInstance<ClassicModeGameTimeModule>(),
                ScriptableObject.CreateInstance<EndingModule>(),
                ScriptableObject.CreateInstance<ReputationModule>(),
                ScriptableObject.CreateInstance<BankruptcyModule>(),
                ScriptableObject.CreateInstance<GravediggerGameModule>(),
                ScriptableObject.CreateInstance<PriestGameModule>(),
                ScriptableObject.CreateInstance<CultMedicineGameModule>(),
                ScriptableObject.CreateInstance<SanityModule>(),
                scriptableScheduleModule,
                ScriptableObject.CreateInstance<WeatherModule>(),
                ScriptableObject.CreateInstance<ClassicFishmanModule>(),
                ScriptableObject.CreateInstance<PetModule>(),
#if UNITY_EDITOR
                ScriptableObject.CreateInstance<TimeModuleForDebug>(),
#endif
                module
            };
        }

        public override GameModeCommonData GameDataReferences => _commonData;

        public override CutsceneInfo GetInitialCutscene()
        {
            return Resources.Load<CutsceneInfo>("StartCutscene");
        }

        public override string GetModeTitleKey()
        {
            return "UI/ChillMode_Title";
        }

        public ClassicGameMode()
        {
            _commonData = Resources.Load<GameModeCommonData>("GameModeData/ChillModeData");
            
            AchievementsModule module = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
            module.LazyAddProcessor(new TreatmentAchievementProcessors());
            module.LazyAddProcessor(new AnomalyAchievementProcessors());
            module.LazyAddProcessor(new StatsAchievementProcessors());
            module.LazyAddProcessor(new GameEndingsAchievementProcessors());
            module.LazyAddProcessor(new PetAchievementProcessors());
            
            AudioManager.instance.SetAmbientMusic(AudioManager.instance.references.ambienceMusic, false);
        }

        public override DayState GetInitialState()
        {
            var gameState = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState as GameplayState;
            
            if (SaveUtils.SaveData.GetModule<TrustYourDoctor.Runtime.SaveModules.PlayerSaveModule>().skipTutorials || gameState!.IsLoaded)
                return new MorningState(gameState.IsLoaded);
            
            return new TutorialState(Resources.Load<ProgrammableEvent>("Onboarding/SheriffTutorialEvent"));
        }
    }
}
