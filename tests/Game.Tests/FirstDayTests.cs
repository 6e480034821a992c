using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.Core.UI;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.MainMenu.UI;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Runtime.UI.Expenditures;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    public class FirstDayTests : IDisposable
    {
        public void Dispose() => EndBoot(MakeSceneObjects);

        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // scenes are not written: each holds an event system; the office also its default camera point, the door with
        // the path from it to the desk, the medicine shelf, the doctor's item shelf and the totem shelf
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            EventSystemAndCameraPoint(scene, mode);
            if (scene.buildIndex != 2) return;
            DoorAndPath();
            var bottle = Make<ColorMedicineComponent>("Splash", ("maxCount", 3), ("medicineObjects", new TrustYourDoctor.Gadgets.ThrowMedicineAnimation[0]));
            bottle.Refill();
            Shelves(bottle);
            new GameObject("Totems").AddComponent<TotemsController>();
        }

        // bootstrap → main menu → the classic mode button, as the start program and the player do it
        private static void StartClassicGame()
        {
            var (_, menu) = BootToMainMenu(MakeSceneObjects);
            ModeButton(menu, 0).onClick.Invoke();
        }

        private static string Seen(object visitor) =>
            visitor is PatientModel patient ? patient.CharacterInfo.name + " with " + patient.TreatmentModel.Illness.Category.name : visitor == null ? "nobody" : "someone";

        [Fact]
        public void NewClassicGameRunsItsFirstDayFromTheStartCutsceneToTheNextMorningsSave()
        {
            var ui = (UIModule)null;
            var gameStates = new List<string>();
            var dayStates = new List<string>();
            var visitors = new List<string>();
            int coinsAtConclusion = 0;
            string income = null, remaining = null;
            ExpenditureItemRow[] rows = null;

            Assert.Equal("", Errors(() =>
            {
                StartClassicGame();
                ui = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                Machine.CurrentStateChanged += s => gameStates.Add(s.GetType().Name);
                // the start cutscene shows its comics (4 s, then a 3 s fade), then gameplay begins
                Assert.True(EngineHost.RunUntil(() => ui.HasWidget("Comics_story_widget"), 60 * 10));
                Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 12));

                var events = Game.GetModule<EventGameModule>();
                events.DayFlowEventsBus.OnDayStateChanged += s => dayStates.Add(s.GetType().Name);
                events.VisitorEventBus.VisitorArrived += v => visitors.Add("arrived " + Seen(v));
                events.VisitorEventBus.VisitorLeft += v => visitors.Add("left " + Seen(v));

                // the sheriff's tutorial knocks, then the morning's knocks open the work day; closing time brings the bill
                DayConclusionWidget conclusion = null;
                Assert.True(AnswerTheDoorUntil(() => ui.GetWidget("DayConclusionWidget", out conclusion), 60 * 60));
                EngineHost.RunFrames(30);
                coinsAtConclusion = Game.GetModule<GlobalGameVariablesModule>().GetCoins();
                // no shown text is a raw key (a missing phrase shows its key in red italics)
                Assert.DoesNotContain(Object.FindObjectsOfType<TMPro.TMP_Text>(), t => t.text.Contains("<i><color=\"red\">"));
                rows = conclusion.GetComponentsInChildren<ExpenditureItemRow>();
                income = Field<TMPro.TMP_Text>(Field<DailyPatientsBlock>(conclusion, "dailyPatientsBlock"), "dailyIncomeText").text;
                remaining = Field<TMPro.TMP_Text>(Field<ExpendituresBlock>(conclusion, "expendituresBlock"), "remainingText").text;
                Field<Button>(conclusion, "payButton").onClick.Invoke();

                // the night passes and the next morning is saved
                Assert.True(EngineHost.RunUntil(() => dayStates.Count(s => s == nameof(MorningState)) == 2, 60 * 20));
            }));

            Assert.Equal(new[] { nameof(CutsceneState), nameof(GameplayState) }, gameStates);
            Assert.Equal(new[] { "TutorialState", nameof(MorningState), nameof(CreaturesActivationState), nameof(WorkTimeState),
                nameof(DayConclusionState), nameof(EndingSelectionState), nameof(NightState), nameof(MorningState) }, dayStates);
            var variables = Game.GetModule<GlobalGameVariablesModule>();
            Assert.True(variables.HasFlags("tutorial_done", "first_patient"));
            // the sheriff's tutorial brought nobody in; the calendar's patient walked in through the door and out again
            Assert.Equal(new[] { "left nobody", "arrived Villager with Sanguine", "left Villager with Sanguine" }, visitors);
            Assert.Null(CharacterComePath.Instance.CurrentCharacter);
            Assert.False(ui.HasWidget("DayConclusionWidget"));
            // the bill showed the visit's pay and the kerosene, checked by itself; paying took its price
            Assert.Equal((5, "5£"), (coinsAtConclusion, income));
            Assert.Single(rows);
            Assert.Equal("3£", remaining);
            Assert.Equal(3, variables.GetCoins());
            Assert.Equal(2, variables.GetCurrentDay());
            // each morning made a save, the second branched from the first, on disk with its day
            var saves = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().saveNodes;
            Assert.Equal(2, saves.Count);
            Assert.Equal(new[] { 1, 2 }, saves.Select(n => n.day));
            Assert.Equal(saves[0].id, saves[1].parentId);
            Assert.True(SaveUtils.CheckSaveFile(saves[1].fileName));
        }

        [Fact]
        public void AHealInAClassicDayUnlocksItsAchievementThroughSteamWhichKeepsItAfterARestart()
        {
            Assert.Equal("", Errors(() =>
            {
                StartClassicGame();
                Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 30));
                // the calendar's patient takes a full-strength dose as they come in, and the visit ends healed
                var events = Game.GetModule<EventGameModule>();
                events.VisitorEventBus.VisitorArrived += v => (v as PatientModel)?.TreatmentModel.UseMedicine(new PanaceaMedicine(1));
                var ended = false;
                events.ProcessGenerationEventBus.OnProcessEnd += p => ended |= p.Visitor is PatientModel;
                Assert.True(AnswerTheDoorUntil(() => ended, 60 * 60));
            }));

            // the game starts again over the same data folder: the achievements are read back from Steam
            RestartToMainMenu();
            var achievements = GameModulesHandler.GlobalModules.GetModule<MiteZa.Runtime.Achievements.AchievementsModule>();
            Assert.True(achievements.GetAchievement("heal_1_patient").unlocked);
            Assert.Equal(1, achievements.GetStat("healed_patients"));
        }
    }
}
