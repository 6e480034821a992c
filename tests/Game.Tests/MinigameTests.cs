/*
 * Drives two UI minigames inside the engine host: the magnifier, loaded as its own scene through
 * the minigame module, and the codex's humors wheel, built from components on a page. Each test
 * resets the shared module containers, adds the modules and scene objects it needs with their
 * private fields filled by name, then steps frames and asserts on what the engine made. The
 * magnifier test hands its manager to the loaded scene from a sceneLoaded handler, so the handler
 * must be registered before the load begins and removed once the manager is reported. Template,
 * Child and Part build the inactive prefab hierarchies the magnifier spawns copies of.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TMPro;
using TrustYourDoctor.Core.Body;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.DiagnosisTools;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Minigames.Magnifier;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class MinigameTests
    {
        /// <summary>
        /// Both properties read the handler on each access, so after Fixture.Reset they name the
        /// containers the handler holds then.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static GameModuleContainer Global => GameModulesHandler.GlobalModules;

        // the post-processing effect the magnifier blurs the office with
        private class DepthOfField : VolumeComponent { }

        // a prefab: kept under an inactive root, out of the running scene
        private static GameObject Template(string name, params System.Type[] components)
        {
            // With the root inactive, the returned object is inactive in the hierarchy though its
            // own active flag stays true, so its scripts do not run, while copies instantiated
            // from it start active.
            var root = new GameObject("Prefabs");
            root.SetActive(false);
            return Child(root, name, components);
        }

        private static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            // The components are added as the object is made, before it is parented.
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform);
            return go;
        }

        // a magnified body part whose one container shows the symptom's micro views and hides the skin behind
        private static MagnifiedBodyPart Part(string name, MagnifiedViewSymptom symptom)
        {
            var part = Template(name, typeof(RectTransform));
            var background = Child(part, "Skin", typeof(RectTransform), typeof(Image));
            var container = Child(part, "Container").AddComponent<MagnifiedSymptomContainer>();
            // The container and its micro view both start inactive: GetComponentInChildren skips
            // inactive objects by default, so the check that the spawned head holds a
            // MicropartSymptomView passes only if the minigame switched them on.
            container.gameObject.SetActive(false);
            var view = Child(container.gameObject, "Micro").AddComponent<MicropartSymptomView>();
            view.gameObject.SetActive(false);
            With(container, ("symptom", symptom), ("symptomViews", new[] { view }), ("hidesBackground", true));
            // Returns the MagnifiedBodyPart component; for the hand the symptom is null, so its
            // container has nothing to show and the test expects no micro view under it.
            return With(part.AddComponent<MagnifiedBodyPart>(), ("background", background), ("symptomContainers", new[] { container }));
        }

        // the magnifier over parts the shipped villager lacks (the way to it, the blur, the input and leaving it are
        // ToolTests'): the head drawn for the patient's race with its symptom, the down key to the hand past the head named
        // twice, and the up button shown at the top edge, clicked back to the head
        [Fact]
        public void MagnifierScrollsThePatientsPartsByKeysAndEdgeButton()
        {
            Fixture.Reset();
            // InputSystem.Reset puts the input system back to its starting state before the key
            // taps and mouse press below.
            InputSystem.Reset();
            Fixture.StartGlobals();
            var ui = Global.GetModule<UIModule>();
            var events = Game.AddModule<EventGameModule>();
            Game.AddModule<MinigameModule>();
            Game.AddModule<DragAndDropModule>();
            Scenes.ClassicTreatment();
            Game.Start();
            Game.AddModule<LightingGameModule>().CurrentLighting = new BasicLamp();
            Scenes.Shelves();
            var fixedCamera = new GameObject("GameCamera").AddComponent<FixedCamera>();
            fixedCamera.unityCamera = fixedCamera.gameObject.AddComponent<Camera>();
            // The camera module's private gameCamera field is filled with the fixed camera made
            // just above.
            Set(Game.AddModule<CameraModule>(), "gameCamera", fixedCamera);
            var system = new GameObject("EventSystem", typeof(EventSystem));
            // The composite module holds both a standalone UI input module and the book input
            // module; the left click near the end of the test goes through this event system.
            var composite = system.AddComponent<CompositePointerInputModule>();
            composite.standaloneInput = system.AddComponent<InputSystemUIInputModule>();
            composite.bookInputModule = system.AddComponent<BookInputModule>();
            var volume = new GameObject("Volume").AddComponent<Volume>();
            volume.profile.components.Add(ScriptableObject.CreateInstance<DepthOfField>());
            Scenes.Make<PostProcessObject>("PostProcess", ("postProcessVolume", volume));

            // the patient inside: red spots the magnifier finds on the head
            var eye = Resources.Load<MagnifiedViewSymptom>("Illnesses/Symptoms/RedSpots");
            var character = ScriptableObject.CreateInstance<CharacterInfoObject>();
            // The hand variation is listed only for Race.Black, so the test reaches the hand only
            // when parts are chosen for this patient's race.
            character.characterRace = Race.Black;
            var patient = new PatientModel(character);
            var illness = new Illness(Resources.Load<IllnessCategory>("Illnesses/Sanguine"), 3) { symptoms = new List<Symptom> { eye } };
            patient.TreatmentModel = new TreatmentModel(illness, patient);
            // Three body part components named Head, Hand, Head in that order; once the duplicate
            // head collapses there are two positions, so the second down key finds nothing below
            // the hand.
            var parts = new[] { "Head", "Hand", "Head" }.Select(p => { var b = new GameObject(p).AddComponent<SymptomBodyPart>(); b.BodyPart = p; return b; }).ToArray();
            var (head, hand) = (Part("Head", eye), Part("Hand", null));
            // The variation names are "head" and "HAND" while the body parts say "Head" and
            // "Hand", so the test expects the match to ignore case.
            var variations = new[] { (head, "head", Race.White), (head, "head", Race.Black), (hand, "HAND", Race.Black) }
                .Select(v => new CloseupBodyPart<MagnifiedBodyPart>.Variation { Part = v.Item1, BodypartName = v.Item2, Race = v.Item3 }).ToArray();
            // the minigame's scene holds its manager at the root
            var main = SceneManager.GetActiveScene();
            UnityAction<Scene, LoadSceneMode> build = (scene, _) =>
            {
                // The manager is made while the loaded scene is active so it lands at that scene's
                // root; the main scene is made active again afterwards so later objects stay in
                // it.
                SceneManager.SetActiveScene(scene);
                var prefabs = new CloseupBodyPart<MagnifiedBodyPart>();
                Set(prefabs, "variations", variations);
                Scenes.Make<MagnifierMinigameManager>("Magnifier", ("bodyPartPrefabs", prefabs), ("_minigameCamera", new GameObject("Camera").AddComponent<Camera>()));
                SceneManager.SetActiveScene(main);
            };
            // The handler is added just before the load starts and removed once the manager is
            // reported, so it builds only this one scene.
            SceneManager.sceneLoaded += build;
            MinigameManager loaded = null;
            events.MinigameEventBus.OnMinigameLoaded += m => loaded = m;

            // the magnifier tool starts the minigame with the patient's magnifiable parts
            Game.GetModule<MinigameModule>().BeginLoadMinigame("Magnifier", "LupaMinigame", new MagnifierMinigameContext(parts, new PatientVisitProcess(patient, Difficulty.Easy), null));
            // RunUntil steps the engine until the manager is reported or its limit of 30 is
            // reached; the assert fails on timeout.
            Assert.True(EngineHost.RunUntil(() => loaded != null, 30));
            SceneManager.sceneLoaded -= build;
            // If the widget is not found, spawn stays null and the first Current call throws.
            var spawn = ui.GetWidget<MagnifierMinigameUI>("LupaMinigame", out var shown) ? shown.bodypartSpawnTransform : null;
            // Single demands exactly one part under the spawn point, so each scroll must leave
            // only the part in view there.
            MagnifiedBodyPart Current() => spawn.GetComponentsInChildren<MagnifiedBodyPart>().Single();
            var first = Current();
            // Unity names an instantiated copy after its source with "(Clone)" appended.
            Assert.Equal("Head(Clone)", first.name);
            Assert.True(first.GetComponentInChildren<MicropartSymptomView>() != null);

            // the down key goes to the hand (duplicate head collapsed): no further part below
            Scenes.Tap(UnityEngine.InputSystem.Key.S);
            Assert.Equal("Hand(Clone)", Current().name);
            Assert.Null(Current().GetComponentInChildren<MicropartSymptomView>());
            Scenes.Tap(UnityEngine.InputSystem.Key.S);
            Assert.Equal("Hand(Clone)", Current().name);

            // the glass follows the pointer to the top edge: the up button shows, a click scrolls back to the same head
            var controls = shown.magnifierController;
            // A y of 10000 lies far above any screen height, putting the glass at the top edge.
            UnityEngine.Input.mousePosition = new Vector3(10, 10000);
            // Two frames let the controller follow the pointer and show the button.
            EngineHost.RunFrames(2);
            Assert.True(Fixture.Field<MagnifierScrollButton>(controls, "upButton").buttonShown);
            // Press and release are on separate steps so the UI input module sees a full click.
            Mouse.current.Press(MouseButton.Left);
            EngineHost.Step();
            Mouse.current.Release(MouseButton.Left);
            EngineHost.Step();
            // Assert.Same asks for the very head object first spawned, not a fresh copy.
            Assert.Same(first, Current());
        }

        /// <summary>
        /// A bare PageContext subclass the test can construct to give the widget page number 3.
        /// </summary>
        private class Page : CodexPageInfo.PageContext { }

        [Fact]
        public void HumorsWheelMakesItsDoseButtonsTurnsToTheScrolledDoseWrappingAndStaysPutWhenLocked()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var events = Game.AddModule<EventGameModule>();
            Game.Start();
            Game.AddModule<VisitorModule>();
            Game.AddModule<IllnessCodexGameModule>();
            var updated = 0;
            var scrolled = 0;
            events.CodexBookEventBus.OnPageUpdated += _ => updated++;
            events.CodexBookEventBus.OnHumorCircleScroll += () => scrolled++;

            // the codex's humors page: the wheel, its dose buttons made from a template, two humors of nine doses
            var page = new GameObject("HumorsPage", typeof(RectTransform)).AddComponent<CodexPageWidget>();
            Set(page, "_pageContext", new Page { Page = 3 });
            var wheel = Child(page.gameObject, "Wheel", typeof(RectTransform), typeof(Image));
            // The wheel stays inactive while its children and components are added, so its scripts
            // first run at SetActive(true) below with every field already set.
            wheel.SetActive(false);
            var humors = Child(wheel, "Humors", typeof(RectTransform)).GetComponent<RectTransform>();
            var block = Child(wheel, "Block", typeof(RectTransform));
            block.SetActive(false);
            var template = Template("Dose", typeof(RectTransform), typeof(Image)).AddComponent<HumorsCircleDoseButton>();
            Set(template, "doseText", Child(template.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Set(template, "highlight", Child(template.gameObject, "Highlight", typeof(RectTransform)).AddComponent<Image>());
            var categories = new[] { "Sanguine", "Choleric" }.Select(n => Resources.Load<IllnessCategory>("Illnesses/" + n)).ToArray();
            // 18 buttons for two humors of nine doses, each 20 degrees apart, which fills the
            // circle exactly: 18 × 20 = 360.
            var creator = With(Child(wheel, "Buttons", typeof(RectTransform)).AddComponent<HumorsButtonCreator>(),
                ("buttonTemplate", template), ("parent", humors), ("count", 18), ("step", 20f), ("IllnessCategories", categories));
            var circle = With(wheel.AddComponent<HumorsCircle>(), ("buttonsContainer", creator), ("humors", humors),
                ("fullPaperRaycastBlock", block.GetComponent<RectTransform>()), ("startOffset", 10f), ("step", 20f));
            wheel.SetActive(true);
            EngineHost.RunFrames(10);
            var doses = humors.GetComponentsInChildren<HumorsCircleDoseButton>();
            // Button i is named after category i / 9 and dose i % 9 + 1: 0 is Sanguine_1, 8 is
            // Sanguine_9, 9 is Choleric_1 and 17 is Choleric_9.
            Assert.Equal(new[] { "Sanguine_1", "Sanguine_9", "Choleric_1", "Choleric_9" }, new[] { 0, 8, 9, 17 }.Select(i => doses[i].name));
            Assert.Equal("9", Field<TextMeshProUGUI>(doses[17], "doseText").text);
            // The angle the test expects is the dose index times the step minus the start offset,
            // wrapped into 0 to 360: dose 0 gives 0 × 20 − 10 = −10, read back as 350.
            Assert.Equal(350f, humors.localEulerAngles.z, 2);
            Assert.True(updated > 0);

            void Scroll(float delta)
            {
                // OnScroll is called directly with a scroll delta; the ten frames after it let the
                // wheel finish turning before the asserts.
                circle.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, delta) });
                EngineHost.RunFrames(10);
            }
            // one notch down from the first dose wraps round to the last
            Scroll(-1);
            Assert.Equal((17, 1), (circle.CurrentValue, scrolled));
            Assert.Equal(17 * 20f - 10f, humors.localEulerAngles.z, 2);
            // One notch up from dose 17 wraps to (17 + 1) mod 18 = 0, and the scroll event count
            // rises to 2.
            Scroll(1);
            Assert.Equal((0, 2), (circle.CurrentValue, scrolled));
            // a locked wheel (the story locks it) ignores the scroll
            circle.LockCircle(true);
            // CanInteract reports the lock; the scroll after it changes neither the dose nor the
            // event count.
            Assert.False(circle.CanInteract());
            Scroll(1);
            Assert.Equal((0, 2), (circle.CurrentValue, scrolled));
        }
    }
}
