/*
 * Defines the nightmare game mode: its white-candle lighting, save mode type, title key, shared
 * mode data, and the save and game modules built for a session. Unlike the infinity and time rush
 * modes, its constructor registers no achievement processor and plays the general ambience track.
 * Game modules follow the same layout as the other endless modes, with NightmareModule in the
 * mode-specific slot. The creature and event modules are set up from nightmare resources.
 * GetInitialState needs the game state machine to be in a GameplayState.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.EndlessMode;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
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
using TrustYourDoctor.Runtime.Dialogues;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.Usables;
using TrustYourDoctor.Runtime.NewFishmanSystem;
using TrustYourDoctor.Runtime.Pet;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.TextSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class NightmareGameMode : GameMode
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
                // The only one of the three modes that does not start with the endless lamp.
                return LightingType.WhiteCandle;
            }
        }

        /// <inheritdoc/>
        public override SaveNode.GameMode GameModeType
        {
            get { return SaveNode.GameMode.Nightmare; }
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
            return "UI/Nightmare_Title";
        }

        #region Initialization

        public NightmareGameMode()
        {
            // Loads the NightmareModeData asset; a wrong path leaves GameDataReferences null.
            _commonData = Resources.Load<GameModeCommonData>("GameModeData/NightmareModeData");
            // The general ambienceMusic track is used here rather than a mode-specific one.
            AudioManager.instance.SetAmbientMusic(AudioManager.instance.references.ambienceMusic, false);
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override SaveModule[] GenerateSaveModules()
        {
            // Only NightmareModeSaveModule is specific to this mode; the remaining ten entries
            // match the other modes in type and order.
            SaveModule[] saveModules =
            {
                new NightmareModeSaveModule(),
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
            // All CreatureInfo assets under the NightmareModeCreatures Resources folder are passed
            // to the creatures module.
            creaturesModule.Setup(Resources.LoadAll<CreatureInfo>("NightmareModeCreatures"));
            var endlessEventsModule = ScriptableObject.CreateInstance<EndlessEventsModule>();
            // A missing events database asset reaches Setup as null, since Resources.Load returns
            // null for an unknown path.
            endlessEventsModule.Setup(Resources.Load<EndlessEventsDatabase>("NightmareMode/Nightmare_Events"));
            // Same modules and order as InfinityGameMode, except NightmareModule in place of
            // InfinityModule. With neither InfinityModule nor CountdownModule present, AddPoints
            // and AddTimeToCountdown do nothing in this mode.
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
                ScriptableObject.CreateInstance<NightmareModule>(),
                ScriptableObject.CreateInstance<EndlessInitiatorModule>(),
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
                // Forwards the IsLoaded flag of the current GameplayState to
                // NightmareMorningState.
                return new NightmareMorningState(gameplayState.IsLoaded);
            }
            // Thrown for any other current state, including null, since the pattern test fails for
            // both.
            throw new System.NullReferenceException();
        }
        #endregion
    }
}
