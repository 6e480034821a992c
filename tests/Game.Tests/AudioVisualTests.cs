/*
 * Checks the game's audio, camera, lighting, clock and skin behaviour against a booted set of
 * global modules. Most tests start the globals and audio manager, add the run modules they need to
 * the game container, then raise bus events or press simulated keys and step the engine. Sound
 * checks read the FMOD playback and pause state of instances that the audio manager's transition
 * manager holds, keyed by event GUID. xUnit makes one instance of the class per test, so Dispose
 * ends the boot after each one.
 */
using System;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.TimeVisuals;
using MiteZa.Extensions;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.MainMenu.UI;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    public class AudioVisualTests : IDisposable
    {
        public void Dispose() => EndBoot(EventSystemAndCameraPoint);

        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static GameModuleContainer Global => GameModulesHandler.GlobalModules;

        // ---- music and ambience ----

        private static AudioData Sound(FMOD.GUID guid) =>
            AudioManager.instance.TransitionManager.TryGetSound(guid, out var data) ? data : null;

        /// <summary>
        /// A paused sound is reported as paused ahead of its playback state, so it is told apart
        /// from one that is playing; the sound must be registered for Sound to find it.
        /// </summary>
        private static string State(FMOD.GUID guid)
        {
            var data = Sound(guid);
            data.audioInstance.getPlaybackState(out var state);
            data.audioInstance.getPaused(out var paused);
            return paused ? "paused" : state.ToString();
        }

        [Fact]
        public void MenuMusicHandsOverToTheAmbienceWhichPlaysThroughThePauseUntilTheMenuAgain()
        {
            var (_, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            var refs = AudioManager.instance.references;
            // The ambience is the manager's fixed ambient slot, while the menu music and the day
            // and night ambiences are looked up through their event references.
            var (music, ambience, day, night) = (refs.mainMenuMusic.Guid, AudioManager.AmbientSoundGuid, refs.dayAmbiance.Guid, refs.nightAmbiance.Guid);
            Assert.Equal("PLAYING", State(music));

            // a new classic game: its opening cutscene (of no music) stops the menu music, and a held skip ends it
            ModeButton(menu, 0).onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is CutsceneState, 60 * 10));
            EngineHost.RunFrames(5);
            Assert.Equal("STOPPED", State(music));
            // Space stays down through the whole wait and is released only once gameplay begins.
            Keyboard.current.Press(Key.Space);
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 10));
            Keyboard.current.Release(Key.Space);
            EngineHost.RunFrames(5);
            // the day begins: the ambience and the day's ambience play
            Assert.Equal(("STOPPED", "PLAYING", "PLAYING", "STOPPED"), (State(music), State(ambience), State(day), State(night)));

            // the pause pauses the day's ambience; the music goes on
            Global.GetModule<UIModule>().widgetCommand.Execute(new Argument("Pause", "Untitled"));
            PauseWidget pause = null;
            Assert.True(EngineHost.RunUntil(() => Global.GetModule<UIModule>().GetWidget("Pause", out pause), 10));
            Assert.Equal(("paused", "PLAYING"), (State(day), State(ambience)));

            // back in the main menu only the menu music plays
            Field<Button>(pause, "mainMenuButton").onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is MainMenuState, 60 * 10));
            Assert.Equal(("PLAYING", "STOPPED", "STOPPED"), (State(music), State(ambience), State(day)));
        }
    
        // after a clean start: the bootstrap's globals and audio manager
        private static void Globals()
        {
            // Input is reset first, so no key or mouse state carries over from an earlier test.
            InputSystem.Reset();
            StartGlobals();
        }

        // a run's game modules: the event module and the given ones
        private static EventGameModule Run(params Type[] modules)
        {
            // The event module goes in first, and Start runs once all requested modules are added.
            var events = Game.AddModule<EventGameModule>();
            foreach (var module in modules) Game.AddModule(module);
            Game.Start();
            return events;
        }

        private static EventGameModule GlobalsAndAudio(params Type[] modules)
        {
            Globals();
            return Run(modules);
        }

        [Fact]
        public void DayNightPauseAndTheManipulatorSwitchTheirSoundsAndTheAmbienceIsSwappedOnlyWhereItMayPlay()
        {
            Fixture.Reset();
            var events = GlobalsAndAudio();
            var refs = AudioManager.instance.references;
            var (ambience, day, night, vile) = (AudioManager.AmbientSoundGuid, refs.dayAmbiance.Guid, refs.nightAmbiance.Guid, refs.vileThemeMusic.Guid);
            var manipulator = new GameObject("Manipulator");
            manipulator.SetActive(false);
            // The creature sits on an inactive object, so its own Unity callbacks do not run; it
            // is only passed along the bus.
            var creature = manipulator.AddComponent<TrustYourDoctor.Runtime.Creatures.DailyManipulatorCreature>();

            events.DayFlowEventsBus.InvokeChangeDayState(new MorningState());
            Assert.Equal(("PLAYING", "STOPPED"), (State(day), State(night)));
            events.DayFlowEventsBus.InvokeChangeDayState(new NightState());
            Assert.Equal(("STOPPED", "PLAYING"), (State(day), State(night)));
            // the conclusion leaves the sounds as they are
            events.DayFlowEventsBus.InvokeChangeDayState(new DayConclusionState());
            // Pause and resume are checked on the night sound, which the conclusion left playing.
            events.UIEventBus.InvokePauseEntered();
            Assert.Equal("paused", State(night));
            events.UIEventBus.InvokePauseExited();
            Assert.Equal("PLAYING", State(night));

            // the manipulator's theme takes over the ambience, ignores the pause and gives the ambience back
            events.DayFlowEventsBus.InvokeChangeDayState(new MorningState());
            // The theme stops the slot's ambience but leaves the day's ambience playing.
            events.CreaturesEventBus.InvokeCreatureActivated(creature);
            Assert.Equal(("STOPPED", "PLAYING", "PLAYING"), (State(ambience), State(vile), State(day)));
            events.UIEventBus.InvokePauseEntered();
            Assert.Equal(("PLAYING", "paused"), (State(vile), State(day)));
            events.UIEventBus.InvokePauseExited();
            // Deactivating the creature stops the theme and starts the slot's ambience again.
            events.CreaturesEventBus.InvokeCreatureDectivated(creature);
            Assert.Equal(("PLAYING", "STOPPED"), (State(ambience), State(vile)));

            // a mode's own ambience replaces the event in the slot and plays on, but not at night
            var other = RuntimeManager.PathToEventReference("event:/Other");
            AudioManager.instance.SetAmbientMusic(other);
            // One step applies SetAmbientMusic, after which the slot's current GUID is the new
            // event's.
            EngineHost.Step();
            Assert.Equal((other.Guid, "PLAYING"), (Sound(ambience).CurrentGuid, State(ambience)));
            events.DayFlowEventsBus.InvokeChangeDayState(new NightState());
            AudioManager.instance.SetAmbientMusic(refs.ambienceMusic);
            EngineHost.Step();
            // At night the slot takes the new event but stays stopped.
            Assert.Equal((refs.ambienceMusic.Guid, "STOPPED"), (Sound(ambience).CurrentGuid, State(ambience)));
        }
    
        [Fact]
        public void TemporarySoundsLeaveTheManagerOnceATransitionStopsThemAndAStoppedPausedSoundPlaysAgain()
        {
            Fixture.Reset();
            var events = GlobalsAndAudio();
            var manager = AudioManager.instance.TransitionManager;
            var (once, kept) = (RuntimeManager.PathToEventReference("event:/Once"), RuntimeManager.PathToEventReference("event:/Kept"));
            // Once is registered as temporary; kept is an ordinary sound played at a position, and
            // its AudioData is held on to so it can be played again.
            manager.GetSound(once, temporary: true).Play();
            var sound = manager.GetSound(kept).Play(Vector3.one);
            events.UIEventBus.InvokePauseEntered();
            // The pause leaves the temporary sound registered.
            Assert.True(manager.TryGetSound(once, out _));
            Assert.Equal("paused", State(kept.Guid));

            events.DayFlowEventsBus.InvokeChangeDayState(new NightState());
            // The day-state change stops both sounds: the temporary one is dropped from the
            // manager, and the kept one stays registered as stopped.
            Assert.Equal((false, "STOPPED"), (manager.TryGetSound(once, out _), State(kept.Guid)));
            // Playing the kept AudioData again restarts the stopped sound.
            sound.Play();
            Assert.Equal("PLAYING", State(kept.Guid));
        }

        // ---- a spoken line's sound, stopped early ----

        // the sound of the line being spoken, as the speaker's coroutine holds it
        private static EventInstance SpokenSound(System.Collections.IEnumerator speech)
        {
            // Searches the speech iterator's instance fields for an object whose type declares
            // playedSound and reads it as a nullable EventInstance; Value throws if it holds none.
            foreach (var field in speech.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.FieldType.GetField("playedSound") is { } played)
                    return ((EventInstance?)played.GetValue(field.GetValue(speech))).Value;
            throw new MissingFieldException("playedSound");
        }

        [Fact]
        public void TotemSpeechSkippedStopsTheLinesSoundAndGoesOnToTheNextLine()
        {
            Fixture.Reset();
            GlobalsAndAudio();
            var totemObject = new GameObject("Totem", typeof(Animator));
            totemObject.SetActive(false);
            var totem = totemObject.AddComponent<TrustYourDoctor.CreaturesSystem.Totem>();
            totem.speakSound = RuntimeManager.PathToEventReference("event:/Totem/Speak");
            // Each entry has only a localization key, so the subtitles' context key tells which
            // line is current.
            var lines = JsonUtility.FromJson<Lines>("{'lines':[{'messageLocalized':{'key':'Totem/One'}},{'messageLocalized':{'key':'Totem/Two'}}]}").lines;
            var speech = new TotemSpeaker().E_Speak(lines, totem);
            // StartCoroutine runs the speech up to its first yield at once, which is why the
            // widget and the first sound can be checked without stepping.
            Singleton<GameModuleManager>.Instance.StartCoroutine(speech);
            var ui = Global.GetModule<UIModule>();
            Assert.True(ui.GetWidget("TotemSubtitles", out TutorialTextWidget subtitles));
            var first = SpokenSound(speech);
            first.getPlaybackState(out var state);
            // The first line's sound is playing, the subtitles show its key, and the totem's Speak
            // flag is set.
            Assert.Equal((PLAYBACK_STATE.PLAYING, "Totem/One", true), (state, subtitles.CurrentContext.key, totemObject.GetComponent<Animator>().GetBool(Animator.StringToHash("Speak"))));

            // Skipping ends the first line: two frames later its sound handle is no longer valid
            // and the second line's sound plays.
            Field<Button>(subtitles, "skipButton").onClick.Invoke();
            EngineHost.RunFrames(2);
            Assert.False(first.isValid());
            var second = SpokenSound(speech);
            second.getPlaybackState(out state);
            Assert.Equal((PLAYBACK_STATE.PLAYING, "Totem/Two"), (state, subtitles.CurrentContext.key));

            // the last line runs its four seconds out and its sound plays on; the subtitles go
            EngineHost.RunFrames(60 * 4 + 30);
            second.getPlaybackState(out state);
            Assert.Equal((PLAYBACK_STATE.PLAYING, false, false), (state, ui.HasWidget("TotemSubtitles"), totemObject.GetComponent<Animator>().GetBool(Animator.StringToHash("Speak"))));
        }

        /// <summary>
        /// JsonUtility cannot read a top-level array, so the lines are wrapped in a field.
        /// </summary>
        [Serializable]
        private class Lines
        {
            public TrustYourDoctor.Core.Dialogues.DialogueEntry[] lines;
        }
    
        // ---- the camera ----

        // a focus point of the office scene, with its collider and its camera point
        private static CameraFocusPoint Point(string name, FixedCamera.FocusPointsType type, Vector3 at, float timeScale = -1)
        {
            var go = new GameObject(name);
            // The object stays inactive while the focus point gets its camera point, key, type,
            // time scale and collider, so the component starts with all of them set.
            go.SetActive(false);
            var focus = go.AddComponent<CameraFocusPoint>();
            focus.point = new GameObject(name + " view").transform;
            focus.point.position = at;
            (focus.cameraFocusType, focus.key, focus.timeScaleWhenFocused) = (type, name, timeScale);
            // pointCollider is private, hence Fixture.Set; Collider reads the MeshCollider's
            // enabled flag back to tell whether the point can be clicked.
            Fixture.Set(focus, "pointCollider", go.AddComponent<MeshCollider>());
            go.SetActive(true);
            return focus;
        }

        private static bool Collider(CameraFocusPoint focus) => focus.GetComponent<MeshCollider>().enabled;

        [Fact]
        public void CameraGlidesToAPointByKeyOrDirectionAndTheFocusedPointIsNotClickableNorRunsTheClockOnItsOwn()
        {
            Fixture.Reset();
            var events = GlobalsAndAudio(typeof(TrustYourDoctor.Core.TimeModule.ClassicModeGameTimeModule), typeof(CameraModule));
            var (time, camera) = (Game.GetModule<TrustYourDoctor.Core.TimeModule.TimeGameModule>(), Game.GetModule<CameraModule>());
            // The desk sits at the origin and the book 10 units along z, with a time scale of 0.5
            // while it is focused.
            var (desk, book) = (Point("Desk", FixedCamera.FocusPointsType.Default, Vector3.zero), Point("Book", FixedCamera.FocusPointsType.Book, new Vector3(0, 0, 10), 0.5f));
            // The points are linked both ways, so a left or right direction moves between them.
            desk.rightFocusPoint = book;
            book.leftFocusPoint = desk;
            var changes = new System.Collections.Generic.List<string>();
            events.CameraEventBus.OnFocusPointChanged += p => changes.Add(p.key);
            camera.FocusCamera(FixedCamera.FocusPointsType.Default);
            // 40 frames let the camera settle on the desk first.
            EngineHost.RunFrames(40);

            var reached = 0;
            camera.FocusCamera("Book", () => reached++);
            EngineHost.RunFrames(15);
            // After 15 frames the glide is under way, strictly between the two points, and the
            // callback has not run.
            Assert.InRange(camera.Camera.transform.position.z, 1f, 9f);
            Assert.Equal(0, reached);
            EngineHost.RunFrames(20);
            // At 35 frames the camera is at the book, and the callback has run once.
            Assert.Equal((new Vector3(0, 0, 10), 1), (camera.Camera.transform.position, reached));
            // The focused book's collider is off while the desk's is on, and the book's 0.5 has
            // become the time module's focus time scale.
            Assert.Equal((false, true, 0.5f, FixedCamera.FocusPointsType.Book), (Collider(book), Collider(desk), time.focusPointTimeScale, camera.CurrentFocusType));
            // Focusing the point already in focus runs the callback at once, with no frame
            // stepped.
            camera.FocusCamera(book, () => reached++);
            Assert.Equal(2, reached);

            // the left key's direction goes back to the desk; a locked camera stays where it is
            events.CameraEventBus.InvokeDirectionSet(Vector2Int.left);
            EngineHost.RunFrames(35);
            // Leaving the book turns its collider back on and puts the focus time scale back to 1.
            Assert.Equal((Vector3.zero, true, 1f), (camera.Camera.transform.position, Collider(book), time.focusPointTimeScale));
            // While locked, a direction, a click on the book and a direct focus call are all
            // ignored: the camera stays at the origin and the callback count stays at 2.
            camera.isLocked = true;
            events.CameraEventBus.InvokeDirectionSet(Vector2Int.right);
            book.Interact();
            camera.FocusCamera(book, () => reached++);
            EngineHost.RunFrames(35);
            Assert.Equal((Vector3.zero, 2), (camera.Camera.transform.position, reached));
            // The change event fired once per arrival, and never for the refocus on the book or
            // the locked attempts.
            Assert.Equal(new[] { "Desk", "Book", "Desk" }, changes);
        }
    
        [Fact]
        public void ZoomKeyOnTheBookZoomsInPansWithTheMouseAndExitZoomsBackOut()
        {
            Fixture.Reset();
            SaveUtils.SaveData.AddModule<CodexSaveModule>(false);
            var events = GlobalsAndAudio(typeof(TrustYourDoctor.Core.TimeModule.ClassicModeGameTimeModule), typeof(CameraModule), typeof(TrustYourDoctor.Core.Illnesses.IllnessCodexGameModule));
            var camera = Game.GetModule<CameraModule>();
            var (desk, book) = (Point("Desk", FixedCamera.FocusPointsType.Default, Vector3.zero), Point("Book", FixedCamera.FocusPointsType.Book, new Vector3(0, 0, 10)));
            var zoom = new GameObject("CameraZoom");
            zoom.SetActive(false);
            var zoomer = zoom.AddComponent<CameraZoom>();
            // The zoom moves depth 1 forward from the focus point and pans within extents of 2 by
            // 1; the test reads the dead zone and border fractions against the mouse's distance
            // from the screen centre.
            With(zoomer, ("extents", new Vector2(2, 1)), ("deadzoneFraction", new Vector2(0.2f, 0.2f)),
                ("bordersFraction", new Vector2(0.8f, 0.8f)), ("depth", 1f), ("zoomDuration", 0.25f));
            zoom.SetActive(true);
            var input = Global.GetModule<InputModule>();
            input.SetInputProfileToDefault();
            // The mouse starts at the screen centre, inside the dead zone, so entering the zoom
            // adds no pan.
            Mouse.current.Move(new Vector2(Screen.width / 2f, Screen.height / 2f));
            camera.FocusCamera(desk);
            EngineHost.RunFrames(40);
            Vector3 At() => camera.Camera.transform.position;

            // away from the book the key does nothing
            Keyboard.current.Press(Key.Z);
            Keyboard.current.Release(Key.Z);
            EngineHost.RunFrames(20);
            Assert.Equal(Vector3.zero, At());
            camera.FocusCamera(book);
            EngineHost.RunFrames(40);
            Keyboard.current.Press(Key.Z);
            Keyboard.current.Release(Key.Z);
            EngineHost.RunFrames(20);
            // The zoom switches input to its own profile and moves the camera from z 10 to 11, by
            // the depth of 1.
            Assert.IsType<CameraZoomInputProfile>(input.ActiveInputProfile);
            Assert.Equal(new Vector3(0, 0, 11), At());

            // the mouse past the right border pans the whole extent, half way between dead zone and border half of it, inside the dead zone none
            Mouse.current.Move(new Vector2(Screen.width - 1, Screen.height / 2f));
            EngineHost.RunFrames(2);
            // At the right edge the mouse is about 1.0 of half the screen out, past the 0.8
            // border, so x pans the full extent of 2.
            Assert.Equal(new Vector3(2, 0, 11), At());
            Mouse.current.Move(new Vector2(Screen.width * 0.75f, Screen.height / 2f));
            EngineHost.RunFrames(2);
            // At three quarters of the width the mouse is 0.5 out, midway between 0.2 and 0.8,
            // which gives half of 2, that is 1.
            Assert.Equal(new Vector3(1, 0, 11), At());
            Mouse.current.Move(new Vector2(Screen.width / 2f + 10, Screen.height / 2f));
            EngineHost.RunFrames(2);
            // Ten pixels right of centre lies inside the 0.2 dead zone on any screen wider than
            // 100 pixels, so the pan is back at 0.
            Assert.Equal(new Vector3(0, 0, 11), At());

            Keyboard.current.Press(Key.Escape);
            Keyboard.current.Release(Key.Escape);
            EngineHost.RunFrames(20);
            // Escape leaves the zoom: the camera returns to the book's point, and the zoom profile
            // is no longer active.
            Assert.Equal(new Vector3(0, 0, 10), At());
            Assert.IsNotType<CameraZoomInputProfile>(input.ActiveInputProfile);
        }
    
        // ---- lights ----

        [Fact]
        public void LampGoesOffAtEachConclusionAndOnInTheMorningUntilItsDaysRunOutAndBoughtKeroseneLightsANewOne()
        {
            Fixture.Reset();
            var office = new OfficeStateSaveModule();
            // The saved lamp starts with charge 2, so it lasts through one conclusion and burns
            // out at the second.
            Fixture.Set(office, "lightingData", new LightingSaveDTO { type = LightingType.BasicLamp, charge = 2 });
            SaveUtils.SaveData.AddModule(office);
            Globals();
            // The classic game mode is set before the lighting module starts.
            Global.GetModule<TrustYourDoctor.Runtime.SaveMap.SavesMapGameModule>().SetGameMode(SaveNode.GameMode.ClassicMode);
            var events = Run(typeof(LightingGameModule));
            var lighting = Game.GetModule<LightingGameModule>();
            var switches = new System.Collections.Generic.List<string>();
            events.LightingEventBus.OnLightSwitch += on => switches.Add(on ? "on" : "off");
            events.LightingEventBus.OnLightFinished += () => switches.Add("finished");
            // a glowing surface of the office
            var surface = new GameObject("Surface");
            surface.SetActive(false);
            surface.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var glow = surface.AddComponent<LightDepEmission>();
            // The glow writes white to _EmissionColor while the light is on and black while it is
            // off, so Shown's red channel reads 1 or 0.
            With(glow, ("prop", "_EmissionColor"), ("valueLightOn", Color.white), ("valueLightOff", Color.black));
            surface.SetActive(true);
            // One step lets the new objects run their first frame before the lamp is looked up.
            EngineHost.Step();

            var lamp = UnityEngine.Object.FindObjectOfType<LightingToolPresenter>();
            (bool particles, float light, float surface) Shown() => (lamp.transform.Find("Particles").gameObject.activeSelf,
                lamp.GetComponentInChildren<Light>().intensity, surface.GetComponent<MeshRenderer>().material.GetColor(Shader.PropertyToID("_EmissionColor")).r);
            Assert.Equal((true, 1f, 1f), Shown());
            // a lamp is not switched by hand
            lamp.GetComponent<LightingToolView>().MouseClick();
            // The click on the lamp's view leaves the lighting on.
            Assert.True(lighting.CurrentLighting.IsOn);

            events.DayFlowEventsBus.InvokeChangeDayState(new DayConclusionState());
            EngineHost.RunFrames(40);
            Assert.Equal((false, 0f, 0f), Shown());
            // The conclusion spent one charge, which shows as 1 in the save JSON.
            Assert.Contains("\"charge\":1", office.GetJsonSaveData());
            events.DayFlowEventsBus.InvokeChangeDayState(new MorningState());
            EngineHost.RunFrames(40);
            Assert.Equal((true, 1f, 1f), Shown());

            // the last day burns it out: the lamp is taken away and no light comes unless kerosene was bought
            events.DayFlowEventsBus.InvokeChangeDayState(new DayConclusionState());
            // At the second conclusion the charge runs out, and within one step the lamp object is
            // destroyed and the lighting cleared.
            EngineHost.Step();
            Assert.True(lamp == null);
            Assert.Null(lighting.CurrentLighting);
            events.DayFlowEventsBus.InvokeChangeDayState(new MorningState());
            Assert.Null(lighting.CurrentLighting);
            // After the restock the lamp returns on the next morning, following a night, with a
            // duration of 600.
            new TrustYourDoctor.Core.DayConclusion.Kerosene().Restock();
            events.DayFlowEventsBus.InvokeChangeDayState(new NightState());
            events.DayFlowEventsBus.InvokeChangeDayState(new MorningState());
            EngineHost.Step();
            lamp = UnityEngine.Object.FindObjectOfType<LightingToolPresenter>();
            Assert.Equal((true, 1f, 1f), Shown());
            Assert.Equal(600f, lighting.CurrentLighting.Duration);
            // The lamp switches off at the first conclusion and on in the morning, then goes off
            // and finishes at the burn-out and comes on again as the new lamp; the morning without
            // a lamp adds nothing.
            Assert.Equal(new[] { "off", "on", "off", "finished", "on" }, switches);
        }
    
        // ---- the clock ----

        [Fact]
        public void ClockShowsTheSetTimeThenFollowsTheGameTimeAndTheBirdSingsAtTheStatesEndUntilTurnedOff()
        {
            Fixture.Reset();
            GlobalsAndAudio(typeof(TrustYourDoctor.Core.OfficeVisuals.OfficeVisualsGameModule), typeof(ClassicModeGameTimeModule));
            var time = Game.GetModule<TimeGameModule>();
            var clock = new GameObject("Clock");
            clock.SetActive(false);
            var (hour, minute) = (new GameObject("Hour").transform, new GameObject("Minute").transform);
            var bird = new GameObject("Bird", typeof(Animator)).AddComponent<Bird>();
            Fixture.Set(bird, "_animator", bird.GetComponent<Animator>());
            var visual = clock.AddComponent<ClockVisual>();
            // defaultTime 6:30 is what the clock shows before any day timer runs.
            With(visual, ("hourArrow", hour), ("minuteArrow", minute), ("defaultTime", new TimeRange(6, 30)), ("clockAnimations", new ClockAnimalAnimation[] { bird }));
            clock.SetActive(true);
            EngineHost.Step();
            (float, float) Hands() => ((float)Math.Round(hour.GetAngle(), 1), (float)Math.Round(minute.GetAngle(), 1));
            // At 6:30 the hour hand is at 6.5 × 30 = 195 degrees and the minute hand at 30 × 6 =
            // 180.
            Assert.Equal((195f, 180f), Hands());
            Assert.Same(visual, Game.GetModule<TrustYourDoctor.Core.OfficeVisuals.OfficeVisualsGameModule>().clockVisual);

            // the morning's seven: the hands wind there in two seconds, then follow the game time
            time.StartDayTimer(new MorningState());
            EngineHost.RunFrames(60);
            // Seven is 210 degrees; one second into the two-second wind, the hour hand is still
            // short of it, between 200 and 205.
            Assert.InRange(Hands().Item1, 200f, 205f);
            EngineHost.RunFrames(65);
            // Once wound, the hands follow the game time a little past seven.
            Assert.InRange(Hands().Item1, 211f, 214f);
            // with a game hour a second, the bird sings at the morning's end
            time.normalizedTimeScale = 3600;
            // At a scale of 3600 a game hour passes each second, so 70 frames later the morning
            // has ended at eight: hour hand 8 × 30 = 240, minute hand 0, and the bird sings.
            EngineHost.RunFrames(70);
            Assert.Equal((240f, 0f, true), (Hands().Item1, Hands().Item2, bird.Playing));
            // the night's nine in the evening shows as nine
            time.normalizedTimeScale = 0;
            time.StartDayTimer(new NightState());
            // With time frozen, the night's start at nine shows as 9 × 30 = 270 once the hands
            // have wound there.
            EngineHost.RunFrames(125);
            Assert.Equal((270f, 0f), Hands());
            time.normalizedTimeScale = 3600;
            // the reversed-time anomaly runs the hands back from there, and forward again shows the game time
            visual.SetDirection(ClockVisual.ClockDirection.Reversed);
            EngineHost.RunFrames(30);
            // Half a second reversed at an hour a second runs back half an hour: 270 - 15 = 255
            // for the hour hand, with the minute hand near 180.
            Assert.InRange(Hands().Item1, 253f, 257f);
            Assert.InRange(Hands().Item2, 168f, 192f);
            visual.SetDirection(ClockVisual.ClockDirection.Forward);
            EngineHost.Step();
            // Forward again, one step jumps to the game time, which has gone on half an hour: 270
            // + 15 = 285.
            Assert.InRange(Hands().Item1, 283f, 287f);

            // its loops replay slowly; turned off, the bird ends at its next loop
            visual.A_DoLoop();
            // A loop slows the bird's animator to half speed.
            Assert.Equal(0.5f, bird.GetComponent<Animator>().speed);
            Game.GetModule<EventGameModule>().TimeEventBus.InvokeAlarmStarted(ClockAlarmType.Off);
            // Turning the alarm off does not stop the bird mid-song; at the next loop it stops and
            // its speed is back to 1.
            Assert.True(bird.Playing);
            visual.A_DoLoop();
            Assert.Equal((false, 1f), (bird.Playing, bird.GetComponent<Animator>().speed));
        }
    
        // ---- skins ----

        private static TrustYourDoctor.Runtime.Skin.SkinInfo Skin(string key, int priority, params TrustYourDoctor.GameConditions.ICondition[] conditions) =>
            new TrustYourDoctor.Runtime.Skin.SkinInfo { key = key, priority = priority, skinConditions = List(conditions) };

        // the pet as its prefab is made, wearing the skin its selector picks when it starts
        private static string PetSkin(params TrustYourDoctor.Runtime.Skin.SkinInfo[] skins)
        {
            var pet = new GameObject("Owl");
            // The pet stays inactive while the view's skeleton, the default skin and the
            // candidates are set, so the selector has everything when it starts.
            pet.SetActive(false);
            var skeleton = pet.AddComponent<Spine.Unity.SkeletonMecanim>();
            Fixture.Set(pet.AddComponent<TrustYourDoctor.Runtime.Pet.PetView>(), "skeletonMecanim", skeleton);
            var selector = pet.AddComponent<TrustYourDoctor.Runtime.Skin.SkinSelector>();
            Fixture.Set(selector, "defaultSkin", Skin("default", 0));
            Fixture.Set(selector, "skinInfos", skins);
            pet.SetActive(true);
            // One step runs the start, in which the selector applies its pick.
            EngineHost.Step();
            // The skin's name, or null if the skeleton wears none.
            return skeleton.Skeleton.Skin?.Name;
        }

        [Fact]
        public void PetWearsTheFirstOfTheHighestPrioritySkinsWhoseConditionsAllHoldAndADlcSkinOnlyWithItsDlc()
        {
            Fixture.Reset();
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            Globals();
            Run(typeof(TrustYourDoctor.Core.GameVariables.GlobalGameVariablesModule));
            // Only the winter flag is set in this run, and the first case shows the dlc condition
            // does not hold here.
            Game.GetModule<TrustYourDoctor.Core.GameVariables.GlobalGameVariablesModule>().AddFlags("winter");
            var dlc = new TrustYourDoctor.Core.Dlc.HasDlc();
            Fixture.Set(dlc, "dlcName", "Halloween");
            TrustYourDoctor.GameConditions.ICondition Flags(params string[] flags) => new TrustYourDoctor.StorySystem.HasFlagCondition { requiredFlags = flags };

            // Pumpkin at 9 fails its dlc and snow also needs night, so no candidate holds and the
            // default is worn.
            Assert.Equal("default", PetSkin(Skin("pumpkin", 9, dlc), Skin("snow", 1, Flags("winter", "night"))));
            // Scarf and snow both hold at priority 1, the highest that holds, and scarf comes
            // first; pumpkin at 9 fails, and plain at -1 ranks below them.
            Assert.Equal("scarf", PetSkin(Skin("plain", -1), Skin("scarf", 1, Flags("winter")), Skin("snow", 1, Flags("winter")), Skin("pumpkin", 9, dlc)));
            // Snow at 2 fails, so plain wins even at -1: the default at priority 0 is worn only
            // when no candidate holds.
            Assert.Equal("plain", PetSkin(Skin("plain", -1), Skin("snow", 2, Flags("winter", "night"))));
        }
    }
}
