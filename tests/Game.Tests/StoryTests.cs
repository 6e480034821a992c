/*
 * Drives the story and day flow through the real modules: calendar events and closing time, the
 * conclusion's bill and the night that turns into the next day with scheduled tags, a loaded
 * morning's mini events and knocks, dialogue and signature steps, bankruptcy, the conclusion's
 * pick of what happened, saving the variables, and a random-difficulty patient. The helpers build
 * state in a fixed order. Office resets and adds the variables and day modules, DayFlow starts the
 * global modules and wires a day state machine, GameStoryModule.Setup takes the calendar, and
 * SetState on the machine starts the day.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MiteZa.Core.Localization;
using MiteZa.Common.Profile;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using Testing.GlobalTests.Sheriff;
using TrustYourDoctor.Core.Bankruptcy;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.MiniEvents;
using TrustYourDoctor.Core.Newspaper;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.ScriptableScheduleEvents;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Character;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Runtime.TreatmentGame;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class StoryTests
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // ---- the game's modules and data, made the way a game mode and its assets hold them ----

        private static GlobalGameVariablesModule Variables()
        {
            // The save modules are added before GlobalGameVariablesModule starts; after
            // LoadFromSlot, the restarted module shows the saved values.
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            SaveUtils.SaveData.AddModule(new EventSaveModule(), true);
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            return variables;
        }

        /// <summary>
        /// Each event built here has a single step whose start actions are the given actions, and
        /// the event's conditions decide whether the calendar runs it.
        /// </summary>
        private static ProgrammableEvent Event(string name, ProgrammableEventAction[] actions, params ICondition[] conditions)
        {
            var storyEvent = ScriptableObject.CreateInstance<ProgrammableEvent>();
            storyEvent.name = name;
            foreach (var condition in conditions) storyEvent.conditions.Add(condition);
            var step = new ProgrammableStep();
            foreach (var action in actions) step.stepStartActions.Add(action);
            storyEvent.programmableSteps.Add(step);
            return storyEvent;
        }

        /// <summary>
        /// Builds an action and writes one named field through Fixture.Set.
        /// </summary>
        private static T Action<T>(string field, object value) where T : ProgrammableEventAction, new()
        {
            var action = new T();
            Fixture.Set(action, field, value);
            return action;
        }

        private static ProgrammableEventAction Flags(params string[] flags) => Action<AddFlagsPEAction>("flags", flags);

        private static ICondition Has(params string[] flags) => new HasFlagCondition { requiredFlags = flags };

        /// <summary>A calendar node for the event; the node's result actions add the given flags.</summary>
        private static EventFlowNode Node(ProgrammableEvent storyEvent, bool story, params string[] resultFlags)
        {
            // isStoryNode marks the events that still run after closing time, as the work-day test
            // checks.
            var node = new EventFlowNode { isStoryNode = story };
            node.SetNodeEvent(storyEvent);
            var result = new CalendarEventResult();
            // The result actions use AddFlagAction, not the step action AddFlagsPEAction.
            result.resultActions.Add(new AddFlagAction { flags = resultFlags });
            // The result goes into the flow rule's private nextResult. Its flags appear after the
            // event runs, as the first_done and story_done checks show.
            Fixture.Set(node.FlowRule, "nextResult", result);
            return node;
        }

        private static StoryCalendar Calendar(float dayDuration, params FlowNode[] nodes)
        {
            var calendar = ScriptableObject.CreateInstance<StoryCalendar>();
            // AddDay creates day 1, whose nodes the calendar then returns by that number.
            calendar.AddDay();
            var day = calendar.GetDayNodes(1);
            // Per the work-day test, a length of 0.02 passes twelve hours in 1.2 s. The 6f used
            // elsewhere is 300 times that, 360 s, far beyond the frame limits, so those days end
            // by other means than closing time.
            day.dayDuration = dayDuration;
            foreach (var node in nodes) day.eventNodes.Add(node);
            return calendar;
        }

        /// <summary>A fresh game with the office's day modules, as a game mode adds and starts them.</summary>
        private static GlobalGameVariablesModule Office()
        {
            Fixture.Reset();
            // This object is the coroutine runner that GameModuleManager.Instance returns in the
            // dialogue test.
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var variables = Variables();
            AddDayModules();
            return variables;
        }

        /// <summary>The office's day modules after the game variables, as a game mode adds and starts them.</summary>
        internal static void AddDayModules()
        {
            // Only some modules are started here. ClassicModeGameTimeModule, BankruptcyModule and
            // DayConclusionGameModule are added without Start, and the bankruptcy test starts
            // BankruptcyModule itself after ReputationModule.
            Game.AddModule<EventGameModule>().Start();
            Game.AddModule<ClassicModeGameTimeModule>();
            Game.AddModule<VisitorModule>().Start();
            Game.AddModule<BankruptcyModule>();
            // The conclusion takes the StuffHappened and Classic_Expenditures assets from
            // Resources; tests that need their own bill call Setup again.
            Game.AddModule<DayConclusionGameModule>().Setup(Resources.Load<DayConclusionStuffHappened>("StuffHappened"), Resources.Load<DoctorExpenditureData>("Classic_Expenditures"));
            Game.AddModule<SheriffModule>().Start();
        }

        /// <summary>The visitor waiting outside steps in.</summary>
        private static ProgrammableEventAction ComeIn()
        {
            // A new action is built on each call, so each event owns its own come-in.
            var comeIn = new SetVisitorPlacingState();
            Fixture.Set(comeIn, "from", ProcessPlaceState.Outside);
            Fixture.Set(comeIn, "to", ProcessPlaceState.Inside);
            return comeIn;
        }

        /// <summary>The day's state machine as DayFlowGameModule makes it, inside a running gameplay state.</summary>
        private static DayStateMachine DayFlow()
        {
            // Unlike StoryEventTests.WorkDay, this enters no day state and leaves the first state
            // to each test.
            GameModulesHandler.AddGlobalModules();
            GameModulesHandler.GlobalModules.Start();
            var states = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>();
            // The gameplay state is forced into the global state machine's private field.
            Fixture.Set(states.gameStateMachine, "_currentState", new GameplayState(false));
            var machine = new GameObject("Day state machine").AddComponent<DayStateMachine>();
            Fixture.Set(Game.AddModule<DayFlowGameModule>(), "_dayStateMachine", machine);
            return machine;
        }

        // ---- jobs ----

        [Fact]
        public void WorkDayRunsCalendarEventsByTheirConditionsThenOnlyStoryEventsAfterClosingTime()
        {
            var variables = Office();
            // The clock is read back as TimeGameModule.
            var clock = Game.GetModule<TimeGameModule>();
            // Each visitor steps in, then the event's own steps run.
            var comeIn = ComeIn();
            // Enqueues the path Events/NotShipped; the event queue is expected to be empty once
            // the day has concluded.
            var queueMissing = Action<EnqueueNextEventAction>("eventPath", "Events/NotShipped");
            var calendar = Calendar(0.02f, // twelve hours pass in 1.2 seconds
                Node(Event("first", new[] { comeIn, Flags("visited"), queueMissing }), false, "first_done"),
                Node(Event("banned", new[] { comeIn, Flags("banned") }, new HasNoFlagCondition { bannedFlags = new[] { "visited" } }), true),
                // one of its banned flags set is enough to keep it away
                Node(Event("banned_too", new[] { comeIn, Flags("banned_too") }, new HasNoFlagCondition { bannedFlags = new[] { "visited", "never_set" } }), true),
                Node(Event("story", new[] { comeIn, Flags("story") }, Has("first_done")), true, "story_done"),
                Node(Event("late", new[] { comeIn, Flags("late") }), false));
            // Node trace: first runs and sets visited plus its result flag first_done. banned and
            // banned_too are both barred by visited. story needs first_done and, being a story
            // node, still runs after closing. late is a regular node.
            Game.AddModule<GameStoryModule>().Setup(calendar);

            var machine = DayFlow();
            var reached = new List<string>();
            Game.GetModule<EventGameModule>().DayFlowEventsBus.OnDayStateChanged += s => reached.Add(s.GetType().Name);
            // Entering WorkTimeState runs the first event at once, so its flags and result flag
            // are set before any frame and the clock reads 8:00.
            machine.SetState(new WorkTimeState());
            Assert.True(variables.HasFlags("visited", "first_done"));
            Assert.Equal((8, 0), clock.ElapsedGameTime);

            // Up to 600 frames for the twelve hours and the story event to finish.
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState is DayConclusionState, 60 * 10));
            Assert.True(variables.HasFlags("story", "story_done"));
            Assert.False(variables.HasFlags("banned") || variables.HasFlags("banned_too"));
            Assert.False(variables.HasFlags("late")); // closing time came first: only story events were left to run
            Assert.Empty(SaveUtils.SaveData.GetModule<EventSaveModule>().eventPathsQueue);
            // Only these two states are reported after subscribing, so no other day state comes
            // between work and conclusion.
            Assert.Equal(new[] { "WorkTimeState", "DayConclusionState" }, reached);
            // 8:00 plus the day's twelve hours gives 20:00.
            Assert.Equal((20, 0), clock.ElapsedGameTime);
            // No visitor is left inside or waiting outside.
            Assert.False(Game.GetModule<VisitorModule>().HasInsideProcess() || Game.GetModule<VisitorModule>().HasOutsideProcess());
        }

        [Fact]
        public void ConclusionPaysThenWithNoNightEndingDueTheNightTurnsToTheNextDay()
        {
            var variables = Office();
            var machine = DayFlow();
            Object.Instantiate(Resources.Load<AudioManager>("Prefabs/Audio Manager"));
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().SetGameMode(SaveNode.GameMode.ClassicMode);
            // 30 coins before the bill of 5, so 25 after paying.
            variables.SetCoins(30);
            var events = Game.GetModule<EventGameModule>();
            var clock = Game.GetModule<TimeGameModule>();
            Game.AddModule<SanityModule>();
            Game.AddModule<ReputationModule>().Start();
            Game.AddModule<NewspaperGameModule>();
            // The calendar's second day, added after Setup, is the one the night moves to.
            Game.AddModule<GameStoryModule>().Setup(Calendar(6f));
            Game.GetModule<GameStoryModule>().dayCalendar.AddDay();

            // The evening's bill: a queued visit that costs 5 and is always offered.
            var visit = new QueueEvent();
            // The bill's single entry queues Events/Inspector at a price of 5 and is auto-checked,
            // so finalizing both pays it and queues it.
            Fixture.Set(visit, "eventReference", "Events/Inspector");
            var bill = ScriptableObject.CreateInstance<DoctorExpenditureData>();
            bill.doctorExpenditures.Add(new DoctorExpenditureData.SingleExpenditure
                { isAutoCheck = true, expenditureInfo = new DoctorExpenditureData.DoctorExpenditureInfo { type = visit, price = 5 } });
            var conclusion = Game.GetModule<DayConclusionGameModule>();
            conclusion.Setup(null, bill);

            // The shipped endings: the night one not due before day 3, the manual ones never offered at night.
            Game.AddModule<EndingModule>().Start();

            // Tags due on day 2 (and the older ones of day 1) come with the new day.
            var tags = ScriptableObject.CreateInstance<TagsSchedule>();
            // The tags are listed out of day order. Day 1 adds rain; day 2 adds fair_in_town and,
            // with remove set, takes rain away.
            Fixture.Set(tags, "tags", new[]
            {
                new TagsSchedule.Tags { day = 2, flags = new[] { "fair_in_town" } },
                new TagsSchedule.Tags { day = 1, flags = new[] { "rain" } },
                new TagsSchedule.Tags { day = 2, flags = new[] { "rain" }, remove = true },
            });
            var schedules = Game.AddModule<ScriptableSchedulesModule>();
            schedules.Setup(new Schedule[] { tags });
            // Starting the schedules applies what is due on day 1 at once: rain is set, but the
            // day-2 tag is not yet.
            schedules.Start();
            Assert.True(variables.HasFlags("rain"));
            Assert.False(variables.HasFlags("fair_in_town"));

            // Two frames after entering the conclusion, the single expenditure model is ready and
            // the clock stands at 20:00.
            machine.SetState(new DayConclusionState());
            EngineHost.RunFrames(2);
            Assert.Single(conclusion.expenditureModels);
            Assert.Equal((20, 0), clock.ElapsedGameTime);

            var started = new List<string>();
            events.EndingEventBus.OnEndingStarted += e => started.Add(e.Key);
            // Finalizing pays 30 − 5 = 25, queues the visit's path, starts no ending and moves the
            // machine to NightState.
            conclusion.FinalizeDayConclusion(); // the conclusion widget's button
            Assert.Equal(25, variables.GetCoins());
            Assert.Equal(new[] { "Events/Inspector" }, SaveUtils.SaveData.GetModule<EventSaveModule>().eventPathsQueue);
            Assert.Empty(started);
            Assert.IsType<NightState>(machine.CurrentState);

            // The night waits a second and fades out, then the day number moves on.
            var days = new List<int>();
            events.DayFlowEventsBus.OnDayChanged += days.Add;
            // Up to 300 frames for the night to end. The day changes once, to 2, and the day-2
            // tags are applied.
            Assert.True(EngineHost.RunUntil(() => variables.GetCurrentDay() == 2, 60 * 5));
            Assert.Equal(new[] { 2 }, days);
            Assert.True(variables.HasFlags("fair_in_town"));
            Assert.False(variables.HasFlags("rain"));
        }

        [Fact]
        public void LoadedMorningRunsItsMiniEventsThenKnocksUntilTheDoorOpensTheWorkDay()
        {
            var variables = Office();
            var machine = DayFlow();
            var events = Game.GetModule<EventGameModule>();
            Game.AddModule<NewspaperGameModule>();
            // A CreaturesModule with no creatures, whose activation state the door later passes
            // through.
            var creatures = Game.AddModule<CreaturesModule>();
            creatures.Setup(new CreatureInfo[0]);
            creatures.Start();
            // A loaded game comes from the main menu, with its UI input.
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfile<UIInputProfile>();

            var calendar = Calendar(6f, Node(Event("patient", new[] { ComeIn(), Flags("first_patient") }), false));
            var day = calendar.GetDayNodes(1);
            // letter needs war, which is never set, so it does not run, and the null entry must be
            // skipped. milk has any set, so its CoinCondition with 0 required coins is enough even
            // without war.
            day.morningEvents = new List<MiniEvent>
            {
                Mini(false, "letter", Has("war")),
                null,
                Mini(true, "milk", Has("war"), new CoinCondition { requiredCoins = 0 }),
            };
            // The day's news is also gated on war.
            var news = ScriptableObject.CreateInstance<NewsInfo>();
            news.template = "WarNews";
            Fixture.Set(news, "conditions", List(Has("war")));
            day.dailyNews.Add(news);
            Game.AddModule<GameStoryModule>().Setup(calendar);

            var knocks = 0;
            events.VisitorEventBus.OnDoorKnocked += () => knocks++;
            machine.SetState(new MorningState(true));
            // After 60 frames, about one second, the mini events have run, but the morning delay
            // still holds back the first knock.
            EngineHost.RunFrames(60);
            Assert.True(variables.HasFlags("milk"));
            Assert.False(variables.HasFlags("letter"));
            Assert.Equal(0, knocks); // the first knock waits for the morning delay
            // The UI input profile set for the loaded game is still active.
            Assert.IsType<UIInputProfile>(GameModulesHandler.GlobalModules.GetModule<InputModule>().ActiveInputProfile);
            // Two knocks come within 600 frames, with the clock at 7:00.
            Assert.True(EngineHost.RunUntil(() => knocks == 2, 60 * 10));
            Assert.Equal((7, 0), Game.GetModule<TimeGameModule>().ElapsedGameTime);

            var reached = new List<string>();
            events.DayFlowEventsBus.OnDayStateChanged += s => reached.Add(s.GetType().Name);
            // Opening the door passes through CreaturesActivationState into WorkTimeState within
            // 10 frames, and the calendar's patient event then runs.
            events.InteractableEventBus.InvokeDoorInteracted();
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState is WorkTimeState, 10));
            Assert.Equal(new[] { "CreaturesActivationState", "WorkTimeState" }, reached);
            Assert.True(variables.HasFlags("first_patient"));
            // Eight more seconds after the door opened bring no further knock.
            EngineHost.RunFrames(60 * 8);
            Assert.Equal(2, knocks);
        }

        /// <summary>
        /// any is written to the mini event's private field. Its one step adds the flag, so the
        /// flag shows whether the mini event ran.
        /// </summary>
        private static MiniEvent Mini(bool any, string flag, params ICondition[] conditions)
        {
            var mini = ScriptableObject.CreateInstance<MiniEvent>();
            Fixture.Set(mini, "conditions", List(conditions));
            Fixture.Set(mini, "any", any);
            var step = new ProgrammableStep();
            step.stepStartActions.Add(Flags(flag));
            mini.programmableSteps.Add(step);
            return mini;
        }

        [Fact]
        public void EventStepsAskTheVisitorInsideThroughItsViewportAndTakeTheSignatureOnce()
        {
            var variables = Office();
            // The sequences' coroutines run on the manager created by Office.
            var runner = GameModuleManager.Instance;
            var events = Game.GetModule<EventGameModule>();
            SaveUtils.SaveData.AddModule(new PlayerSaveModule());
            // The visitor of a programmable event who has stepped inside.
            var visitor = new CharacterModel(ScriptableObject.CreateInstance<CharacterInfoObject>());
            // InsideProcess is set through its auto-property's backing field, putting the visitor
            // inside without a visit.
            Fixture.Set(Game.GetModule<VisitorModule>(), "<InsideProcess>k__BackingField", new ProgrammableVisitorProcess(visitor, Event("talk", new ProgrammableEventAction[0])));
            var asked = new List<ButtonRequestContext>();
            var withdrawn = new List<string>();
            visitor.DialogueModel.OnButtonRegistered += asked.Add;
            // Withdrawn buttons are recorded as viewport:key.
            visitor.DialogueModel.OnButtonUnregistered += c => withdrawn.Add(c.viewport + ":" + c.key);

            var done = false;
            // A local coroutine that yields the sequence's E_Seq and then marks done.
            IEnumerator Run(ProgrammableEventSequence sequence) { yield return sequence.E_Seq(); done = true; }

            // StartCoroutine runs the coroutine up to its first yield at once, so the button is
            // registered before any frame.
            runner.StartCoroutine(Run(new ProgrammableContinueButton(new LocalizedField { key = "Continue" }, "left")));
            var button = Assert.Single(asked);
            Assert.Equal("left", button.viewport);
            EngineHost.RunFrames(3);
            Assert.False(done);
            // The step waits until the button's onComplete is called, then finishes within two
            // frames.
            button.onComplete();
            EngineHost.RunFrames(2);
            Assert.True(done);

            // Two answers: the one clicked runs its own actions and takes both buttons away.
            asked.Clear();
            done = false;
            var choices = new DialogueChociesSequence();
            Fixture.Set(choices, "viewport", "right");
            Fixture.Set(choices, "choices", new[] { Choice("Yes", "agreed"), Choice("No", "refused") });
            runner.StartCoroutine(Run(choices));
            Assert.Equal(new[] { "right", "right" }, asked.ConvertAll(c => c.viewport));
            // No is clicked first. The later call on Yes changes nothing: only refused gets set,
            // and both buttons were already withdrawn in Yes, No order.
            asked[1].onComplete();
            asked[0].onComplete();
            EngineHost.RunFrames(2);
            Assert.True(done);
            Assert.True(variables.HasFlags("refused"));
            Assert.False(variables.HasFlags("agreed"));
            Assert.Equal(new[] { "right:Yes", "right:No" }, withdrawn);

            // The doctor defines a signature: the step waits for the start, then for a name.
            done = false;
            var indicators = new List<string>();
            events.CodexBookEventBus.OnIndicatorChanged += i => indicators.Add(string.Join(",", i));
            runner.StartCoroutine(Run(new ProgrammableSignatureDefine()));
            // An end with an empty name, coming before any start, does not finish the step.
            events.InteractableEventBus.InvokeSignDefineEnd(""); // an empty entry is no signature
            EngineHost.RunFrames(2);
            events.InteractableEventBus.InvokeSignDefineStart();
            events.InteractableEventBus.InvokeSignDefineApply("Jekyll");
            EngineHost.RunFrames(2);
            Assert.True(done);
            // The codex indicator is raised once for the signature and then cleared.
            Assert.Equal(new[] { "MedicalCard_sign", "" }, indicators);
            // The step leaves no listener behind on the sign bus.
            foreach (var name in new[] { "OnSignDefineApply", "OnSignDefineStart" })
                Assert.Null(typeof(InteractableEventBus).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(events.InteractableEventBus));
        }

        [Fact]
        public void BankruptcyLeavesOnlyStoryVisitsThenTheBailiffWhenMedicineCannotBeBought()
        {
            var variables = Office();
            var machine = DayFlow();
            var reputation = Game.AddModule<ReputationModule>();
            reputation.Start();
            var bankruptcy = Game.GetModule<BankruptcyModule>();
            bankruptcy.Start(); // after reputation, as the game mode lists them
            var info = ScriptableObject.CreateInstance<BankruptcyInfo>();
            // The stock sits at 10%, below the threshold of 20, so the shelf counts as short; each
            // bankrupt hour costs 0.5 reputation.
            info.medicineBankruptcyThreshold = 20;
            info.reputationDamage = 0.5f;
            info.bankruptcyEndingEvent = Event("bailiff", new[] { ComeIn(), Flags("bailiff") });
            Fixture.Set(bankruptcy, "_bankruptcyInfo", info);
            var prices = ScriptableObject.CreateInstance<DoctorExpenditureData>();
            // A MainMedicine bottle costs 10 coins, the line between the two bankruptcy types
            // below.
            prices.simplifiedCosts = new[] { new DoctorExpenditureData.SimplifiedCostReference { key = "MainMedicine", cost = 10 } };
            Game.GetModule<DayConclusionGameModule>().Setup(null, prices);

            // The shelf holds one bottle of ten: 10% of the stock is left.
            var bottle = new GameObject("Bottle").AddComponent<MainMedicineComponent>();
            Fixture.Set(bottle, "count", 1);
            Fixture.Set(bottle, "maxCount", 10);
            var shelf = new GameObject("GameInventories");
            var medicines = shelf.AddComponent<TreatmentMedicines>();
            Fixture.Set(medicines, "medicineComponents", new List<MedicineComponent> { bottle });
            shelf.AddComponent<GameInventories>().medicines = medicines;

            Game.AddModule<GameStoryModule>().Setup(Calendar(6f,
                Node(Event("regular", new[] { ComeIn(), Flags("regular") }), false),
                Node(Event("story", new[] { ComeIn(), Flags("story") }), true)));

            // Enough coins for a bottle: only story visits come, and the day ends after them.
            variables.SetCoins(10);
            // 10 coins still buy a bottle, so the type is Bankruptcy_1: only the story node runs,
            // and the day ends after it.
            machine.SetState(new WorkTimeState());
            Assert.Equal(BankruptcyModule.BankruptcyType.Bankruptcy_1, bankruptcy.bankruptcyType);
            Assert.True(EngineHost.RunUntil(() => machine.CurrentState is DayConclusionState, 60 * 5));
            Assert.True(variables.HasFlags("story"));
            Assert.False(variables.HasFlags("regular"));
            // Twelve hours of bankruptcy, from 8:00 to the end of work, cost 0.5 each.
            Assert.Equal(14f, reputation.Reputation);

            // With less than a bottle's price, the bailiff comes instead of any visitor.
            variables.SetCoins(9);
            // 9 coins are below the bottle's price, so the type is Bankruptcy_2, and the bailiff
            // event runs as soon as the work day starts.
            machine.SetState(new WorkTimeState());
            Assert.Equal(BankruptcyModule.BankruptcyType.Bankruptcy_2, bankruptcy.bankruptcyType);
            Assert.True(variables.HasFlags("bailiff"));

            // Restocked above the threshold, the bankruptcy is over.
            Fixture.Set(bottle, "count", 3);
            // Three of ten bottles is 30%, above 20. A visitor leaving, even a null one, makes the
            // module check again and clear the bankruptcy.
            Game.GetModule<EventGameModule>().VisitorEventBus.InvokeVisitorLeave(null);
            Assert.Equal(BankruptcyModule.BankruptcyType.None, bankruptcy.bankruptcyType);
        }

        [Fact]
        public void ConclusionTellsTheTopPriorityStuffThatHappenedAndNonRepeatableStuffOnlyOnce()
        {
            Fixture.Reset();
            // Only the variables, events and daily records are set up, since no day flow is needed
            // to pick the stuff.
            Variables();
            Game.AddModule<EventGameModule>().Start();
            var records = Game.AddModule<DailyRecordsGameModule>();
            records.Start();
            SaveUtils.SaveData.AddModule(new DayConclusionSaveModule());
            // The day's patients, as their treatment ends record them: two healed, one dead.
            records.DailyRecords.Add(new DailyRecord { result = 1, reputationChange = 2 });
            records.DailyRecords.Add(new DailyRecord { result = 3, reputationChange = 1 });
            records.DailyRecords.Add(new DailyRecord { result = -3, reputationChange = -4 });

            var stuffs = ScriptableObject.CreateInstance<DayConclusionStuffHappened>();
            // Trace: 1 needs two deaths and fails. 2 needs 60% cured and holds at 67%. 3 needs an
            // improvement and fails. 4 has the worsening but needs 3 heals, so it fails. 5 has no
            // conditions. Between 2 (priority 5) and 5 (priority 0), the higher priority is told
            // first.
            stuffs.stuffs.Add(Stuff(1, 9, true, Condition<DayPatientsDead>("target", 2)));
            stuffs.stuffs.Add(Stuff(2, 5, false, Condition<DayPatientsCured>("targetPercent", 60)));
            stuffs.stuffs.Add(Stuff(3, 5, true, new ReputationImprove()));
            stuffs.stuffs.Add(Stuff(4, 1, true, new ReputationWorsen(), Condition<DayMinimumHealCount>("targetCount", 3), Condition<DayPatientsIll>("targetPercent", 30)));
            stuffs.stuffs.Add(Stuff(5, 0, true));
            var conclusion = Game.AddModule<DayConclusionGameModule>();
            conclusion.Setup(stuffs, ScriptableObject.CreateInstance<DoctorExpenditureData>());

            var told = new List<int>();
            // Three conclusions over the same records: 2 is told once because it is not
            // repeatable, then 5 follows.
            for (var day = 0; day < 3; day++)
            {
                Assert.True(conclusion.TryGetHappenedStuff(out var stuff));
                told.Add(stuff.Id);
            }
            // 2 of 3 healed (67%) and one death; the day's reputation fell by 1; fewer than 3 healed.
            Assert.Equal(new[] { 2, 5, 5 }, told);
            // The save module keeps the ids of non-repeatable stuff already told, so repeatable 5
            // is not listed.
            Assert.Equal(new[] { 2 }, SaveUtils.SaveData.GetModule<DayConclusionSaveModule>().calledStuffs);

            // Without any stuff data nothing is told.
            conclusion.Setup(null, ScriptableObject.CreateInstance<DoctorExpenditureData>());
            Assert.False(conclusion.TryGetHappenedStuff(out _));
        }

        private static T Condition<T>(string field, object value) where T : ICondition, new()
        {
            var condition = new T();
            Fixture.Set(condition, field, value);
            return condition;
        }

        private static Stuff Stuff(int id, int priority, bool repeatable, params ICondition[] conditions)
        {
            return new Stuff { Id = id, priority = priority, repeatable = repeatable, conditions = List(conditions) };
        }

        [Fact]
        public void FlagsScribblesCoinsDayAndReputationComeBackFromTheSavedGame()
        {
            Fixture.Reset();
            GameModulesHandler.AddGlobalModule(typeof(ProfileModule));
            GameModulesHandler.GlobalModules.Start(); // the save folder belongs to the player's profile
            var variables = Variables();
            Game.AddModule<EventGameModule>().Start();
            var reputation = Game.AddModule<ReputationModule>();
            reputation.Start();
            // A new reputation module starts at 20.
            Assert.Equal(20f, reputation.Reputation);
            var scribbled = new List<string>();
            // The listener stays on this first module instance, and reassigning variables later
            // does not move it, so its single entry comes from the AddScribbles call below.
            variables.OnScribblesAdded += s => scribbled.AddRange(s);
            variables.AddFlags("met_priest", "cult_known");
            variables.RemoveFlags("cult_known");
            // Scribbles are kept apart from flags: after loading, note_1 is a scribble and not a
            // flag.
            variables.AddScribbles("note_1");
            variables.SetCoins(42);
            // SetNextDay moves the game from day 1 to day 2.
            variables.SetNextDay();
            Fixture.Set(reputation, "_reputation", 55f); // as a day conclusion leaves it
            SaveUtils.SaveToSlot("story");

            // The next session loads the slot and starts its modules again.
            Game.modules.Clear();
            SaveUtils.LoadFromSlot("story");
            // The modules are re-added and started after the load, in the same order as before
            // saving.
            variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            Game.AddModule<EventGameModule>().Start();
            reputation = Game.AddModule<ReputationModule>();
            reputation.Start();
            Assert.True(variables.HasFlags("met_priest"));
            Assert.False(variables.HasFlags("cult_known"));
            Assert.False(variables.HasFlags("note_1"));
            Assert.True(variables.HasScribbles("note_1"));
            Assert.Equal(new[] { "note_1" }, scribbled);
            Assert.Equal(42, variables.GetCoins());
            Assert.Equal(2, variables.GetCurrentDay());
            Assert.Equal(55f, reputation.Reputation);
        }

        [Fact]
        public void StoryPatientWithRandomDifficultyIsTreatedAtTheDifficultyItCameWith()
        {
            Fixture.Reset();
            Fixture.StartGlobals();
            Variables().SetCurrentDay(6);   // the classic mode's sixth day: every patient is Hard_1 or Hard_2
            Game.AddModule<EventGameModule>().Start();
            Game.AddModule<SyringeModule>();
            Scenes.ClassicTreatment();
            var shelf = new GameObject("GameInventories");
            var items = shelf.AddComponent<GameItemsContainer>();
            // An items container with no item points.
            Fixture.Set(items, "gameItemPoints", new GameItemPoint[0]);
            shelf.AddComponent<GameInventories>().doctorItems = items;

            var illness = new Illness(ScriptableObject.CreateInstance<IllnessCategory>(), 4);
            illness.symptoms.Add(ScriptableObject.CreateInstance<DialogueSymptom>());
            var storyEvent = ScriptableObject.CreateInstance<PatientEvent>();
            storyEvent.character = ScriptableObject.CreateInstance<CharacterInfoObject>();
            storyEvent.illnesses = new[] { illness };
            // With randomDifficulty set, the difficulty is drawn when the visit is made.
            storyEvent.randomDifficulty = true;
            Fixture.Set(storyEvent, "fishmanVisitRule", FishmanVisit.Disallowed);
            // The dialogue is parsed from JSON with an empty phrase list.
            Fixture.Set(storyEvent, "dialogue", JsonUtility.FromJson<DialogueEntryContainer>("{'dialoguePhrases':[]}"));

            // Reading VisitorProcess builds the visit, which must be a PatientVisitProcess.
            var visit = Assert.IsType<PatientVisitProcess>(storyEvent.VisitorProcess);
            Assert.Contains(visit.Difficulty, new[] { Difficulty.Hard_1, Difficulty.Hard_2 });
            // The drawn difficulty is the same one the patient's treatment model holds.
            Assert.Equal(visit.Difficulty, visit.Patient.TreatmentModel._difficulty);
            Assert.Null(storyEvent.DialogueProvider); // no lines: the visit runs without scripted dialogue
            // With no treatment done, the result key is negative.
            Assert.Equal("negative", storyEvent.GetResult(visit)); // not healed
        }

        /// <summary>
        /// Each choice's actions add its own flag, so the flag that gets set shows which answer
        /// ran.
        /// </summary>
        private static DialogueChociesSequence.Choice Choice(string label, string flag)
        {
            return new DialogueChociesSequence.Choice { label = new LocalizedField { key = label }, actions = List(Flags(flag)) };
        }
    }
}
