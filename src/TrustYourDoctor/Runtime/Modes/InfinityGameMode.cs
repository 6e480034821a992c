/*
 * Defines the infinity game mode: its lamp lighting, save mode type, title key, shared mode data,
 * and the save and game modules built for a session. The constructor loads the mode data from
 * Resources, registers a mode-specific achievement processor and switches the ambient music, so
 * the global modules and AudioManager must exist before it runs. GenerateGameModules sets up the
 * creature and endless-event modules from mode-specific resources before placing them in the
 * module list. That list includes the InfinityModule that AddPoints looks up. GetInitialState
 * needs the game state machine to be in a GameplayState.
 */
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints;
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
using TrustYourDoctor.Runtime.NewFishmanSystem;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.TextSystem;
using UnityEngine;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.Achievements;
using TrustYourDoctor.Runtime.Pet;
using TrustYourDoctor.Core.Usables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class InfinityGameMode : GameMode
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
                // Shared with TimeRushGameMode; NightmareGameMode starts with a white candle
                // instead.
                return LightingType.EndlessLamp;
            }
        }

        /// <inheritdoc/>
        public override SaveNode.GameMode GameModeType
        {
            get { return SaveNode.GameMode.InfinityMode; }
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
            // Follows the same UI/..._Title pattern as the keys of the other modes.
            return "UI/InfinityMode_Title";
        }

        #region Initialization

        public InfinityGameMode()
        {
            _commonData = Resources.Load<GameModeCommonData>("GameModeData/InfinityModeData");
            // The processor is added to the global AchievementsModule rather than to this mode's
            // game modules, so it is in place before GenerateGameModules runs.
            GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().LazyAddProcessor(new InfinityAchievementProcessor());
            // Uses the infinity-specific ambience track from the AudioManager references.
            AudioManager.instance.SetAmbientMusic(AudioManager.instance.references.infinityModeAmbienceMusic, false);
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override SaveModule[] GenerateSaveModules()
        {
            // The first save module is specific to this mode; the other ten match
            // NightmareGameMode and TimeRushGameMode in type and order.
            SaveModule[] saveModules =
            {
                new InfinityModeSaveModule(),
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
            // Every CreatureInfo asset in the InfinityModeCreatures Resources folder is passed to
            // the creatures module, so adding an asset there is enough to include it.
            var creaturesForThisMode = Resources.LoadAll<CreatureInfo>("InfinityModeCreatures");
            creaturesModule.Setup(creaturesForThisMode);
            var endlessEventsModule = ScriptableObject.CreateInstance<EndlessEventsModule>();
            // A missing database asset reaches Setup as null, since Resources.Load returns null
            // for an unknown path.
            endlessEventsModule.Setup(Resources.Load<EndlessEventsDatabase>("InfinityMode/Infinity_Events"));
            // Differs from NightmareGameMode only in InfinityModule. Compared with
            // TimeRushGameMode it lacks CountdownModule and TimeRushModule, which is why
            // AddTimeToCountdown has no effect in this mode.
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
                ScriptableObject.CreateInstance<InfinityModule>(),
                ScriptableObject.CreateInstance<EndlessInitiatorModule>(),
                endlessEventsModule,
            };
            return gameModules;
        }

        /// <inheritdoc/>
        public override DayState GetInitialState()
        {
            // The IsLoaded flag of the current GameplayState is forwarded to InfinityMorningState.
            if (GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState is GameplayState
                gameplayState)
            {
                return new InfinityMorningState(gameplayState.IsLoaded);
            }
            // Reached for any other current state, including a null one, since the pattern test
            // fails for both.
            throw new System.NullReferenceException();
        }
        #endregion
    }
}
