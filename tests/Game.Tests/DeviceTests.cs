using MiteZa.Core.UI;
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

        // the first day's office, whose table view takes the gamepad
        private static void Office(Scene scene, LoadSceneMode mode)
        {
            FirstDayTests.MakeSceneObjects(scene, mode);
            if (scene.buildIndex == 2) Scenes.Make<TableFocusInputs>("Table inputs", ("point", Object.FindObjectOfType<CameraFocusPoint>()));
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

        // the pause (Start), down to Main menu, A; in the menu A opens the mode list and Escape folds it
        [Fact]
        public void AfterPauseToMainMenuEscapeFoldsTheMenusOpenModeList()
        {
            var pad = BootWithGamepad();
            Tap(pad, GamepadButton.South);
            Tap(pad, GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is CutsceneState && UI.HasWidget("Skip_widget"), 60 * 10));
            pad.Press(GamepadButton.South);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 10));
            pad.Release(GamepadButton.South);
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
