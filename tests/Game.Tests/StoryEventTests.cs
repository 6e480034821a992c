/*
 * Runs programmable story events through the real work day. Office resets the game and adds the
 * variables and day modules. WorkDay then builds a one-day calendar of the given events, starts
 * the global modules inside a forced gameplay state and enters WorkTimeState, after which the
 * tests step frames until the day concludes or the patient has left. Office must run before
 * WorkDay, because WorkDay adds to the same static container and expects the day modules already
 * there. The first test covers branch selection, a preset income and ending the day from an event;
 * the second covers a patient's knock, arrival, treatment slots and forced end.
 */
using System.Collections.Generic;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.Symptoms;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using Testing.GlobalTests.Sheriff;
using TrustYourDoctor.Core.Bankruptcy;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    // the story's own event actions, run from the day's calendar as the work day calls its events
    public class StoryEventTests
    {
        /// <summary>
        /// Being a property, each use reads GameModulesHandler.GameModules anew instead of holding
        /// a container captured before a reset.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // a fresh game with the office's day modules, as a game mode adds and starts them
        private static GlobalGameVariablesModule Office()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            SaveUtils.SaveData.AddModule(new EventSaveModule(), true);
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            Game.AddModule<DailyRecordsGameModule>().Start(); // before the event module: no reputation/sanity snapshots
            // Shared with StoryTests, so both files build the day modules in the same order.
            StoryTests.AddDayModules();
            return variables;
        }

        // the day's state machine as DayFlowGameModule makes it, inside a running gameplay state, entering the work day
        private static DayStateMachine WorkDay(params ProgrammableEvent[] events)
        {
            var calendar = ScriptableObject.CreateInstance<StoryCalendar>();
            calendar.AddDay();
            var day = calendar.GetDayNodes(1);
            // In StoryTests' calendars a length of 0.02 makes twelve hours last 1.2 s. 720 is far
            // longer than any frame limit here, so the first test's conclusion comes from
            // EndDayAction rather than from closing time.
            day.dayDuration = 720;
            foreach (var storyEvent in events)
            {
                var node = new EventFlowNode();
                node.SetNodeEvent(storyEvent);
                // Each node gets an empty CalendarEventResult with no result actions, unlike
                // StoryTests.Node, which adds flags.
                Fixture.Set(node.FlowRule, "nextResult", new CalendarEventResult());
                day.eventNodes.Add(node);
            }
            // The story module is set up before the global modules start.
            Game.AddModule<GameStoryModule>().Setup(calendar);
            GameModulesHandler.AddGlobalModules();
            GameModulesHandler.GlobalModules.Start();
            // The global state machine's private _currentState is set directly, so the day runs
            // inside a GameplayState without passing through the menus.
            Fixture.Set(GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine, "_currentState", new GameplayState(false));
            var machine = new GameObject("Day state machine").AddComponent<DayStateMachine>();
            // DayFlowGameModule receives the new machine through its private field instead of
            // building one.
            Fixture.Set(Game.AddModule<DayFlowGameModule>(), "_dayStateMachine", machine);
            // Entering WorkTimeState starts the calendar at once; StoryTests shows the first
            // event's flags already set when SetState returns.
            machine.SetState(new WorkTimeState());
            return machine;
        }

        private static ProgrammableEvent Event(string name, params ProgrammableStep[] steps)
        {
            var storyEvent = ScriptableObject.CreateInstance<ProgrammableEvent>();
            storyEvent.name = name;
            storyEvent.programmableSteps.AddRange(steps);
            return storyEvent;
        }

        /// <summary>
        /// Start actions go to stepStartActions and end actions to stepEndActions. The tests pass a
        /// null sequence for steps that consist only of actions.
        /// </summary>
        private static ProgrammableStep Step(ProgrammableEventSequence sequence, ProgrammableEventAction[] start, params ProgrammableEventAction[] end)
        {
            var step = new ProgrammableStep { stepSequence = sequence };
            foreach (var action in start) step.stepStartActions.Add(action);
            foreach (var action in end) step.stepEndActions.Add(action);
            return step;
        }

        /// <summary>
        /// Generic over the flag action, so one helper builds both AddFlagsPEAction and
        /// RemoveFlagsPEAction.
        /// </summary>
        private static T Flags<T>(params string[] flags) where T : FlagAction, new() => With(new T(), ("flags", flags));

        /// <summary>
        /// The start action adds the branch's own flag, which is how the test tells which branches
        /// ran.
        /// </summary>
        private static SequenceBranch Branch(ICondition[] conditions, string flag, params ProgrammableEventAction[] end)
        {
            // the day's first visitor comes without a knock: the branch's step passes at once
            var branch = With(new SequenceBranch { stepSequence = new ProgrammableKnockDoor() }, ("conditions", List(conditions)));
            branch.stepStartActions.Add(Flags<AddFlagsPEAction>(flag));
            foreach (var action in end) branch.stepEndActions.Add(action);
            return branch;
        }

        private static BranchedEventSequence Branches(BranchSelectionType type, params SequenceBranch[] branches) =>
            With(new BranchedEventSequence(), ("branchType", type), ("sequenceBranches", branches));

        private static ICondition Has(string flag) => new HasFlagCondition { requiredFlags = new[] { flag } };

        [Fact]
        public void EventBranchesOnFlagsPaysAPresetIncomeAndEndsTheWorkDayBeforeTheNextEvent()
        {
            // seed is the only flag set before the day starts.
            var variables = Office();
            variables.AddFlags("seed");
            var none = new ICondition[0];
            var income = With(new PresetIncomeEntry(), ("income", 7));
            // In the First step, missing fails and seed holds, so b is added and seed is removed
            // by that branch's end action; c also holds but never runs. In the Any step, x holds
            // with no conditions, y holds because b was just added, and z fails because seed is
            // gone, so each step sees the flags left by the one before. The Any step's end action
            // pays the income of 7, then EndDayAction closes the day.
            var storyEvent = Event("branches",
                // only the first branch that holds runs, with its end actions after it
                Step(Branches(BranchSelectionType.First,
                        Branch(new[] { Has("missing") }, "a"),
                        Branch(new[] { Has("seed") }, "b", Flags<RemoveFlagsPEAction>("seed")),
                        Branch(none, "c")),
                    new ProgrammableEventAction[0]),
                // every branch that holds runs
                Step(Branches(BranchSelectionType.Any,
                        Branch(none, "x"),
                        Branch(new[] { Has("b") }, "y"),
                        Branch(new[] { Has("seed") }, "z")),
                    new ProgrammableEventAction[0], With(new PresetMoneyEffector(), ("incomeEntry", income))),
                Step(null, new ProgrammableEventAction[] { new EndDayAction() }));
            // A second calendar event that would add the flag next if the day went on.
            var next = Event("next", Step(null, new ProgrammableEventAction[] { Flags<AddFlagsPEAction>("next") }));

            var machine = WorkDay(storyEvent, next);
            // Up to 300 frames for the day to reach its conclusion.
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState is DayConclusionState, 60 * 5));

            Assert.True(variables.HasFlags("b", "x", "y"));
            Assert.False(variables.HasFlags("a") || variables.HasFlags("c") || variables.HasFlags("z") || variables.HasFlags("seed"));
            // The coins equal the single income of 7.
            Assert.Equal(7, variables.GetCoins());
            // The daily records list exactly the one income entry the effector paid.
            Assert.Equal(new IUiIncomeEntry[] { income }, Game.GetModule<DailyRecordsGameModule>().DailyIncomeEffectors);
            // the day was ended by the event: the calendar's next event never came
            Assert.False(variables.HasFlags("next"));
        }
    
        [Fact]
        public void PatientEventKnocksComesInGetsItsSlotsAndLeavesWhenForcedToEndItsSteps()
        {
            var variables = Office();
            DoorAndPath();
            Shelves();
            var illness = new Illness(ScriptableObject.CreateInstance<IllnessCategory>(), 4);
            illness.symptoms.Add(ScriptableObject.CreateInstance<DialogueSymptom>());
            var patientEvent = Event("villager",
                Step(new ProgrammableKnockDoor(), new ProgrammableEventAction[0]), // the day's second visitor knocks
                Step(new ProgrammableVisitorArrive(), new ProgrammableEventAction[0], With(new SetTreatmentSlotsAction(), ("maxSlotsCount", 3)), new EnableTreatment()),
                // a forced end lets the running step finish: the patient still leaves
                Step(With(new ProgrammableVisitorLeave(), ("enablePatientGoodbyeDialogue", false)),
                    new ProgrammableEventAction[] { new ForceEndProcess(), Flags<AddFlagsPEAction>("leaving") }),
                Step(null, new ProgrammableEventAction[] { Flags<AddFlagsPEAction>("skipped") }));
            patientEvent.character = Resources.Load<CharacterInfoObject>("Character/Villager");
            patientEvent.isPatient = true;
            patientEvent.illnesses = new[] { illness };
            Fixture.Set(patientEvent, "fishmanVisitRule", FishmanVisit.Disallowed);

            var seen = new List<string>();
            PatientModel patient = null;
            var bus = Game.GetModule<EventGameModule>().VisitorEventBus;
            var medicines = Singleton<GameInventories>.Instance.medicines;
            medicines.SetCanUseMedicines(true); // as the last treatment left them
            bool usableOnArrival = true;
            // On arrival the visitor is recorded as a PatientModel, and the handler samples
            // whether medicines were usable at that moment.
            bus.VisitorArrived += v => { seen.Add("arrived"); patient = v as PatientModel; usableOnArrival = medicines.CanUseMedicines; };
            // A leave event with no visitor is recorded separately from a real leave.
            bus.VisitorLeft += v => seen.Add(v == null ? "left nobody" : "left");
            bus.OnDoorKnocked += () => seen.Add("knock");
            // the day's first event only steps in (no one to see) and is over
            var comeIn = With(new SetVisitorPlacingState(), ("from", ProcessPlaceState.Outside), ("to", ProcessPlaceState.Inside));
            Game.AddModule<TrustYourDoctor.Core.Lighting.LightingGameModule>();
            // The first event, with only its come-in action, runs before the patient event and
            // ends with nobody inside, which produces the left nobody entry.
            WorkDay(Event("first", Step(null, new ProgrammableEventAction[] { comeIn })), patientEvent);
            // The camera, audio manager, characters save module and treatment scene are added
            // after the day has entered WorkTimeState but before any frame runs.
            Game.AddModule<CameraModule>().Start(); // the office's camera, on its default point
            var focus = new GameObject("DefaultFocus").AddComponent<CameraFocusPoint>();
            focus.point = focus.transform;
            Object.Instantiate(Resources.Load<AudioManager>("Prefabs/Audio Manager"));
            SaveUtils.SaveData.AddModule(new CharactersSaveModule());
            Scenes.ClassicTreatment();
            // Nothing may be logged as an error while the door is answered until the patient
            // leaves, all within 1800 frames.
            Assert.Equal("", Errors(() => Assert.True(AnswerTheDoorUntil(() => seen.Contains("left"), 60 * 30))));

            // The expected order is the first event's empty leave, then the patient's knock,
            // arrival and leave.
            Assert.Equal(new[] { "left nobody", "knock", "arrived", "left" }, seen);
            // maxSlots comes from the 3 set by SetTreatmentSlotsAction.
            Assert.Equal(3, patient.TreatmentModel.treatmentStoryModel.maxSlots);
            // the patient's visit locked the medicines until its step let the treatment begin
            Assert.False(usableOnArrival);
            Assert.True(medicines.CanUseMedicines);
            Assert.True(variables.HasFlags("leaving"));
            Assert.False(variables.HasFlags("skipped"));
            // After the patient leaves, nobody is on the come path and no visit is inside.
            Assert.Null(CharacterComePath.Instance.CurrentCharacter);
            Assert.False(Game.GetModule<VisitorModule>().HasInsideProcess());
        }
    }
}
