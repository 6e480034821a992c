/*
 * tests drive the game's paper and story features through real modules stepped by EngineHost: the
 * morning newspaper, day notes, video, one-video and comics cutscenes, the kill list and the
 * priest's notes lists, the killer creature and night endings, and codex scribbles. Every test
 * first calls Start, which resets the fixture and input, starts the global modules, registers save
 * modules and adds the variables and event modules. Helpers then add the office camera, a day
 * state machine or hand-built scene objects as needed. Tests act through the game's own entry
 * points (state machines, event actions' ProcessAction, button clicks) and assert on UI widgets,
 * the active input profile and save data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TMPro;
using com.MiteZa.Misc;
using TrustYourDoctor.Character;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using TrustYourDoctor.ContentServices.OndemandDialogues;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PriestGameplay;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Runtime.Scribbles;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using Testing.GlobalTests.Priest;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.Creatures;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.Runtime.ListPaper;
using TrustYourDoctor.Runtime.UI.PaperNotes;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Newspaper;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Runtime.Weather;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Game.Tests.Fixture;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a fresh instance for each test and disposes it afterwards, so Dispose runs once
    /// per test.
    /// </summary>
    public class PaperTests : System.IDisposable
    {
        /// <summary>
        /// the tests press Escape and Space and never release them, so the input system is reset
        /// after each test to keep held keys from carrying into the next one.
        /// </summary>
        public void Dispose() => InputSystem.Reset();

        /// <summary>
        /// these are expression-bodied, so each read looks the container up again and follows
        /// whatever the handler holds after Start or after a run's modules have ended.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static GameModuleContainer Global => GameModulesHandler.GlobalModules;
        private static UIModule UI => Global.GetModule<UIModule>();
        /// <summary>
        /// inside this class the name Input binds to this property, not to Unity's legacy Input
        /// class, so Input.ActiveInputProfile reads the input module.
        /// </summary>
        private static InputModule Input => Global.GetModule<InputModule>();

        /// <summary>
        /// Transform.Find with a bare name matches only a direct child, so the widgets' text
        /// children must sit right under them; a missing child makes GetComponent run on null and
        /// throw.
        /// </summary>
        private static string Text(Component widget, string child) => widget.transform.Find(child).GetComponent<TMP_Text>().text;

        /// <summary>
        /// the tests compare widget text with what the localization module returns for a key, not
        /// with the key itself, so they hold for invented keys whatever that returns.
        /// </summary>
        private static string Missing(string key) => Global.GetModule<LocalizationModule>().GetTranslation(key);

        // the bootstrap's global modules and its lasting module manager, with the game's variables
        private static GlobalGameVariablesModule Start()
        {
            Fixture.Reset();
            InputSystem.Reset();
            StartAllGlobalModules();
            // the save modules go into SaveUtils.SaveData before the variables and event modules
            // are added and started.
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            // the on-demand dialogue test reads this module's eventPathsQueue from
            // SaveUtils.SaveData, and the scribble and notes tests depend on the modules added
            // here.
            SaveUtils.SaveData.AddModule(new EventSaveModule(), true);
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            // the variables module is returned so tests can add and remove scribbles on it
            // directly.
            variables.Start();
            // the event module holds the buses (ending, time, codex book) that later tests
            // subscribe to.
            Game.AddModule<EventGameModule>().Start();
            return variables;
        }

        /// <summary>
        /// the machine lives on its own GameObject and is written into the day flow module's
        /// private field, so states set on the returned machine run against that module.
        /// </summary>
        private static DayStateMachine DayFlow()
        {
            var machine = new GameObject("Day state machine").AddComponent<DayStateMachine>();
            Fixture.Set(Game.AddModule<DayFlowGameModule>(), "_dayStateMachine", machine);
            return machine;
        }

        // the office: the camera its module makes, looking at the default point
        private static CameraModule Office()
        {
            // the time module is added without Start; the killer test sets its normalizedTimeScale
            // afterwards.
            Game.AddModule<ClassicModeGameTimeModule>();
            var cameraModule = Game.AddModule<CameraModule>();
            cameraModule.Start();
            // the default focus point has to exist before FocusCamera is called with no target.
            Point<CameraFocusPoint>(FixedCamera.FocusPointsType.Default);
            cameraModule.FocusCamera();
            return cameraModule;
        }

        /// <summary>
        /// each point aims at its own transform and carries the focus type the camera module picks
        /// it by; the GameObject is named after that type.
        /// </summary>
        private static T Point<T>(FixedCamera.FocusPointsType type) where T : CameraFocusPoint
        {
            var focus = new GameObject(type.ToString()).AddComponent<T>();
            focus.point = focus.transform;
            focus.cameraFocusType = type;
            return focus;
        }

        /// <summary>
        /// the new object is parented to the given one, so Transform.Find on the parent finds it by
        /// name, which Text and the tests rely on.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>
        /// conditions are set through With; the template name and priority are public fields set
        /// directly.
        /// </summary>
        private static NewsInfo News(int priority, params ICondition[] conditions)
        {
            var news = With(ScriptableObject.CreateInstance<NewsInfo>(), ("conditions", List(conditions)));
            news.template = "Newspaper";
            news.priority = priority;
            return news;
        }

        /// <summary>
        /// a blank 4×4 sprite; tests compare sprites by reference, so every call gives a distinct
        /// one.
        /// </summary>
        private static Sprite Picture() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

        // ---- jobs ----

        [Fact]
        public void MorningShowsTheTopPriorityNewsThatHoldsInItsTemplateUntilTheCloseButton()
        {
            Start();
            Game.AddModule<NewspaperGameModule>();
            Game.AddModule<WeatherModule>().Start();
            Office();
            var calendar = ScriptableObject.CreateInstance<StoryCalendar>();
            calendar.AddDay();
            var day = calendar.GetDayNodes(1);
            day.weather = ScriptableObject.CreateInstance<WeatherInfo>();
            day.weather.weatherIcon = Picture();
            day.weather.weatherTitle = new LocalizedField { key = "Weather/Rain" };
            var photo = Picture();
            var top = News(3);
            top.newsNumber = 12;
            top._articles.Add(new TextArticle { key = "headline", text = new LocalizedField { key = "News/War" } });
            top._articles.Add(new ImageArticle { key = "photo", image = photo });
            // News(9) needs the war flag, which nothing sets, so the highest priority that holds
            // is 3; top is listed before the other priority-3 news and is the one shown, so equal
            // priorities go to the earlier entry.
            day.dailyNews.AddRange(new[] { News(1), News(9, new HasFlagCondition { requiredFlags = new[] { "war" } }), top, News(3) });
            Game.AddModule<GameStoryModule>().Setup(calendar);

            // no frame is stepped between setting the morning state and the asserts, so the paper
            // is up as soon as SetState returns.
            DayFlow().SetState(new MorningState(true));
            Assert.True(UI.GetWidget("Newspaper", out NewspaperWidget paper));
            Assert.Same(top, paper.ContextObject);
            // while the paper is open the popup profile is active.
            Assert.IsType<PopupInputProfile>(Input.ActiveInputProfile);
            Assert.Equal(Missing("News/War"), Text(paper, "Headline"));
            Assert.Same(photo, paper.transform.Find("Photo").GetComponent<Image>().sprite);
            Assert.Equal(Missing("Weather/Rain"), Text(paper, "Weather"));
            Assert.Same(day.weather.weatherIcon, paper.transform.Find("WeatherIcon").GetComponent<Image>().sprite);
            // day 1 is the story's first day, Friday 1 March 1889
            Assert.Equal("Fri, March 1, 1889", Text(paper, "Date"));

            // the close button is clicked through its event; the widget goes within ten frames,
            // and only after that is the popup profile gone.
            paper.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => !UI.HasWidget("Newspaper"), 10));
            Assert.IsNotType<PopupInputProfile>(Input.ActiveInputProfile);
        }

        [Fact]
        public void DayNotesShowTheirJoinedLinesUnderThePopupInputUntilEscapeClosesThem()
        {
            Start();
            var before = Input.ActiveInputProfile;
            // two localized lines that the widget shows joined by a newline.
            var notes = With(new GiveDayNotes(), ("joinedNotes", new[] { new LocalizedField { key = "Notes/A" }, new LocalizedField { key = "Notes/B" } }));
            var done = false;
            // Unity runs a coroutine up to its first yield inside StartCoroutine, so the notes
            // widget is already open on the next line; Run flips done only when E_Seq finishes.
            GameModuleManager.Instance.StartCoroutine(Run(notes.E_Seq(), () => done = true));
            Assert.True(UI.GetWidget("NotesWidget", out NotesWidget widget));
            Assert.Equal(Missing("Notes/A") + "\n" + Missing("Notes/B"), Text(widget, "Text"));
            Assert.IsType<PopupInputProfile>(Input.ActiveInputProfile);

            // five frames without input must not end the sequence; only the Escape key below does.
            EngineHost.RunFrames(5);
            Assert.False(done);
            Keyboard.current.Press(Key.Escape);
            Assert.True(EngineHost.RunUntil(() => done, 10));
            Assert.False(UI.HasWidget("NotesWidget"));
            // the exact profile from before comes back, not just some other one.
            Assert.Same(before, Input.ActiveInputProfile);
        }

        /// <summary>
        /// yielding an IEnumerator inside a Unity coroutine runs it as a nested coroutine to the
        /// end before then is called.
        /// </summary>
        private static IEnumerator Run(IEnumerator routine, System.Action then)
        {
            yield return routine;
            then();
        }

        /// <summary>
        /// the clip's length field is set through With, so the cutscene can time a clip without
        /// real footage.
        /// </summary>
        private static VideoClip Clip(double seconds) => With(new VideoClip(), ("m_Length", seconds));

        [Fact]
        public void VideoCutscenePlaysItsClipToTheEndWithItsSubtitleThenHandsOn()
        {
            Start();
            var info = ScriptableObject.CreateInstance<CutsceneInfo>();
            var video = new VideoStoryScene { videoClip = Clip(1.5), subtitle = new LocalizedField { key = "Cutscene/Intro" } };
            info.storyScenes.Add(video);
            var ended = false;
            Global.GetModule<GameStatesModule>().gameStateMachine.SetState(new CutsceneState(info, () => ended = true, true, false));
            EngineHost.Step();
            Assert.True(UI.GetWidget("Video_story_widget", out VideoCutsceneWidget widget));
            var player = widget.GetComponent<VideoPlayer>();
            Assert.True(player.isPlaying);
            // the Screen image shows the player's render target.
            Assert.Same(player.targetTexture, widget.transform.Find("Screen").GetComponent<RawImage>().texture);
            Assert.True(UI.GetWidget("Cutscene_subtitle", out CutsceneSubtitleWidget subtitle));
            Assert.Equal(Missing("Cutscene/Intro"), Text(subtitle, "Text"));

            // the clip is 1.5 s, 90 frames at the 60 frames a second these waits count, so after
            // 80 frames it has not ended and 20 more reach its end.
            EngineHost.RunFrames(80);
            Assert.False(ended);
            Assert.True(EngineHost.RunUntil(() => ended, 20));
            Assert.False(player.isPlaying);
            // the video widget, its subtitle and the skip widget are all gone once the cutscene
            // hands on.
            Assert.False(UI.HasWidget("Video_story_widget") || UI.HasWidget("Cutscene_subtitle") || UI.HasWidget("Skip_widget"));
        }
    
        // a paper on the table: its canvas, its collider and the visual that moves between two points
        private static ListPaperFocusObserver Paper(int order)
        {
            // the object is built inactive so that the observer's fields are set before Unity runs
            // its Awake on activation.
            var paper = new GameObject("Paper", typeof(Collider));
            paper.SetActive(false);
            Child(paper, "Canvas", typeof(Canvas));
            var up = Child(paper, "Up").transform;
            // Up sits one unit above the paper; the test expects the focused paper's visual to end
            // there.
            up.localPosition = Vector3.up;
            var observer = With(paper.AddComponent<ListPaperFocusObserver>(), ("order", order), ("visual", Child(paper, "Visual").transform),
                ("visualFocusPoint", up), ("visualUnFocusPoint", Child(paper, "Down").transform));
            paper.SetActive(true);
            return observer;
        }

        /// <summary>
        /// a character asset with a localized name key, a fresh picture and the given id.
        /// </summary>
        private static CharacterInfoObject Character(string name, int id)
        {
            var character = ScriptableObject.CreateInstance<CharacterInfoObject>();
            character.characterName = new LocalizedField { key = name };
            character.characterProfilePicture = Picture();
            character.Id = id;
            return character;
        }

        [Fact]
        public void KillListIsGivenOnItsPaperAndClickingAPaperOnTheTableBringsItUpOverTheOther()
        {
            Start();
            var camera = Office();
            var table = Point<MultiObjectsFocusPoint>(FixedCamera.FocusPointsType.OnTable);
            SaveUtils.SaveData.AddModule(new BaseCharactersSaveModule());
            var gravedigger = Game.AddModule<GravediggerGameModule>();
            gravedigger.Start();

            // the kill list paper: a view with a pool of list items
            var item = new GameObject("Item");
            // the item is kept inactive as the pool's template under the Items parent.
            item.SetActive(false);
            var listItem = With(item.AddComponent<ListItem>(), ("itemText", Child(item, "Text", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>()),
                ("profileImage", Child(Child(item, "Icon"), "Picture", typeof(Image)).GetComponent<Image>()), ("strikethroughObjects", new[] { Child(item, "Strike") }));
            var pool = With(new Pool<ListItem>(), ("poolInfo", new Pool<ListItem>.PoolInfo(listItem, new GameObject("Items").transform)));
            var view = new GameObject("Kill list");
            // inactive while the pool is set, then activated, for the same reason as the papers.
            view.SetActive(false);
            With(view.AddComponent<GravediggerListView>(), ("pool", pool));
            view.SetActive(true);
            var (first, second) = (Paper(1), Paper(2));
            // one step lets the view and papers finish starting before the kill list arrives.
            EngineHost.Step();

            var (priest, widow) = (Character("Characters/Priest", 7), Character("Characters/Widow", 8));
            // the action fills the pool with one item per character, in list order: the priest at
            // 0, the widow at 1.
            With(new SetKillTargetsListPaper(), ("paperKey", "Week1"), ("characterList", new List<CharacterInfoObject> { priest, widow })).ProcessAction();
            Assert.Equal(new[] { Missing("Characters/Priest"), Missing("Characters/Widow") }, pool.used.Select(i => i.GetComponentInChildren<TMP_Text>().text));
            Assert.Same(widow.characterProfilePicture, pool.used[1].GetComponentInChildren<Image>().sprite);
            Assert.True(gravedigger.TrySacrifice(widow));
            // a second sacrifice of the same character is refused.
            Assert.False(gravedigger.TrySacrifice(widow));
            // only the sacrificed widow's item shows its strike.
            Assert.Equal(new[] { false, true }, pool.used.Select(i => i.transform.Find("Strike").gameObject.activeSelf));
            // the count is asked for with week1 while the paper key is Week1, and it still finds
            // the sacrifice.
            Assert.Equal(1, gravedigger.GetKilledPeople("week1"));

            // looking at the table brings up its first paper; a click on the other one swaps them
            camera.FocusCamera(table);
            Assert.True(first.IsFocused);
            // after the click, the clicked paper's canvas sorts at 101 and the other at 99, and
            // only the lower paper keeps its collider on, so it is the one that takes the next
            // click.
            second.MouseClick();
            EngineHost.RunFrames(30);
            Assert.True(second.IsFocused && !first.IsFocused);
            Assert.Equal(Vector3.up, second.transform.Find("Visual").localPosition);
            Assert.Equal((101, 99), (second.GetComponentInChildren<Canvas>().sortingOrder, first.GetComponentInChildren<Canvas>().sortingOrder));
            Assert.True(first.GetComponent<Collider>().enabled && !second.GetComponent<Collider>().enabled);
        }
    
        [Fact]
        public void KillerGrownInTheDarkShowsItsWidgetThenPlaysTheShippedEndingAndGoesToTheMainMenu()
        {
            Start();
            Office();
            // the audio manager is loaded from its prefab.
            Object.Instantiate(Resources.Load<AudioManager>("Prefabs/Audio Manager"));
            Game.GetModule<ClassicModeGameTimeModule>().normalizedTimeScale = 1f;
            var lamp = new BasicLamp();
            Game.AddModule<LightingGameModule>().CurrentLighting = lamp;
            lamp.SetData(3);
            Game.AddModule<EndingModule>().Start();
            var creatures = Game.AddModule<CreaturesModule>();
            creatures.Start();
            var prefabs = new GameObject("Prefabs");
            // the prefab's parent is inactive so the creature template does not run; spawning
            // works from it.
            prefabs.SetActive(false);
            // an empty condition list for the creature.
            var info = With(ScriptableObject.CreateInstance<CreatureInfo>(), ("spawnConditions", new PolymorphList<ICondition>()));
            info.creatureKey = "Killer";
            info.creaturePrefab = With(Child(prefabs, "Killer", typeof(DailyKillerCreature)).GetComponent<DailyKillerCreature>(),
                ("increaseSpeed", 4f), ("minActivationRate", 1), ("maxActivationRate", 2));
            // the prefab points back at its own info.
            info.creaturePrefab.creatureInfo = info;
            creatures.Setup(new[] { info });
            creatures.SpawnCreature(info, null);
            EngineHost.Step();
            var ended = new List<string>();
            Game.GetModule<EventGameModule>().EndingEventBus.OnEndingStarted += e => ended.Add(e.Key);
            var states = Global.GetModule<GameStatesModule>().gameStateMachine;
            // the state machine is told gameplay is current through its private field, without
            // entering that state.
            Fixture.Set(states, "_currentState", new GameplayState(true));

            // the lamp goes off and one minute update is raised, which in the dark drives the
            // creature to its ending.
            lamp.IsOn = false;
            Game.GetModule<EventGameModule>().TimeEventBus.InvokeMinuteUpdated(1);
            Assert.True(EngineHost.RunUntil(() => UI.HasWidget("KillerEndingWidget"), 30));
            // the camera is locked while the killer's widget is up.
            Assert.True(Game.GetModule<CameraModule>().isLocked);
            Assert.True(EngineHost.RunUntil(() => ended.Count > 0, 10));
            Assert.Equal(new[] { "KillerCreatureEnding" }, ended);
            // the shipped ending's cutscene runs out and the state machine reaches the main menu
            // within ten seconds of frames.
            Assert.True(EngineHost.RunUntil(() => states.CurrentState is MainMenuState, 60 * 10));
            // the run's modules end once the menu is up
            Assert.True(EngineHost.RunUntil(() => Game.modules.Count == 0, 60 * 5));
        }
    
        [Fact]
        public void OnDemandDialogueTypedForAChosenCharacterIsQueuedAsItsDialogueVisit()
        {
            Start();
            // the characters the content designer put on the widget
            var (priest, widow) = (Character("Characters/Priest", 7), Character("Characters/Widow", 8));
            // the possible characters are set on the loaded prefab itself, so the widget the
            // command creates from it carries them.
            Fixture.Set(Resources.Load<GameObject>("UI/OnDemandDialogue").GetComponent<OnDemandDialogueWidget>(), "possibleCharacters", new[] { priest, widow });
            UI.widgetCommand.Execute(new Argument("OnDemandDialogue"));
            OnDemandDialogueWidget widget = null;
            // the widget appears within five frames of the command.
            Assert.True(EngineHost.RunUntil(() => UI.GetWidget("OnDemandDialogue", out widget), 5));
            var dropdown = widget.GetComponentInChildren<TMP_Dropdown>();
            Assert.Equal(new[] { Missing("Characters/Priest"), Missing("Characters/Widow") }, dropdown.options.Select(o => o.text));

            // three lines: one typed with its wait, one left blank, one removed again
            var inputs = widget.transform.Find("Inputs");
            // three clicks on Add give three active fields; inactive ones are filtered out.
            for (var i = 0; i < 3; i++) inputs.Find("Add").GetComponent<Button>().onClick.Invoke();
            var fields = inputs.GetComponentsInChildren<DialogueInputField>().Where(f => f.gameObject.activeSelf).ToArray();
            Assert.Equal(3, fields.Length);
            fields[0].transform.Find("Text").GetComponent<TMP_InputField>().text = "Good evening, doctor.";
            fields[0].transform.Find("Wait").GetComponent<TMP_InputField>().text = "2.5";
            fields[2].transform.Find("Text").GetComponent<TMP_InputField>().text = "Never mind.";
            fields[2].transform.Find("Remove").GetComponent<Button>().onClick.Invoke();
            // option 1 is the second, the widow.
            dropdown.value = 1;
            widget.transform.Find("Submit").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => !UI.HasWidget("OnDemandDialogue"), 5));

            var queue = SaveUtils.SaveData.GetModule<EventSaveModule>().eventPathsQueue;
            // submitting queues one event path.
            Assert.Equal(new[] { "Events/OnDemandDialogue" }, queue);
            // what the work day loads from the queue: a dialogue visit of the chosen character saying the typed line
            var visit = Resources.Load<StoryEvent>(queue.Peek());
            Assert.Same(widow, visit.character);
            var process = Assert.IsType<JustDialogueVisitorProcess>(visit.VisitorProcess);
            Assert.Same(widow, ((CharacterModel)process.Visitor).CharacterInfo);
            // only the typed line reaches the dialogue: the blank one is dropped and the removed
            // one is gone, and its wait text 2.5 becomes a WaitTime of 2.5.
            var (viewport, line) = Assert.Single(((IDialogueEvent)visit).DialogueProvider);
            Assert.Equal(("Good evening, doctor.", 2.5f), (line.GetMessage(), line.WaitTime));
        }
    
        // ---- the rules the jobs rest on ----

        [Fact]
        public void WithoutNewsThatHoldsNoPaperIsShownAndThePaperRefusesAnythingButNews()
        {
            Start();
            var newspaper = Game.AddModule<NewspaperGameModule>();
            var calendar = ScriptableObject.CreateInstance<StoryCalendar>();
            calendar.AddDay();
            // the day's only news needs the war flag, which is not set, so no news holds.
            calendar.GetDayNodes(1).dailyNews.Add(News(4, new HasFlagCondition { requiredFlags = new[] { "war" } }));
            Game.AddModule<GameStoryModule>().Setup(calendar);
            var before = Input.ActiveInputProfile;
            // with no news to show, TryShowNewspaper returns false, opens no widget and leaves the
            // input profile as it was.
            Assert.False(newspaper.TryShowNewspaper());
            Assert.False(UI.HasWidget("Newspaper"));
            Assert.Same(before, Input.ActiveInputProfile);

            var paper = Object.Instantiate(Resources.Load<NewspaperWidget>("UI/Newspaper"));
            // giving the newspaper widget anything but news as its context throws.
            Assert.Throws<System.Exception>(() => paper.ContextObject = calendar);
        }

        [Fact]
        public void NotesAppendUnderTheSameKeyStartANewListUnderAnotherAndComeBackFromTheSave()
        {
            Start();
            var save = new BaseCharactersSaveModule();
            SaveUtils.SaveData.AddModule(save);
            var priest = Game.AddModule<PriestGameModule>();
            priest.Start();
            var updates = new List<bool>();
            priest.OnListUpdated += updates.Add;
            // builds a notes action for a paper key with one localized note per key.
            ProgrammableEventAction Notes(string key, params string[] notes) =>
                With(new SetNotesListPaper(), ("paperKey", key), ("notes", notes.Select(n => new LocalizedField { key = n }).ToArray()));

            Notes("Sunday", "Notes/Pray").ProcessAction();
            // SUNDAY appends to the Sunday list, so paper keys match regardless of case.
            Notes("SUNDAY", "Notes/Fast").ProcessAction();
            Assert.Equal(new[] { "Notes/Pray", "Notes/Fast" }, priest.GetPriestNotes().paperData.Select(n => ((NoteData)n).note.key));
            // a new key opens a second list, which becomes the one GetPriestNotes returns without
            // a key.
            Notes("Monday", "Notes/Confess").ProcessAction();
            Assert.Equal(2, priest.GetAllLists().Count);
            Assert.Equal("Monday", priest.GetPriestNotes().paperKey);
            Assert.Equal(2, priest.GetPriestNotes("sunday").paperData.Count);
            // completes Monday's only note; the save below keeps that.
            priest.Complete(priest.GetPriestNotes().paperData[0]);
            // a language change asks the views to refresh in place, not to rebuild
            Global.GetModule<LocalizationModule>().SetLanguage(0);
            Assert.Equal(new[] { true, true, true, false }, updates);

            // the save module goes through a JsonUtility round trip.
            var loaded = JsonUtility.FromJson<BaseCharactersSaveModule>(save.GetJsonSaveData());
            var lists = loaded.DeserializePriestList();
            // the lists come back in the order they were opened, Sunday then Monday.
            Assert.Equal(new[] { "Sunday", "Monday" }, lists.Select(l => l.paperKey));
            var monday = Assert.Single(lists[1].paperData);
            Assert.Equal(("Notes/Confess", true), (((NoteData)monday).note.key, monday.isComplete));
            // deserializing a second time gives an empty list.
            Assert.Empty(loaded.DeserializePriestList());
        }

        [Fact]
        public void ComicsShowEachPictureWithItsSubtitleAndASkipHeldIntoTheClosingFadeStillEndsThem()
        {
            Start();
            var info = ScriptableObject.CreateInstance<CutsceneInfo>();
            // each shot lasts one second.
            ComicsStoryScene.StorySprite Shot(Sprite picture, string key) => new() { storyBoardSprite = picture, subtitle = new LocalizedField { key = key }, duration = 1 };
            // three shots, the middle one with no picture and an empty subtitle key.
            var comics = new ComicsStoryScene { storySprites = new[] { Shot(Picture(), "Comics/One"), Shot(null, ""), Shot(Picture(), "Comics/Three") } };
            comics.soundEvent.Guid.Data1 = 9102;
            info.storyScenes.Add(comics);
            // three one-second shots give a wait time of 3.
            Assert.Equal(3f, comics.WaitTime);
            var ended = false;
            Global.GetModule<GameStatesModule>().gameStateMachine.SetState(new CutsceneState(info, () => ended = true));
            EngineHost.Step();
            Assert.True(UI.GetWidget("Comics_story_widget", out ComicsCutsceneWidget widget));
            Assert.True(UI.GetWidget("Cutscene_subtitle", out CutsceneSubtitleWidget subtitle));
            Assert.Equal(Missing("Comics/One"), Text(subtitle, "Text"));
            // starting the scene starts its FMOD sound instance.
            Assert.True(comics.audioInstance.isValid());

            // the second picture has no image: the first one's subtitle stays on
            EngineHost.RunFrames(70);
            Assert.Equal(Missing("Comics/One"), Text(subtitle, "Text"));
            EngineHost.RunFrames(60);
            Assert.Equal(Missing("Comics/Three"), Text(subtitle, "Text"));
            var pictures = widget.GetComponentsInChildren<ComicsImageBlock>().Where(b => b.gameObject.activeSelf).ToArray();
            // Unity's object-to-bool test drops the null sprite, so the active image blocks match
            // the two pictures in order.
            Assert.Equal(comics.storySprites.Where(p => p.storyBoardSprite).Select(p => p.storyBoardSprite), pictures.Select(b => b.imageComponent.sprite));

            // after the last picture its sound is stopped and the closing fade begins; a skip held into it still ends the cutscene
            Keyboard.current.Press(Key.Space);
            // both widgets go within a second of the held skip.
            Assert.True(EngineHost.RunUntil(() => !UI.HasWidget("Comics_story_widget") && !UI.HasWidget("Cutscene_subtitle"), 60));
            comics.audioInstance.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, state);
            // 2 × 3 × 60 is 360 frames for the fade to finish and the callback to run.
            Assert.True(EngineHost.RunUntil(() => ended, 2 * 3 * 60));
        }

        [Fact]
        public void ComicsSkippedWithoutAClosingFadeStillEndThePictureAndItsSound()
        {
            Start();
            var info = ScriptableObject.CreateInstance<CutsceneInfo>();
            // a single shot of ten seconds.
            var comics = new ComicsStoryScene { storySprites = new[] { new ComicsStoryScene.StorySprite { storyBoardSprite = Picture(), subtitle = new LocalizedField { key = "Comics/One" }, duration = 10 } } };
            comics.soundEvent.Guid.Data1 = 9102;
            info.storyScenes.Add(comics);
            var ended = false;
            // the ending plays its cutscene this way
            Global.GetModule<GameStatesModule>().gameStateMachine.SetState(new CutsceneState(info, () => ended = true, true, false));
            EngineHost.Step();
            Assert.True(UI.HasWidget("Comics_story_widget") && UI.HasWidget("Cutscene_subtitle"));

            // a skip held through the first picture ends it and cuts its sound
            Keyboard.current.Press(Key.Space);
            // 2 × 60 + 3 × 60 + 20 is 320 frames, well short of the shot's 600, so the end comes
            // from the skip.
            Assert.True(EngineHost.RunUntil(() => ended, 2 * 60 + 3 * 60 + 20));
            Assert.False(UI.HasWidget("Comics_story_widget") || UI.HasWidget("Cutscene_subtitle"));
            comics.audioInstance.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, state);
        }

        [Fact]
        public void OneVideoShowsEachPhasesSubtitleInTurnThenWaitsOutTheRestOfTheClip()
        {
            Start();
            var info = ScriptableObject.CreateInstance<CutsceneInfo>();
            var video = new OneVideoStoryScene
            {
                videoClip = Clip(3),
                phases = new List<OneVideoStoryScene.Phase>
                {
                    new() { subtitle = new LocalizedField { key = "Video/One" }, duration = 0.5f },
                    new() { subtitle = new LocalizedField { key = "Video/Two" }, duration = 1f },
                },
            };
            info.storyScenes.Add(video);
            var ended = false;
            // this cutscene is set up without a skip widget, as the next line checks.
            Global.GetModule<GameStatesModule>().gameStateMachine.SetState(new CutsceneState(info, () => ended = true, false, false));
            EngineHost.Step();
            Assert.False(UI.HasWidget("Skip_widget"));
            Assert.True(UI.GetWidget("Cutscene_subtitle", out CutsceneSubtitleWidget subtitle));
            Assert.Equal(Missing("Video/One"), Text(subtitle, "Text"));
            // the first phase lasts 0.5 s, 30 frames, so after 40 the second phase's subtitle is
            // up.
            EngineHost.RunFrames(40);
            Assert.True(UI.GetWidget("Cutscene_subtitle", out subtitle));
            Assert.Equal(Missing("Video/Two"), Text(subtitle, "Text"));
            // after 100 frames, past the 1.5 s of phases, the subtitle widget is gone but the
            // video widget stays.
            EngineHost.RunFrames(60);
            Assert.False(UI.HasWidget("Cutscene_subtitle"));
            Assert.True(UI.HasWidget("OneVideo_story_widget"));
            // 3 s of clip less 1.5 s of phases
            EngineHost.RunFrames(80);
            // after 180 frames, the clip's 3 s, the cutscene has not ended yet; it does within 20
            // more.
            Assert.False(ended);
            Assert.True(EngineHost.RunUntil(() => ended, 20));
            Assert.False(UI.HasWidget("OneVideo_story_widget"));
        }

        /// <summary>
        /// an ending asset with its key, call type, priority, conditions and an empty cutscene.
        /// </summary>
        private static EndingInfo Ending(string key, EndingInfo.EndingCallType callType, int priority, params ICondition[] conditions)
            => With(ScriptableObject.CreateInstance<EndingInfo>(), ("key", key), ("endingCallType", callType), ("priority", priority),
                ("conditions", List(conditions)), ("cutsceneInfo", ScriptableObject.CreateInstance<CutsceneInfo>()));

        [Fact]
        public void NightPlaysTheTopPriorityEndingThatHoldsAndCountsItInTheGlobalSave()
        {
            var variables = Start();
            var endings = Game.AddModule<EndingModule>();
            endings.Start();
            // before the list is replaced, the manual endings that hold are the bankruptcy and
            // killer creature endings.
            Assert.Equal(new[] { "BankruptcyEnding", "KillerCreatureEnding" }, endings.GetEligibleEnding(EndingInfo.EndingCallType.Manual).Select(e => e.Key));
            Fixture.Set(endings, "gameEndings", new[]
            {
                Ending("rich", EndingInfo.EndingCallType.Night, 5, new CoinCondition { requiredCoins = 1000 }),
                Ending("poor", EndingInfo.EndingCallType.Night, 1),
                Ending("famous", EndingInfo.EndingCallType.Night, 3),
                Ending("known", EndingInfo.EndingCallType.Night, 3),
                Ending("manual", EndingInfo.EndingCallType.Manual, 9),
            });
            // rich fails its 1000-coin condition and manual has the other call type, so the night
            // endings that hold are the rest, in declared order.
            Assert.Equal(new[] { "poor", "famous", "known" }, endings.GetEligibleEnding(EndingInfo.EndingCallType.Night).Select(e => e.Key));
            var started = new List<string>();
            Game.GetModule<EventGameModule>().EndingEventBus.OnEndingStarted += e => started.Add(e.Key);
            var states = Global.GetModule<GameStatesModule>().gameStateMachine;
            var gameplay = new GameplayState(true);
            Fixture.Set(states, "_currentState", gameplay);
            // sent analytics events are cleared so the check below sees only this ending's.
            GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();

            DayFlow().SetState(new EndingSelectionState());
            // poor has priority 1, famous and known 3; known is picked, so here equal priorities
            // go to the later entry.
            Assert.Equal(new[] { "known" }, started);
            // the gameplay state is marked as exiting and the cutscene state takes over.
            Assert.True(gameplay.ExitingGameplayState);
            Assert.IsType<CutsceneState>(states.CurrentState);
            // the global save records a finished game.
            Assert.True(SaveUtils.GlobalSave.GetModule<AnalyticsSaveModule>().FinishedGameOnce);
            Assert.Contains(GameAnalyticsSDK.GameAnalytics.SentEvents, e => e.ToString().Contains("Ending:known"));
            // its cutscene has no scenes: the menu comes at once, and the run's modules end
            Assert.True(EngineHost.RunUntil(() => states.CurrentState is MainMenuState && Game.modules.Count == 0, 60 * 10));
        }

        [Fact]
        public void ScribbleOnACodexPageFollowsItsFlagAndAsksThePageToRepublishItself()
        {
            var variables = Start();
            var page = new GameObject("Page");
            // inactive while the widget and scribble fields are set, as with the papers.
            page.SetActive(false);
            var widget = page.AddComponent<CodexPageWidget>();
            widget.pageIndexText = Child(page, "Index", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            widget.paperImage = Child(page, "Paper", typeof(Image)).GetComponent<Image>();
            var (locked, unlocked) = (Child(page, "Locked"), Child(page, "Unlocked"));
            With(Child(page, "Scribble").AddComponent<Scribble>(), ("scribbleFlag", "owl_drawing"),
                ("lockedStateObjects", new[] { locked }), ("unlockedStateObjects", new[] { unlocked }));
            page.SetActive(true);
            // page 4 opens locked since the owl_drawing flag is not set yet.
            widget.ContextObject = new ContentPageInfo.ContentPageContext { Page = 4 };
            Assert.True(locked.activeSelf);
            Assert.False(unlocked.activeSelf);
            var republished = new List<int>();
            Game.GetModule<EventGameModule>().CodexBookEventBus.OnPageUpdated += republished.Add;
            // ten frames let start-up updates settle, then they are cleared so only the flag's
            // updates are counted.
            EngineHost.RunFrames(10);
            republished.Clear();

            With(new SetScribbleFlag(), ("flags", new[] { "owl_drawing" })).ProcessAction();
            // the flag action unlocks the scribble at once.
            Assert.True(unlocked.activeSelf);
            Assert.False(locked.activeSelf);
            EngineHost.Step();
            // one step later page 4 is republished once.
            Assert.Equal(new[] { 4 }, republished);
            variables.AddScribbles("owl_drawing", "other");
            variables.RemoveScribbles("other");
            EngineHost.Step();
            // adding the same flag again with another one, then removing the other, raises no
            // further update for this page.
            Assert.Equal(new[] { 4 }, republished);
            // removing the flag locks the scribble again at once.
            variables.RemoveScribbles("owl_drawing");
            Assert.True(locked.activeSelf);
            Assert.False(unlocked.activeSelf);
        }
    }
}
