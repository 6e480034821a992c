/*
 * Drives anomaly providers through their controllers in a bare office and checks, frame by frame,
 * what each one does to the scene. The first four tests reset the shared state and build the
 * office modules and the keyed objects that anomalies look up. They then call
 * BeginActivationProcess with a callback that collects end results and step the engine until the
 * expected change shows. Each then calls Hide and checks that the scene is put back and nothing
 * more happens. The last test checks the conditions that decide whether an anomaly may be used at
 * all.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.TimeVisuals;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class AnomalyTests
    {
        /// <summary>
        /// Shortcut to the run's module container, through which the tests add and read their
        /// modules.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        /// <summary>
        /// Creates the provider asset with an empty conditions list placed ahead of the caller's
        /// pairs, so a provider built with no arguments still has a conditions list; the last test
        /// swaps in a real list afterwards with Set.
        /// </summary>
        private static T New<T>(params (string field, object value)[] fields) where T : AnomalyProvider =>
            With(ScriptableObject.CreateInstance<T>(), fields.Prepend(("conditions", (object)new PolymorphList<ICondition>())).ToArray());

        // the module manager, the event bus and the given modules, started; the office's camera looks down +z from the origin
        private static void Office(params System.Type[] types)
        {
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            Game.AddModule<EventGameModule>();
            foreach (var type in types) Game.AddModule(type);
            // Start runs once the event bus and the requested modules are in; the camera module is
            // added after it and gets the fixed camera through its private gameCamera field.
            Game.Start();
            var fixedCamera = new GameObject("GameCamera").AddComponent<FixedCamera>();
            fixedCamera.unityCamera = fixedCamera.gameObject.AddComponent<Camera>();
            Set(Game.AddModule<CameraModule>(), "gameCamera", fixedCamera);
        }

        // the audio manager the bootstrap made (its settings hookup left out)
        private static void Audio()
        {
            GameModulesHandler.GlobalModules.AddModule<TrustYourDoctor.Core.GameStates.GameStatesModule>().Start();
            var root = new GameObject("Prefabs");
            // The root is inactive before the manager is added, so the manager's Unity callbacks
            // do not run while its instance, transition manager and references are still unset;
            // nothing here reactivates it.
            root.SetActive(false);
            var audio = new GameObject("Audio Manager").AddComponent<AudioManager>();
            audio.transform.SetParent(root.transform);
            // Each pair names a public property of AudioManager, set by reflection on the one
            // manager object.
            foreach (var (property, value) in new (string, object)[] { ("instance", audio), ("TransitionManager", new AudioTransitionManager()),
                         ("references", Resources.Load<FMODEventReference>("FMODEventReferenceDatabase")) })
                typeof(AudioManager).GetProperty(property).SetValue(audio, value);
        }

        private static Transform Furniture(string key, float z)
        {
            // Anomalies refer to furniture by this key; only z is set, which moves the piece along
            // the camera's line of sight.
            var piece = Scenes.Make<Furniture>(key, ("key", key));
            piece.transform.position = new Vector3(0, 0, z);
            return piece.transform;
        }

        // one entry of a provider's private serialized list
        private static System.Array Entry<T>(string type, params (string field, object value)[] fields)
        {
            // The entry types are private classes nested in the provider, hence the NonPublic
            // lookup.
            var entryType = typeof(T).GetNestedType(type, System.Reflection.BindingFlags.NonPublic);
            // A one-element array of the exact nested type is built, because the provider's field
            // is typed as an array of that type and an object[] could not be assigned to it.
            var entries = System.Array.CreateInstance(entryType, 1);
            entries.SetValue(With(System.Activator.CreateInstance(entryType), fields), 0);
            return entries;
        }

        [Fact]
        public void FurnitureVanishesOutOfViewFloatsAndTheLightFlickersUntilTheMultiAnomalyHides()
        {
            Fixture.Reset();
            Office(typeof(OfficeVisualsGameModule));
            var lamp = new BasicLamp { IsOn = true };
            Game.AddModule<LightingGameModule>().CurrentLighting = lamp;
            // z -5 puts the chair behind the camera; the stool and the desk at +5 are in front of
            // it.
            var (chair, stool, desk) = (Furniture("Chair", -5), Furniture("Stool", 5), Furniture("Desk", 5));
            var portrait = Furniture("Portrait", 5).gameObject.AddComponent<MeshRenderer>();
            portrait.sharedMaterial = new Material((Shader)null) { name = "Oil" };
            var scary = new Material((Shader)null) { name = "Scary" };
            var eyes = new GameObject("Eyes");
            // The holder is inactive while WorldPoints is added and given its points, so whatever
            // the component does on enabling already sees them.
            eyes.SetActive(false);
            Set(eyes.AddComponent<WorldPoints>(), "points", new[] { eyes.transform });
            eyes.SetActive(true);
            var eyesPrefab = new GameObject("Eyes view").AddComponent<SpineAnomalyView>();
            // The template stays inactive so it takes no part in the scene itself; the checks
            // below look for the copy under the Eyes point.
            eyesPrefab.gameObject.SetActive(false);
            // Four children under one multi anomaly: the chair and stool may vanish, and the desk
            // floats while Gone matches no furniture. The lamp flickers after a one-second delay
            // for one second at a time. The portrait gets both a material swap and a Spine view at
            // the Eyes point.
            var multi = New<MultiAnomaly>(("anomalies", new AnomalyProvider[]
            {
                New<DisappearingFurnitureAnomaly>(("furnitureTargets", new[] { "Chair", "Stool" })),
                New<GravityAnomaly>(("furniture", new[] { "Desk", "Gone" })),
                New<LightingAnomaly>(("delaySeconds", 1f), ("durationSeconds", 1f)),
                New<PortraitAnomalies>(("materialAnomalies", Entry<PortraitAnomalies>("MaterialAnomalyInfo", ("furnitureKey", "Portrait"), ("material", scary))),
                    ("animationAnomalies", Entry<PortraitAnomalies>("SpineAnomalyInfo", ("worldPointKey", "Eyes"), ("viewPrefab", eyesPrefab)))),
            }));
            var results = new List<AnomalyEndResult>();
            var anomaly = multi.GetAnomalyController();
            // results.Add receives every end result, so the list shows how many reports arrived
            // and of which kind.
            anomaly.BeginActivationProcess(results.Add);

            // the piece behind the camera vanishes on its first frame, the one in view stays; two children succeed, one report
            EngineHost.RunFrames(2);
            Assert.Equal((false, true), (chair.gameObject.activeSelf, stool.gameObject.activeSelf));
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            // the light goes out and comes back, over and over
            for (var i = 0; i < 2; i++)
            {
                // 90 frames, a second and a half at 60 frames a second, covers one delay or
                // duration of one second with room to spare.
                Assert.True(EngineHost.RunUntil(() => !lamp.IsOn, 90));
                Assert.True(EngineHost.RunUntil(() => lamp.IsOn, 90));
            }
            // the desk rises some ten seconds in
            Assert.True(EngineHost.RunUntil(() => desk.position.y > 0.1f, 60 * 20));
            // The stool is not in the gravity list, so it stays at height zero while the desk
            // rises.
            Assert.Equal(0f, stool.position.y);
            // within some ten seconds the portrait turns and eyes look out of it
            Assert.True(EngineHost.RunUntil(() => portrait.sharedMaterial == scary, 60 * 3));
            // The eyes view is found among the children of the Eyes point, where the portrait
            // anomaly put its copy of the prefab.
            var looking = eyes.GetComponentInChildren<SpineAnomalyView>();
            Assert.True(looking.gameObject.activeInHierarchy);
            Assert.True(EngineHost.RunUntil(() => !lamp.IsOn, 90));

            anomaly.Hide();
            // 75 frames give every child time to undo its effect before the checks below.
            EngineHost.RunFrames(75);
            Assert.True(chair.gameObject.activeSelf && lamp.IsOn);
            Assert.Null(chair.GetComponent<FurnitureAnomalyView>());
            Assert.Equal(0f, desk.position.y, 3);
            Assert.Null(desk.GetComponent<GravityAnimation>());
            // The material put back is a copy of the original, which Unity names with the
            // (Instance) suffix, so the check goes by name.
            Assert.Equal("Oil (Instance)", portrait.sharedMaterial.name);
            // The == against null uses Unity's overload, which is true for a destroyed object as
            // well as for a null reference.
            Assert.True(looking == null);
            // Three more seconds with the lamp still on show that the flicker did not resume after
            // Hide.
            EngineHost.RunFrames(60 * 3);
            Assert.True(lamp.IsOn);

            // with no light to flicker the lighting anomaly never starts
            Game.GetModule<LightingGameModule>().CurrentLighting = null;
            results.Clear();
            // A fresh controller with no lamp to work on reports nothing, not even a failure.
            New<LightingAnomaly>().GetAnomalyController().BeginActivationProcess(results.Add);
            Assert.Empty(results);
        }

        [Fact]
        public void ThePigAlarmsTheHandsRunBackAndTheFaceLeavesTheClockAfterItsDelayOrNeverUntilHidden()
        {
            Fixture.Reset();
            Audio();
            Office(typeof(OfficeVisualsGameModule), typeof(TrustYourDoctor.Core.TimeModule.ClassicModeGameTimeModule));
            var clock = new GameObject("Clock");
            // The clock stays inactive until ClockVisual has both arrows and the animation list.
            clock.SetActive(false);
            var pig = new GameObject("Pig", typeof(Animator)).AddComponent<PigAnomaly>();
            // The pig's private animator field is pointed at the Animator made with the object.
            Set(pig, "_animator", pig.GetComponent<Animator>());
            var minute = new GameObject("Minute").transform;
            var visual = With(clock.AddComponent<ClockVisual>(), ("hourArrow", new GameObject("Hour").transform), ("minuteArrow", minute),
                ("clockAnimations", new ClockAnimalAnimation[] { pig }));
            clock.SetActive(true);
            var point = new GameObject("ClockFace");
            point.SetActive(false);
            var face = new GameObject("Point").transform;
            Set(point.AddComponent<WorldPoints>(), "points", new[] { face });
            point.SetActive(true);
            var prefab = new GameObject("Face").AddComponent<SpineAnomalyView>();
            prefab.gameObject.SetActive(false);
            // One step lets the newly active objects run their first frame before any anomaly
            // begins.
            EngineHost.Step();

            var results = new List<AnomalyEndResult>();
            var alarm = New<ClockPigAnomaly>().GetAnomalyController();
            alarm.BeginActivationProcess(results.Add);
            Assert.True(pig.Playing);
            alarm.Hide();
            // A_DoLoop is called directly as the end of a loop; once hidden, the pig stops there.
            visual.A_DoLoop();
            Assert.False(pig.Playing);

            // the reversed time runs the hands back from where they were; hidden, they show the game time again
            var time = Game.GetModule<TrustYourDoctor.Core.TimeModule.TimeGameModule>();
            time.StartDayTimer(new TrustYourDoctor.Core.DayTime.MorningState());
            // 130 frames let the hands finish winding to the morning's time before the speed-up.
            EngineHost.RunFrames(130);
            // A scale of 600 makes ten game minutes pass each real second, so the 60 frames below
            // move the time about ten minutes, checked loosely as 8 to 12.
            time.normalizedTimeScale = 600;
            // The minute hand's angle over 6 degrees gives the minute shown: 180 degrees is 30,
            // and the modulo turns a full 360, rounded to 60, back into 0.
            int Shown() => Mathf.RoundToInt(MiteZa.Extensions.UnityExtensions.GetAngle(minute) / 6) % 60;
            Assert.Equal(time.ElapsedGameTime.minutes, Shown());
            var reversed = New<ReversedTimeAnomaly>().GetAnomalyController();
            reversed.BeginActivationProcess(results.Add);
            var from = time.ElapsedGameTime.minutes;
            EngineHost.RunFrames(60);
            // Adding 60 before the modulo keeps the difference positive across the hour: from 55
            // to 5 gives (5 - 55 + 60) % 60 = 10.
            var passed = (time.ElapsedGameTime.minutes - from + 60) % 60;
            Assert.InRange(passed, 8, 12);
            // The hands ran back as far as the time ran forward: from 55 with 10 passed, the clock
            // shows (55 - 10 + 60) % 60 = 45.
            Assert.Equal((from - passed + 60) % 60, Shown());
            reversed.Hide();
            // One step after Hide is enough for the hands to jump back to the game time.
            EngineHost.Step();
            Assert.Equal(time.ElapsedGameTime.minutes, Shown());
            results.Clear();

            var faceOut = New<FaceOutOfClockAnomaly>(("prefab", prefab));
            var shown = faceOut.GetAnomalyController();
            shown.BeginActivationProcess(results.Add);
            // The face is made inactive under the clock-face point as soon as the anomaly begins,
            // so the true argument is needed to find it.
            var view = face.GetComponentInChildren<SpineAnomalyView>(true);
            Assert.False(view.gameObject.activeSelf);
            // Seven seconds in, the face is still hidden; it comes out within the next six.
            EngineHost.RunFrames(60 * 7);
            Assert.False(view.gameObject.activeSelf);
            Assert.True(EngineHost.RunUntil(() => view.gameObject.activeSelf, 60 * 6));
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            shown.Hide();
            EngineHost.Step();
            Assert.True(view == null);

            // hidden before its delay, the face never comes out
            var early = faceOut.GetAnomalyController();
            // The same provider hands out a second, independent controller.
            early.BeginActivationProcess(results.Add);
            EngineHost.RunFrames(60);
            early.Hide();
            EngineHost.RunFrames(60 * 13);
            Assert.Null(face.GetComponentInChildren<SpineAnomalyView>(true));
            // The list still holds only the first controller's report, so the controller hidden
            // early reported nothing.
            Assert.Single(results);
        }

        [Fact]
        public void SpawnedViewsComeOneByOneAtTheirPointsUpToTheCountAndLeaveOneByOne()
        {
            Fixture.Reset();
            Office();
            var holder = new GameObject("Windows");
            holder.SetActive(false);
            // Three points for a count of two, so at most two of them get a view.
            var points = Enumerable.Range(0, 3).Select(i => new GameObject("Window " + i).transform).ToArray();
            Set(holder.AddComponent<WorldPoints>(), "points", points);
            holder.SetActive(true);
            var prefab = new GameObject("Hand").AddComponent<SpineAnomalyView>();
            prefab.gameObject.SetActive(false);
            var hands = New<ObjectSpawnAnomaly>(("spawnPosKey", "Windows"), ("spawnCount", 2), ("anomalyPrefab", prefab),
                ("delayBeforeSpawn", 1f), ("averageDelayBetweenSpawns", 1f), ("averageDelayBetweenDespawns", 1f));
            // GetComponentsInChildren skips inactive objects by default, so only views that are
            // actually shown are counted.
            SpineAnomalyView[] Shown() => points.SelectMany(p => p.GetComponentsInChildren<SpineAnomalyView>()).ToArray();
            var results = new List<AnomalyEndResult>();
            var anomaly = hands.GetAnomalyController();

            anomaly.BeginActivationProcess(results.Add);
            // Success is reported at once, before any view appears.
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            // With a one-second delay nothing shows at 50 frames, and the first view comes within
            // the next 20.
            EngineHost.RunFrames(50);
            Assert.Empty(Shown());
            Assert.True(EngineHost.RunUntil(() => Shown().Length == 1, 20));
            Assert.Equal(Vector3.one, Shown()[0].transform.localScale);
            EngineHost.RunFrames(45);
            Assert.Single(Shown());
            // The next spawn follows after about the one-second average, so at 45 frames only one
            // shows and the second comes within 40 more.
            Assert.True(EngineHost.RunUntil(() => Shown().Length == 2, 40));
            EngineHost.RunFrames(60 * 3);
            // Three more seconds stay at two: spawnCount caps the views even with a point still
            // free.
            Assert.Equal(2, Shown().Length);

            anomaly.Hide();
            EngineHost.Step();
            // Hide removes one view right away and the other about a second later.
            Assert.Single(Shown());
            Assert.True(EngineHost.RunUntil(() => Shown().Length == 0, 90));

            // hidden before its delay, none comes
            anomaly = hands.GetAnomalyController();
            anomaly.BeginActivationProcess(results.Add);
            EngineHost.RunFrames(30);
            anomaly.Hide();
            EngineHost.RunFrames(60 * 4);
            Assert.Empty(Shown());
        }

        [Fact]
        public void AmbientSoundPlaysOnAndOffUntilHiddenAndWithoutASoundNeverStarts()
        {
            Fixture.Reset();
            Audio();
            Office();
            var focus = new GameObject("DefaultFocus").AddComponent<CameraFocusPoint>();
            focus.point = focus.transform;
            var sound = FMODUnity.RuntimeManager.PathToEventReference("event:/Whispers");
            var manager = AudioManager.instance.TransitionManager;
            string State()
            {
                // none means the manager holds no sound for this reference at all, as opposed to a
                // stopped one.
                if (!manager.TryGetSound(sound, out var data)) return "none";
                data.audioInstance.getPlaybackState(out var state);
                return state.ToString();
            }
            var results = new List<AnomalyEndResult>();
            // Without a sound set, the anomaly never begins and no result arrives.
            New<AmbientSoundAnomaly>().GetAnomalyController().BeginActivationProcess(results.Add);
            Assert.Empty(results);

            var whispers = New<AmbientSoundAnomaly>(("sound", sound), ("delaySeconds", 1f), ("durationSeconds", 1f)).GetAnomalyController();
            whispers.BeginActivationProcess(results.Add);
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            // 45 frames is inside the one-second delay, so nothing is registered yet.
            EngineHost.RunFrames(45);
            Assert.Equal("none", State());
            for (var i = 0; i < 2; i++)
            {
                Assert.True(EngineHost.RunUntil(() => State() == "PLAYING", 90));
                Assert.True(EngineHost.RunUntil(() => State() == "STOPPED", 90));
            }
            Assert.True(EngineHost.RunUntil(() => State() == "PLAYING", 90));

            whispers.Hide();
            // Hide takes the sound out of the manager at once rather than only stopping it.
            Assert.Equal("none", State());
            EngineHost.RunFrames(60 * 4);
            Assert.Equal("none", State());
        }

        [Fact]
        public void AnomalyIsUsableOnlyOutsideLaudanumAndMoreOftenAsTheCurveRisesWithSanity()
        {
            Fixture.Reset();
            // without the sanity module laudanum counts as not working
            Assert.Equal((true, false), (With(new IsLaudanumEffectCondition(), ("invert", true)).Evaluate(), new IsLaudanumEffectCondition().Evaluate()));
            Audio();
            SaveUtils.SaveData.AddModule(new SanitySaveModule());
            SaveUtils.SaveData.New();
            Office(typeof(SanityModule));
            var sanity = Game.GetModule<SanityModule>();
            // the chance grows from none at no sanity to certain at full
            var random = With(new SanityRelatedRandomCondition(), ("statisticCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1))));
            var anomaly = New<ClockPigAnomaly>();
            Set(anomaly, "conditions", List<ICondition>(With(new IsLaudanumEffectCondition(), ("invert", true)), random));
            // Thirty draws must all give the same answer; with a chance of exactly 0 or 1 the
            // outcome is fixed, so one differing draw fails the check.
            bool Always(bool usable) => Enumerable.Range(0, 30).All(_ => anomaly.CanUseAnomaly() == usable);

            Assert.True(Always(false));
            // The test relies on 100 taking sanity from none to full, the curve's end.
            sanity.AddSanityValueDirect(100);
            Assert.True(Always(true));
            sanity.AddSanityValueDirect(-50);
            // 400 draws at a chance of one half average 200; the range 120 to 280 allows 80 either
            // way.
            var halves = Enumerable.Range(0, 400).Count(_ => anomaly.CanUseAnomaly());
            Assert.InRange(halves, 120, 280);

            sanity.AddSanityValueDirect(50);
            // Back at full sanity, laudanum alone blocks use: drinking it makes the effect active,
            // and the inverted condition then fails every draw.
            Game.GetModule<EventGameModule>().InteractableEventBus.InvokeDrankLaudanum();
            Assert.True(sanity.IsLaudanumEffectActive && Always(false));
        }
    }
}
