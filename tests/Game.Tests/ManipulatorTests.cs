/*
 * Tests for the daily manipulator creature and for anomalies, built from objects made in code.
 * Scene builds a GameObject while it is inactive and wakes it afterwards, and With and Set from
 * Fixture fill members by name. Day starts the save data, analytics and game modules and ends with
 * the camera. Manipulator spawns the creature through the creatures module with the given
 * punishment groups. The tests then raise patient visit start and end events, or start and hide
 * anomaly controllers, checking what changes and what comes back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Shaders.DrunkEffect;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.Creatures;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.GameItems;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Level.VileEffect;
using TrustYourDoctor.Runtime.MedicineCard;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.TextSystem;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class ManipulatorTests
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static T New<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();
        /// <summary>
        /// The alphabet, so any shuffle shows as a change and an untouched tail can be checked by
        /// position.
        /// </summary>
        private const string Abc = "abcdefghijklmnopqrstuvwxyz";

        // made inactive, built, then woken as a scene wakes it
        private static GameObject Scene(string name, System.Action<GameObject> build)
        {
            var go = new GameObject(name);
            // Deactivating first lets build add components and fill their members before they
            // wake; activating at the end then wakes them with everything set, as loading a scene
            // does.
            go.SetActive(false);
            build(go);
            go.SetActive(true);
            return go;
        }

        private static VileObject Vile(GameObject go) => With(go.AddComponent<VileObject>(), ("activateWithCreature", new List<CreatureInfo>()));

        private static MedicineComponent Medicine(string id)
        {
            // Built inside Scene, so the parity medicine wakes only after its empty
            // medicineObjects array and the VileObject beside it exist.
            MedicineComponent medicine = null;
            Scene(id, go =>
            {
                Vile(go);
                medicine = With(go.AddComponent<ParityMedicineComponent>(), ("medicineObjects", new TrustYourDoctor.Gadgets.ThrowMedicineAnimation[0]));
            });
            return medicine;
        }

        // the office's day: sanity, text and creature modules, and the game camera
        private static void Day()
        {
            SaveUtils.SaveData.AddModule(new SanitySaveModule());
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            SaveUtils.SaveData.New();
            SaveUtils.SaveData.Start();
            GameModulesHandler.GlobalModules.AddModule<MiteZa.AnalyticsModule.AnalyticsGameModule>();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            Game.AddModule<EventGameModule>();
            foreach (var type in new[] { typeof(GlobalGameVariablesModule), typeof(CreaturesModule), typeof(SanityModule), typeof(TextModule) })
                Game.AddModule(type);
            Game.Start();
            // The camera module is added after Game.Start, as the last step of the day's setup.
            GameCamera();
        }

        private static void GameCamera()
        {
            var fixedCamera = new GameObject("GameCamera").AddComponent<FixedCamera>();
            fixedCamera.unityCamera = fixedCamera.gameObject.AddComponent<Camera>();
            Set(Game.AddModule<CameraModule>(), "gameCamera", fixedCamera);
        }

        /// <summary>
        /// Builds a punishment group with its sanityLevel, random and effects members set by name.
        /// At sanity 70 the test expects the group at 80, which is 10 away, rather than the one at
        /// 20, which is 50 away.
        /// </summary>
        private static ManipulatorEffectGroup Group(float level, int random, params ManipulatorEffect[] effects) =>
            With(new ManipulatorEffectGroup(), ("sanityLevel", level), ("random", random), ("effects", effects));

        // the manipulator, punishing from the first visit, spawned as the creatures module spawns it
        private static DailyManipulatorCreature Manipulator(params ManipulatorEffectGroup[] groups)
        {
            // The prefab holder stays inactive, so the drunk effect and creature prefab under it
            // never wake; only copies made from them can.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var drunk = new GameObject("Drunk");
            drunk.transform.SetParent(prefabs.transform);
            drunk.AddComponent<Volume>().profile = New<VolumeProfile>();
            var renderCamera = new GameObject("Render").AddComponent<Camera>();
            renderCamera.transform.SetParent(drunk.transform);
            var drunkEffect = With(drunk.AddComponent<DrunkEffectController>(), ("renderCamera", renderCamera),
                ("renderTextureTemplate", new RenderTexture()), ("drunkEffectMaterial", new Material((Shader)null)));
            var prefab = new GameObject("Manipulator");
            prefab.transform.SetParent(prefabs.transform);
            var creature = With(prefab.AddComponent<DailyManipulatorCreature>(), ("anomalyDatabase", With(New<AnomalyDatabase>(), ("anomalyBatches", new AnomalyBatch[0]))),
                ("anomalyOffsetCurve", new AnimationCurve()), ("punishmentAnomalyLevel", 0), ("drunkPrefab", drunkEffect), ("punishmentEffects", groups));
            var info = With(New<CreatureInfo>(), ("spawnConditions", new PolymorphList<ICondition>()));
            info.name = info.creatureKey = "Manipulator";
            info.creaturePrefab = creature;
            creature.creatureInfo = info;
            var creatures = Game.GetModule<CreaturesModule>();
            var done = false;
            // Setup registers the info before SpawnCreature, whose callback sets done; RunUntil
            // waits up to 10 frames for it.
            creatures.Setup(new[] { info });
            creatures.SpawnCreature(info, () => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 10));
            // The spawned creature is looked up by the key set on the info above.
            Assert.True(creatures.TryGetCreature("Manipulator", out DailyManipulatorCreature spawned));
            return spawned;
        }

        [Fact]
        public void PunishmentTaintsMedicinesToolsCardAndCodexTextOfTheGroupNearestSanityUntilTheVisitEnds()
        {
            Fixture.Reset();
            Day();
            var medicines = new[] { Medicine("A"), Medicine("B"), Medicine("C") };
            var tool = Scene("Tool point", go => Vile(go)).AddComponent<ToolGameItemPoint>();
            tool.vileObject = tool.GetComponent<VileObject>();
            Set(tool, "_childItem", new GameObject("Hammer").AddComponent<GameItem>());
            Scene("GameInventories", go =>
            {
                var shelves = go.AddComponent<GameInventories>();
                shelves.medicines = Scenes.Make<TreatmentMedicines>("Medicines", ("medicineComponents", medicines.ToList()));
                shelves.toolBox = Scenes.Make<ToolBox>("ToolBox", ("toolItemPoints", new[] { tool }));
                shelves.doctorItems = Scenes.Make<GameItemsContainer>("DoctorItems", ("gameItemPoints", new GameItemPoint[0]));
            });
            var card = Scenes.Make<MedicineCardView>("MedicineCard");
            // Each text starts as the alphabet; the text with category 99 is expected to stay
            // untouched while the codex one is shuffled.
            ManipulatedText Text(TextAffectCategory category)
            {
                var text = new GameObject("Text").AddComponent<ManipulatedText>();
                text.textAffectCategory = category;
                text.textComponent = text.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
                text.SetText(Abc);
                return text;
            }
            var (codex, other) = (Text(TextAffectCategory.Codex), Text((TextAffectCategory)99));
            var (medcard, codexEffect) = (New<ManipulatorMedcardEffect>(), New<ManipulatorCodexEffect>());
            var near = Group(80, 0, New<ManipulatorMedicineEffect>(), New<ManipulatorToolEffect>(), medcard, codexEffect);
            var far = Group(20, 0, New<ManipulatorMedcardEffect>());
            var sanity = Game.GetModule<SanityModule>();
            // AddSanityValueDirect takes a change, so adding 70 minus the current value leaves
            // sanity at exactly 70.
            sanity.AddSanityValueDirect(70 - sanity.SanityValue);
            // The far group is passed first; if it were picked, its own medcard effect would fail
            // the Same check against medcard below.
            var manipulator = Manipulator(far, near);
            var visits = Game.GetModule<EventGameModule>().ProcessGenerationEventBus;

            // Two visits in a row check that ending a visit fully undoes the taint, so the next
            // start applies it again.
            for (var visit = 0; visit < 2; visit++)
            {
                // The process has no patient; only its start and end events are used here.
                var process = new PatientVisitProcess(null, Difficulty.Easy);
                visits.InvokeProcessStart(process);
                EngineHost.Step();
                // sanity 70: two of three medicines and the tool turn vile, the card holds the effect, 70% of codex text is shuffled
                Assert.Equal(2, medicines.Count(m => m.vileObject.isActive));
                Assert.True(tool.vileObject.isActive && manipulator.IsActive);
                Assert.Same(medcard, card.MedCardManipulatorAffect);
                Assert.NotEqual(Abc, codex.textComponent.text);
                // Only the first 18 letters, about 70% of 26, may move, so the last eight from
                // index 18 stay in place.
                Assert.Equal("stuvwxyz", codex.textComponent.text.Substring(18));
                Assert.Equal(Abc, other.textComponent.text);
                visits.InvokeProcessEnd(process);
                EngineHost.Step();
                Assert.True(medicines.All(m => !m.vileObject.isActive) && !tool.vileObject.isActive);
                Assert.Null(card.MedCardManipulatorAffect);
                Assert.Equal(Abc, codex.textComponent.text);
            }
        }

        /// <summary>
        /// Anomalies on the patient waiting outside. With nobody outside, only the extra symptom
        /// anomaly reports, and it reports Failed. With a patient set as the outside process,
        /// transformation swaps the body and fades back when hidden, and extra symptoms are added
        /// to the illness and removed again. The visibility anomaly swaps the look a frame or two
        /// after starting, and transparency fades alpha to 0 and back to 1.
        /// </summary>
        [Fact]
        public void TheWaitingPatientTurnsIntoTheCreatureAndFadesAwayUntilHiddenAndWithNobodyOutsideNothingStarts()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            Game.AddModule<EventGameModule>();
            var visitors = Game.AddModule<VisitorModule>();
            Game.Start();
            Game.AddModule<LightingGameModule>().CurrentLighting = new BasicLamp();
            var results = new List<AnomalyEndResult>();
            AnomalyController Anomaly<T>(params (string, object)[] fields) where T : AnomalyProvider =>
                With(New<T>(), fields.Append(("conditions", (object)new PolymorphList<ICondition>())).ToArray()).GetAnomalyController();
            var alternate = new GameObject("Creature").AddComponent<CharacterDefinitionComponent>();
            var creatureBody = new GameObject("Creature body", typeof(Animator), typeof(MeshRenderer));
            creatureBody.transform.SetParent(alternate.transform);
            creatureBody.SetActive(false);
            alternate.characterDefinition = new CharacterDefinition { animator = creatureBody.GetComponent<Animator>(), eyes = new GameObject("Creature eyes") };

            // nobody outside: neither starts
            Anomaly<CharacterTransformationAnomaly>(("prefab", alternate)).BeginActivationProcess(results.Add);
            var unstarted = Anomaly<CharacterTransparentAnomaly>();
            unstarted.BeginActivationProcess(results.Add);
            Assert.Empty(results);
            // hiding the one that never started has nothing to fade back in
            unstarted.Hide();
            Symptom Lungs() => With(New<StethoscopeSymptom>(), ("bodyPart", "Lungs"));
            var extras = new Symptom[] { Lungs(), New<MagnifiedViewSymptom>() };
            Anomaly<ExtraSymptomAnomaly>(("symptoms", extras)).BeginActivationProcess(results.Add);
            // The first two anomalies reported nothing; only the extra symptom one reports, and it
            // reports Failed.
            Assert.Equal(new[] { AnomalyEndResult.Failed }, results);
            results.Clear();

            var view = Object.Instantiate(Resources.Load<CharacterView>("Prefabs/VillagerView"));
            var visitor = new PatientModel(New<CharacterInfoObject>());
            var own = new List<Symptom> { Lungs() };
            // the patient's treatment holds the illness (its slots, which need the treatment module, left out)
            visitor.TreatmentModel = With((TreatmentModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(TreatmentModel)),
                ("_illness", new Illness(New<IllnessCategory>(), 3) { symptoms = own }));
            view.InitializeCharacter(visitor);
            visitor.SetVisibilityState(CharacterView.VisibilityState.Present);
            // OutsideProcess is non-public, so reflection sets the visitor's process, holding the
            // view, as the one waiting outside.
            typeof(VisitorModule).GetProperty("OutsideProcess", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(visitors, new PatientVisitProcess(visitor, Difficulty.Easy) { CharacterView = view });
            var body = view.GetCharacterDefinition().animator;

            var transformation = Anomaly<CharacterTransformationAnomaly>(("prefab", alternate));
            transformation.BeginActivationProcess(results.Add);
            Assert.Equal("Creature body", view.GetCharacterDefinition().animator.name);
            Assert.False(body.gameObject.activeSelf);
            transformation.Hide();
            // Hide reactivates the own body at once; RunUntil then waits up to 90 frames for the
            // definition to switch back, and a second Hide leaves it as is.
            Assert.True(body.gameObject.activeSelf);
            Assert.True(EngineHost.RunUntil(() => view.GetCharacterDefinition().animator == body, 90));
            transformation.Hide();
            Assert.Same(body, view.GetCharacterDefinition().animator);

            // the extra symptoms join the illness's own until hidden; at random only one of them
            var extra = Anomaly<ExtraSymptomAnomaly>(("symptoms", extras));
            extra.BeginActivationProcess(results.Add);
            Assert.Equal(3, own.Count);
            // own grows from one to three: the original lung symptom first, then both extras in
            // order.
            Assert.Equal(extras, own.Skip(1));
            extra.Hide();
            Assert.Single(own);
            // With random set, exactly one of the two extras is added, and Hide takes it out
            // again.
            extra = Anomaly<ExtraSymptomAnomaly>(("symptoms", extras), ("random", true));
            extra.BeginActivationProcess(results.Add);
            Assert.Contains(Assert.Single(own.Skip(1)), extras);
            extra.Hide();
            Assert.Single(own);
            results.Clear();

            // the look swaps once out of view and, when hidden, swaps back before the spawned view goes
            GameCamera();
            var door = new GameObject("Door");
            // The door is built while inactive so WorldPoints has its points set before it wakes.
            door.SetActive(false);
            var point = new GameObject("Point").transform;
            // A new camera sits at the origin looking along +z, so this single door point at z =
            // -5 lies behind it.
            point.position = new Vector3(0, 0, -5);
            Set(door.AddComponent<WorldPoints>(), "points", new[] { point });
            door.SetActive(true);
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var swapObject = new GameObject("Swap");
            swapObject.transform.SetParent(prefabs.transform);
            var swap = With(swapObject.AddComponent<CharacterDefChangeAnomalyView>(), ("prefab", alternate));
            var swapped = Anomaly<VisibilityAnomalyProvider>(("anomalyPrefab", swap), ("spawnPosKey", "Door"));
            swapped.BeginActivationProcess(results.Add);
            // Nothing is swapped on start; after two frames the body is the creature's and Success
            // is reported.
            Assert.Same(body, view.GetCharacterDefinition().animator);
            EngineHost.RunFrames(2);
            Assert.Equal("Creature body", view.GetCharacterDefinition().animator.name);
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            swapped.Hide();
            // Once hidden, the own body must come back and the object spawned under the point must
            // be gone, within 90 frames.
            Assert.True(EngineHost.RunUntil(() => view.GetCharacterDefinition().animator == body && point.childCount == 0, 90));
            results.Clear();

            // The view's material group is read by name, and its GetAlpha is called through
            // reflection.
            var group = Field<object>(view, "_characterMatGroup");
            float Alpha() => (float)group.GetType().GetMethod("GetAlpha").Invoke(group, null);
            var transparent = Anomaly<CharacterTransparentAnomaly>();
            transparent.BeginActivationProcess(results.Add);
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            EngineHost.RunFrames(10);
            // Ten frames bring alpha to 0; after Hide, 45 frames leave it partway back and 60 more
            // bring it to exactly 1.
            Assert.Equal(0f, Alpha());
            transparent.Hide();
            EngineHost.RunFrames(45);
            Assert.InRange(Alpha(), 0.1f, 0.9f);
            EngineHost.RunFrames(60);
            Assert.Equal(1f, Alpha());
        }
        /// <summary>
        /// The photo anomaly waits for the medicine card to be placed. One hidden early leaves the
        /// photo. A second one keeps the photo until IsPlaced is true, then shows the scary sprite
        /// and reports Success. Hiding it puts the photo back.
        /// </summary>
        [Fact]
        public void ThePatientsPhotoOnTheCardChangesOnceTheCardLandsAndComesBackWhenHidden()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var image = new GameObject("Photo").AddComponent<UnityEngine.UI.Image>();
            // Both sprites are compared only by reference.
            var photo = image.sprite = Sprite.Create(null, default, default);
            var card = Scenes.Make<MedicineCardView>("MedicineCard", ("patientInfoBlockView", Scenes.Make<PatientInfoBlockView>("Info", ("characterImage", image))));
            var scary = Sprite.Create(null, default, default);
            var provider = With(New<PatientImageAnomaly>(), ("conditions", new PolymorphList<ICondition>()), ("anomalySprite", scary));
            var results = new List<AnomalyEndResult>();

            // hidden before the card lands, the photo stays
            var early = provider.GetAnomalyController();
            // Two frames run before this early controller is hidden, and the photo must still be
            // unchanged afterwards.
            early.BeginActivationProcess(results.Add);
            EngineHost.RunFrames(2);
            early.Hide();
            var anomaly = provider.GetAnomalyController();
            anomaly.BeginActivationProcess(results.Add);
            EngineHost.RunFrames(2);
            Assert.Same(photo, image.sprite);
            // the card's landing sets it placed
            Set(card, "<IsPlaced>k__BackingField", true);
            EngineHost.RunFrames(2);
            Assert.Same(scary, image.sprite);
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            anomaly.Hide();
            Assert.Same(photo, image.sprite);
        }
    }
}
