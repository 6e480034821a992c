/*
 * Defines the time rush game mode: its lamp lighting, save mode type, title key, shared mode data,
 * and the save and game modules built for a session. The constructor loads mode data from
 * Resources, registers a time-rush achievement processor on the global AchievementsModule and
 * switches to the time-rush ambience track, so those must be available first. It is the only one
 * of the three modes whose game modules include CountdownModule, alongside TimeRushModule, so
 * AddTimeToCountdown acts only here. GetInitialState needs the game state machine to be in a
 * GameplayState.
 */
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.EndlessMode;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Runtime.Achievements;
using TrustYourDoctor.Runtime.NewFishmanSystem;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.TextSystem;
using UnityEngine;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.Pet;
using TrustYourDoctor.Core.Usables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class TimeRushGameMode : GameMode
    {
        #region Variables

        /// <summary>
        /// Set only in the constructor and returned by GameDataReferences; Resources.Load leaves it
        /// null if no asset exists at that path.
        /// </summary>
        private GameModeCommonData _commonData;

        /// <inheritdoc/>
        public override LightingType InitialLighting
        {
            get
            {
                // Same starting lamp as InfinityGameMode.
                return LightingType.EndlessLamp;
            }
        }

        /// <inheritdoc/>
        public override SaveNode.GameMode GameModeType
        {
            get { return SaveNode.GameMode.TimeRushMode; }
        }

        /// <inheritdoc/>
        public override GameModeCommonData GameDataReferences
        {
            get { return _commonData; }
        }

        #endregion

        /// <inheritdoc/>
        public override string GetModeTitleKey()
        {
            return "UI/TimeRushMode_Title";
        }

        #region Initialization

        public TimeRushGameMode()
        {
            // Loads the TimeRushModeData asset; a wrong path leaves GameDataReferences null.
            _commonData = Resources.Load<GameModeCommonData>("GameModeData/TimeRushModeData");
            // Registered on the global AchievementsModule when the mode is constructed, before any
            // game modules are generated for it.
            GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().LazyAddProcessor(new TimeRushAchievementProcessor());
            AudioManager.instance.SetAmbientMusic(AudioManager.instance.references.timeRushModeAmbienceMusic, false);
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override SaveModule[] GenerateSaveModules()
        {
            // Only TimeRushModeSaveModule is specific to this mode; the remaining ten entries
            // match the other modes in type and order.
            SaveModule[] saveModules =
            {
                new TimeRushModeSaveModule(),
                new CharactersSaveModule(),
                new GlobalVariablesSaveModule(),
                new InventorySaveModule(),
                new OfficeStateSaveModule(),
                new CodexSaveModule(),
                new EventSaveModule(),
                new SanitySaveModule(),
                new PlayerSaveModule(),
                new FishmanSaveModule(),
                new PetSaveModule()
            };
            return saveModules;
        }

        /// <inheritdoc/>
        public override GameModule[] GenerateGameModules()
        {
            CreaturesModule creaturesModule = ScriptableObject.CreateInstance<CreaturesModule>();
            // All CreatureInfo assets under the TimeRushModeCreatures Resources folder are passed
            // to the creatures module.
            creaturesModule.Setup(Resources.LoadAll<CreatureInfo>("TimeRushModeCreatures"));
            var endlessEventsModule = ScriptableObject.CreateInstance<EndlessEventsModule>();
            // The events path is TimeRush/TimeRush_Events rather than a folder ending in Mode, as
            // the other modes use; a missing asset reaches Setup as null.
            endlessEventsModule.Setup(Resources.Load<EndlessEventsDatabase>("TimeRush/TimeRush_Events"));
            // Adds CountdownModule and TimeRushModule where InfinityGameMode has InfinityModule.
            // Here EndlessInitiatorModule sits between those two, while in the other two modes it
            // follows the mode module.
            var gameModules = new GameModule[]
            {
                ScriptableObject.CreateInstance<GlobalGameVariablesModule>(),
                ScriptableObject.CreateInstance<EventGameModule>(),
                ScriptableObject.CreateInstance<UsablesModule>(),
                ScriptableObject.CreateInstance<VisitorModule>(),
                ScriptableObject.CreateInstance<MinigameModule>(),
                ScriptableObject.CreateInstance<IllnessCodexGameModule>(),
                ScriptableObject.CreateInstance<DragAndDropModule>(),
                ScriptableObject.CreateInstance<CameraModule>(),
                creaturesModule,
                ScriptableObject.CreateInstance<PossessionModule>(),
                ScriptableObject.CreateInstance<TextModule>(),
                ScriptableObject.CreateInstance<OfficeVisualsGameModule>(),
                ScriptableObject.CreateInstance<TreatmentModule>(),
                ScriptableObject.CreateInstance<SyringeModule>(),
                ScriptableObject.CreateInstance<SymptomsGenerationModule>(),
                ScriptableObject.CreateInstance<HintsModule>(),
                ScriptableObject.CreateInstance<EndlessModeGameTimeModule>(),
                ScriptableObject.CreateInstance<EndingModule>(),
                ScriptableObject.CreateInstance<SanityModule>(),
                ScriptableObject.CreateInstance<EndlessFishmanModule>(),
                ScriptableObject.CreateInstance<PetModule>(),
                ScriptableObject.CreateInstance<CountdownModule>(),
                ScriptableObject.CreateInstance<EndlessInitiatorModule>(),
                ScriptableObject.CreateInstance<TimeRushModule>(),
                endlessEventsModule,
            };
            return gameModules;
        }

        /// <inheritdoc/>
        public override DayState GetInitialState()
        {
            if (GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState is GameplayState
                gameplayState)
            {
                // Forwards the IsLoaded flag of the current GameplayState to TimeRushMorningState.
                return new TimeRushMorningState(gameplayState.IsLoaded);
            }
            // Thrown for any other current state, including null, since the pattern test fails for
            // both.
            throw new System.NullReferenceException();
        }
        #endregion
    }
}
