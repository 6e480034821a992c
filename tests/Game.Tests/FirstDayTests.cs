using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Boostrap;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.Core.UI;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.MainMenu.UI;
using TrustYourDoctor.Runtime.Clickable;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Runtime.UI.Expenditures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class FirstDayTests : IDisposable
    {
        public void Dispose()
        {
            InputSystem.Reset();
            SceneManager.sceneLoaded -= MakeSceneObjects;
        }

        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static GameStateMachine Machine => GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine;

        private static T Field<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        /// <summary>An object made inactive, given its serialized fields, then woken the way a loaded scene wakes it.</summary>
        private static T Make<T>(string name, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields) Fixture.Set(component, field, value);
            go.SetActive(true);
            return component;
        }

        // scenes are not written: each holds an event system; the office also its default camera point, the door with
        // the path from it to the desk, the medicine shelf, the doctor's item shelf and the totem shelf
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            new GameObject("EventSystem", typeof(EventSystem));
            if (scene.buildIndex != 2) return;
            var focus = new GameObject("DefaultFocus").AddComponent<CameraFocusPoint>();
            focus.point = focus.transform;
            var door = Make<InteractableDoor>("Door", ("door", new GameObject("Door leaf")), ("knockPrefab", Resources.Load<KnockAnimation>("Prefabs/DoorKnock")));
            var wayPoints = Enumerable.Range(0, 4).Select(i => new GameObject("Waypoint " + i).transform).ToArray();
            Make<CharacterComePath>("CharacterComePath", ("door", door), ("wayPoints", wayPoints));
            var bottle = Make<ColorMedicineComponent>("Splash", ("maxCount", 3), ("medicineObjects", new TrustYourDoctor.Gadgets.ThrowMedicineAnimation[0]));
            bottle.Refill();
            Make<GameInventories>("GameInventories",
                ("medicines", Make<TreatmentMedicines>("Medicines", ("medicineComponents", new List<MedicineComponent> { bottle }))),
                ("doctorItems", Make<GameItemsContainer>("DoctorItems", ("gameItemPoints", new GameItemPoint[0]))));
            new GameObject("Totems").AddComponent<TotemsController>();
        }

        // bootstrap → main menu → the classic mode button, as the start program and the player do it
        private static void StartClassicGame()
        {
            Fixture.Reset();
            InputSystem.Reset();
            SceneManager.sceneLoaded += MakeSceneObjects;
            var boot = new GameObject("Boostrap");
            boot.AddComponent<SteamManager>();
            boot.AddComponent<BoostrapComponent>();
            MainMenuUIWidget menu = null;
            Assert.True(EngineHost.RunUntil(() => GameModulesHandler.GlobalModules.TryGetModule(out GameStatesModule states) &&
                states.gameStateMachine.CurrentState is MainMenuState &&
                GameModulesHandler.GlobalModules.GetModule<UIModule>().GetWidget("MainMenuUI", out menu), 60 * 20));
            EngineHost.RunFrames(2);
            var modes = Field<Array>(Field<MainMenuUIWidget.GameModeSelectionGroup>(menu, "newGameGroup"), "modeButtons");
            Field<Button>(modes.GetValue(0), "button").onClick.Invoke();
        }

        // the player clicks the door whenever someone knocks on it
        private static bool AnswerTheDoorUntil(Func<bool> done, int frames)
        {
            var door = Object.FindObjectOfType<InteractableDoor>();
            return EngineHost.RunUntil(() =>
            {
                if (door.IsInteractable) door.MouseDown();
                return done();
            }, frames);
        }

        private static string Seen(object visitor) =>
            visitor is PatientModel patient ? patient.CharacterInfo.name + " with " + patient.TreatmentModel.Illness.Category.name : visitor == null ? "nobody" : "someone";

        private static string Errors(System.Action run)
        {
            var errors = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(errors);
            try { run(); }
            finally { Console.SetError(stderr); }
            return errors.ToString();
        }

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
    }
}
