using System.Linq;
using MiteZa.Core.UI;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Runtime.MedicineCard;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameStates;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using TrustYourDoctor.Runtime.GamepadControls;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    // jobs run from the main menu by the devices alone
    public class DeviceTests : System.IDisposable
    {
        public void Dispose() => EndBoot(Office);

        private static UIModule UI => GameModulesHandler.GlobalModules.GetModule<UIModule>();
        private static string Selected => EventSystem.current.currentSelectedGameObject?.name;

        // the first day's office, whose table view takes the gamepad; right of it the shelf view, whose inputs walk the
        // bottles (focus points with their selectables and highlight points)
        private static void Office(Scene scene, LoadSceneMode mode)
        {
            FirstDayTests.MakeSceneObjects(scene, mode);
            if (scene.buildIndex != 2) return;
            var office = Object.FindObjectOfType<CameraFocusPoint>();
            Scenes.Make<TableFocusInputs>("Table inputs", ("point", office));
            var shelf = Scenes.Make<CameraFocusPoint>("Shelf", ("cameraFocusType", FixedCamera.FocusPointsType.Tools), ("point", new GameObject("shelf point").transform));
            office.rightFocusPoint = shelf;
            var bottles = Object.FindObjectsOfType<MainMedicineComponent>().Select(m =>
            {
                var point = m.gameObject.AddComponent<MedicineFocusPoint>();
                (point.medicineComponent, point.point) = (m, m.transform);
                var highlight = new GameObject("highlight point").transform;
                highlight.SetParent(m.transform);
                return (GamepadSelectableObject)Scenes.Make<MedicineSelectable>(m.name + " selectable", ("medicine", point), ("selectorVisual", "Medicine"), ("selectorPoint", highlight));
            }).ToArray();
            var group = new SelectionGroup();
            Fixture.Set(group, "eastSelectables", bottles);
            Scenes.Make<RightScreenInputs>("Shelf inputs", ("selectionGroup", group));
        }

        // a boot with a gamepad plugged in: the menu selects its first button
        private static Gamepad BootWithGamepad()
        {
            Fixture.Reset();
            InputSystem.Reset();
            var pad = InputSystem.AddDevice<Gamepad>();
            SceneManager.sceneLoaded += Office;
            RunToMainMenu();
            EngineHost.RunFrames(2);
            return pad;
        }

        // A, A starts Classic from the menu; a held A skips its opening cutscene into gameplay
        private static Gamepad BootIntoClassicWithGamepad()
        {
            var pad = BootWithGamepad();
            Tap(pad, GamepadButton.South);
            Tap(pad, GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is CutsceneState && UI.HasWidget("Skip_widget"), 60 * 10));
            pad.Press(GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 10));
            pad.Release(GamepadButton.South);
            return pad;
        }

        private static void Tap(Gamepad pad, GamepadButton button)
        {
            pad.Press(button);
            EngineHost.Step();
            pad.Release(button);
            EngineHost.Step();
        }

        // New game (A) opens the list on Classic; down and up walk it; A starts Classic, whose opening cutscene a held A skips
        [Fact]
        public void TheGamepadAlonePicksAndStartsClassicAndAHeldSkipEndsItsOpeningCutscene()
        {
            var pad = BootWithGamepad();
            Assert.Equal("NewGameButton", Selected);
            Tap(pad, GamepadButton.South);
            Assert.Equal("Classic", Selected);
            Tap(pad, GamepadButton.DpadDown);
            Assert.Equal("Chill", Selected);
            Tap(pad, GamepadButton.DpadUp);
            Tap(pad, GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is CutsceneState && UI.HasWidget("Skip_widget"), 60 * 10));

            pad.Press(GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => !UI.HasWidget("Skip_widget"), (int)(2.2f * 60)));
            pad.Release(GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 5));
        }

        // with the first patient at the desk, at the shelf the d-pad's right puts the highlight (the shipped selection visual) on a bottle; left, where no
        // bottle is, takes it off
        [Fact]
        public void TheGamepadSelectionHighlightsTheShelfsBottleItStandsOn()
        {
            var pad = BootIntoClassicWithGamepad();
            Assert.True(Scenes.AnswerTheDoorUntil(() => Scenes.Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 60));

            Tap(pad, GamepadButton.RightShoulder);
            Tap(pad, GamepadButton.DpadRight);
            EngineHost.RunFrames(30);
            var visual = Object.FindObjectOfType<SelectionVisual>();
            Assert.Equal(("highlight point", Vector3.one), (visual.transform.parent.name, visual.transform.GetChild(0).localScale));
            Tap(pad, GamepadButton.DpadLeft);
            EngineHost.RunFrames(30);
            Assert.Equal(Vector3.zero, visual.transform.GetChild(0).localScale);
        }

        // the pause (Start), down to Main menu, A; in the menu A opens the mode list and Escape folds it
        [Fact]
        public void AfterPauseToMainMenuEscapeFoldsTheMenusOpenModeList()
        {
            var pad = BootIntoClassicWithGamepad();
            EngineHost.RunFrames(60 * 3);   // the day begins two seconds in

            Tap(pad, GamepadButton.Start);
            Assert.True(EngineHost.RunUntil(() => UI.HasWidget("Pause"), 10));
            Assert.Equal("Resume", Selected);
            Tap(pad, GamepadButton.DpadDown);
            Tap(pad, GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is MainMenuState && UI.HasWidget("MainMenuUI"), 60 * 10));
            EngineHost.RunFrames(2);

            Tap(pad, GamepadButton.South);
            Assert.Equal("Classic", Selected);
            Keyboard.current.Press(Key.Escape);
            EngineHost.Step();
            Assert.Equal("NewGameButton", Selected);
        }
    }
}
