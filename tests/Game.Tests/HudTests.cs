/*
 * Checks HUD widgets that show a game value and follow it as the game changes it. Each test resets
 * the fixture and builds its widget with Scenes.Make, which fills serialized fields by name. It
 * then changes the value through the module, event bus or component behind the widget and reads
 * back text, rotation, fill, colour or active state. EngineHost.Step and RunFrames advance the
 * engine where a widget needs frames to start up or a timed change to play out.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.Common.Profile;
using MiteZa.Core.Localization;
using MiteZa.SaveSystem;
using TMPro;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI;
using com.MiteZa.Misc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // the in-game HUD widgets that show the player a game value as the game changes it
    public class HudTests
    {
        /// <summary>
        /// Read on every use, so it follows the container that Fixture.Reset puts in place.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        [Fact]
        public void CandleWidgetShowsEachSignedLightTimeAddedUntilDisabled()
        {
            Fixture.Reset();
            var events = Game.AddModule<EventGameModule>();
            var text = new GameObject("Bonus").AddComponent<TextMeshProUGUI>();
            var widget = Scenes.Make<CandleTimeWidget>("CandleTime", ("lightBonusText", text), ("animator", Scenes.AnimatedPanel().animator));
            // One frame is stepped so that the widget's startup has run before any light time is
            // sent.
            EngineHost.Step();

            events.LightingEventBus.InvokeOnLightTimeAdded(90);
            // 90 seconds show as a signed minutes:seconds value, +01:30.
            Assert.Equal("+01:30", text.text);
            events.LightingEventBus.InvokeOnLightTimeAdded(-45);
            // A negative amount gets a minus sign, so -45 shows as -00:45.
            Assert.Equal("-00:45", text.text);

            widget.gameObject.SetActive(false);
            events.LightingEventBus.InvokeOnLightTimeAdded(30);
            // A disabled widget stops following the bus, so the text keeps -00:45.
            Assert.Equal("-00:45", text.text);
        }

        [Fact]
        public void CountdownClockTurnsItsHandAndFillToTheTimeLeftAndFlashesTheTimeLostOrGained()
        {
            Fixture.Reset();
            var countdown = Game.AddModule<CountdownModule>();
            var handle = new GameObject("Handle", typeof(RectTransform)).GetComponent<RectTransform>();
            var fill = new GameObject("Fill").AddComponent<Image>();
            var blip = new GameObject("Blip", typeof(RectTransform)).AddComponent<Image>();
            var blipTransform = blip.GetComponent<RectTransform>();
            var (lost, gained) = (Color.red, Color.green);
            // Two colour ranges: white from 0 and blue from 0.6. The readings below show white
            // with half the time left and blue with a quarter left.
            Scenes.Make<CountdownClock>("Clock", ("clockHandle", handle), ("fill", fill),
                ("colorRanges", new List<CountdownClock.ColorRange>
                {
                    new CountdownClock.ColorRange { color = Color.blue, activationPoint = 0.6f },
                    new CountdownClock.ColorRange { color = Color.white, activationPoint = 0f },
                }),
                ("incrementBlip", blip), ("incrementTransform", blipTransform),
                ("positiveIncrColor", gained), ("negativeIncrColor", lost));
            EngineHost.Step();

            // 30 s left of the default minute: the hand stands half way round, half the face still ahead.
            countdown.StartTimer(30);
            // Pausing stops the timer from running down during the frames below, so every reading
            // is exact.
            countdown.PauseTimer(true);
            // 30 of 60 seconds left puts the hand at 180 degrees and the fill at 0.5.
            Assert.Equal(180f, handle.localRotation.eulerAngles.z, 1);
            Assert.Equal(0.5f, fill.fillAmount, 3);
            Assert.Equal(Color.white, fill.color);

            // A penalty of 15 s jumps the hand on by a quarter, flashing that arc as lost; the flash goes after half a second.
            countdown.AddTime(-15);
            // 15 of 60 seconds left gives 0.25, which puts the hand at 90 degrees.
            Assert.Equal(90f, handle.localRotation.eulerAngles.z, 1);
            Assert.Equal(0.25f, fill.fillAmount, 3);
            Assert.Equal(Color.blue, fill.color);
            Assert.True(blipTransform.gameObject.activeSelf);
            Assert.Equal(lost, blip.color);
            Assert.Equal(0.25f, blip.fillAmount, 3);
            // The flash starts where the hand stood before the penalty, at 180 degrees, and covers
            // the quarter that was lost.
            Assert.Equal(180f, blipTransform.localRotation.eulerAngles.z, 1);
            // 35 frames are enough for the half-second flash to end in this host.
            EngineHost.RunFrames(35);
            Assert.False(blipTransform.gameObject.activeSelf);

            // Time given back moves the hand back and flashes the same arc as gained.
            countdown.AddTime(15);
            Assert.Equal(180f, handle.localRotation.eulerAngles.z, 1);
            Assert.Equal(gained, blip.color);
            Assert.Equal(0.25f, blip.fillAmount, 3);
            // The fill goes back to 0.5 with the 15 seconds returned.
            Assert.Equal(0.5f, fill.fillAmount, 3);
        }

        [Fact]
        public void BottleTagShowsItsMedicinesFillAsAPercentRoundedUpAsDosesAreBoughtAndDrawn()
        {
            Fixture.Reset();
            var category = ScriptableObject.CreateInstance<IllnessCategory>();
            var bottle = new GameObject("Bottle").AddComponent<MainMedicineComponent>();
            bottle.illnessCategory = category;
            var renderer = new GameObject("Liquid").AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Liquid"));
            bottle.liquid = Scenes.Make<LiquidWobbleController>("Wobble", ("liquidRenderer", renderer));
            // 1 dose of 8 is 12.5 percent, which is rounded up to the 13 percent checked below.
            Fixture.Set(bottle, "count", 1);
            Fixture.Set(bottle, "maxCount", 8);
            // The second bottle has no category, so it does not change this tag's percent.
            Scenes.Shelves(bottle, new GameObject("Other").AddComponent<MainMedicineComponent>());
            var text = new GameObject("Count").AddComponent<TextMeshProUGUI>();
            Scenes.Make<LiquidMedicineCountTag>("Tag", ("illnessCategory", category), ("countText", text));
            Assert.Equal("13%", text.text);

            // 1 + 3 = 4 of 8 shows 50 percent.
            bottle.Refill(3);
            Assert.Equal("50%", text.text);
            // Drawing 1 dose into the syringe leaves 3 of 8, which is 37.5 percent, shown rounded
            // up as 38 percent.
            bottle.OnSyringeFillValueChanged(1);
            Assert.Equal("38%", text.text);
        }

        [Fact]
        public void SlotErrorIconShowsOnlyForACriticalSaveErrorAndAfterASecondsHoverListsEveryErrorUntilThePointerLeaves()
        {
            Fixture.Reset();
            Fixture.StartGlobalModules(typeof(LocalizationModule), typeof(ProfileModule));   // the save folder belongs to the profile
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().SetLanguage(0);
            var line = new GameObject("Error line", typeof(TextMeshProUGUI)).AddComponent<LocalizedText>();
            Fixture.Set(line, "localizedFont", new LocalizedFont { key = "Text" });
            // A pool of localized lines inside the Tooltip container, starting with no instances;
            // the icon shows its errors through it.
            var tooltip = new Pool<LocalizedText>();
            tooltip.Initialize(line, new GameObject("Tooltip").transform, 0);
            var icon = Scenes.Make<ErrorIndicator>("Errors", ("tooltip", tooltip));

            // A slot whose file is gone, from another version and without dates; then a slot on disk only without dates.
            SaveUtils.SaveToSlot("slot");
            // Builds a slot node from its stored form with a file, a version and a mode, but no
            // dates.
            SaveNode Node(string file, string version) =>
                new SaveNode(JsonUtility.FromJson<SaveNodeDto>("{\"fileName\":\"" + file + "\",\"version\":\"" + version + "\",\"mode\":\"ClassicMode\"}"));
            // An existing file that only lacks dates leaves the icon hidden.
            icon.SetErrors(Node("slot", "v.1.1").saveErrors);
            Assert.False(icon.gameObject.activeSelf);
            // A missing file from another version shows the icon.
            icon.SetErrors(Node("gone", "v.1.0").saveErrors);
            Assert.True(icon.gameObject.activeSelf);

            icon.OnPointerEnter(null);
            EngineHost.RunFrames(50);
            // 50 frames after the pointer enters, no error lines have appeared yet.
            Assert.Empty(tooltip.used);
            EngineHost.RunFrames(20);
            Assert.True(tooltip.Container.gameObject.activeSelf);
            // Every error of the slot is listed in this order: file, version, then the date parse
            // error.
            Assert.Equal(new[] { "SaveErrors/File error", "SaveErrors/Version error", "SaveErrors/Date parse error" },
                tooltip.used.ConvertAll(t => Fixture.Field<LocalizedField>(t, "localizedField").key));

            icon.OnPointerExit(null);
            Assert.False(tooltip.Container.gameObject.activeSelf);
            // When the pointer leaves, the tooltip hides and all of its lines go back to the pool.
            Assert.Empty(tooltip.used);
        }

        [Fact]
        public void JournalShowsTheDoctorsNameAndTheDayReachedAndNoEventTextOnAQuietDay()
        {
            Fixture.Reset();
            Fixture.StartGlobalModules(typeof(LocalizationModule));
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().SetLanguage(0);
            // The doctor's name comes from the player save module.
            SaveUtils.SaveData.AddModule<PlayerSaveModule>(false).doctorName = "Ann";
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            Game.AddModule<DayConclusionGameModule>().Setup(null, ScriptableObject.CreateInstance<DoctorExpenditureData>());
            // Builds a localized text with a font key and a field key set on its private fields.
            LocalizedText Text(string name, string key)
            {
                var text = new GameObject(name, typeof(TextMeshProUGUI)).AddComponent<LocalizedText>();
                Fixture.Set(text, "localizedFont", new LocalizedFont { key = "Text" });
                Fixture.Set(text, "localizedField", new LocalizedField { key = key });
                return text;
            }
            // the day line's key holds its number's place (a missing translation shows the key itself)
            var (day, stuff) = (Text("Day", "Day {0}"), Text("Stuff", "Stuff"));
            var name = new GameObject("Name").AddComponent<TextMeshProUGUI>();
            var block = Scenes.Make<DoctorInfoBlock>("DoctorInfo", ("doctorName", name), ("stuffHappenedText", stuff),
                ("journalDayText", day), ("animator", Scenes.AnimatedPanel().animator), ("closeButton", new GameObject("Close").AddComponent<Button>()));

            variables.SetCurrentDay(2);
            // Day 2 moved on to the next day makes 3, the number the journal line must show.
            variables.SetNextDay();
            block.SetDoctorInfo();
            Assert.Equal("Ann", name.text);
            Assert.Contains("Day 3", day.TextComponent.text);
            // Nothing happened on this day, so the event text stays hidden.
            Assert.False(stuff.gameObject.activeSelf);
        }
    }
}
