using System;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using MiteZa.Core.GameCursor;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.DiagnosisTools;
using TrustYourDoctor.Runtime.GameItems;
using TrustYourDoctor.Runtime.GamepadControls;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.Level.VileEffect;
using TrustYourDoctor.Runtime.MedicineCard;
using TrustYourDoctor.Runtime.Minigames.Magnifier;
using TrustYourDoctor.Runtime.Minigames.Stethoscope;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.StaticData;
using TrustYourDoctor.Runtime.Usables;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    // the examination tools, reached from the toolbox of the classic office
    public class ToolTests : IDisposable
    {
        public void Dispose() => EndBoot(MakeSceneObjects);

        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // the office as FirstDayTests makes it, the patient standing before the camera, the office view's gamepad inputs,
        // the patient's camera point (right of the office view) with its gamepad inputs over the tools, and the toolbox
        // beside the desk: its tools' places on the doctor's shelf and, shown when it is opened, the magnifier and the
        // stethoscope, each with its click forwarder and collider; the stethoscope's minigame scene its manager, the
        // stethoscope it moves and the heart's close-up
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "StethoscopeMinigame")
            {
                StethoscopeScene(scene);
                return;
            }
            FirstDayTests.MakeSceneObjects(scene, mode);
            if (scene.buildIndex != 2) return;
            Object.FindObjectOfType<CharacterComePath>().wayPoints.Last().position = new Vector3(0, 0, 3);
            var office = Object.FindObjectOfType<CameraFocusPoint>();
            Make<TableFocusInputs>("Office inputs", ("point", office));
            office.rightFocusPoint = Make<CharacterFocusPoint>("Patient", ("cameraFocusType", FixedCamera.FocusPointsType.Character),
                ("point", new GameObject("patient point").transform));
            var container = Make<ToolsContainer>("Tools");
            container.gameObject.SetActive(false);
            var tools = new BodypartMinigameTool<SymptomBodyPart>[] { Tool<Magnifier>(container, -0.3f), Tool<Stethoscope>(container, 0.3f) };
            Set(container, "objectsInside", tools);
            var group = new SelectionGroup();
            Set(group, "eastSelectables", tools.Select(t => (GamepadSelectableObject)Make<DiagnosisToolSelectable>(t.name + " pad", ("minigameTool", t))).ToArray());
            Make<DiagnosisScreenInputs>("Patient inputs", ("selectionGroup", group));
            var places = new[] { Place("Magnifier"), Place("Stethoscope") };
            var toolbox = Make<ToolBox>("Toolbox", ("container", container), ("toolItemPoints", places));
            toolbox.transform.position = new Vector3(0.6f, 0, 2);
            Set(toolbox.gameObject.AddComponent<MeshCollider>(), "size", new Vector3(0.2f, 0.2f, 0.2f));
            var inventories = Object.FindObjectOfType<GameInventories>();
            inventories.toolBox = toolbox;
            Set(inventories.doctorItems, "gameItemPoints", Field<GameItemPoint[]>(inventories.doctorItems, "gameItemPoints").Concat(places).ToArray());
        }

        private static T Tool<T>(ToolsContainer container, float x) where T : DiagnosisMinigameTool
        {
            // its data asset, as the shipped tool item refers to it (the game's item list is loaded once a run)
            var data = ((ToolItem)StaticData.gameItems.First(i => i.itemKey == typeof(T).Name.ToLower()).prefab).ToolData;
            var tool = MakeUnder<T>(typeof(T).Name, container.transform, ("diagnosisTool", data));
            tool.transform.position = new Vector3(x, 0, 2);
            tool.gameObject.AddComponent<InteractionTarget>();
            Set(tool.gameObject.AddComponent<MeshCollider>(), "size", new Vector3(0.2f, 0.5f, 0.2f));
            return tool;
        }

        private static ToolGameItemPoint Place(string tool)
        {
            var place = Make<ToolGameItemPoint>(tool + " place", ("itemFilter", Resources.Load<GameItemInfo>("GameItems/" + tool + "Tool")));
            place.vileObject = place.gameObject.AddComponent<VileObject>();
            place.vileObject.activateWithCreature = new();
            return place;
        }

        private static void StethoscopeScene(Scene scene)
        {
            var office = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            var renderer = new GameObject("Audio cue").AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            // the stethoscope's collider comes before the drag target its view requires
            var stethoscope = new GameObject("Stethoscope");
            stethoscope.SetActive(false);
            stethoscope.AddComponent<MeshCollider>();
            var view = With(stethoscope.AddComponent<StethoscopeView>(), ("audioCueRenderer", renderer));
            stethoscope.SetActive(true);
            var heart = new StethoscopeBodypartData.Data { bodyPart = "Heart", prefab = Resources.Load<StethoscopeBodyPart>("Prefabs/Stethoscope/Heart") };
            Make<StethoscopeMinigameManager>("Stethoscope minigame", ("stethoscope", view),
                ("bodyPartsData", With(new StethoscopeBodypartData(), ("data", new[] { heart }))));
            SceneManager.SetActiveScene(office);
        }

        // the player points the mouse at the object and clicks it
        private static void Click(Component target)
        {
            PointAt(target);
            EngineHost.RunFrames(2);
            Mouse.current.Press(MouseButton.Left);
            EngineHost.RunFrames(2);
            Mouse.current.Release(MouseButton.Left);
            EngineHost.RunFrames(2);
        }

        private static ToolsContainer OpenTheToolbox()
        {
            Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 60));
            Click(Object.FindObjectOfType<ToolBox>());
            var tools = Object.FindObjectOfType<ToolsContainer>(true);
            Assert.True(EngineHost.RunUntil(() => tools.Active, 60 * 5));
            return tools;
        }

        // on the first day (whose first visitor gave the magnifier), a click on the toolbox opens it on the patient with
        // the tools given so far; pointed at, its magnifier shows its cursor, and a click on it blurs the office, takes the
        // input and shows the patient's hand under the glass with the magnifier symptom rolled for them in place of the
        // skin; the close key leaves it, back to the open toolbox, the game's input and no blur
        [Fact]
        public void AClickOnTheToolboxShowsItsGivenToolsAndAClickOnItsMagnifierShowsThePatientsSymptomUnderTheGlass()
        {
            Symptom[] found = null;
            Assert.Equal("", Errors(() =>
            {
                StartClassicGame(MakeSceneObjects);
                var tools = OpenTheToolbox();
                var magnifier = tools.GetComponentInChildren<Magnifier>(true);
                Assert.Equal((true, false), (magnifier.gameObject.activeSelf, tools.GetComponentInChildren<Stethoscope>(true).gameObject.activeSelf));
                PointAt(magnifier);
                EngineHost.RunFrames(2);
                Assert.True(GameModulesHandler.GlobalModules.GetModule<CursorModule>().TryPeekInteractable(out var hovered) && hovered == (object)magnifier);
                Click(magnifier);
                var minigames = Game.GetModule<MinigameModule>();
                Assert.True(EngineHost.RunUntil(() => minigames.LoadedMinigame != null, 60 * 5));
                var input = GameModulesHandler.GlobalModules.GetModule<InputModule>();
                var blur = Object.FindObjectOfType<Volume>().profile.components[0];
                Assert.True(input.ActiveInputProfile is MagnifierInputProfile && blur.active);
                GameModulesHandler.GlobalModules.GetModule<UIModule>().GetWidget<MagnifierMinigameUI>("LupaMinigame", out var glass);
                found = glass.bodypartSpawnTransform.GetComponentsInChildren<MagnifiedSymptomContainer>().Select(c => (Symptom)c.symptom).ToArray();
                Assert.False(glass.bodypartSpawnTransform.Find("Hand(Clone)/Skin").gameObject.activeSelf);
                // the glass follows the pointer: at the top edge no up button (the hand is the first part), at the bottom the
                // down button, which the down key takes away (no part below the hand)
                var (up, down) = (Field<MagnifierScrollButton>(glass.magnifierController, "upButton"), Field<MagnifierScrollButton>(glass.magnifierController, "downButton"));
                Mouse.current.Move(new Vector2(10, 10000));
                EngineHost.RunFrames(2);
                Assert.False(up.buttonShown);
                Mouse.current.Move(new Vector2(10, 0));
                EngineHost.RunFrames(2);
                Assert.True(down.buttonShown);
                Tap(Key.S);
                Assert.False(down.buttonShown);
                Tap(Key.Escape);
                Assert.True(EngineHost.RunUntil(() => !minigames.IsMinigameActive && tools.Active, 60 * 5));
                Assert.True(input.ActiveInputProfile is GameStateInputProfile && !blur.active);
            }));
            Assert.Equal(new[] { Resources.Load<Symptom>("Illnesses/Symptoms/RedSpots") }, found);
            Assert.Contains(found[0], Patient.TreatmentModel.Illness.symptoms);
        }

        // the second day a visitor gives the stethoscope: the day's villager patient is rolled its symptom; the player
        // takes it from the toolbox and, pointing at the patient's heart, hears that symptom's sound
        [Fact]
        public void TheStethoscopeGivenOnTheSecondDayHearsThePatientsRolledSymptomAtTheHeart()
        {
            StethoscopeSymptom symptom = null;
            EventDescription heard = default;
            Assert.Equal("", Errors(() =>
            {
                var ui = StartClassicGame(MakeSceneObjects).ui;
                symptom = Resources.Load<StethoscopeSymptom>("Illnesses/Symptoms/FastHeartbeat");
                FirstDayTests.HealEveryPatientUntilTheBill(ui);
                FirstDayTests.PayTheBill(ui);
                if (EngineHost.RunUntil(() => ui.HasWidget("Newspaper"), 60 * 10)) Tap(Key.Escape);
                // the fishman comes first, healed and signed for
                Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 60));
                HealAndSign();
                var tools = OpenTheToolbox();
                Assert.Contains(symptom, Patient.TreatmentModel.Illness.symptoms);
                Click(tools.GetComponentInChildren<Stethoscope>());
                var minigames = Game.GetModule<MinigameModule>();
                Assert.True(EngineHost.RunUntil(() => minigames.LoadedMinigame != null, 60 * 5));
                PointAt(Object.FindObjectOfType<StethoscopeBodyPart>());
                EngineHost.RunFrames(2);
                Field<EventInstance>(Object.FindObjectOfType<StethoscopeView>(), "soundInstance").getDescription(out heard);
                Tap(Key.Escape);
                Assert.True(EngineHost.RunUntil(() => !minigames.IsMinigameActive, 60 * 5));
            }));
            Assert.Equal(RuntimeManager.GetEventDescription(symptom.symptomSound), heard);
        }

        // with the toolbox closed, the gamepad moved to the patient finds no tool to select there
        [Fact]
        public void TheGamepadSelectsNoToolOfTheClosedToolbox()
        {
            DiagnosisScreenInputs inputs = null;
            Assert.Equal("", Errors(() =>
            {
                StartClassicGame(MakeSceneObjects);
                Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 60));
                var pad = InputSystem.AddDevice<Gamepad>();
                inputs = Object.FindObjectOfType<DiagnosisScreenInputs>();
                // the first press turns the input to the gamepad; the right shoulder then moves the camera to the patient
                Press(pad, GamepadButton.RightShoulder);
                Press(pad, GamepadButton.RightShoulder);
                Assert.True(EngineHost.RunUntil(() => inputs.IsActive, 60 * 5));
                Press(pad, GamepadButton.DpadRight);
            }));
            Assert.Null(Field<SelectionGroup>(inputs, "selectionGroup").CurrentSelectable);
        }

        private static void Press(Gamepad pad, GamepadButton button)
        {
            pad.Press(button);
            EngineHost.Step();
            pad.Release(button);
            EngineHost.Step();
        }
    }
}
