using System;
using System.IO;
using System.Reflection;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Boostrap;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.MainMenu.UI;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        private static Button ButtonOf(Widget widget, string field) =>
            (Button)widget.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(widget);

        [Fact]
        public void BootstrapReachesTheMainMenuWhoseQuitEndsTheGame()
        {
            Fixture.Reset();
            // scenes are not written: the main-menu scene's event system is made as that scene holds it
            SceneManager.sceneLoaded += AddEventSystem;
            try { RunToMainMenuAndQuit(); }
            finally { SceneManager.sceneLoaded -= AddEventSystem; }
        }

        private static void AddEventSystem(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex != 1) return;
            new GameObject("EventSystem", typeof(EventSystem));
        }

        private static void RunToMainMenuAndQuit()
        {
            var errors = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(errors);
            try { RunToMainMenuAndQuitLogged(); }
            finally { Console.SetError(stderr); }
            // the game logs its exceptions and errors there: none on this path
            Assert.Equal("", errors.ToString());
        }

        private static void RunToMainMenuAndQuitLogged()
        {
            // the boot scene's object, as the start program makes it
            var boot = new GameObject("Boostrap");
            boot.AddComponent<SteamManager>();
            boot.AddComponent<BoostrapComponent>();

            UIModule ui = null;
            MainMenuUIWidget menu = null;
            Assert.True(EngineHost.RunUntil(() =>
                GameModulesHandler.GlobalModules.TryGetModule(out GameStatesModule states) &&
                states.gameStateMachine.CurrentState is MainMenuState &&
                (ui = GameModulesHandler.GlobalModules.GetModule<UIModule>()).GetWidget("MainMenuUI", out menu), 60 * 20));
            Assert.True(EngineHost.Frame > 5 * 60);   // the splash screen's hold ran in frames
            Assert.False(ui.HasWidget("EpilepsyWarning") || ui.HasWidget("Loading_widget"));

            ButtonOf(menu, "quitButton").onClick.Invoke();
            AreYouSureWidget sure = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("AreYouSure", out sure), 10));

            ButtonOf(sure, "yes").onClick.Invoke();
            EngineHost.Run(10);
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
