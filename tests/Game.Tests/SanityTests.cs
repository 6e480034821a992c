/*
 * Runs the game's sanity, totem, creature, fishman, pet, anomaly, minigame, sheriff and possession
 * code inside a live engine host, one scenario per test. Each test starts with Fixture.Reset,
 * registers only the save modules and game modules it needs, and then calls Game.Start. It wires
 * private fields and scene objects through Fixture.Set and With instead of loading assets. Helpers
 * build prefabs under an inactive root, creature infos, shelf totems, anomaly batches and the game
 * camera. Tests raise events straight on the EventGameModule buses and move time with
 * EngineHost.RunFrames or RunUntil, then assert on module state, scene objects and save data.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Testing.GlobalTests.Sheriff;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.Creatures;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.Runtime.Minigames.Stethoscope;
using TrustYourDoctor.Runtime.Pet;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.StorySystem.Nodes;
using TrustYourDoctor.StorySystem;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    /// <summary>
    /// Tests share no state of their own; everything they touch lives in the static containers
    /// reached through GameModulesHandler, which is why each one resets first.
    /// </summary>
    public class SanityTests
    {
        /// <summary>
        /// Game and Global are read from GameModulesHandler on every access and never cached.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static GameModuleContainer Global => GameModulesHandler.GlobalModules;
        /// <summary>
        /// Events looks the module up on each use, so it only works once Modules (or a test) has
        /// added EventGameModule to the game container.
        /// </summary>
        private static EventGameModule Events => Game.GetModule<EventGameModule>();
        /// <summary>
        /// Creates the ScriptableObject in memory only; nothing is read from or written to an
        /// asset.
        /// </summary>
        private static T New<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        // A prefab: kept under an inactive root, out of the running scene.
        private static GameObject Template(string name)
        {
            var root = new GameObject("Prefabs");
            // The root is switched off before the child is attached, so components added to the
            // template later get no Awake or OnEnable while they are still being configured.
            root.SetActive(false);
            return Child(root, name);
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        private static CreatureInfo Info(string key, Creature prefab = null)
        {
            // Starts the info with an empty condition list, so callers that want no spawn
            // conditions get a list rather than an unset field.
            var info = With(New<CreatureInfo>(), ("spawnConditions", new PolymorphList<ICondition>()));
            // The asset name and the creature key are the same string, so lookups by key
            // (TryGetCreature, GiveTotem, IsActive) and by name agree.
            info.name = info.creatureKey = key;
            info.creaturePrefab = prefab;
            // The Unity bool test skips the back link when no prefab is given, as with
            // Info("Manipulator") for totems and possession, which need only the key.
            if (prefab) prefab.creatureInfo = info;
            return info;
        }

        // The office's game camera (its module started), looking down +z from the origin.
        private static void GameCamera()
        {
            var cameraModule = Game.AddModule<CameraModule>();
            var fixedCamera = new GameObject("GameCamera").AddComponent<FixedCamera>();
            fixedCamera.unityCamera = fixedCamera.gameObject.AddComponent<Camera>();
            // Points the camera module's private gameCamera at this camera; a new GameObject sits
            // at the origin and faces +z, which the anomaly test relies on for what is in or out
            // of view.
            Fixture.Set(cameraModule, "gameCamera", fixedCamera);
        }

        private static void Modules(params System.Type[] types)
        {
            // Every call adds EventGameModule first, so the buses exist before the requested
            // modules; the modules are only added here, and callers start them through Game.Start.
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            Game.AddModule<EventGameModule>();
            foreach (var type in types) Game.AddModule(type);
        }

        private static T Spawn<T>(CreatureInfo info) where T : Creature
        {
            var done = false;
            // The creature's info must be registered through Setup before SpawnCreature can find
            // it.
            Game.GetModule<CreaturesModule>().Setup(new[] { info });
            Game.GetModule<CreaturesModule>().SpawnCreature(info, () => done = true);
            // The spawn callback sets done; RunUntil advances the host until it does or its limit
            // of 10 runs out, and the assert fails the test on timeout.
            Assert.True(EngineHost.RunUntil(() => done, 10));
            // The spawned creature is fetched back by its key and cast to the requested type,
            // failing if it is missing or of another type.
            Assert.True(Game.GetModule<CreaturesModule>().TryGetCreature(info.creatureKey, out T creature));
            return creature;
        }

        private static Transform[] Points(string key, params Vector3[] positions)
        {
            var go = new GameObject(key);
            // WorldPoints receives its points while its object is inactive, so the list is already
            // filled when activation at the end runs the component's Awake and OnEnable.
            go.SetActive(false);
            var points = positions.Select(p => { var point = new GameObject("Point").transform; point.position = p; return point; }).ToArray();
            Fixture.Set(go.AddComponent<WorldPoints>(), "points", points);
            go.SetActive(true);
            // The returned transforms let tests look for spawned anomaly views among the points'
            // children.
            return points;
        }

        // A ghost that appears once the player looks away: its body starts hidden.
        private static VisibilityAnomalyProvider Ghost(string key)
        {
            var view = Template("Ghost").AddComponent<AnimatedAnomalyView>();
            // The view's target is the Body child, the body that starts hidden; the anomaly test
            // reads that child's activeSelf to tell a waiting ghost from a shown one.
            Fixture.Set(view, "target", Child(view.gameObject, "Body"));
            // spawnPosKey must equal the key given to Points, which is how a ghost is matched to
            // its spawn point.
            var ghost = With(New<VisibilityAnomalyProvider>(), ("conditions", new PolymorphList<ICondition>()), ("anomalyPrefab", view), ("spawnPosKey", key));
            ghost.name = "Ghost";
            return ghost;
        }

        /// <summary>
        /// Providers keep the order they are passed in; increasesAnomaly is always true here.
        /// </summary>
        private static AnomalyBatch Batch(int level, float sanity, params AnomalyProvider[] providers) => With(New<AnomalyBatch>(),
            ("activationAnomalyLevel", level), ("sanityIncrease", sanity), ("increasesAnomaly", true), ("anomalyProviders", providers));

        // The classic mode's manipulator: always rolls an anomaly, may repeat one, punishes only from level 5.
        private static CreatureInfo Manipulator(params AnomalyBatch[] batches)
        {
            var creature = Template("Manipulator").AddComponent<DailyManipulatorCreature>();
            // The anomaly database carries the batches passed in; the anomaly test passes none and
            // hands its batch to BeginAnomaly directly.
            var database = With(New<AnomalyDatabase>(), ("anomalyBatches", batches));
            With(creature, ("anomalyDatabase", database), ("anomalyOffsetCurve", new AnimationCurve()), ("anomalyDefaultChance", 2f), ("punishmentAnomalyLevel", 5), ("allowRecurringAnomaly", true));
            return Info("Manipulator", creature);
        }

        // The audio manager the bootstrap made (its settings hookup left out).
        private static void Audio()
        {
            // GameStatesModule is started in the global container before the audio manager is
            // built.
            Global.AddModule<GameStatesModule>().Start();
            var audio = Template("Audio Manager").AddComponent<AudioManager>();
            // GetProperty without binding flags finds public properties only; a property that is
            // missing or renamed comes back null and SetValue throws, so the test fails during
            // setup rather than later.
            foreach (var (property, value) in new (string, object)[] { ("instance", audio), ("TransitionManager", new AudioTransitionManager()),
                         ("references", Resources.Load<FMODEventReference>("FMODEventReferenceDatabase")) })
                typeof(AudioManager).GetProperty(property).SetValue(audio, value);
        }

        private static void ClassicDay()
        {
            SaveUtils.SaveData.AddModule(new SanitySaveModule());
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            // SaveData.New and Start run before any game module is added, so the sanity and
            // variables saves hold fresh data by the time the modules start.
            SaveUtils.SaveData.New();
            SaveUtils.SaveData.Start();
            Global.AddModule<MiteZa.AnalyticsModule.AnalyticsGameModule>();
            Modules(typeof(GlobalGameVariablesModule), typeof(CreaturesModule), typeof(SanityModule));
            Game.Start();
            // The camera is built after Game.Start, so only that setup sees it.
            GameCamera();
        }

        /// <summary>
        /// Follows the sanity value through loading, buffered changes, clamping, the raised events
        /// and saving, and shows that a totem not yet earned stays inactive.
        /// </summary>
        [Fact]
        public void SanityLoadsTakesTheDaysBufferAtConclusionAndIsSavedWithTheTotems()
        {
            Fixture.Reset();
            var save = new SanitySaveModule();
            // The preset DTO is the loaded state, so SanityValue reads 90 right after Game.Start.
            Fixture.Set(save, "saveData", new SanitySaveDTO { sanityValue = 90f });
            SaveUtils.SaveData.AddModule(save);
            Modules(typeof(CreaturesModule), typeof(SanityModule));
            var sanity = Game.GetModule<SanityModule>();
            var raised = new List<float>();
            Game.Start();
            // Subscribing after Game.Start means only the changes made later in this test are
            // recorded.
            Events.SanityEventBus.OnSanityIncreased += raised.Add;
            Assert.Equal(90f, sanity.SanityValue);
            // A totem not yet earned stays hidden on the shelf.
            Shelf<Totem>(Info("Manipulator"), null);
            // One frame lets the shelf's totem and TotemsController run before their state is
            // read.
            EngineHost.RunFrames(1);
            Assert.Empty(TotemsController.Instance.GetActivatedTotemKeys);

            // The day's gains and losses wait in the buffer until the day's conclusion.
            var day = Events.DayFlowEventsBus;
            // The buffer is written directly; a work state leaves it untouched, and only a
            // conclusion state applies it.
            sanity.sanityValueBuffer += 30f;
            day.InvokeChangeDayState(new InfinityWorkState());
            Assert.Equal(90f, sanity.SanityValue);
            day.InvokeChangeDayState(new DayConclusionState());
            // 90 plus the buffered 30 would be 120; the value ends at 100 and the buffer is
            // cleared.
            Assert.Equal(100f, sanity.SanityValue);
            Assert.Equal(0f, sanity.sanityValueBuffer);
            // A second conclusion with an empty buffer raises no event, since the recorded list
            // below holds only two entries.
            day.InvokeChangeDayState(new DayConclusionState());
            // A direct change skips the buffer: 100 minus 150 ends at 0, not -50.
            sanity.AddSanityValueDirect(-150f);
            Assert.Equal(new[] { 100f, 0f }, raised);

            // Giving the totem by key adds it to what the save writes out.
            TotemsController.Instance.GiveTotem("Manipulator");
            // GetJsonSaveData is called for its effect of copying the module's live values into
            // SaveData, which the asserts then read.
            save.GetJsonSaveData();
            Assert.Equal(0f, save.SaveData.sanityValue);
            Assert.Equal(new[] { "Manipulator" }, save.SaveData.activeTotems);
        }

        /// <summary>
        /// Swaps a new DayStateMachine component into the day-flow module's private field and
        /// returns it through the module's DayStateMachine property, so tests can set and read its
        /// state.
        /// </summary>
        private static DayStateMachine Days() =>
            With(Game.GetModule<DayFlowGameModule>(), ("_dayStateMachine", new GameObject("Days").AddComponent<DayStateMachine>())).DayStateMachine;

        // A totem on the office shelf, its eyes lit through the material returned.
        private static Material Shelf<T>(CreatureInfo info, TotemSequence sequence) where T : Totem
        {
            // Builds a totem object with Model and Eyes children under a single root.
            var go = new GameObject(info.creatureKey + " totem");
            // The root stays inactive while fields are set, so the totem, the emission controller
            // and TotemsController only wake once everything is assigned.
            go.SetActive(false);
            Child(go, "Model");
            var eyes = Child(go, "Eyes");
            // The material is never rendered; it only holds the emission colour that the tests
            // read back.
            var material = new Material((Shader)null);
            eyes.AddComponent<MeshRenderer>().sharedMaterial = material;
            // With white as the base colour, the red channel of _EmissionColor follows the glow
            // target, so a target of 0.5 reads back as 0.5.
            With(eyes.AddComponent<EmissionController>(), ("_renderer", eyes.GetComponent<MeshRenderer>()), ("color", Color.white));
            With(go.AddComponent<T>(), ("creatureInfo", info), ("totemSequenceData", sequence));
            // TotemsController sits on the totem's own object; tests reach it through
            // TotemsController.Instance.
            go.AddComponent<TotemsController>();
            go.SetActive(true);
            return material;
        }

        private static TotemStep Glow(CreatureInfo info, int level, float target)
        {
            // Each glow step fades over 0.1 s, so the 30 frames the tests wait cover a step or
            // two.
            var glow = With(new TotemSetEmission(), ("creatureInfo", info), ("target", target), ("duration", 0.1f));
            // The step's level decides which level changes it belongs to; the title only names it.
            return new TotemStep { title = "Glow " + target, level = level, stepSequence = glow };
        }

        /// <summary>
        /// Moving from level 0 to 2 plays the progress steps for levels 1 and 2 but not 3, and
        /// going from 2 to 1 plays only the level 1 regress step.
        /// </summary>
        [Fact]
        public void TotemPlaysTheStepsBetweenTheLastAndNewLevelHoldingTheQueue()
        {
            Fixture.Reset();
            var save = new SanitySaveModule();
            // The totem's key is saved as active, so the shelf totem starts lit and takes part.
            Fixture.Set(save, "saveData", new SanitySaveDTO { activeTotems = new[] { "Manipulator" } });
            SaveUtils.SaveData.AddModule(save);
            Modules(typeof(CreaturesModule), typeof(DayFlowGameModule));
            Game.Start();
            var work = new InfinityWorkState();
            // The test keeps its own InfinityWorkState as the current day state so it can read
            // IsProcessingLocked while the steps play.
            Fixture.Set(Days(), "_currentState", work);

            var info = Info("Manipulator");
            var sequence = New<TotemSequence>();
            sequence.totemProgressSteps = new[] { Glow(info, 1, 0.25f), Glow(info, 2, 0.5f), Glow(info, 3, 1f) };
            sequence.totemRegressSteps = new[] { Glow(info, 1, 0.2f), Glow(info, 0, 0.1f) };
            var material = Shelf<ManipulatorTotem>(info, sequence);
            EngineHost.RunFrames(1);
            // Glowing reads the eyes' emission red channel, which equals the last glow target
            // reached.
            float Glowing() => material.GetColor(Shader.PropertyToID("_EmissionColor")).r;

            Events.SanityEventBus.InvokeAnomalyLevelProgress(new AnomalyEventContext { progressLevel = 2 });
            EngineHost.RunFrames(3);
            // Three frames in, the totem holds the day's processing while its steps run.
            Assert.True(work.IsProcessingLocked);
            EngineHost.RunFrames(30);
            Assert.False(work.IsProcessingLocked);
            // The glow ends at 0.5, the level 2 target, not 1, so the level 3 step did not play.
            Assert.Equal(0.5f, Glowing(), 3);

            Events.SanityEventBus.InvokeAnomalyLevelProgress(new AnomalyEventContext { progressLevel = 1 });
            EngineHost.RunFrames(30);
            // Regressing from 2 to 1 ends on the level 1 regress target of 0.2; the level 0 step
            // at 0.1 is not reached.
            Assert.Equal(0.2f, Glowing(), 3);
        }

        /// <summary>
        /// Deactivating a totem mid-sequence releases the processing lock at once, and a later
        /// level change still plays once the totem is back.
        /// </summary>
        [Fact]
        public void ATotemPutAwayDuringItsStepsFreesTheQueueAndPlaysTheNextLevelOnceBack()
        {
            Fixture.Reset();
            var save = new SanitySaveModule();
            Fixture.Set(save, "saveData", new SanitySaveDTO { activeTotems = new[] { "Manipulator" } });
            SaveUtils.SaveData.AddModule(save);
            Modules(typeof(CreaturesModule), typeof(DayFlowGameModule));
            Game.Start();
            var work = new InfinityWorkState();
            Fixture.Set(Days(), "_currentState", work);

            var info = Info("Manipulator");
            var sequence = New<TotemSequence>();
            sequence.totemProgressSteps = new[] { Glow(info, 1, 0.25f), Glow(info, 2, 0.5f) };
            var material = Shelf<ManipulatorTotem>(info, sequence);
            // The test needs the totem's GameObject so it can switch it off and on.
            var totem = Object.FindObjectOfType<ManipulatorTotem>().gameObject;
            EngineHost.RunFrames(1);

            Events.SanityEventBus.InvokeAnomalyLevelProgress(new AnomalyEventContext { progressLevel = 1 });
            EngineHost.RunFrames(3);
            Assert.True(work.IsProcessingLocked);
            totem.SetActive(false);
            // No frame passes between switching the totem off and this assert, so the lock is
            // released during deactivation itself.
            Assert.False(work.IsProcessingLocked);
            totem.SetActive(true);
            Events.SanityEventBus.InvokeAnomalyLevelProgress(new AnomalyEventContext { progressLevel = 2 });
            EngineHost.RunFrames(30);
            // After reactivation, progressing to level 2 still ends on 0.5.
            Assert.Equal(0.5f, material.GetColor(Shader.PropertyToID("_EmissionColor")).r, 3);
        }

        // The classic day's creature activation, followed here by a resting state.
        private class Activation : CreaturesActivationState
        {
            /// <summary>
            /// Activation runs the creature activation and then hands over to Rest.
            /// </summary>
            public override DayState nextState => new Rest();
        }

        /// <summary>
        /// Rest has no next state, so the state machine stays in it, giving RunUntil a fixed end
        /// point to wait for.
        /// </summary>
        private class Rest : DayState
        {
            public override DayState nextState => null;
        }

        private static CreatureInfo Fishman(string key, params ICondition[] conditions)
        {
            // The prefab is an EndlessFishmanCreature kept under the inactive template root.
            var creature = Template(key).AddComponent<EndlessFishmanCreature>();
            var info = Info(key, creature);
            // Replaces the empty condition list from Info with the conditions given; with none,
            // the creature spawns unconditionally.
            return With(info, ("spawnConditions", List(conditions)));
        }

        /// <summary>
        /// A condition that holds while sanity is strictly greater than target, since greater is
        /// set to true.
        /// </summary>
        private static SanityValueCondition SanityAbove(float target) => With(new SanityValueCondition(), ("greater", true), ("target", target));

        [Fact]
        public void CalendarSpawnsForcedAndRegularCreaturesWhoseConditionsHoldAfterTheTotemsWarning()
        {
            Fixture.Reset();
            var save = new SanitySaveModule();
            // Sanity is 50, and the Forced key is saved as an active totem, so its shelf totem
            // takes part in the warning.
            Fixture.Set(save, "saveData", new SanitySaveDTO { sanityValue = 50f, activeTotems = new[] { "Forced" } });
            SaveUtils.SaveData.AddModule(save);
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            Modules(typeof(GlobalGameVariablesModule), typeof(GameStoryModule),
                typeof(CreaturesModule), typeof(SanityModule), typeof(DayFlowGameModule));
            Game.Start();
            // The current day is set to 1 before the calendar is handed to the story module.
            Game.GetModule<GlobalGameVariablesModule>().SetCurrentDay(1);

            var forced = Fishman("Forced");
            forced.spawnSequence = new TotemWarningSpeech();
            // 50 > 40 holds, so Sane spawns; the next line asks for 50 > 60, which fails, so Mad
            // stays out.
            var sane = Fishman("Sane", SanityAbove(40f));
            var mad = Fishman("Mad", SanityAbove(60f));
            // Disabled and Unlisted are registered but not in the day's calendar entry, so neither
            // appears in the added list.
            Game.GetModule<CreaturesModule>().Setup(new[] { forced, sane, mad, Fishman("Disabled"), Fishman("Unlisted") });
            var day = new DayEventsContainer();
            day.creatures.Add(forced, CreatureAvailability.Forced);
            day.creatures.Add(sane, CreatureAvailability.Regular);
            day.creatures.Add(mad, CreatureAvailability.Regular);
            var calendar = New<StoryCalendar>();
            calendar.dayEventsContainers.Add(day);
            Game.GetModule<GameStoryModule>().Setup(calendar);

            var sequence = New<TotemSequence>();
            // The forced creature's TotemWarningSpeech plays these warning steps; the eyes reach
            // 0.3 when it has run.
            sequence.totemWarningSteps = new[] { Glow(forced, -1, 0.3f) };
            var eyes = Shelf<Totem>(forced, sequence);
            EngineHost.RunFrames(1);
            var days = Days();
            var added = new List<string>();
            Events.CreaturesEventBus.OnCreatureAdded += c => added.Add(c.creatureInfo.creatureKey);

            // Setting Activation starts the day's spawning; RunUntil waits up to its limit of 60
            // for the machine to reach Rest.
            days.SetState(new Activation());
            Assert.True(EngineHost.RunUntil(() => days.CurrentState is Rest, 60));
            Assert.Equal(0.3f, eyes.GetColor(Shader.PropertyToID("_EmissionColor")).r, 3);
            // Forced is added first, then Sane, so forced creatures spawn ahead of regular ones
            // here.
            Assert.Equal(new[] { "Forced", "Sane" }, added);
            var creatures = Game.GetModule<CreaturesModule>();
            Assert.True(creatures.IsActive("Forced") && creatures.IsActive("Sane"));
            Assert.False(creatures.TryGetCreature("Mad", out _));

            // At the day's end every creature leaves.
            creatures.TryGetCreature("Sane", out var saneCreature);
            // One frame after the conclusion, Sane reports inactive and its object compares equal
            // to null under Unity's rules, so it was destroyed; Forced is no longer tracked.
            Events.DayFlowEventsBus.InvokeChangeDayState(new DayConclusionState());
            EngineHost.RunFrames(1);
            Assert.False(saneCreature.IsActive);
            Assert.True(saneCreature == null);
            Assert.False(creatures.TryGetCreature("Forced", out _));
        }

        private static SymptomsGeneration Generation(Difficulty difficulty, Symptom symptom)
        {
            // A single picker with a single symptom, so the symptom's name shows which generation
            // was used.
            var picker = new InlineSymtomPicker();
            Fixture.Set(picker, "symptomsData", new[] { new SymptomForFishman { symptoms = new[] { symptom } } });
            var rule = New<GenerationRule>();
            rule.symptomPickers.Add(picker);
            return new SymptomsGeneration { difficulty = difficulty, generationRules = new[] { rule } };
        }

        private static FishmanGenerationParameters Level(int level, params SymptomsGeneration[] generations)
        {
            // The transform stage that these generations belong to.
            var parameters = With(New<FishmanGenerationParameters>(), ("transformLevel", level));
            parameters.symptomsGenerations.AddRange(generations);
            return parameters;
        }

        /// <summary>
        /// Shows that the difficulty picks the transform stage and that the stage's generations
        /// then pick the symptoms.
        /// </summary>
        [Fact]
        public void FishmanSymptomsComeFromTheNearestGenerationAtTheStageTheDifficultySets()
        {
            Fixture.Reset();
            var save = new FishmanSaveModule();
            // A record for character Id 7 gives the fishman module data for the character built
            // below.
            Fixture.Set(save, "fishmenRecords", new SerializableDictionary<int, FishmanData> { { 7, new FishmanData() } });
            SaveUtils.SaveData.AddModule(save);
            Modules(typeof(ClassicFishmanModule));
            Game.Start();
            var fishmen = Game.GetModule<ClassicFishmanModule>();

            Symptom Named(string name) { var symptom = New<PhysicalSymptom>(); symptom.name = name; return symptom; }
            // Stage 1 has Easy and Medium_2 generations; stage 3 has Medium_2 and Hard_2.
            Fixture.Set(fishmen, "_generationParameters", new Dictionary<int, FishmanGenerationParameters>
            {
                [1] = Level(1, Generation(Difficulty.Easy, Named("scales")), Generation(Difficulty.Medium_2, Named("gills"))),
                [3] = Level(3, Generation(Difficulty.Medium_2, Named("fins")), Generation(Difficulty.Hard_2, Named("tail"))),
            });
            // Easy and Medium_1 map to stage 1 and Hard_2 maps to stage 3; every other difficulty
            // is unlisted.
            Fixture.Set(fishmen, "_gameplayParameters", With(New<FishmanGameplayParameters>(), ("transformLevels", new[]
            {
                new TransformLevelForDifficulty { difficulty = new[] { Difficulty.Easy, Difficulty.Medium_1 }, transformLevel = 1 },
                new TransformLevelForDifficulty { difficulty = new[] { Difficulty.Hard_2 }, transformLevel = 3 },
            })));

            var character = New<CharacterInfoObject>();
            character.Id = 7;
            var patient = new PatientModel(character) { IsFishman = true };
            // As a fishman's treatment begins: the difficulty sets the stage, then the stage's generation gives the symptoms.
            string SymptomsAt(Difficulty difficulty)
            {
                // The stage is set first, because SetSymptoms follows the stage already recorded
                // for the character.
                fishmen.SetTransformLevel(character, difficulty);
                var illness = new Illness(null, 3);
                illness.SetSymptoms(difficulty, patient);
                // The result joins the stage and the symptom names, e.g. "3:tail" for stage 3 with
                // one symptom.
                return fishmen.GetTransformLevel(character) + ":" + string.Join(",", illness.symptoms.Select(x => x.name));
            }
            // Hard_2 gives stage 3, and stage 3 has a Hard_2 generation, so the symptom is tail.
            Assert.Equal("3:tail", SymptomsAt(Difficulty.Hard_2));
            // Medium_1 gives stage 1, which has no Medium_1 generation; the symptom comes from the
            // Easy one, scales.
            Assert.Equal("1:scales", SymptomsAt(Difficulty.Medium_1));
            // A difficulty no entry lists starts at stage 1; Hard_1 lies nearest Medium_2 there.
            Assert.Equal("1:gills", SymptomsAt(Difficulty.Hard_1));
        }

        // Gameplay as the game state machine enters it (its entry left out).
        private class Playing : GameplayState
        {
            /// <summary>
            /// The false argument goes to the GameplayState constructor, and Enter is left empty,
            /// so entering the state runs nothing from the real gameplay entry.
            /// </summary>
            public Playing() : base(false) { }
            public override void Enter() { }
        }

        [Fact]
        public void SavedOwlComesInAtGameplayAndOnceKickedOutIsSavedOutside()
        {
            Fixture.Reset();
            var save = new PetSaveModule();
            // New fills the pet save with its defaults, which include an Owl entry in the Inside
            // state.
            save.New();
            SaveUtils.SaveData.AddModule(save);
            var states = Global.AddModule<GameStatesModule>();
            Global.Start();
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            Modules(typeof(GlobalGameVariablesModule), typeof(PetModule));
            Game.Start();

            // Entering gameplay is what puts the owl's view into the scene.
            states.gameStateMachine.SetState(new Playing());
            var owl = Object.FindObjectOfType<PetView>();
            Assert.NotNull(owl);
            Assert.Equal(PetState.Inside, Game.GetModule<PetModule>().pets["Owl"].petState);
            // The owl stays as the day goes by (the story decides when it leaves).
            EngineHost.RunFrames(1);
            // A day state change on its own leaves the owl in place.
            Events.DayFlowEventsBus.InvokeChangeDayState(new Rest());
            EngineHost.RunFrames(1);
            Assert.True(owl != null);

            // The story's remove action sends the owl out; two frames later its view has been
            // destroyed.
            With(new RemovePetAction(), ("petName", "Owl")).ProcessAction();
            EngineHost.RunFrames(2);
            Assert.True(owl == null);

            // A JSON round trip into a fresh PetSaveModule shows that the Outside state is what
            // gets written.
            var saved = JsonUtility.FromJson<PetSaveModule>(save.GetJsonSaveData());
            Assert.Equal(PetState.Outside, saved.pets["Owl"].petState);
        }

        [Fact]
        public void OwlSavedOutsideStaysAwayAtGameplay()
        {
            Fixture.Reset();
            var save = new PetSaveModule();
            save.New();
            // The owl is saved as Outside before the module starts, so gameplay should not bring
            // it in.
            save.pets["Owl"].petState = PetState.Outside;
            SaveUtils.SaveData.AddModule(save);
            var states = Global.AddModule<GameStatesModule>();
            Global.Start();
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            Modules(typeof(GlobalGameVariablesModule), typeof(PetModule));
            Game.Start();

            states.gameStateMachine.SetState(new Playing());
            EngineHost.RunFrames(2);
            Assert.Null(Object.FindObjectOfType<PetView>());
            Assert.Equal(PetState.Outside, Game.GetModule<PetModule>().pets["Owl"].petState);
        }

        [Fact]
        public void KillerWakesInTheDarkShrinksInTheLightAndWakesAgainInTheNextDark()
        {
            Fixture.Reset();
            Modules(typeof(CreaturesModule));
            Game.Start();
            // A time scale of 1 keeps the module's time running for the killer's growth.
            Game.AddModule<ClassicModeGameTimeModule>().normalizedTimeScale = 1f;
            var lamp = new BasicLamp();
            Game.AddModule<LightingGameModule>().CurrentLighting = lamp;
            lamp.SetData(3);

            // The killer grows at increaseSpeed while dark and shrinks at decreaseSpeed in light;
            // value records its latest reported level.
            var creature = Spawn<DailyKillerCreature>(Info("Killer", With(Template("Killer").AddComponent<DailyKillerCreature>(),
                ("increaseSpeed", 1f), ("decreaseSpeed", 2f), ("minActivationRate", 1), ("maxActivationRate", 2), ("killerDiscoveryValue", 2f))));
            var value = 0f;
            creature.OnValueChanged += v => value = v;

            // Two rounds show the killer wakes again after a full shrink, not only the first time.
            for (var night = 0; night < 2; night++)
            {
                lamp.IsOn = false;
                // A minute tick in the dark is what wakes the killer; the next assert checks it is
                // active with no frames run.
                Events.TimeEventBus.InvokeMinuteUpdated(1);
                Assert.True(creature.IsActive);
                EngineHost.RunFrames(30);
                Assert.True(creature.IsActive);
                Assert.InRange(value, 0.4f, 0.6f);

                // With the light back on, 30 frames are enough to bring the value down to exactly
                // 0 and send the killer to sleep.
                lamp.IsOn = true;
                EngineHost.RunFrames(30);
                Assert.False(creature.IsActive);
                Assert.Equal(0f, value);
            }
        }

        /// <summary>
        /// Only the first ghost shown wins a batch, parallel ghosts keep waiting, and the history
        /// decides which ghost would repeat too soon.
        /// </summary>
        [Fact]
        public void FirstAnomalyShownWinsItsBatchParallelOnesGoOnAndNoneRepeatsTooSoon()
        {
            Fixture.Reset();
            ClassicDay();
            // The camera sits at the origin facing +z, so Behind (z -5) is out of view while Ahead
            // (z 5) and Aside (z 6) are in view.
            var (behind, ahead, aside) = (Points("Behind", -5 * Vector3.forward), Points("Ahead", 5 * Vector3.forward), Points("Aside", 6 * Vector3.forward));
            var (first, second, parallel) = (Ghost("Behind"), Ghost("Ahead"), With(Ghost("Aside"), ("isParallel", true)));
            var info = Manipulator();
            var manipulator = Spawn<DailyManipulatorCreature>(info);

            // Second is listed before first, so the winner is the one that can show, not the first
            // in the list.
            manipulator.BeginAnomaly(Batch(0, 0f, second, first, parallel));
            EngineHost.RunFrames(2);
            // The one out of view showed at once; the other one still waiting in view was called off.
            Assert.Equal(1, manipulator.ActiveAnomaliesCount);
            // No view remains under Ahead, while one exists under Behind.
            Assert.Null(ahead[0].GetComponentInChildren<AnimatedAnomalyView>(true));
            Assert.NotNull(behind[0].GetComponentInChildren<AnimatedAnomalyView>(true));
            var waiting = aside[0].GetComponentInChildren<AnimatedAnomalyView>(true);
            // The parallel ghost's view is still there with its body hidden, waiting to be looked
            // away from.
            Assert.False(waiting.transform.GetChild(0).gameObject.activeSelf);

            // The history: a ghost shown again needs two others in between, counted from its last showing.
            var history = new AnomalyHistory();
            // History order: first, second, parallel, first.
            foreach (var shown in new[] { first, second, parallel, first }) history.AddAnomaly(shown);
            // first was shown last, with nothing after it, so it repeats.
            Assert.True(history.AnomalyRepeats(first));
            // second has parallel and first after it, the two needed, so it may show again.
            Assert.False(history.AnomalyRepeats(second));
            // parallel has only first after it, one short, so it repeats.
            Assert.True(history.AnomalyRepeats(parallel));
        }

        [Fact]
        public void StethoscopeMinigameLoadsItsSceneAndIsLeftWithNobodyToListenTo()
        {
            Fixture.Reset();
            // Resets the input system so input state from earlier tests does not carry over.
            UnityEngine.InputSystem.InputSystem.Reset();
            var input = Global.AddModule<InputModule>();
            var ui = Global.AddModule<UIModule>();
            Modules(typeof(MinigameModule));
            Global.Start();
            // The office's widgets that leaving a minigame touches.
            ui.uiDatabase.widgetInfos = ui.uiDatabase.widgetInfos.Concat(new[] { "HelperText", "MouseNavigationWidget" }
                .Select(k => new WidgetInfo { key = k, widgetPrefab = Template(k).AddComponent<Widget>() })).ToArray();
            // The widgets are added to the database before Game.Start.
            Game.Start();
            GameCamera();
            // The camera already looks at the patient, as when the stethoscope is put to use.
            var patient = new GameObject("Patient").AddComponent<CameraFocusPoint>();
            patient.cameraFocusType = FixedCamera.FocusPointsType.Character;
            Fixture.Set(Game.GetModule<CameraModule>(), "_currentFocusPoint", patient);

            // The minigame's scene holds its manager at the root.
            var main = SceneManager.GetActiveScene();
            // On load, the loaded scene is made active just long enough to create the manager in
            // it, then the main scene is restored so later objects stay there.
            UnityAction<Scene, LoadSceneMode> build = (scene, _) =>
            {
                SceneManager.SetActiveScene(scene);
                new GameObject("Stethoscope").AddComponent<StethoscopeMinigameManager>();
                SceneManager.SetActiveScene(main);
            };
            SceneManager.sceneLoaded += build;
            var seen = new List<string>();
            MinigameManager manager = null;
            var bus = Events.MinigameEventBus;
            // Records the manager reported as loaded so it can be checked as destroyed afterwards.
            bus.OnMinigameLoaded += m => seen.Add("loaded " + (manager = m).name);
            bus.OnBeforeMinigameUnloaded += m => seen.Add("unloading " + m.name);
            bus.OnMinigameEnd += () => seen.Add("end");

            var minigames = Game.GetModule<MinigameModule>();
            minigames.BeginLoadMinigame("stethoscope", null, new DiagnosisMinigameContext(null, null));
            Assert.True(minigames.IsMinigameActive);
            // Input is turned off while the minigame is active.
            Assert.False(input.InputEnabled);
            Assert.True(EngineHost.RunUntil(() => !minigames.IsMinigameActive, 30));
            // Unsubscribing keeps later scene loads from getting a stethoscope manager.
            SceneManager.sceneLoaded -= build;

            // The bus fired in this recorded order: unloading, loaded, then end.
            Assert.Equal(new[] { "unloading Stethoscope", "loaded Stethoscope", "end" }, seen);
            Assert.True(manager == null);
            // Once the minigame is gone, the game state input profile is active again.
            Assert.IsType<GameStateInputProfile>(input.ActiveInputProfile);
        }

        [Fact]
        public void SheriffComesForEveryVisitDueInOrderAndTheSaveKeepsHisPlace()
        {
            Fixture.Reset();
            var variablesSave = new GlobalVariablesSaveModule();
            SaveUtils.SaveData.AddModule(variablesSave);
            Modules(typeof(GlobalGameVariablesModule), typeof(SheriffModule));
            Game.Start();
            var sheriff = Game.GetModule<SheriffModule>();
            var variables = Game.GetModule<GlobalGameVariablesModule>();
            FlowNode Visit(int fromDay)
            {
                // Each visit becomes due from its day onwards, up to day 99.
                var visit = New<ProgrammableEvent>();
                visit.conditions.Add(new DayCondition { minDay = fromDay, maxDay = 99 });
                return new EventFlowNode { storyEvent = visit };
            }
            var flow = New<SheriffFlow>();
            // Three visits, due from days 1, 1 and 3, at nodes 0, 1 and 2.
            foreach (var day in new[] { 1, 1, 3 }) flow.eventNodes.Add(Visit(day));
            Fixture.Set(sheriff, "_sheriffFlow", flow);

            var came = new List<int>();
            // Day 1: nodes 0 and 1 are both due and the call returns node 1; day 2: nothing new,
            // -1; day 3: node 2.
            for (var day = 1; day <= 3; day++)
            {
                variables.SetCurrentDay(day);
                came.Add(sheriff.TryCallSheriff(out var visit) ? flow.eventNodes.IndexOf(visit) : -1);
                // GetJsonSaveData is called so the variables save picks up the sheriff's current
                // index, which must match the module's after every day.
                variablesSave.GetJsonSaveData();
                Assert.Equal(sheriff.SheriffVisitIndex, variablesSave.sheriffComeIndex);
            }
            Assert.Equal(new[] { 1, -1, 2 }, came);
            // A flag per visit taken, named by node index, so all three are set once day 3 has
            // passed.
            Assert.True(variables.HasFlags("sheriff_0", "sheriff_1", "sheriff_2"));
        }

        [Fact]
        public void PossessionFlickersTheVisitorInsideIntoTheCreatureAndBack()
        {
            Fixture.Reset();
            // The audio manager is set up before the possession module is added and started.
            Audio();
            Modules(typeof(PossessionModule));
            Game.Start();
            var possession = Game.GetModule<PossessionModule>();
            var patient = new PatientModel(New<CharacterInfoObject>());
            var visit = new PatientVisitProcess(patient, Difficulty.Easy) { CharacterView = new GameObject("Patient").AddComponent<CharacterView>() };
            // Puts this visit in as the visitor module's inside process, so possession acts on
            // this patient's view.
            Fixture.Set(Game.AddModule<VisitorModule>(), "<InsideProcess>k__BackingField", visit);
            var info = Info("Manipulator");
            info.possessionPrefab = Template("Possessed");

            possession.StartPossession(info);
            // While the possession is still transitioning, StartGlitch refuses and returns false.
            Assert.False(possession.StartGlitch());
            Assert.True(EngineHost.RunUntil(() => !possession.isTransitioning, 120));
            var creature = possession.PossesingCreatureObject;
            // The possessing creature is active and parented under the patient's CharacterView,
            // with the patient hidden.
            Assert.True(creature.activeSelf && creature.transform.parent == visit.CharacterView.transform);
            Assert.Equal(CharacterView.VisibilityState.Hidden, patient.VisibilityState);

            possession.EndPossession();
            Assert.True(EngineHost.RunUntil(() => !possession.isTransitioning, 120));
            // Ending removes the creature object and clears PossessingCreature, and the patient is
            // present again.
            Assert.True(creature == null && possession.PossessingCreature == null);
            Assert.Equal(CharacterView.VisibilityState.Present, patient.VisibilityState);
        }

        [Fact]
        public void EndingAPossessionWhenNoneRunsLeavesTheNextGlitchFree()
        {
            Fixture.Reset();
            Audio();
            Modules(typeof(PossessionModule));
            Game.Start();
            var possession = Game.GetModule<PossessionModule>();

            // Ending with no possession running still leaves StartGlitch able to start, returning
            // true and finishing its transition within the limit.
            possession.EndPossession();
            Assert.True(possession.StartGlitch());
            Assert.True(EngineHost.RunUntil(() => !possession.isTransitioning, 60 * 5));
        }
    }
}
