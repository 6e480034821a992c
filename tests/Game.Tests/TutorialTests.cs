/*
 * Drives the tutorial features frame by frame through EngineHost: key-guided camera steps, the
 * dialogue-skip hint, a treated patient's reminder to sign, the codex bookmark step and subtitle
 * steps. Run resets the fixture and the input system, starts the global modules and adds the event
 * module plus any requested game modules; each test then calls Game.Start and builds its scene
 * objects and a ProgrammableEvent whose visitor process the VisitorModule plays. Events are fired
 * straight on the event buses, and time passes through RunFrames or RunUntil, with counts written
 * as multiples of 60 for seconds. Results are read back from the UI widgets' active key hints and
 * subtitle context, and Dispose resets the input system after every test.
 */
using System.Collections.Generic;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.NewDialogueSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using TrustYourDoctor.Runtime.Dialogue;
using TrustYourDoctor.Runtime.Dialogues;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.ScriptableScheduleEvents;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class TutorialTests : System.IDisposable
    {
        public void Dispose() => InputSystem.Reset();

        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        /// <summary>
        /// The UI module is looked up among the global modules, not the run's game modules.
        /// </summary>
        private static UIModule UI => GameModulesHandler.GlobalModules.GetModule<UIModule>();

        // the bootstrap's globals and audio manager, then a run's event module and the given game modules
        private static EventGameModule Run(params System.Type[] modules)
        {
            Reset();
            InputSystem.Reset();
            StartGlobals();
            var events = Game.AddModule<EventGameModule>();
            foreach (var module in modules) Game.AddModule(module);
            return events;
        }

        // the classic mode's treatment and the doctor's item shelf, where a patient's treatment takes its capacity from
        private static void Treatment()
        {
            // Adds the characters save module, builds the classic treatment, and gives the
            // doctor's inventory an empty list of item points.
            SaveUtils.SaveData.AddModule<TrustYourDoctor.Runtime.SaveModules.CharactersSaveModule>(false);
            Scenes.ClassicTreatment();
            var items = new GameObject("GameInventories").AddComponent<TrustYourDoctor.Core.GameItems.GameItemsContainer>();
            Set(items, "gameItemPoints", new TrustYourDoctor.Core.GameItems.GameItemPoint[0]);
            items.gameObject.AddComponent<TrustYourDoctor.Core.GameItems.GameInventories>().doctorItems = items;
        }

        // a focus point of the office scene, with its collider and its camera point
        private static CameraFocusPoint Point(string name, FixedCamera.FocusPointsType type, Vector3 at)
        {
            // The object stays inactive while its camera point, type, key and collider are set,
            // and is activated only at the end. Its key equals its name, which the tests read back
            // through CurrentFocusPoint.key.
            var go = new GameObject(name);
            go.SetActive(false);
            var focus = go.AddComponent<CameraFocusPoint>();
            focus.point = new GameObject(name + " view").transform;
            focus.point.position = at;
            (focus.cameraFocusType, focus.key) = (type, name);
            Set(focus, "pointCollider", go.AddComponent<MeshCollider>());
            go.SetActive(true);
            return focus;
        }

        private static void Tap(Key key)
        {
            // Press and release happen in one call, so tests run frames after a tap before
            // checking what it did.
            Keyboard.current.Press(key);
            Keyboard.current.Release(key);
        }

        /// <summary>
        /// The step hides any keyboard hint on start and shows the one for key. It then waits for
        /// the camera to look at lookAt and hides the hint when it ends.
        /// </summary>
        private static ProgrammableStep KeyStep(KeyCode key, FixedCamera.FocusPointsType lookAt) => new ProgrammableStep
        {
            title = "Press " + key,
            stepStartActions = List<ProgrammableEventAction>(new HideKeyboard(), With(new ShowKeyboard(), ("keyCode", key))),
            stepSequence = With(new LookAtFocusPoint(), ("focusPointsType", lookAt)),
            stepEndActions = List<ProgrammableEventAction>(new HideKeyboard()),
        };

        private static string ShownKeys()
        {
            // Gives none when the widget is absent. Otherwise it gives the codes of the active key
            // hints in list order, so an empty string means the widget is there but shows no key.
            if (!UI.GetWidget("TutorialKeyboards", out TutorialKeyboardWidget widget)) return "none";
            var shown = new List<string>();
            foreach (var info in Field<List<KeyInfo>>(widget, "keyInfos"))
                if (info.keyObject.activeSelf) shown.Add(info.keyCode.ToString());
            return string.Join(" ", shown);
        }

        [Fact]
        public void OnboardingStepShowsItsKeyLetsOnlyThatKeyTurnTheCameraAndGoesOnOnceTheViewIsReached()
        {
            var camera = (CameraModule)null;
            var ended = false;
            // Errors runs the setup and returns the text of any errors logged during it, which
            // must be empty.
            Assert.Equal("", Errors(() =>
            {
                Run(typeof(TrustYourDoctor.Core.TimeModule.ClassicModeGameTimeModule), typeof(CameraModule), typeof(VisitorModule));
                Game.Start();
                camera = Game.GetModule<CameraModule>();
                var (desk, shelf, book) = (Point("Desk", FixedCamera.FocusPointsType.Default, Vector3.zero),
                    Point("Shelf", FixedCamera.FocusPointsType.Medicines, new Vector3(-10, 0, 0)), Point("Book", FixedCamera.FocusPointsType.Book, new Vector3(10, 0, 0)));
                (desk.leftFocusPoint, desk.rightFocusPoint, shelf.rightFocusPoint, book.leftFocusPoint) = (shelf, book, desk, desk);
                camera.FocusCamera(FixedCamera.FocusPointsType.Default);
                // Forty frames let the camera settle on the desk before the tutorial starts.
                EngineHost.RunFrames(40);
                GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfileToDefault();   // as the tutorial morning does

                // turn to the shelf with A, then back to the desk with D
                var tutorial = ScriptableObject.CreateInstance<ProgrammableEvent>();
                tutorial.programmableSteps = new List<ProgrammableStep> { KeyStep(KeyCode.A, FixedCamera.FocusPointsType.Medicines), KeyStep(KeyCode.D, FixedCamera.FocusPointsType.Default) };
                var process = tutorial.VisitorProcess;
                process.OnEnd += () => ended = true;
                Game.GetModule<VisitorModule>().StartProcess(process);
                EngineHost.RunFrames(5);
            }));
            Assert.Equal("A", ShownKeys());

            // the other keys are locked: D does not turn the camera to the book
            Tap(Key.D);
            EngineHost.RunFrames(40);
            Assert.Equal("Desk", camera.CurrentFocusPoint.key);
            Tap(Key.A);
            // A turns the camera to the shelf, which ends the first step, and the second step then
            // shows D. RunUntil gives up after 120 frames.
            Assert.True(EngineHost.RunUntil(() => ShownKeys() == "D", 60 * 2));
            Assert.Equal("Shelf", camera.CurrentFocusPoint.key);
            Assert.False(ended);

            // now A is locked and D goes on
            Tap(Key.A);
            EngineHost.RunFrames(40);
            Assert.Equal("Shelf", camera.CurrentFocusPoint.key);
            Tap(Key.D);
            Assert.True(EngineHost.RunUntil(() => ended, 60 * 2));
            EngineHost.RunFrames(5);
            // After the last step the camera is back at the desk and no key hint shows.
            Assert.Equal(("Desk", "none"), (camera.CurrentFocusPoint.key, ShownKeys()));
            // the hint's end locks every direction again
            Tap(Key.D);
            EngineHost.RunFrames(40);
            Assert.Equal("Desk", camera.CurrentFocusPoint.key);
        }

        // ---- the dialogue-skip hint ----

        private static PatientModel Patient()
        {
            // A bare patient with one dialogue symptom, linked both ways to its treatment model.
            var patient = new PatientModel(ScriptableObject.CreateInstance<CharacterInfoObject>());
            var illness = new Illness(ScriptableObject.CreateInstance<IllnessCategory>(), 4);
            illness.symptoms.Add(ScriptableObject.CreateInstance<TrustYourDoctor.Runtime.Symptoms.DialogueSymptom>());
            patient.TreatmentModel = new TreatmentModel(illness, patient);
            return patient;
        }

        // the patient comes in (the visitor module holds his visit inside) and the buses tell of it
        private static void ComeIn(EventGameModule events, PatientModel patient)
        {
            // InsideProcess is set through its backing field so the visitor module holds this
            // patient's visit, and the arrival is then announced on the visitor bus.
            Set(Game.GetModule<VisitorModule>(), "<InsideProcess>k__BackingField", new PatientVisitProcess(patient, Difficulty.Easy));
            events.VisitorEventBus.InvokeVisitorArrived(patient);
        }

        private static string Subtitle() =>
            UI.GetWidget("TutorialSubtitles", out TutorialTextWidget widget) ? widget.CurrentContext?.key : "none";

        // the patient says his lines one by one; what the subtitles show after each
        private static string Says(PatientModel patient, int lines)
        {
            var seen = new List<string>();
            for (var i = 0; i < lines; i++)
            {
                // Two frames after each line let the hint logic react before the subtitle is read.
                patient.DialogueModel.AddEntry(new DialogueEntry(), null, null);
                EngineHost.RunFrames(2);
                seen.Add(Subtitle());
            }
            return string.Join(", ", seen);
        }

        [Fact]
        public void DialogueSkipHintShowsOnEveryThirdLineForTenSecondsUpToItsLimitPerPatient()
        {
            var events = Run(typeof(GlobalGameVariablesModule), typeof(VisitorModule));
            SaveUtils.SaveData.AddModule<GlobalVariablesSaveModule>(false);
            var schedule = ScriptableObject.CreateInstance<DialogueSkipNotifSchedule>();
            Game.AddModule<ScriptableSchedulesModule>().Setup(new Schedule[] { schedule });   // as the classic mode sets it up
            Game.Start();
            Treatment();
            // The schedule is expected to cover day 1 of a fresh run.
            Assert.Equal(1, Game.GetModule<GlobalGameVariablesModule>().GetCurrentDay());

            var patient = Patient();
            ComeIn(events, patient);
            // Only the third line brings the hint.
            Assert.Equal("none, none, HowToPlay/SkipNotif", Says(patient, 3));
            // Nine seconds later the hint still shows; one more second and it is gone.
            EngineHost.RunFrames(60 * 9);
            Assert.Equal("HowToPlay/SkipNotif", Subtitle());
            EngineHost.RunFrames(60);
            Assert.Equal("none", Subtitle());
            // the second (last) reminder for him; a skip cuts it at once
            Assert.Equal("none, none, HowToPlay/SkipNotif", Says(patient, 3));
            // A skip hides the hint at once, and after this second reminder the same patient gets
            // none.
            events.DialogueEventBus.Invoke_OnDialogueSkip(null);
            Assert.Equal("none", Subtitle());
            Assert.Equal("none, none, none", Says(patient, 3));
            events.VisitorEventBus.InvokeVisitorLeave(patient);

            // the next patient gets his own reminders, but another tutorial text is not replaced
            var next = Patient();
            ComeIn(events, next);
            // While another tutorial text is showing, the hint leaves it in place. Once that text
            // is hidden, his sixth line, the next multiple of three, brings the hint.
            UI.ShowWidgetAtOnce("TutorialSubtitles", new MiteZa.Core.Localization.LocalizedField { key = "HowToPlay/ClickTheDoor" });
            Assert.Equal("HowToPlay/ClickTheDoor, HowToPlay/ClickTheDoor, HowToPlay/ClickTheDoor", Says(next, 3));
            UI.HideWidgetAtOnce("TutorialSubtitles");
            Assert.Equal("none, none, HowToPlay/SkipNotif", Says(next, 3));
            // leaving takes the hint away; three skips by one patient stop the hints for him
            events.VisitorEventBus.InvokeVisitorLeave(next);
            Assert.Equal("none", Subtitle());
            var skipper = Patient();
            ComeIn(events, skipper);
            // Three skips stop this patient's hints, even before he has said any line.
            for (var i = 0; i < 3; i++) events.DialogueEventBus.Invoke_OnDialogueSkip(null);
            Assert.Equal("none, none, none", Says(skipper, 3));
            events.VisitorEventBus.InvokeVisitorLeave(skipper);

            // a new day ends the runner, and after the schedule's last day none comes
            events.DayFlowEventsBus.InvokeDayIncreased(2);
            var late = Patient();
            ComeIn(events, late);
            Assert.Equal("none, none, none", Says(late, 3));
        }

        // ---- the treatment reminder ----

        [Fact]
        public void PatientRemindsToSignAfterTwentyFiveQuietSecondsOnceTreatmentBeganUntilTheSigning()
        {
            var events = Run(typeof(VisitorModule));
            Game.Start();
            Treatment();
            DialogueEntryCollection Lines(string key)
            {
                var collection = ScriptableObject.CreateInstance<DialogueEntryCollection>();
                collection.entryContainer = new DialogueEntryContainer { dialoguePhrases = new[] { With(new DialogueEntry(), ("messageLocalized", new MiteZa.Core.Localization.LocalizedField { key = key })) } };
                return collection;
            }
            var database = ScriptableObject.CreateInstance<TreatmentReminderDatabase>();
            (database.regularReminder, database.fullHealedReminder) = (Lines("Sign please"), Lines("I feel well, sign"));

            // the patient's view is made while he still walks in from outside
            var patient = Patient();
            Set(Game.GetModule<VisitorModule>(), "<OutsideProcess>k__BackingField", new PatientVisitProcess(patient, Difficulty.Easy));
            // The presenter is made while the patient is only the outside process, and the test
            // expects it to follow him once treatment starts.
            Scenes.Make<TreatmentReminderPresenter>("Patient view", ("treatmentReminder", With(new StaticReminder(), ("database", database))));
            var said = new List<string>();
            // Records the key of every line added through OnDialogueAdded. A silent line shows up
            // neither here nor as a delay: 20 s plus 6 s after the injection passes the 25 s mark.
            patient.DialogueModel.OnDialogueAdded += c =>
            {
                if (Field<MiteZa.Core.Localization.LocalizedField>(c.dialogueContext.dialogueEntry, "messageLocalized") is { } line) said.Add(line.key);
            };

            // nothing before the treatment begins
            EngineHost.RunFrames(60 * 30);
            Assert.Empty(said);
            // The start of an injection begins the treatment and the quiet count.
            events.InteractableEventBus.InvokeOnStartToInject();
            EngineHost.RunFrames(60 * 20);
            patient.DialogueModel.AddEntrySilent(new DialogueEntry());
            Assert.Empty(said);
            EngineHost.RunFrames(60 * 6);
            Assert.Equal(new[] { "Sign please" }, said);
            // his own line puts the next one off, and so does a splash medicine
            said.Clear();
            // The sequence is 20 s, his own line, 20 s, a splash medicine, then 20 s, so no quiet
            // span reaches 25 s and nothing is said.
            EngineHost.RunFrames(60 * 20);
            patient.DialogueModel.AddEntry(new DialogueEntry(), null, null);
            EngineHost.RunFrames(60 * 20);
            events.InteractableEventBus.InvokeOnStartSplashMedUse(null);
            EngineHost.RunFrames(60 * 20);
            Assert.Empty(said);
            // a healed patient asks in his other words; a badly treated one does not ask
            patient.TreatmentModel.Editor_AddScore(3);
            EngineHost.RunFrames(60 * 6);
            Assert.Equal(new[] { "I feel well, sign" }, said);
            // With a net score change of -3, he stays quiet through 26 s.
            patient.TreatmentModel.Editor_AddScore(-6);
            EngineHost.RunFrames(60 * 26);
            Assert.Single(said);
            // Back at a net change of 0, he uses the regular line again.
            patient.TreatmentModel.Editor_AddScore(3);
            EngineHost.RunFrames(60 * 26);
            Assert.Equal("Sign please", said[^1]);

            // once the signing begins he says no more
            events.InteractableEventBus.InvokeSignStarted();
            // After the signing starts, a full minute brings no further line.
            EngineHost.RunFrames(60 * 60);
            Assert.Equal(2, said.Count);
        }

        // ---- the codex in the tutorial ----

        [Fact]
        public void CodexTutorialStepMarksItsPageAndGoesOnOnlyOnceTheBookIsOpenOnItAndAnUnknownPageIsPassed()
        {
            Run(typeof(TrustYourDoctor.Core.TimeModule.ClassicModeGameTimeModule), typeof(CameraModule), typeof(VisitorModule), typeof(TrustYourDoctor.Core.Illnesses.IllnessCodexGameModule));
            SaveUtils.SaveData.AddModule<CodexSaveModule>(false);
            Game.Start();
            var (camera, codex) = (Game.GetModule<CameraModule>(), Game.GetModule<TrustYourDoctor.Core.Illnesses.IllnessCodexGameModule>());
            var (desk, book) = (Point("Desk", FixedCamera.FocusPointsType.Default, Vector3.zero), Point("Book", FixedCamera.FocusPointsType.Book, new Vector3(0, 0, 10)));
            (desk.rightFocusPoint, book.leftFocusPoint) = (book, desk);
            camera.FocusCamera(FixedCamera.FocusPointsType.Default);
            EngineHost.RunFrames(40);
            // The bookmark's object starts inactive. The WorldIndicator keyed AllergiesPage is
            // what SetCodexIndicator switches on.
            var mark = new GameObject("Allergies mark");
            mark.SetActive(false);
            Scenes.Make<WorldIndicator>("Allergies bookmark", ("indicatorKey", "AllergiesPage"), ("indicatorObject", mark));
            EngineHost.RunFrames(1);

            // the step marks the allergies page and waits for it; the next step's page is not in the book
            var tutorial = ScriptableObject.CreateInstance<ProgrammableEvent>();
            tutorial.programmableSteps = new List<ProgrammableStep>
            {
                new ProgrammableStep
                {
                    stepStartActions = List<ProgrammableEventAction>(With(new SetCodexIndicator(), ("indicators", new[] { "AllergiesPage" }))),
                    stepSequence = With(new WaitForOpenedCodexPage(), ("pageKey", "AllergiesPage")),
                    stepEndActions = List<ProgrammableEventAction>(With(new SetCodexIndicator(), ("indicators", new string[0]))),
                },
                new ProgrammableStep { stepSequence = With(new WaitForOpenedCodexPage(), ("pageKey", "NoSuchPage")) },
            };
            var ended = false;
            var process = tutorial.VisitorProcess;
            process.OnEnd += () => ended = true;
            Game.GetModule<VisitorModule>().StartProcess(process);
            EngineHost.RunFrames(5);
            // Five frames in, the first step's start action has shown the allergies mark.
            Assert.True(mark.activeSelf);

            // the page turned to while looking at the desk, then the book looked at on the spread before it
            var page = codex.PageOf("Codex/Pages/AllergiesPage");
            // activePages holds the two page numbers of the open spread in x and y.
            bool OnPage() => codex.IllnessCodexModel.activePages.x == page || codex.IllnessCodexModel.activePages.y == page;
            while (!OnPage()) codex.FlipToRight();
            EngineHost.RunFrames(10);
            // One flip left leaves that spread before the camera turns to the book, so looking at
            // the book alone does not end the step.
            codex.FlipToLeft();
            camera.FocusCamera("Book");
            EngineHost.RunFrames(40);
            Assert.Equal((false, true), (ended, mark.activeSelf));

            // Flipping right while at the book opens the allergies spread, which must end the
            // first step and hide the mark. The second step logs its missing page, and the event
            // ends within 10 frames.
            var errors = Errors(() =>
            {
                codex.FlipToRight();
                Assert.True(EngineHost.RunUntil(() => ended, 10));
            });
            Assert.Contains("Page with key NoSuchPage not found!", errors);
            Assert.False(mark.activeSelf);
        }

        // ---- a subtitle step ----

        private static ProgrammableStep SubtitleStep(string key, float seconds) => new ProgrammableStep
        {
            stepSequence = With(new WaitForSubtitle(), ("subtitleText", new MiteZa.Core.Localization.LocalizedField { key = key }), ("skippableWaitTime", seconds)),
        };

        [Fact]
        public void SubtitleStepGoesOnAtItsSkipButtonOrTheGamepadsAltButtonOrWhenItsTimeIsUp()
        {
            Run(typeof(VisitorModule));
            Game.Start();
            var tutorial = ScriptableObject.CreateInstance<ProgrammableEvent>();
            // Two 30-second steps and one 3-second step: the first two are cut short, and the last
            // ends by its timer.
            tutorial.programmableSteps = new List<ProgrammableStep> { SubtitleStep("One", 30), SubtitleStep("Two", 30), SubtitleStep("Three", 3) };
            var ended = false;
            var process = tutorial.VisitorProcess;
            process.OnEnd += () => ended = true;
            Game.GetModule<VisitorModule>().StartProcess(process);
            EngineHost.RunFrames(60);
            Assert.Equal("One", Subtitle());

            UI.GetWidget("TutorialSubtitles", out TutorialTextWidget widget);
            // Invoking the private skip button's onClick moves on to the second subtitle within
            // two frames.
            Field<UnityEngine.UI.Button>(widget, "skipButton").onClick.Invoke();
            EngineHost.RunFrames(2);
            Assert.Equal("Two", Subtitle());
            // The gamepad's alt action ends the second step the same way.
            Game.GetModule<EventGameModule>().InputsEventBus.InvokeGamepadAltAction();
            EngineHost.RunFrames(2);
            Assert.Equal("Three", Subtitle());
            // Ten frames short of 3 s, the third subtitle still shows. RunUntil then allows 20
            // more frames for its timer to end the event and clear the subtitle.
            EngineHost.RunFrames(60 * 3 - 10);
            Assert.Equal(("Three", false), (Subtitle(), ended));
            Assert.True(EngineHost.RunUntil(() => ended, 20));
            Assert.Equal("none", Subtitle());
        }
    }
}
