using MiteZa.Core.UI;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void BootstrapReachesTheMainMenuWhoseQuitEndsTheGame()
        {
            Fixture.Reset();
            // scenes are not written: the main-menu scene's event system is made as that scene holds it
            SceneManager.sceneLoaded += AddEventSystem;
            // the game logs its exceptions and errors there: none on this path
            try { Assert.Equal("", Errors(RunToMainMenuAndQuitLogged)); }
            finally { SceneManager.sceneLoaded -= AddEventSystem; }
        }

        private static void AddEventSystem(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex != 1) return;
            new GameObject("EventSystem", typeof(EventSystem));
        }

        private static void RunToMainMenuAndQuitLogged()
        {
            var (ui, menu) = RunToMainMenu();
            Assert.True(EngineHost.Frame > 5 * 60);   // the splash screen's hold ran in frames
            Assert.False(ui.HasWidget("EpilepsyWarning") || ui.HasWidget("Loading_widget"));

            Field<Button>(menu, "quitButton").onClick.Invoke();
            AreYouSureWidget sure = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("AreYouSure", out sure), 10));

            Field<Button>(sure, "yes").onClick.Invoke();
            EngineHost.Run(10);
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
