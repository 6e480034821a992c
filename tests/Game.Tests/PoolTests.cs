using System;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using Testing.InteractionSystem;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine.EventSystems;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SaveModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PoolTests
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        /// <summary>A run's save and the game modules the visitor queue consults (deaths, fishmen, the day).</summary>
        private static CharactersSaveModule StartRun()
        {
            Fixture.Reset();
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            var characters = new CharactersSaveModule();
            SaveUtils.SaveData.AddModule(characters);
            SaveUtils.SaveData.AddModule(new FishmanSaveModule());
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            Game.AddModule<EventGameModule>().Start();
            Game.AddModule<GlobalGameVariablesModule>().Start();
            var treatment = Game.AddModule<TreatmentModule>();
            Fixture.Set(treatment, "saveModule", SaveUtils.SaveData.FindModule<IPatientSaveModule>());
            Game.AddModule<ClassicFishmanModule>().Start();
            Game.AddModule<VisitorModule>().Start();
            return characters;
        }

        /// <summary>A story event whose first step edits the pool, run while its visitor is inside the office.</summary>
        private static void Visit(CharacterInfoObject character, bool canBeRandomPatient)
        {
            var story = ScriptableObject.CreateInstance<ProgrammableEvent>();
            var step = new ProgrammableStep { title = "pool" };
            step.stepStartActions.Add(Fixture.With(new AffectRandomPatientPool(), ("canBeRandomPatient", canBeRandomPatient)));
            story.programmableSteps.Add(step);
            var visit = new ProgrammableVisitorProcess(new CharacterModel(character), story);
            // the door has let the visitor in
            Fixture.Set(Game.GetModule<VisitorModule>(), "<InsideProcess>k__BackingField", visit);
            var tick = visit.E_Tick();
            while (tick.MoveNext()) { }
        }

        [Fact]
        public void StoryActionsTakeAVillagerOutOfTheRandomPoolAndPutHimBack()
        {
            var save = StartRun();
            var villager = Resources.Load<CharacterInfoObject>("Character/Villager");
            // a round of the queue, as many random patients as characters are shipped
            CharacterInfoObject[] Round() => Resources.LoadAll<CharacterInfoObject>("Character").Select(_ => save.Characters.GetNextCharacter()).ToArray();
            // the queue is built from the character assets: the villager is among the random patients
            Assert.Contains(villager, Round());

            // a story event with the villager inside takes him out of the pool at its step start...
            Visit(villager, false);
            Assert.DoesNotContain(villager, Round());
            // ...and another one puts him back
            Visit(villager, true);
            Assert.Contains(villager, Round());

            // a flag on his asset, with no visitor present, takes him out again and puts him back
            Fixture.With(new ChangeRandomPatientFlag(), ("character", villager), ("add", false)).ProcessAction();
            Assert.DoesNotContain(villager, Round());
            Fixture.With(new ChangeRandomPatientFlag(), ("character", villager), ("add", true)).ProcessAction();
            Assert.Contains(villager, Round());
        }
    
        [Fact]
        public void ADraggedUiElementMovesInCanvasUnitsAndReturnsWhenDropped()
        {
            Fixture.Reset();
            var ui = GameModulesHandler.GlobalModules.AddModule<UIModule>();
            GameModulesHandler.GlobalModules.Start();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var drops = Game.AddModule<DragAndDropModule>();
            Game.Start();
            // the game's canvas scaler on a screen twice its reference resolution
            ui.CanvasScaler.referenceResolution = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Assert.Equal(2, ui.CanvasScaleFactor);

            var element = new GameObject("Glass", typeof(RectTransform));
            element.AddComponent<DragTest>();
            var drag = element.AddComponent<UiDragTarget>();
            var other = new GameObject("Other", typeof(RectTransform));
            other.AddComponent<DragTest>();
            var rt = (RectTransform)element.transform;
            rt.anchoredPosition = new Vector2(10, 10);
            var pointer = new PointerEventData(null) { delta = new Vector2(20, -10) };

            drag.OnBeginDrag(pointer);
            Assert.True(drops.Dragging);
            Assert.False(element.GetComponent<CanvasGroup>().blocksRaycasts);
            // only one element is dragged at a time
            var second = other.AddComponent<UiDragTarget>();
            second.OnBeginDrag(pointer);
            second.OnDrag(pointer);
            Assert.Equal(Vector2.zero, ((RectTransform)other.transform).anchoredPosition);
            drag.OnDrag(pointer);
            Assert.Equal(new Vector2(20, 5), rt.anchoredPosition);

            drag.OnEndDrag(pointer);
            Assert.False(drops.Dragging);
            Assert.True(element.GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.Equal(new Vector2(10, 10), rt.anchoredPosition);
        }
    }
}
