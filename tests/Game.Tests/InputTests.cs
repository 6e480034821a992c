/*
 * Tests for the input global module. Each test starts the module fresh with StartInput and drives
 * the Unity Input System's test keyboard and gamepad devices directly. The tests check four
 * things: escape closes one widget per press only while the UI profile is active; switching
 * profiles suspends the old one, rebuilds uncached ones and can go back; the input regime follows
 * gamepads being added, enabled, disabled and removed; and each navigation key answers only while
 * its own direction is switched on. Dispose resets the input system after every test.
 */
using System.Collections.Generic;
using System.Linq;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class InputTests : System.IDisposable
    {
        // Actions left enabled here would still answer devices driven by later tests.
        public void Dispose() => InputSystem.Reset();

        // The module manager and the input and UI global modules, made and started as the bootstrap does.
        private static InputModule StartInput(out UIModule ui)
        {
            // Both resets run before the modules start, so nothing left by an earlier test is
            // found by the new modules.
            Fixture.Reset();
            InputSystem.Reset();
            Fixture.StartGlobalModules(typeof(InputModule), typeof(UIModule));
            // Both modules are read back from the global container after starting, so the test
            // works with the instances the container holds.
            ui = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            return GameModulesHandler.GlobalModules.GetModule<InputModule>();
        }

        /// <summary>
        /// A whole key stroke with no frame run between press and release; tests that read a held
        /// state press and release separately instead.
        /// </summary>
        private static void Tap(Key key)
        {
            Keyboard.current.Press(key);
            Keyboard.current.Release(key);
        }

        /// <summary>
        /// Three widgets are stacked as A, B, C. Each escape under the UI profile is expected to
        /// remove only the top one, first C and then B. With no profile active, the press changes
        /// nothing.
        /// </summary>
        [Fact]
        public void EscapeClosesTheTopWidgetOnlyWhileTheUIProfileIsActive()
        {
            var input = StartInput(out var ui);
            ui.uiDatabase = ScriptableObject.CreateInstance<UIDatabase>();
            var prefab = new GameObject("Widget").AddComponent<Widget>();
            // Every key maps to the same prefab, so only the key tells the three widgets apart.
            ui.uiDatabase.widgetInfos = new[] { "A", "B", "C" }.Select(k => new WidgetInfo { key = k, widgetPrefab = prefab }).ToArray();
            foreach (var key in new[] { "A", "B", "C" })
                ui.widgetCommand.Execute(new Argument(key));
            // Frames are run so the three widget commands have been carried out before the first
            // check.
            EngineHost.RunFrames(4);
            Assert.True(ui.HasWidget("C"));

            input.SetInputProfile<UIInputProfile>();
            Tap(Key.Escape);
            EngineHost.RunFrames(2);
            Assert.False(ui.HasWidget("C"));
            Assert.True(ui.HasWidget("B"));

            // With the profile deactivated, the escape tap must leave B open.
            input.DeactivateInputProfile();
            Tap(Key.Escape);
            EngineHost.RunFrames(2);
            Assert.True(ui.HasWidget("B"));

            // Back on (the cached instance again): one press still closes exactly one widget.
            input.SetInputProfile<UIInputProfile>();
            Tap(Key.Escape);
            EngineHost.RunFrames(2);
            Assert.False(ui.HasWidget("B"));
            Assert.True(ui.HasWidget("A"));
        }

        /// <summary>
        /// Space sets the cutscene profile's skip flag only while that profile is active. Switching
        /// to the cutscene profile a second time gives a new instance, while the UI profile comes
        /// back as the same object. Going to the previous profile then returns the second cutscene
        /// instance, and its input works again.
        /// </summary>
        [Fact]
        public void SwitchingSuspendsTheOldProfileDropsUncachedOnesAndGoesBack()
        {
            var input = StartInput(out _);
            input.SetInputProfile<CutsceneInputProfile>();
            var cutscene = (CutsceneInputProfile)input.ActiveInputProfile;
            Keyboard.current.Press(Key.Space);
            Assert.True(cutscene.IsSkip);
            Keyboard.current.Release(Key.Space);

            input.SetInputProfile<UIInputProfile>();
            var uiProfile = input.ActiveInputProfile;
            Keyboard.current.Press(Key.Space);
            // The first cutscene instance no longer sees space once the UI profile has replaced
            // it.
            Assert.False(cutscene.IsSkip);
            Keyboard.current.Release(Key.Space);

            input.SetInputProfile<CutsceneInputProfile>();
            var secondCutscene = (CutsceneInputProfile)input.ActiveInputProfile;
            Assert.NotSame(cutscene, secondCutscene);
            input.SetInputProfile<UIInputProfile>();
            Assert.Same(uiProfile, input.ActiveInputProfile);

            input.SetToPreviousInputProfile();
            Assert.Same(secondCutscene, input.ActiveInputProfile);
            Keyboard.current.Press(Key.Space);
            Assert.True(secondCutscene.IsSkip);
        }

        /// <summary>
        /// The regime starts as keyboard and mouse. Adding a keyboard raises no event, adding or
        /// enabling the gamepad reports Gamepad, and disabling or removing it reports Desktop,
        /// giving exactly four events in that order.
        /// </summary>
        [Fact]
        public void RegimeFollowsEnabledGamepadsOnly()
        {
            var input = StartInput(out _);
            var manager = input.InputRegimeManager;
            Assert.Equal(InputRegime.KeyboardAndMouse, manager.CurrentInputRegime);
            var regimes = new List<InputRegime>();
            manager.OnInputRegimeChanged += regimes.Add;
            var pad = InputSystem.AddDevice<Gamepad>();
            InputSystem.AddDevice<Keyboard>();
            InputSystem.DisableDevice(pad);
            InputSystem.EnableDevice(pad);
            InputSystem.RemoveDevice(pad);
            Assert.Equal(new[] { InputRegime.Gamepad, InputRegime.Desktop, InputRegime.Gamepad, InputRegime.Desktop }, regimes);
        }

        /// <summary>
        /// Keys are switched on and off through their KeyCode but logged by action name, so W, A,
        /// S, D show up as Up, Left, Down, Right. Each key should fire once while on and not at all
        /// once off, and the same holds for all four together, so the expected log is the four
        /// names twice.
        /// </summary>
        [Fact]
        public void NavigationButtonsSwitchOnlyTheirOwnDirection()
        {
            var input = StartInput(out _);
            var moves = new List<string>();
            var map = input.InputActions.DesktopGameplayInput;
            foreach (var action in new[] { map.Left, map.Right, map.Up, map.Down })
                action.performed += c => moves.Add(c.action.name);
            // Each key alone: on, pressed, off, pressed again; then all four on and off together.
            var keys = new[] { (KeyCode.W, Key.W), (KeyCode.A, Key.A), (KeyCode.S, Key.S), (KeyCode.D, Key.D) };
            foreach (var (code, key) in keys)
            {
                input.ActivateNavigationButton(code);
                Tap(key);
                input.ActivateNavigationButton(code, false);
                Tap(key);
            }
            input.ActivateAllNavigationInput();
            foreach (var (_, key) in keys) Tap(key);
            input.DeactivateAllNavigationInput();
            foreach (var (_, key) in keys) Tap(key);
            Assert.Equal("Up Left Down Right Up Left Down Right", string.Join(" ", moves));
        }
    }
}
