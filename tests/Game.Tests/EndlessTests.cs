/*
 * Drives the endless modes end to end through the engine host, which runs 60 frames a second, as
 * the first half second's 0.5 seconds off the clock shows. Each test boots to the main menu with
 * the classic office built on scene load, presses the endless group's new-game button and a mode
 * button by index, signs, and answers the door until the day reaches a working state. StartRun
 * returns the UI module and a list that the process-generation bus fills as visits start, so a
 * test can reach the first patient. Tests then treat and sign at the desk, or raise bus events
 * directly, and follow the mode's module and HUD to the game over widget, a replay, the pause menu
 * or a saved slot. Errors wraps the steps whose logged errors must hold no exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.EndlessMode;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Subroutines;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.MainMenu.UI;
using TrustYourDoctor.Runtime.EndlessMode;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TrustYourDoctor.Runtime.Clickable;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.Creatures;
using TrustYourDoctor.Runtime.MedicineCard;
using Object = UnityEngine.Object;
using Xunit;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    /// <summary>
    /// xUnit calls Dispose after every test, so each test's boot is ended even when an assertion
    /// fails midway.
    /// </summary>
    public class EndlessTests : IDisposable
    {
        /// <summary>
        /// EndBoot gets the same scene-load handler that BootToMainMenu was given in StartRun.
        /// </summary>
        public void Dispose() => EndBoot(MakeSceneObjects);

        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        /// <summary>
        /// Read anew on every use, since the module is replaced between runs; StartRun waits until
        /// it is non-null before using its state.
        /// </summary>
        private static DayStateMachine Day => Game.GetModule<DayFlowGameModule>().DayStateMachine;

        // scenes are not written: the classic walk's office (door and path, desk with the syringe, bottles and card, totems)
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode) => FirstDayTests.MakeSceneObjects(scene, mode);

        // the player answers the door until the patient stands at the desk with his card laid on it
        private static void AtTheDesk() => Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 30));

        // bootstrap → main menu → the endless modes' button of the mode → signature → the door opened at the first knock;
        // returns the UI and the visits started. The first patient is called and walks in for about three seconds.
        private static (UIModule ui, List<VisitorProcess> visits) StartRun(int mode)
        {
            // Boots the classic office scenes and returns the UI module with the main menu widget
            // whose mode groups are read below.
            var (ui, menu) = BootToMainMenu(MakeSceneObjects);

            // The endless group's button array is read by reflection; the index order matches the
            // modes table in the first test: 0 Time Rush, 1 Infinity, 2 Do No Harm, 3 Nightmare.
            var group = Field<MainMenuUIWidget.GameModeSelectionGroup>(menu, "endlessModesGroup");
            group.newGameButton.onClick.Invoke();
            // The array's element type is not named here, so it is read as an Array and the chosen
            // entry's button field is taken from it.
            Field<Button>(Field<Array>(group, "modeButtons").GetValue(mode), "button").onClick.Invoke();
            Sign(ui);

            // Subscribed after signing but before the door is answered, so the first patient's
            // visit start is the first one recorded.
            var visits = new List<VisitorProcess>();
            Game.GetModule<EventGameModule>().ProcessGenerationEventBus.OnProcessStart += visits.Add;
            // The budget is 20 seconds of frames; answering the door keeps the knock from holding
            // the day back.
            Assert.True(AnswerTheDoorUntil(() => Day != null && Day.CurrentState is IWorkingState, 60 * 20));
            return (ui, visits);
        }

        // the run asks for the doctor's signature when gameplay begins
        private static void Sign(UIModule ui)
        {
            // Stays null until the gameplay state shows the signature widget and GetWidget fills
            // it.
            DefineSignatureWidget sign = null;
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState && ui.GetWidget("EndlessDefineSignature", out sign), 60 * 10));
            // With no name typed yet, the start button must not be pressable.
            Assert.False(Field<Button>(sign, "startButton").interactable);
            // The padded name is stored trimmed, which the first test checks as "Ann" in the
            // player save module.
            Field<TMP_InputField>(sign, "signInputField").text = "  Ann ";
            Field<Button>(sign, "startButton").onClick.Invoke();
        }

        [Fact]
        public void EachEndlessModeButtonStartsItsSignedRunWhoseOpenedDoorCallsTheFirstPatient()
        {
            // Each row holds the game mode type, its game module type, its HUD widget name and its
            // working state type; the row index is the mode button index.
            var modes = new[]
            {
                (typeof(TimeRushGameMode), typeof(TimeRushModule), "TimeRushUI", typeof(TimeRushWorkState)),
                (typeof(InfinityGameMode), typeof(InfinityModule), "InfinityUI", typeof(InfinityWorkState)),
                (typeof(DoNoHarmGameMode), typeof(DoNoHarmModule), "DoNoHarmModeUI", typeof(DoNoHarmWorkState)),
                (typeof(NightmareGameMode), typeof(NightmareModule), "NightmareModeUI", typeof(NightmareWorkState)),
            };
            for (var i = 0; i < modes.Length; i++)
            {
                var (gameMode, module, hud, work) = modes[i];
                (UIModule ui, List<VisitorProcess> visits) run = default;
                // Errors takes an action, so the run result is assigned from inside the lambda.
                var errors = Errors(() => run = StartRun(i));
                Assert.DoesNotContain("Exception", errors);
                Assert.DoesNotContain("Achievement not found", errors);   // Time Rush's achievements are known to Steam

                // The saves map module's current game mode must match the pressed button.
                Assert.IsType(gameMode, GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode);
                Assert.Contains(Game.modules, m => m.GetType() == module);
                Assert.True(run.ui.HasWidget(hud));
                Assert.False(run.ui.HasWidget("EndlessDefineSignature"));
                Assert.Equal("Ann", SaveUtils.SaveData.GetModule<PlayerSaveModule>().doctorName);
                Assert.IsType(work, Day.CurrentState);
                // Only the first patient's visit has started by the time the working state is
                // reached.
                Assert.IsType<PatientVisitProcess>(Assert.Single(run.visits));
            }
        }

        [Fact]
        public void TimeRushTreatmentsAddTimeAnUntreatedPatientCutsItAndAtZeroTheGameOverMenuButtonReturnsToTheMainMenu()
        {
            var (ui, _) = StartRun(0);
            var countdown = Game.GetModule<CountdownModule>();
            Assert.True(ui.GetWidget("TimeRushUI", out CountdownWidget hud));
            // Half a second off sixty leaves 59.5; the timer shows "00:59", so the fraction is
            // dropped rather than rounded up.
            EngineHost.RunFrames(30);
            Assert.InRange(countdown.Time, 59.45f, 59.55f);
            Assert.Equal("00:59", Field<TextMeshProUGUI>(hud, "timerText").text);
            var added = new List<float>();
            // Only the added time is recorded; the handler's second argument is ignored.
            countdown.OnCountdownTimeAdded += (time, _) => added.Add(time);

            // the first patient gets his illness's dose: the good-dose rule adds five seconds, his healed leave twenty
            AtTheDesk();
            HealAndSign();
            // Both additions come in order, five for the good dose and then twenty when the healed
            // patient leaves.
            Assert.True(EngineHost.RunUntil(() => added.Count == 2, 60 * 20));
            Assert.Equal(new[] { 5f, 20f }, added);
            // the next one is signed off untreated: the mode's after-visit event takes half a minute off the clock
            AtTheDesk();
            SignTheCard();
            var bonus = Field<TextMeshProUGUI>(hud, "timeBonusText");
            // The penalty is the third call of the added-time event, and the bonus text shows it
            // as "-00:30".
            Assert.True(EngineHost.RunUntil(() => added.Count == 3, 60 * 20));
            Assert.Equal("-00:30", bonus.text);
            var left = countdown.Time;

            // under two seconds the clock rings
            var audio = AudioManager.instance;
            Assert.True(audio.TransitionManager.TryGetSound(audio.references.timeRushClockRing, out var ring));
            // The frame budget is the remaining seconds times 60, enough to fall under two
            // seconds; one more step lets the ring start playing.
            Assert.True(EngineHost.RunUntil(() => countdown.Time < 2f, (int)(left * 60)));
            EngineHost.Step();
            ring.audioInstance.getPlaybackState(out var state);
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, state);

            GameOverWidget over = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("EndlessGameOver", out over), 60 * 3));
            Assert.IsType<EndlessGameOverState>(Day.CurrentState);
            // The clock stops at zero rather than going below it.
            Assert.Equal(0f, countdown.Time);

            Assert.DoesNotContain("Exception", Errors(() =>
            {
                Field<Button>(over, "menuButton").onClick.Invoke();
                Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is MainMenuState && ui.HasWidget("MainMenuUI"), 60 * 10));
                EngineHost.RunFrames(5);
            }));
            // Leaving to the main menu empties the game modules and removes both the game over and
            // the Time Rush widgets.
            Assert.Empty(Game.modules);
            Assert.False(ui.HasWidget("EndlessGameOver") || ui.HasWidget("TimeRushUI"));
        }

        [Fact]
        public void InfinityPointsStartFromTheParameterAndAnUntreatedPatientTakesTheLastOnesEndingTheRun()
        {
            var (ui, _) = StartRun(1);
            var infinity = Game.GetModule<InfinityModule>();
            Assert.True(ui.GetWidget("InfinityUI", out InfinityWidget hud));
            // A new run starts from the mode parameter's 10 points, and the HUD shows them as
            // "10".
            Assert.Equal(10f, infinity.CurrentPoints);
            Assert.Equal("10", Field<TextMeshProUGUI>(hud, "pointsText").text);

            // the first patient is signed off untreated: the mode's after-visit event takes ten points, the last ones
            AtTheDesk();
            SignTheCard();
            Assert.True(EngineHost.RunUntil(() => Day.CurrentState is EndlessGameOverState, 60 * 20));
            // Ten points taken from ten leaves 0, which ends the run; the bonus text shows the
            // loss as "-10".
            Assert.Equal(0f, infinity.CurrentPoints);
            Assert.Equal("0", Field<TextMeshProUGUI>(hud, "pointsText").text);
            Assert.Equal("-10", Field<TextMeshProUGUI>(hud, "bonusText").text);
            GameOverWidget over = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("EndlessGameOver", out over), 10));

            // replay starts a new run of the same mode, asking for the signature again, with fresh points
            var errors = Errors(() =>
            {
                Field<Button>(over, "replayButton").onClick.Invoke();
                // again != infinity proves that the replay built a new module instead of keeping
                // the ended one.
                Assert.True(EngineHost.RunUntil(() => !ui.HasWidget("EndlessGameOver") && ui.HasWidget("EndlessDefineSignature") &&
                                                      Game.TryGetModule(out InfinityModule again) && again != infinity, 60 * 10));
            });
            Assert.DoesNotContain("Exception", errors);
            Assert.IsType<GameplayState>(Machine.CurrentState);
            // The new run's points are back at 10 and the machine is still in gameplay, not the
            // menu.
            Assert.Equal(10f, Game.GetModule<InfinityModule>().CurrentPoints);
        }

        [Fact]
        public void DoNoHarmScoresAHealedPatientButAPatientSignedOffUntreatedEndsTheRunUncounted()
        {
            var (ui, visits) = StartRun(2);
            var endless = Game.GetModule<DoNoHarmModule>();
            var patient = ((PatientVisitProcess)visits[0]).Patient;
            // In Do No Harm the first patient carries a treatment override.
            Assert.NotNull(patient.TreatmentModel.treatmentOverride);
            Assert.True(ui.GetWidget("DoNoHarmModeUI", out Widget hud));
            var bus = Game.GetModule<EventGameModule>().VisitorEventBus;

            // a patient's score counts whole points only, at most three
            Fixture.Set(patient.TreatmentModel, "_treatmentScore", 2.7f);
            // The leave event is raised on the bus directly, without the desk: a score of 2.7
            // counts as 2 whole points and one patient.
            bus.InvokeVisitorLeave(patient);
            Assert.Equal((2, 1), (endless.Score, endless.TotalPatients));
            Assert.Equal("2", hud.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.name == "Score").text);
            Assert.Equal("1", hud.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.name == "Patients").text);
            Assert.IsType<DoNoHarmWorkState>(Day.CurrentState);

            // he is back at zero and signed off untreated: the run ends uncounted
            Fixture.Set(patient.TreatmentModel, "_treatmentScore", 0f);
            AtTheDesk();
            SignTheCard();
            Assert.True(EngineHost.RunUntil(() => Day.CurrentState is EndlessGameOverState, 60 * 20));
            // Score and patients stay at (2, 1): the ending visit is not counted.
            Assert.Equal((2, 1), (endless.Score, endless.TotalPatients));
            GameOverWidget over = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("EndlessGameOver", out over), 10));
            // The game over texts are formatted with the module's score and patient count, read
            // from each LocalizedText's format arguments.
            Assert.Equal(new object[] { 2 }, Field<object[]>(Field<MiteZa.Core.Localization.LocalizedText>(over, "scoreText"), "_formatting"));
            Assert.Equal(new object[] { 1 }, Field<object[]>(Field<MiteZa.Core.Localization.LocalizedText>(over, "patientsCountText"), "_formatting"));
        }

        [Fact]
        public void AVisitsEndSavesTheRunWhichContinueListsAndGoesOnWithItsCountdownAndScore()
        {
            var (ui, _) = StartRun(0);
            // the first patient gets his illness's dose and his card signed: he leaves healed, the visit's events run, the run is saved
            AtTheDesk();
            // The healed patient's visit end runs the events and saves the run, which the saves
            // map then reports.
            HealAndSign();
            var saves = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
            Assert.True(EngineHost.RunUntil(() => saves.HasAnySaves, 60 * 20));
            // Read before leaving, to compare with the countdown after Continue.
            var timeLeft = Game.GetModule<CountdownModule>().Time;

            // the pause menu's main menu button, then Continue and the run's slot
            var slot = Assert.Single(ContinueSlots(ui, PauseToMainMenu(ui), 1));
            Assert.DoesNotContain("Exception", Errors(() =>
            {
                Field<Button>(slot, "playButton").onClick.Invoke();
                Sign(ui);
                // A continued run asks for the signature again before the day reaches Time Rush's
                // working state.
                Assert.True(AnswerTheDoorUntil(() => Game.TryGetModule(out DayFlowGameModule day) && day.DayStateMachine?.CurrentState is TimeRushWorkState, 60 * 20));
            }));
            // The countdown resumes from the saved time, less at most 0.1 seconds that passed
            // while the day started again.
            Assert.InRange(Game.GetModule<CountdownModule>().Time, timeLeft - 0.1f, timeLeft);
            // The healed patient's score of 3 and the patient count of 1 come back with the run.
            Assert.Equal((3, 1), (Game.GetModule<TimeRushModule>().Score, Game.GetModule<TimeRushModule>().TotalPatients));
        }

        [Fact]
        public void NightmareIsLeftThroughThePauseMenu()
        {
            var (ui, _) = StartRun(3);
            Assert.DoesNotContain("Exception", Errors(() =>
            {
                PauseToMainMenu(ui);
            }));
            Assert.Empty(Game.modules);
            Assert.False(ui.HasWidget("Pause") || ui.HasWidget("NightmareModeUI"));
            // Leaving through the pause menu empties the modules and sets the time scale back to
            // 1.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void NightmareGoesOnToTheNextPatientAfterAKillAndEndsWhenTheKillerGrownInTheDarkComes()
        {
            var (ui, _) = StartRun(3);
            PatientModel killed = null;
            var errors = Errors(() =>
            {
                // the first patient is killed by a dose of the wrong humor's bottle; the body is carried out and the next one comes
                AtTheDesk();
                killed = Patient;
                var humors = Game.GetModule<TreatmentModule>().TreatmentParameters.medicineCategories;
                // Index (category id + 2) modulo the count never equals the illness's own when
                // there are three or more categories; for example, with four and id 3 it picks 1.
                Treat(humors[(killed.TreatmentModel.Illness.Category.Id + 2) % humors.Length], 5);
                // Waiting until no patient stands at the desk covers the body being carried out.
                Assert.True(EngineHost.RunUntil(() => Patient == null, 60 * 30));
                AtTheDesk();
                // the killer came after the visit; when the candle has burnt down it wakes in the dark and grows until it
                // takes the doctor: the run is over
                Assert.True(Game.GetModule<CreaturesModule>().TryGetCreature("Killer", out NightmareModeKillerCreature _));
                // The budget is 700 seconds of frames, for the candle to burn down and the
                // creature to grow and reach the doctor.
                Assert.True(EngineHost.RunUntil(() => ui.HasWidget("EndlessGameOver"), 60 * 700));
            });
            Assert.DoesNotContain("Exception", errors);
            Assert.True(killed.TreatmentModel.IsDead);
            // The next patient is a different character from the one killed.
            Assert.NotEqual(killed.CharacterInfo, Patient.CharacterInfo);
            Assert.IsType<EndlessGameOverState>(Day.CurrentState);
            Assert.True(ui.HasWidget("KillerEndingWidget"));
        }

        /// <summary>
        /// A subroutine that logs its own name and then yields once, so each event it stands for
        /// takes a frame.
        /// </summary>
        private class LoggedEvent : SubroutineBase
        {
            public List<string> log;
            public override IEnumerator BeginSubroutine(SubroutineContext context = null)
            {
                log.Add(name);
                yield return null;
            }
        }

        /// <summary>
        /// Builds the event data by reflection; with no removal conditions given, the list is empty
        /// and the event is never removed.
        /// </summary>
        private static EndlessEventData Event(string title, List<string> log, ICondition[] conditions, ICondition[] removal = null)
        {
            var run = ScriptableObject.CreateInstance<LoggedEvent>();
            run.name = title;
            run.log = log;
            return With(new EndlessEventData(), ("title", title), ("conditions", List(conditions)), ("removalConditions", List(removal ?? new ICondition[0])),
                ("subroutines", new List<SubroutineBase> { run }));
        }

        [Fact]
        public void AfterEachVisitTheEventsWhoseConditionsHoldRunInOrderAndAnEventRemovedByItsCountRunsNoMore()
        {
            var (_, visits) = StartRun(3);
            var log = new List<string>();
            var database = ScriptableObject.CreateInstance<EndlessEventsDatabase>();
            database.morningEvents = new SubroutineBase[0];
            database.treatmentEvents = new EndlessEventData[0];
            // Only two should run after the first visit: no patients have been counted and "once"
            // has no conditions; the run is under a minute and no healed score lies in 1 to 3.
            database.events = new[]
            {
                Event("no patients yet", log, new ICondition[] { With(new PatientsCountCondition(), ("minPatientsCount", 0), ("maxPatientCount", 0)) }),
                Event("once", log, new ICondition[0], new ICondition[] { With(new EventUseCountCondition(), ("count", 1)) }),
                Event("after a minute", log, new ICondition[] { With(new RunTimeCondition(), ("fromSeconds", 60f)) }),
                Event("healed patient", log, new ICondition[] { With(new LatestPatientScoreCondition(), ("minScore", 1f), ("maxScore", 3f)) }),
            };
            var events = Game.GetModule<EndlessEventsModule>();
            events.Setup(database);
            var bus = Game.GetModule<EventGameModule>().ProcessGenerationEventBus;
            var work = (IWorkingState)Day.CurrentState;

            // Processing is locked while the events run and unlocked within 10 frames once their
            // subroutines have finished.
            bus.InvokeProcessEnd(visits[0]);
            Assert.True(work.IsProcessingLocked);
            Assert.True(EngineHost.RunUntil(() => !work.IsProcessingLocked, 10));
            Assert.Equal(new[] { "no patients yet", "once" }, log);
            // The last visitor process is cleared after the events have run.
            Assert.Null(events.lastVisitorProcess);

            // The second visit end runs only "no patients yet" again, because "once" has reached
            // its use count of 1 and is removed.
            bus.InvokeProcessEnd(visits[0]);
            Assert.True(EngineHost.RunUntil(() => !work.IsProcessingLocked, 10));
            Assert.Equal(new[] { "no patients yet", "once", "no patients yet" }, log);
            // The use counts in the endless save module match the runs in the log: 1 for "once"
            // and 2 for "no patients yet".
            Assert.Equal(1, SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>().GetEventSaveData("once").eventCount);
            Assert.Equal(2, SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>().GetEventSaveData("no patients yet").eventCount);
        }
    }
}
