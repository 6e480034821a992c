/*
 * Each test builds a fresh game with Fixture.Reset, adds only the modules its path needs to the
 * static GameModulesHandler containers and the shared SaveUtils.SaveData, and starts them. It then
 * drives frames through EngineHost and asserts on what the player would see or what was sent.
 * Because the containers and save data are static, the reset must come first in every test, and
 * modules are added before the ones that use them are started.
 */
using System.Linq;
using MiteZa.AnalyticsModule;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Cheats;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.ScriptableScheduleEvents;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Slips mended in the project's code, each caught through the path the program takes.
    /// </summary>
    public class SlipTests
    {
        /// <summary>
        /// These are shorthands for the static containers, so state carries over between tests
        /// unless Fixture.Reset clears it.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static GameModuleContainer Global => GameModulesHandler.GlobalModules;

        /// <summary>
        /// Applies each named field in order through Fixture.Set and returns the same target, so a
        /// component can be added and configured in one expression.
        /// </summary>
        private static T With<T>(T target, params (string field, object value)[] values)
        {
            foreach (var (field, value) in values) Fixture.Set(target, field, value);
            return target;
        }

        [Fact]
        public void SignatureReminderTracksNoNewPatientOnceItsRemindersWereShown()
        {
            Fixture.Reset();
            Fixture.StartGlobals();
            var ui = Global.GetModule<UIModule>();
            var events = Game.AddModule<EventGameModule>();
            events.Start();
            var visitors = Game.AddModule<VisitorModule>();
            Game.AddModule<CameraModule>();
            SaveUtils.SaveData.AddModules(new SaveModule[] { new CharactersSaveModule(), new GlobalVariablesSaveModule() });
            Game.AddModule<GlobalGameVariablesModule>().Start();
            Scenes.ClassicTreatment();
            var items = new GameObject("GameInventories").AddComponent<GameItemsContainer>();
            Fixture.Set(items, "gameItemPoints", new GameItemPoint[0]);
            items.gameObject.AddComponent<GameInventories>().doctorItems = items;
            new SignatureNotifRunner(1);   // as SignatureNotifSchedule makes it, with one reminder

            // One simulated visit: a fresh patient with a one-symptom illness is placed inside
            // directly, its arrival is announced, and its score is raised. It then waits up to 840
            // frames (14 seconds at 60 frames) for the subtitles widget. The leave event is sent
            // whether or not the widget appeared, so the next call starts with no visitor.
            bool Reminded()
            {
                var patient = new PatientModel(ScriptableObject.CreateInstance<CharacterInfoObject>());
                var illness = new Illness(ScriptableObject.CreateInstance<IllnessCategory>(), 4);
                illness.symptoms.Add(ScriptableObject.CreateInstance<DialogueSymptom>());
                patient.TreatmentModel = new TreatmentModel(illness, patient);
                Fixture.Set(visitors, "<InsideProcess>k__BackingField", new PatientVisitProcess(patient, Difficulty.Easy));
                events.VisitorEventBus.InvokeVisitorArrived(patient);
                patient.TreatmentModel.Editor_AddScore(2);   // treated well enough to sign
                var shown = EngineHost.RunUntil(() => ui.HasWidget("TutorialSubtitles"), 60 * 14);
                events.VisitorEventBus.InvokeVisitorLeave(patient);
                return shown;
            }
            Assert.True(Reminded());
            // After the visitor leaves, the subtitles widget is closed.
            Assert.False(ui.HasWidget("TutorialSubtitles"));
            Assert.False(Reminded());   // the one reminder is used up
        }

        [Fact]
        public void TotemCheatOfferedForAHiddenTotemPutsItOnTheShelf()
        {
            Fixture.Reset();
            SaveUtils.SaveData.AddModule(new SanitySaveModule());
            Game.AddModule<EventGameModule>().Start();
            Game.AddModule<CreaturesModule>();
            var info = ScriptableObject.CreateInstance<CreatureInfo>();
            info.creatureKey = "Killer";
            var shelf = new GameObject("Totems");
            var totem = new GameObject("Killer totem");
            totem.transform.SetParent(shelf.transform);
            new GameObject("Model").transform.SetParent(totem.transform);
            With(totem.AddComponent<Totem>(), ("creatureInfo", info));
            shelf.AddComponent<TotemsController>();
            // One frame lets the totem and its controller run their startup before the activated
            // keys are read; none is activated yet.
            EngineHost.Step();
            Assert.Empty(TotemsController.Instance.GetActivatedTotemKeys);

            // The cheat is picked by the description built from the creature key; Single fails the
            // test if there is no match or more than one.
            var cheat = ScriptableObject.CreateInstance<KeyboardCheatsModule>().cheats.OfType<TotemCheat>()
                .Single(c => c.GetStateDescription() == "Add Killer totem");
            Assert.True(cheat.IsAvailable);
            cheat.ExecuteCheat();
            Assert.Equal(new[] { "Killer" }, TotemsController.Instance.GetActivatedTotemKeys);
            // Once the totem is active, the cheat is no longer offered, so it cannot add the same
            // totem twice.
            Assert.False(cheat.IsAvailable);
        }

        [Fact]
        public void EachNightSendsOnlyTheEventsCollectedSinceThePreviousNight()
        {
            Fixture.Reset();
            var analytics = Global.AddModule<AnalyticsGameModule>();
            Global.Start();
            // Clearing the sent list first means only this test's events are compared.
            GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();
            analytics.CollectEvent(new DesignEvent("Day 1", "Use", "Laudanum") { Value = 1 });
            analytics.TriggerCollectedEvents();   // the first night
            analytics.CollectEvent(new DesignEvent("Day 2", "Use", "Laudanum") { Value = 2 });
            analytics.TriggerCollectedEvents();   // the second night
            // Each id joins the event's three parts with colons. Exactly two entries show that the
            // second night did not resend the Day 1 event. The float? cast makes the expected
            // tuples match the type of Value.
            Assert.Equal(new[] { ("Day 1:Use:Laudanum", (float?)1f), ("Day 2:Use:Laudanum", 2f) },
                GameAnalyticsSDK.GameAnalytics.SentEvents.Select(e => (e.EventId, e.Value)));
        }

        [Fact]
        public void InfestationWalkersKeepTheNoiseSetOnTheWaveSample()
        {
            Fixture.Reset();
            Game.AddModule<TrustYourDoctor.Core.OfficeVisuals.OfficeVisualsGameModule>();
            // no wave and no noise: a straight crawl
            var (infestation, pool) = MiscTests.Infestation(40, new DistortedSineWave { frequency = 0, noiseStrength = 0 });
            infestation.BeginInfestation();
            // The infestation is expected to take exactly one walker from the pool.
            var walker = Assert.Single(pool.used);
            for (var i = 0; i < 60; i++)
            {
                EngineHost.Step();
                // The depth stays at 0 on every one of the 60 frames, so no noise is added on top
                // of the sample's settings.
                Assert.Equal(0f, walker.transform.position.z);
            }
        }

        [Fact]
        public void ScreenFadeOutFadesFromOpaqueOverItsDuration()
        {
            Fixture.Reset();
            Global.AddModule<UIModule>().Start();
            var done = false;
            var fade = ScreenFade.GetWidget();
            fade.FadeOut(1f, () => done = true);
            var image = fade.GetComponentInChildren<Image>(true);
            // The fade starts fully opaque at once, before any frame runs.
            Assert.Equal(1f, image.color.a);
            EngineHost.RunFrames(30);
            // Thirty frames into a one-second fade (about halfway at 60 frames), the alpha must be
            // strictly between its ends.
            Assert.InRange(image.color.a, 0.05f, 0.95f);
            // The completion callback must fire within 60 more frames, and the overlay then hides
            // itself.
            Assert.True(EngineHost.RunUntil(() => done, 60));
            Assert.False(image.gameObject.activeSelf);

            // a fade in and out after that shows the overlay again, fully covering while its action runs
            var covered = false;
            // The callback records whether the overlay was active and fully opaque at the moment
            // its action ran.
            fade.StartFadeInOutEffect(0.2f, 0f, () => covered = image.gameObject.activeInHierarchy && image.color.a == 1f);
            Assert.True(EngineHost.RunUntil(() => covered, 60));
        }
    }
}
