/*
 * Plays short gameplay sequences on the test engine host and checks how they unfold over frames.
 * The sequences are the dose range a random illness is rolled from, the dialogue scroll view's
 * queue of bubbles, the mute patient's chalk board tied to the lights, and a greeting cut short by
 * an injection. Each test resets the fixture, adds and starts the event module, and adds only the
 * modules its sequence needs to the shared GameModulesHandler containers. It then builds scene
 * objects through the Scenes helpers or Fixture.Set/With, steps frames with EngineHost, and fires
 * events through the event module's buses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints;
using TMPro;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Utilities;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.TextSystem;
using UnityEngine;
using static Game.Tests.Scenes;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SequenceTests
    {
        /// <summary>
        /// This is the game-scope container the tests add modules to; global modules live in
        /// GameModulesHandler.GlobalModules instead.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        [Fact]
        public void ARandomPatientsDoseComesFromTheNearestDifficultiesOrIsFourWithoutTheSyringe()
        {
            Fixture.Reset();
            Fixture.StartGlobals();
            Game.AddModule<TrustYourDoctor.Runtime.EventsBus.EventGameModule>().Start();
            // the shipped doses of all difficulties but three left out, so those three are the nearest
            Scenes.ClassicTreatment().TreatmentParameters.valuesByDifficulty = new[]
            {
                new ValueByDifficulty { difficulty = Difficulty.Easy, min = 1, max = 1 },
                new ValueByDifficulty { difficulty = Difficulty.Hard_1, min = 7, max = 8 },
                new ValueByDifficulty { difficulty = Difficulty.Hard_2, min = 9, max = 9 },
            };

            // the desk shelf of the office, first without the big syringe
            var syringeInfo = ScriptableObject.CreateInstance<GameItemInfo>();
            syringeInfo.itemKey = "big_syringe";
            // The point's item filter is the big syringe's info, and the doctor's shelf holds only
            // this point.
            var point = MakeUnder<GameItemPoint>("SyringePoint", null, ("itemFilter", syringeInfo));
            var shelf = MakeUnder<GameItemsContainer>("DoctorItems", null, ("gameItemPoints", new[] { point }));
            MakeUnder<GameInventories>("GameInventories", null, ("doctorItems", shelf));

            string Draw(Difficulty difficulty)
            {
                // Rolls 300 illnesses and reports the distinct doses and the distinct category
                // ids, each sorted, e.g. "4 of 0,1,2,3" when every dose came out 4 and all four
                // categories appeared.
                var illnesses = Enumerable.Range(0, 300).Select(_ => difficulty.RandomIllness()).ToList();
                return string.Join(",", illnesses.Select(i => i.Value).Distinct().OrderBy(v => v)) + " of " +
                    string.Join(",", illnesses.Select(i => i.Category.Id).Distinct().OrderBy(v => v));
            }
            // Without the syringe on its point, Hard_2's own 9..9 entry is not used and every dose
            // is 4, while all four categories still appear.
            Assert.Equal("4 of 0,1,2,3", Draw(Difficulty.Hard_2));

            var syringe = new GameObject("big_syringe").AddComponent<GameItem>();
            syringe.gameItemInfo = syringeInfo;
            // Placing the syringe item on the point it filters for puts it on the shelf, so doses
            // come from the difficulty table again.
            point.PlaceItem(syringe);
            // Easy has its own 1..1 entry, so every dose is 1.
            Assert.Equal("1 of 0,1,2,3", Draw(Difficulty.Easy));
            // Medium_1 lies as near Easy as Hard_1, Medium_2 as near Hard_1 as Hard_2: both are rolled
            Assert.StartsWith("1,7,8 of", Draw(Difficulty.Medium_1));
            Assert.StartsWith("7,8,9 of", Draw(Difficulty.Medium_2));
            // Hard_2 matches its own entry, so only 9 comes out; StartsWith ignores which
            // categories were rolled.
            Assert.StartsWith("9 of", Draw(Difficulty.Hard_2));
        }

        [Fact]
        public void TheDialogueScrollViewShowsQueuedLinesOneByOneInOrderAndASkipEndsALineAtOnce()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var events = Game.AddModule<EventGameModule>();
            events.Start();
            Game.AddModule<TextModule>();

            // the bubble block prefab: a block holding its bubble, with its text and fill image
            var prefab = new GameObject("BubbleBlock");
            // The prefab stays inactive until its parts and serialized fields are wired, and is
            // then activated.
            prefab.SetActive(false);
            var block = prefab.AddComponent<DialogueBubbleBlock>();
            var bubbleObject = new GameObject("Bubble");
            bubbleObject.transform.SetParent(prefab.transform);
            var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(bubbleObject.transform);
            bubbleObject.AddComponent<Button>(); // a click on the bubble skips its line
            var manipulated = bubbleObject.AddComponent<ManipulatedText>();
            manipulated.textComponent = text;
            // Fixture.With sets the bubble's text, fill image and a default sound reference, then
            // returns the component, which becomes the block's bubble.
            block.bubble = Fixture.With(bubbleObject.AddComponent<DialogueBubble>(), ("manipulatedText", manipulated),
                ("bubbleImage", bubbleObject.AddComponent<Image>()), ("popupSound", new FMODUnity.EventReference()));
            var data = ScriptableObject.CreateInstance<DialogueBlockData>();
            data.prefab = block;
            // The block data names itself as its only follow-up, so every later line spawns
            // another block from the same prefab.
            data.possibleFollowupBlocks = new List<DialogueBlockData> { data };
            prefab.SetActive(true);

            var content = MakeUnder<RectTransform>("Content");
            var view = MakeUnder<DialogueScrollView>("DialogueScrollView", null, ("beginningDialogueBlock", data),
                ("spawnTransform", content), ("scrollRect", MakeUnder<ScrollRect>("Scroll")));

            var done = new List<string>();
            foreach (var line in new[] { "Hello", "It hurts", "Bye" })
                view.SetDialogueEntry(line, 0.5f, () => done.Add(line));
            // Reads each bubble block's text under the content in hierarchy order, which is the
            // order in which they are shown.
            string[] Shown() => content.GetComponentsInChildren<DialogueBubbleBlock>().Select(b => b.bubble.GetComponentInChildren<TMP_Text>().text).ToArray();

            EngineHost.RunFrames(2);
            // Two frames in, only the first line has spawned and the rest wait in the queue.
            Assert.Equal(new[] { "Hello" }, Shown());
            Assert.True(EngineHost.RunUntil(() => done.Count == 1, 120));
            Assert.Equal(new[] { "Hello" }, done);
            // The next bubble spawns within five frames after the first line finishes.
            Assert.True(EngineHost.RunUntil(() => Shown().Length == 2, 5));
            // the player skips the second line while its bubble still appears
            EngineHost.RunFrames(2);
            // The gamepad alt action on the input bus is the player's skip; two frames later, the
            // second line counts as done without its full wait.
            events.InputsEventBus.InvokeGamepadAltAction();
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { "Hello", "It hurts" }, done);
            // The third line then runs its whole course.
            Assert.True(EngineHost.RunUntil(() => done.Count == 3, 120));
            Assert.Equal(new[] { "Hello", "It hurts", "Bye" }, Shown());
            Assert.Equal(new[] { "Hello", "It hurts", "Bye" }, done);
        }

        [Fact]
        public void AMutePatientsLineIsDrawnOnTheBoardOnlyInTheLightAndEndsAfterItsWait()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var events = Game.AddModule<EventGameModule>();
            events.Start();
            Game.AddModule<TrustYourDoctor.Core.Lighting.LightingGameModule>();
            var visitors = Game.AddModule<VisitorModule>();
            // the mute patient's visit has come to the door
            var patient = new PatientModel(null);
            // A patient with no data is put at the door by setting the VisitorModule's non-public
            // OutsideProcess through reflection, since the mute dialogue parts look for that
            // visit.
            typeof(VisitorModule).GetProperty("OutsideProcess", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(visitors, new PatientVisitProcess(patient, Difficulty.Easy));

            // the chalk board the patient's view holds
            var boardObject = new GameObject("Board");
            var text = MakeUnder<TextMeshProUGUI>("Text", boardObject.transform);
            var board = Fixture.With(boardObject.AddComponent<BoardDrawing>(), ("textRenderer", text),
                ("picRenderer", MakeUnder<SpriteRenderer>("Picture", boardObject.transform)));
            var view = MakeUnder<MuteDialogueView>("MuteDialogue", null, ("animator", MakeUnder<Animator>("Animator")), ("board", board));
            MakeUnder<MuteDialoguePresenter>("MutePresenter", null, ("view", view));
            EngineHost.RunFrames(1);
            Assert.False(boardObject.activeSelf); // no lamp: the room is dark

            var done = 0;
            // One line, "A cat", with 0.5 as its wait; done counts how often its completion
            // callback runs.
            patient.DialogueModel.AddEntry(new DirectDialogueEntry("A cat", 0.5f), null, () => done++);
            EngineHost.RunFrames(60);
            Assert.Equal(0, done); // the drawing animation has not put the picture up yet
            // A_ChangePic is the animation step that writes the line onto the board; the text is
            // set even in the dark, while the board stays hidden.
            view.A_ChangePic();
            Assert.Equal("A cat", text.text);
            Assert.False(boardObject.activeSelf);
            events.LightingEventBus.InvokeSwitchLight(true);
            Assert.True(boardObject.activeSelf);
            EngineHost.RunFrames(20);
            Assert.Equal(0, done);
            // Twenty frames after the light comes on, the line is still open, and it ends within
            // 30 more.
            Assert.True(EngineHost.RunUntil(() => done == 1, 30));
            // The board hides when the light finishes and shows again when it is switched on, as
            // long as the patient stays.
            events.LightingEventBus.InvokeOnLightFinished();
            Assert.False(boardObject.activeSelf);
            events.LightingEventBus.InvokeSwitchLight(true);
            Assert.True(boardObject.activeSelf);

            // once the patient leaves the board stays hidden whatever the light does
            patient.Leave();
            Assert.False(boardObject.activeSelf);
            events.LightingEventBus.InvokeSwitchLight(true);
            Assert.False(boardObject.activeSelf);
        }

        [Fact]
        public void AnInjectionDuringThePatientsGreetingEndsTheTalkAfterTheGreeting()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var events = Game.AddModule<EventGameModule>();
            events.Start();
            var greetings = TrustYourDoctor.Runtime.StaticData.StaticData.dialogueTemplates.greetingsContainer;
            // The shared greeting list gets a single entry keyed Hello and is set to an empty
            // array in finally, so the static data does not keep this test's entry.
            greetings.dialoguePhrases = new[] { JsonUtility.FromJson<DialogueEntry>("{'messageLocalized':{'key':'Hello'}}") };
            try
            {
                // the patient's hints: two lines about the dose
                var hints = Game.AddModule<HintsModule>();
                hints.Start();
                var lines = new[] { "A", "B" }.Select(k => JsonUtility.FromJson<DialogueEntry>("{'messageLocalized':{'key':'" + k + "'}}")).ToList();
                // Both the low and the high dose get the same two hint lines, A and B, so the
                // hints read the same whichever dose the illness maps to.
                hints.HintsDatabase.doseHints = new[] { IllnessDose.Low, IllnessDose.High }.Select(d => new DoseHints { dose = d, dialogueEntries = lines }).ToArray();
                var combo = new HintCombo();
                combo.hints.Add(new Dose());
                // One combo holding a single Dose hint, so the patient's hints come from
                // doseHints.
                hints.HintCombos.combos = new[] { combo };
                var patient = new PatientModel(null);
                // the patient's treatment holds the illness (its slots, which need the treatment module, left out)
                patient.TreatmentModel = Fixture.With((TreatmentModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(TreatmentModel)),
                    ("_illness", new Illness(Resources.Load<IllnessCategory>("Illnesses/Sanguine"), 3)));
                var said = new List<System.Action>();
                // Each line added to the patient's dialogue is recorded by its completion
                // callback, so the test decides when that line ends.
                patient.DialogueModel.OnDialogueAdded += c => said.Add(c.onComplete);
                new SkippablePatientDialogueSequence(new PatientVisitProcess(patient, Difficulty.Easy));
                EngineHost.RunFrames(1);
                // Constructing the sequence starts it, and one frame later only the greeting has
                // been added.
                Assert.Single(said);
                // the doctor starts injecting while the greeting is said, then again
                events.InteractableEventBus.InvokeOnStartToInject();
                // The second injection event checks that a repeated start adds nothing more;
                // calling the recorded callback then ends the greeting.
                events.InteractableEventBus.InvokeOnStartToInject();
                said[0]();
                // the hints are put up at once, unspoken, and nothing is said afterwards
                Assert.Empty(Fixture.Errors(() => EngineHost.RunFrames(5)));
                Assert.Single(said);
                // The entries hold the greeting followed by both hint lines, although only the
                // greeting passed through OnDialogueAdded.
                Assert.Equal(new[] { "Hello", "A", "B" }, patient.DialogueModel.Entries.Select(e => ((DialogueEntry)e.dialogueEntry).LocalizationKey));
            }
            finally { greetings.dialoguePhrases = new DialogueEntry[0]; }
        }
    }
}
