/*
 * Drives gameplay through a virtual Input System gamepad and checks what the gameplay input
 * profile does with it: it switches input sets as the camera focus moves, draws, returns and
 * injects doses with the syringe, moves a virtual pointer, steps focus with the right stick,
 * pauses, and flips table papers. Office resets the fixture and the input system, plugs in one
 * gamepad, starts the globals, and starts a run's event, clock, camera and syringe modules. Each
 * test then builds its scene objects with Scenes.Make and Fixture.Set, focuses the camera and sets
 * GameStateInputProfile before tapping buttons. Dispose resets the input system after every test.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.GamepadControls;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.Runtime.Level.VileEffect;
using TrustYourDoctor.Runtime.ListPaper;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

namespace Game.Tests
{
    public class GamepadTests : System.IDisposable
    {
        // Actions left enabled here would still answer devices driven by later tests.
        public void Dispose() => InputSystem.Reset();

        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // A gamepad plugged in, the bootstrap's globals, and a run's event, clock, camera and syringe modules.
        private static (Gamepad pad, InputModule input, EventGameModule events, CameraModule camera) Office()
        {
            Fixture.Reset();
            // The input system is reset before the pad is added, so this pad is the only gamepad
            // and is the one Gamepad.current returns.
            InputSystem.Reset();
            var pad = InputSystem.AddDevice<Gamepad>();
            Fixture.StartGlobals();
            var events = Game.AddModule<EventGameModule>();
            Game.AddModule<ClassicModeGameTimeModule>();
            var camera = Game.AddModule<CameraModule>();
            Game.AddModule<SyringeModule>();
            // The run's modules start only after all four have been added.
            Game.Start();
            return (pad, GameModulesHandler.GlobalModules.GetModule<InputModule>(), events, camera);
        }

        // A focus point of the office as the scene holds it.
        private static CameraFocusPoint Point(string name, FixedCamera.FocusPointsType type) =>
            Scenes.Make<CameraFocusPoint>(name, ("cameraFocusType", type), ("point", new GameObject(name + " view").transform));

        /// <summary>
        /// The press and release are sent on Gamepad.current with no frame run between them.
        /// </summary>
        private static void Tap(GamepadButton button)
        {
            Gamepad.current.Press(button);
            Gamepad.current.Release(button);
        }

        /// <summary>
        /// Records selection and activation in the order they happen, so a test can tell which
        /// gamepad buttons reached it.
        /// </summary>
        private class Tool : GamepadSelectableObject
        {
            public List<string> log = new List<string>();
            public override void OnSelect() => log.Add("select");
            public override void OnActivate() => log.Add("activate");
        }

        [Fact]
        public void CameraFocusSwitchesTheGamepadBetweenTheTableAndThePatientsInputSets()
        {
            var (_, input, events, camera) = Office();
            var table = Point("Table", FixedCamera.FocusPointsType.OnTable);
            var patient = Point("Patient", FixedCamera.FocusPointsType.Character);
            table.rightFocusPoint = patient;
            // The table's input set is bound to the table focus point, and the patient's set uses
            // a selection group whose only east entry is the tool.
            Scenes.Make<TableFocusInputs>("Table inputs", ("point", table));
            var tool = new GameObject("Tool").AddComponent<Tool>();
            var group = new SelectionGroup();
            Fixture.Set(group, "eastSelectables", new GamepadSelectableObject[] { tool });
            Scenes.Make<DiagnosisScreenInputs>("Patient inputs", ("selectionGroup", group));
            var signs = 0;
            events.InputsEventBus.OnClickedSignShortcut += () => signs++;
            camera.FocusCamera(table);
            input.SetInputProfile<GameStateInputProfile>();

            // Expected trace: West signs at the table (1). DpadRight there touches no tool.
            // RightShoulder moves to the patient, where West does not sign, DpadRight selects the
            // tool and South activates it. Select goes back to the table, where DpadRight again
            // leaves the tool alone and West signs a second time.
            Tap(GamepadButton.West);              // signs at the table
            Tap(GamepadButton.DpadRight);         // the table's medical card button: no tool is selected
            Tap(GamepadButton.RightShoulder);
            Assert.Same(patient, camera.CurrentFocusPoint);
            Tap(GamepadButton.West);              // no signing at the patient
            Tap(GamepadButton.DpadRight);
            Tap(GamepadButton.South);
            Tap(GamepadButton.Select);            // back to the table, where the card lies
            Assert.Same(table, camera.CurrentFocusPoint);
            Tap(GamepadButton.DpadRight);
            Tap(GamepadButton.West);

            // Out of gameplay input nothing answers.
            input.DeactivateInputProfile();
            Tap(GamepadButton.West);
            Tap(GamepadButton.RightShoulder);
            Assert.Same(table, camera.CurrentFocusPoint);
            Assert.Equal(2, signs);
            Assert.Equal(new[] { "select", "activate" }, tool.log);
        }

        private static LiquidWobbleController Liquid(string name)
        {
            // A mesh renderer with a fresh material on the "Liquid" shader, bound to a wobble
            // controller as its liquid renderer.
            var renderer = new GameObject(name).AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Liquid"));
            return Scenes.Make<LiquidWobbleController>(name + " wobble", ("liquidRenderer", renderer));
        }

        // The big syringe on the doctor's shelf, as the office scene holds it.
        private static Syringe SyringeOnTheShelf()
        {
            var info = ScriptableObject.CreateInstance<GameItemInfo>();
            info.itemKey = "big_syringe";
            var root = new GameObject("Syringe");
            // Components added to an inactive object do not run Awake until it is activated, so
            // every field below is set before the syringe wakes at the SetActive(true) call.
            root.SetActive(false);
            var pool = new com.MiteZa.Misc.Pool<SyringeLiquid>();
            // The pool makes SyringeLiquid objects, each with its own wobble, parented under the
            // syringe root.
            Fixture.Set(pool, "poolInfo", new com.MiteZa.Misc.Pool<SyringeLiquid>.PoolInfo(
                Scenes.Make<SyringeLiquid>("SyringeLiquid", ("liquidWobbleController", Liquid("syringe liquid"))), root.transform));
            var factory = new LiquidFactory();
            Fixture.Set(factory, "liquidsPool", pool);
            var syringe = root.AddComponent<Syringe>();
            syringe.gameItemInfo = info;
            syringe.syringeFillColliders = new SyringeFillCollider[0];
            syringe.handleTransform = new GameObject("handle").transform;
            Fixture.Set(syringe, "liquidFactory", factory);
            var controller = root.AddComponent<DoTweenAnimationController>();
            // The three keyed animations: activation, inject and deactivation.
            Fixture.Set(controller, "animations", new List<DoTweenAnimationController.KeyedAnimation>
            {
                new() { key = "activation", animation = root.AddComponent<SyringeActivationAnimation>() },
                new() { key = "inject", animation = root.AddComponent<SyringeInjectAnimation>() },
                new() { key = "deactivation", animation = root.AddComponent<DoTweenAnimation>() },
            });
            syringe.animationController = controller;
            root.SetActive(true);
            // The syringe is placed in a slot filtered to its own item info, and that slot is the
            // single point in the doctor's items.
            var slot = Scenes.Make<GameItemPoint>("SyringePoint", ("itemFilter", info));
            slot.PlaceItem(syringe);
            Scenes.Make<GameInventories>("GameInventories", ("doctorItems", Scenes.Make<GameItemsContainer>("DoctorItems", ("gameItemPoints", new[] { slot }))),
                ("medicines", Scenes.Make<TreatmentMedicines>("Medicines", ("medicineComponents", new List<MedicineComponent>()))));
            return syringe;
        }

        [Fact]
        public void GamepadDrawsDosesAtTheFocusedBottleEmptiesTheSyringeAndInjects()
        {
            var (_, input, events, camera) = Office();
            var syringe = SyringeOnTheShelf();
            var bottle = new GameObject("Bottle");
            // The bottle stays inactive while it is set up, for the same reason as the syringe
            // root. It accepts only the big syringe and holds at most 9.
            bottle.SetActive(false);
            var medicine = bottle.AddComponent<MainMedicineComponent>();
            medicine.illnessCategory = ScriptableObject.CreateInstance<IllnessCategory>();
            medicine.liquid = Liquid("bottle liquid");
            medicine.syringeComePoint = new GameObject("come point").transform;
            Fixture.Set(medicine, "syringeToUse", new[] { "big_syringe" });
            Fixture.Set(medicine, "maxCount", 9);
            bottle.AddComponent<VileObject>();
            var point = bottle.AddComponent<MedicineFocusPoint>();
            (point.medicineComponent, point.point) = (medicine, bottle.transform);
            bottle.SetActive(true);
            // The bottle is refilled to its maximum, so it holds 9 before any dose is drawn.
            medicine.Refill();
            var desk = Point("Desk", FixedCamera.FocusPointsType.Default);
            Scenes.Make<TableFocusInputs>("Desk inputs", ("point", desk));
            Scenes.Make<MedicineFocusInputs>("Medicine inputs");
            camera.FocusCamera(desk);
            input.SetInputProfile<GameStateInputProfile>();

            // A patient sits inside; the tutorial's override stands where the injection would be.
            var visitors = Game.AddModule<VisitorModule>();
            // The visitor module's auto-property is set through its compiler-named backing field,
            // giving it an easy patient inside.
            Fixture.Set(visitors, "<InsideProcess>k__BackingField", new PatientVisitProcess(new PatientModel(ScriptableObject.CreateInstance<CharacterInfoObject>()), Difficulty.Easy));
            MedicineComponent injected = null;
            // The global variables module starts after its save module is in the save data.
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            Game.AddModule<GlobalGameVariablesModule>().Start();
            Game.AddModule<TreatmentModule>().OnMedicineUseOverride = m => injected = m;

            // DpadUp at the desk does nothing, because the syringe is only taken up once the
            // bottle is focused.
            Tap(GamepadButton.DpadUp);            // at the desk the syringe is not in hand
            camera.ForcedFocusCamera(point);
            // Forty frames after the forced focus on the bottle, the syringe module reports this
            // syringe as active.
            EngineHost.RunFrames(40);
            Assert.Same(syringe, Game.GetModule<SyringeModule>().ActiveSyringe);
            // Each DpadUp draws one dose and DpadDown returns one: 3 − 1 = 2 in the syringe, 9 − 2
            // = 7 in the bottle.
            foreach (var button in new[] { GamepadButton.DpadUp, GamepadButton.DpadUp, GamepadButton.DpadUp, GamepadButton.DpadDown })
            {
                Tap(button);
                EngineHost.RunFrames(20);
            }
            Assert.Equal((7, 2), (medicine.Count, syringe.SyringeMedicine.TotalDose));
            // West empties the syringe back into the bottle, giving 9 and 0.
            Tap(GamepadButton.West);
            EngineHost.RunFrames(20);
            Assert.Equal((9, 0), (medicine.Count, syringe.SyringeMedicine.TotalDose));
            // One more dose is drawn, and South then injects it, which goes to the override and
            // records this medicine.
            Tap(GamepadButton.DpadUp);
            EngineHost.RunFrames(20);
            Tap(GamepadButton.South);
            Assert.Same(medicine, injected);
        }

        [Fact]
        public void TheLeftStickMovesTheVirtualPointerWithinTheScreenOnlyWhileAGamepadIsPlugged()
        {
            Fixture.Reset();
            InputSystem.Reset();
            var pad = InputSystem.AddDevice<Gamepad>();
            // Only the input module runs here. While a pad is plugged in, the mouse move to (5, 6)
            // is ignored and the pointer starts at the screen centre.
            Fixture.StartGlobalModules(typeof(InputModule));
            Mouse.current.Move(new Vector2(5, 6));
            var pointer = InputUtility.DefaultMouseInput;
            var center = new Vector2(Screen.width, Screen.height) / 2;
            Assert.Equal(center, pointer().MousePosition);

            pad.leftStick.SetValue(new Vector2(1, -0.5f));
            EngineHost.Step();
            // One step with the stick at (1, −0.5) moves the pointer by (1000/60, −500/60), which
            // is 1000 pixels a second at full tilt if a step is a sixtieth of a second.
            var moved = pointer().MousePosition - center;
            Assert.Equal((1000f / 60, -500f / 60), (moved.x, moved.y), (a, b) => Mathf.Abs(a.Item1 - b.Item1) < 0.01f && Mathf.Abs(a.Item2 - b.Item2) < 0.01f);
            EngineHost.RunFrames(120);
            // After 120 more frames the pointer is held at the screen edge, at (Screen.width, 0),
            // rather than going past it.
            Assert.Equal(new Vector2(Screen.width, 0), pointer().MousePosition);

            // Unplugged, the real mouse is the pointer again.
            InputSystem.RemoveDevice(pad);
            // With the pad removed, the pointer again reports the real mouse's (5, 6).
            Assert.Equal(new Vector2(5, 6), pointer().MousePosition);
        }

        [Fact]
        public void RightStickStepsTheFocusOncePerSevenTenthsOnItsStrongerAxisUnlessATriggerIsHeldAndTheLeftTriggerTurnsAcceptIntoTheAltAction()
        {
            var (pad, input, events, camera) = Office();
            var desk = Point("Desk", FixedCamera.FocusPointsType.Default);
            Scenes.Make<TableFocusInputs>("Desk inputs", ("point", desk));
            camera.FocusCamera(desk);
            var moves = new List<Vector2Int>();
            events.CameraEventBus.OnDirectionSet += moves.Add;
            var (accepts, alts) = (0, 0);
            events.InputsEventBus.OnGamepadAcceptAction += () => accepts++;
            events.InputsEventBus.OnGamepadAltAction += () => alts++;
            input.SetInputProfile<GameStateInputProfile>();

            // Expected moves: the tie gives down, the left-leaning push gives left within its 30
            // frames, nothing comes while the right trigger is held, and one more left comes after
            // the triggers are released while the stick still leans left. Centring the stick then
            // adds none.
            pad.rightStick.SetValue(new Vector2(0.7f, -0.7f));   // a tie: the vertical axis wins
            EngineHost.RunFrames(30);
            pad.rightStick.SetValue(new Vector2(-0.9f, 0.5f));
            EngineHost.RunFrames(30);
            pad.Press(GamepadButton.RightTrigger);
            EngineHost.RunFrames(60);
            // South with the right trigger held still counts as accept; with the left trigger held
            // it becomes the alt action, one of each.
            Tap(GamepadButton.South);
            pad.Release(GamepadButton.RightTrigger);
            pad.Press(GamepadButton.LeftTrigger);
            Tap(GamepadButton.South);
            pad.Release(GamepadButton.LeftTrigger);
            EngineHost.RunFrames(1);
            pad.rightStick.SetValue(Vector2.zero);
            EngineHost.RunFrames(60);
            Assert.Equal(new[] { Vector2Int.down, Vector2Int.left, Vector2Int.left }, moves);
            Assert.Equal((1, 1), (accepts, alts));

            // Start pauses the game.
            Tap(GamepadButton.Start);
            // Two frames after Start, the pause widget is shown and time scale is zero.
            EngineHost.RunFrames(2);
            Assert.True(GameModulesHandler.GlobalModules.GetModule<UIModule>().HasWidget("Pause"));
            Assert.Equal(0f, Time.timeScale);
        }

        /// <summary>
        /// Focus sets the flag and logs the paper's name, so the log lists each paper in the order
        /// it was flipped to.
        /// </summary>
        private class Paper : IMultiFocusPointObserver
        {
            public string name;
            public List<string> log;
            public int orderInPriority { get; set; }
            public bool IsFocused { get; set; }
            public void Focus()
            {
                IsFocused = true;
                log.Add(name);
            }
            public void UnFocus() => IsFocused = false;
        }

        [Fact]
        public void TablePadFlipsThePapersAtMostOncePerSecond()
        {
            var (_, input, _, camera) = Office();
            var table = Point("Table", FixedCamera.FocusPointsType.OnTable);
            Scenes.Make<TableFocusInputs>("Table inputs", ("point", table));
            var log = new List<string>();
            // The card has priority 0 and the list 1 on the same table point.
            camera.SubscribeToMultiFocusPoint(table, new Paper { name = "card", log = log, orderInPriority = 0 });
            camera.SubscribeToMultiFocusPoint(table, new Paper { name = "list", log = log, orderInPriority = 1 });
            camera.FocusCamera(table);
            input.SetInputProfile<GameStateInputProfile>();

            // Five taps give three flips. The second tap of each pair sent in the same frame is
            // dropped, and the 61-frame waits, just over a second at sixty frames, let the next
            // one through.
            Tap(GamepadButton.DpadLeft);
            Tap(GamepadButton.DpadLeft);
            EngineHost.RunFrames(61);
            Tap(GamepadButton.DpadLeft);
            Tap(GamepadButton.DpadRight);
            EngineHost.RunFrames(61);
            Tap(GamepadButton.DpadRight);
            Assert.Equal(new[] { "card", "list", "card" }, log);
        }
    }
}
