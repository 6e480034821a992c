/*
 * Plays a whole chill-mode run through the engine host, from the main menu to the final ending and
 * back to the menu. The office is built on each scene load by MakeSceneObjects. After the mode
 * button starts gameplay, the test listens for day-state changes and departing visitors. For three
 * days it answers the door until the day conclusion widget opens, then pays the bill. The recorded
 * state order, visitor names, coins at each morning and the saves written are checked once the
 * main menu returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    public class ChillTests : IDisposable
    {
        /// <summary>
        /// Runs after the test and hands EndBoot the same scene callback that BootToMainMenu was
        /// given.
        /// </summary>
        public void Dispose() => EndBoot(MakeSceneObjects);

        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // the office as the first day needs it: the door and its path, a medicine shelf with one bottle, the totem shelf
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            EventSystemAndCameraPoint(scene, mode);
            // Only the scene with build index 2 gets the office objects; every other scene gets
            // just the event system and camera point.
            if (scene.buildIndex != 2) return;
            DoorAndPath();
            var bottle = Make<ColorMedicineComponent>("Splash", ("maxCount", 3), ("medicineObjects", new TrustYourDoctor.Gadgets.ThrowMedicineAnimation[0]));
            // Refill comes after Make has set maxCount, so the refill uses that field.
            bottle.Refill();
            Shelves(bottle);
            new GameObject("Totems").AddComponent<TotemsController>();
        }

        [Fact]
        public void NewChillGamePlaysItsCalendarsDaysEachMorningSavedAndItsLastNightsEndingReturnsToTheMainMenu()
        {
            var (ui, menu) = BootToMainMenu(MakeSceneObjects);
            var dayStates = new List<string>();
            var visitors = new List<string>();
            var mornings = new List<(int coins, int day)>();
            Assert.Equal("", Errors(() =>
            {
                // Button index 1 is the one that starts the chill mode, as the check on
                // CurrentGameMode after the run shows.
                ModeButton(menu, 1).onClick.Invoke();
                // Frame limits are written as 60 times a count, so this one allows 1500 frames.
                Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 25));
                var events = Game.GetModule<EventGameModule>();
                var variables = Game.GetModule<GlobalGameVariablesModule>();
                // The listeners are attached only once gameplay has begun, so the first state they
                // record is the tutorial.
                events.DayFlowEventsBus.OnDayStateChanged += s =>
                {
                    dayStates.Add(s.GetType().Name);
                    if (s is MorningState) mornings.Add((variables.GetCoins(), variables.GetCurrentDay()));
                };
                // A visitor that is not a patient is recorded as "nobody"; the expected list
                // starts with one, the knock of the first day's tutorial.
                events.VisitorEventBus.VisitorLeft += v => visitors.Add(v is PatientModel p ? p.CharacterInfo.name : "nobody");

                // each day the knocks (the first day's tutorial's, then the morning's); closing time brings the bill, which is paid
                for (var day = 1; day <= 3; day++)
                {
                    DayConclusionWidget conclusion = null;
                    // The out variable only holds the widget once GetWidget has found it, which is
                    // when the loop stops.
                    Assert.True(AnswerTheDoorUntil(() => ui.GetWidget("DayConclusionWidget", out conclusion), 60 * 60));
                    // Some frames pass before the pay button is pressed.
                    EngineHost.RunFrames(30);
                    Field<Button>(conclusion, "payButton").onClick.Invoke();
                    Assert.True(EngineHost.RunUntil(() => !ui.HasWidget("DayConclusionWidget"), 60 * 10));
                }
                // the last night plays the ending, then the main menu shows
                Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is MainMenuState, 60 * 60));
            }));

            Assert.IsType<ChillGameMode>(GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode);
            var day = new[] { nameof(MorningState), nameof(CreaturesActivationState), nameof(WorkTimeState), nameof(DayConclusionState), nameof(EndingSelectionState) };
            // The run is the tutorial, then three days of five states each, with a NightState
            // between days but none after the third day.
            Assert.Equal(new[] { "TutorialState" }.Concat(day).Append(nameof(NightState)).Concat(day).Append(nameof(NightState)).Concat(day), dayStates);
            Assert.Equal(new[] { "nobody", "Villager", "Villager", "Villager" }, visitors);
            // Coins stand at 0, 3 and 6 on the mornings of days 1, 2 and 3, so each day adds three
            // coins.
            Assert.Equal(new[] { (0, 1), (3, 2), (6, 3) }, mornings);
            var saves = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().saveNodes;
            // Each day leaves one save node in chill mode, for days 1, 2 and 3 in that order.
            Assert.Equal(new[] { 1, 2, 3 }.Select(d => (SaveNode.GameMode.ChillMode, d)), saves.Select(n => (n.gameMode, n.day)));
            // The third save's file must pass SaveUtils.CheckSaveFile.
            Assert.True(SaveUtils.CheckSaveFile(saves[2].fileName));
        }
    }
}
