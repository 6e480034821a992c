/*
 * Tests the creatures that a Classic run brings on day two, in an office built from code. Each
 * test boots Classic through ToDayTwo, which plays day one with FirstDayTests' helpers and waits
 * for day two's work state. The tests then watch the manipulator's totem and ghost, the fishman
 * patient, the killer, sanity and laudanum. MakeSceneObjects adds to FirstDayTests' office the
 * objects these creatures need, and Dispose hands that same builder to EndBoot. Helpers look up
 * creatures by key in CreaturesModule and catch the patient from the visitor-arrived event; waits
 * are frame budgets written as multiples of 60.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.Core;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Creatures;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.MedicineCard;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI;
using MiteZa.Core.UI;
using TrustYourDoctor.Runtime.Level;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using TMPro;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.UI.Expenditures;
using TrustYourDoctor.Runtime.UsableItems;
using TrustYourDoctor.Runtime.VFX;
using Xunit;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    public class CreatureTests : IDisposable
    {
        /// <summary>
        /// EndBoot receives the same scene builder that StartClassicGame was given in ToDayTwo.
        /// </summary>
        public void Dispose() => EndBoot(MakeSceneObjects);

        /// <summary>
        /// Each access reads GameModulesHandler.GameModules again rather than holding one
        /// container, so lookups made after the Continue test reloads the game see the modules then
        /// current.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // the office as FirstDayTests makes it, with an empty place for laudanum on the doctor's shelf, the manipulator's
        // totem on the totem shelf and the anomalies' spawn point behind the camera
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            FirstDayTests.MakeSceneObjects(scene, mode);
            // Only the office scene, build index 2, gets the extra objects; every other scene
            // keeps just what FirstDayTests built.
            if (scene.buildIndex != 2) return;
            var shelf = UnityEngine.Object.FindObjectOfType<GameItemsContainer>();
            var laudanumPoint = Make<GameItemPoint>("LaudanumPoint", ("itemFilter", Resources.Load<GameItemInfo>("GameItems/Laudanum")));
            laudanumPoint.transform.position = new Vector3(0.5f, 0, 2);
            // The shelf's private point array is replaced by a copy with the laudanum point
            // appended, so the shelf's existing points stay in place.
            Set(shelf, "gameItemPoints", Field<GameItemPoint[]>(shelf, "gameItemPoints").Append(laudanumPoint).ToArray());
            var totem = new GameObject("Manipulator totem");
            // The totem stays inactive while its children and fields are set up, because Unity
            // runs a component's Awake only once its object becomes active, and then the fields
            // are already filled.
            totem.SetActive(false);
            new GameObject("Model").transform.SetParent(totem.transform);
            var eyes = new GameObject("Eyes");
            eyes.transform.SetParent(totem.transform);
            var eyesRenderer = eyes.AddComponent<MeshRenderer>();
            eyesRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
            Set(eyes.AddComponent<EmissionController>(), "_renderer", eyesRenderer);
            Set(totem.AddComponent<ManipulatorTotem>(), "creatureInfo", Resources.Load<CreatureInfo>("ClassicModeCreatures/Manipulator"));
            Set(totem.GetComponent<ManipulatorTotem>(), "totemSequenceData", Resources.Load<TotemSequence>("Sanity/ManipulatorTotemSequence"));
            totem.transform.SetParent(UnityEngine.Object.FindObjectOfType<TotemsController>().transform);
            totem.SetActive(true);
            var points = new GameObject("Anomaly_Shelf");
            // The same inactive-then-active order lets WorldPoints wake with its point list
            // already set; that point sits at (0, 0, -5).
            points.SetActive(false);
            var point = new GameObject("Point").transform;
            point.position = -5 * Vector3.forward;
            Set(points.AddComponent<WorldPoints>(), "points", new[] { point });
            points.SetActive(true);
            // Each VfxController made here gets its own particle system named after it, such as
            // "Heal particles".
            VfxController Vfx(string name) => Make<VfxController>(name, ("_particleSystem", Make<ParticleSystem>(name + " particles")));
            // The eating pool holds a single effect, which the killer test reads back as
            // effects[0].
            Make<EffectsManager>("Effects", ("healVfx", Vfx("Heal")), ("tentancaleEatingEffects", With(new VfxPool(), ("effects", new[] { Vfx("Eating") }))));
        }

        // the classic button, then day 1 played through (the patient healed and the card signed, the bill paid, with
        // laudanum if asked, the morning's newspaper closed) into day 2's work
        private static UIModule ToDayTwo(bool buyLaudanum = false)
        {
            var (ui, _) = StartClassicGame(MakeSceneObjects);
            FirstDayTests.HealEveryPatientUntilTheBill(ui);
            FirstDayTests.PayTheBill(ui, buyLaudanum ? "laudanum" : "medicine");
            // Closing the newspaper is optional: if it does not appear within 600 frames, no key
            // is tapped and the day goes on.
            if (EngineHost.RunUntil(() => ui.HasWidget("Newspaper"), 60 * 10)) Tap(Key.Escape);
            // The doorbell is answered repeatedly until day two reaches its work state, or the
            // test fails after 1800 frames.
            Assert.True(AnswerTheDoorUntil(() => Game.GetModule<DayFlowGameModule>().DayStateMachine.CurrentState is WorkTimeState, 60 * 30));
            return ui;
        }

        private static void TreatAndSign()
        {
            // This waits for a patient at the desk with the medical card placed, the state
            // HealAndSign expects to start from.
            Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 60));
            HealAndSign();
        }

        private static T Creature<T>(string key) where T : Creature
        {
            // A missing key or a creature of another type fails the test here, so a call whose
            // result is discarded still asserts that the creature is in play.
            Assert.True(Game.GetModule<CreaturesModule>().TryGetCreature(key, out T creature));
            return creature;
        }

        // the day's patient as the visit brings them in through the door
        private static PatientModel PatientArrives()
        {
            PatientModel patient = null;
            // The ??= keeps the first patient only; later patients and visitors that are not
            // PatientModel leave it unchanged.
            Game.GetModule<EventGameModule>().VisitorEventBus.VisitorArrived += v => patient ??= v as PatientModel;
            Assert.True(AnswerTheDoorUntil(() => patient != null, 60 * 30));
            return patient;
        }

        [Fact]
        public void TheManipulatorsTotemShowsOnItsShelfAndAGhostShowsBehindTheDoctorWhileAPatientIsSeen()
        {
            ToDayTwo();
            // The result is unused; the call asserts that the manipulator is among the day's
            // creatures.
            Creature<DailyManipulatorCreature>("Manipulator");
            var totem = UnityEngine.Object.FindObjectOfType<TotemsController>().GetComponentInChildren<ManipulatorTotem>(true);
            Assert.True(AnswerTheDoorUntil(() => totem.gameObject.activeSelf, 60 * 30));
            // Exactly one totem key is active, the manipulator's.
            Assert.Equal(new[] { "Manipulator" }, TotemsController.Instance.GetActivatedTotemKeys);

            PatientArrives();
            // Passing true lets the search find the ghost even while its object is inactive.
            var ghost = UnityEngine.Object.FindObjectOfType<AnimatedAnomalyView>(true);
            // out of the camera's view it showed at once; with the lamp going out that is the batch's two anomalies
            Assert.True(ghost.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(2, Creature<DailyManipulatorCreature>("Manipulator").ActiveAnomaliesCount);
        }

        [Fact]
        public void AFishmanPatientComesWithTheFishmansSymptoms()
        {
            ToDayTwo();
            Creature<DailyFishmanCreature>("Fishman");
            var patient = PatientArrives();
            Assert.True(patient.IsFishman);
            // The fishman patient's transform level is 1, and scales are the only symptom of the
            // illness.
            Assert.Equal(1, Game.GetModule<FishmanGameplayModule>().GetTransformLevel(patient.CharacterInfo));
            Assert.Equal(new[] { "Scales" }, patient.TreatmentModel.Illness.symptoms.Select(x => x.name));
        }

        [Fact]
        public void TheKillerWakesWhenTheManipulatorPutsTheLampOut()
        {
            ToDayTwo();
            var killer = Creature<DailyKillerCreature>("Killer");
            var lighting = Game.GetModule<LightingGameModule>();
            // The lamp is on and the killer asleep before any visit.
            Assert.True(lighting.GetCommunalState);
            Assert.False(killer.IsActive);
            // the first patient's visit brings the manipulator's anomalies, the lamp going out among them
            Assert.True(AnswerTheDoorUntil(() => !lighting.GetCommunalState, 60 * 30));
            Assert.False(killer.IsActive);
            // it wakes at the next game minute in the dark
            Assert.True(EngineHost.RunUntil(() => killer.IsActive, 60 * 8));

            // a patient killed by a wrong dose while it is awake is eaten: as the patient falls, the killer's eating
            // animation shows, and its end lets the body be carried out
            Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 30));
            Assert.True(killer.IsActive);
            // The visitor's view is captured before the fatal dose, because the test later waits
            // for that same view to be destroyed.
            var view = Game.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess visit) ? visit.CharacterView : null;
            var humors = Game.GetModule<TreatmentModule>().TreatmentParameters.medicineCategories;
            // A wrong humor at dose 5: the category two places after the illness's own, wrapping
            // around. For example, with four categories and Id 3, (3 + 2) % 4 gives index 1.
            Treat(humors[(Patient.TreatmentModel.Illness.Category.Id + 2) % humors.Length], 5);
            var eating = view.GetComponentInChildren<KillerEatingAnimation>(true);
            Assert.False(eating.gameObject.activeSelf);
            Assert.True(EngineHost.RunUntil(() => eating.gameObject.activeSelf, 60 * 5));
            var vfx = UnityEngine.Object.FindObjectOfType<EffectsManager>().tentancaleEatingEffects;
            // effects[0] is the one pooled eating effect built in MakeSceneObjects.
            Assert.True(EngineHost.RunUntil(() => Field<VfxController[]>(vfx, "effects")[0].IsPlaying, 60 * 2));
            // Unity's == null is true once the view object has been destroyed, which happens when
            // the body is carried out.
            Assert.True(EngineHost.RunUntil(() => view == null, 60 * 10));
        }

        [Fact]
        public void AnAnomalyThatShowedWhileAPatientWasTreatedIsCountedWhenTheVisitEnds()
        {
            ToDayTwo();
            var eyes = UnityEngine.Object.FindObjectOfType<ManipulatorTotem>().GetComponentInChildren<EmissionController>();
            var sanity = Game.GetModule<SanityModule>();
            TreatAndSign();
            // the batch raised the anomaly level: the totem's eyes glow; its sanity comes with the day's end
            Assert.True(EngineHost.RunUntil(() => Field<float>(eyes, "emission") == 1, 60 * 5));
            // Five sanity points wait in the buffer; the sanity value itself stays unchanged until
            // the day ends.
            Assert.Equal(5, sanity.sanityValueBuffer);
        }

        [Fact]
        public void SanityRaisedByTheDaysAnomaliesIsSavedTheNextMorningAndComesBackThroughContinue()
        {
            var ui = ToDayTwo();
            // the anomalies shown to the day's patients raise sanity when the day ends; the next morning is saved
            FirstDayTests.HealEveryPatientUntilTheBill(ui);
            FirstDayTests.PayTheBill(ui);
            Assert.True(AnswerTheDoorUntil(() => Game.GetModule<DayFlowGameModule>().DayStateMachine.CurrentState is WorkTimeState, 60 * 30));
            var sanity = Game.GetModule<SanityModule>().SanityValue;
            // Sanity after day two's end must be above 50.
            Assert.True(sanity > 50);

            // the pause menu's main menu button, then Continue and the slot of the latest morning's save
            var slots = ContinueSlots(ui, PauseToMainMenu(ui), 3);
            // Of the save slots, the one with the latest createTime, the next morning's save, is
            // played by invoking its button directly.
            Field<Button>(slots.MaxBy(slot => slot.SaveNode.createTime), "playButton").onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 30));
            // The ?. lets this wait go on while the reloaded day has no day state machine yet.
            Assert.True(AnswerTheDoorUntil(() => Game.GetModule<DayFlowGameModule>().DayStateMachine?.CurrentState is WorkTimeState, 60 * 30));
            // The reloaded sanity must equal the value read before leaving, exactly.
            Assert.Equal(sanity, Game.GetModule<SanityModule>().SanityValue);
        }

        // the player clicks the laudanum bottle on the shelf at its screen position
        private static void DrinkLaudanum()
        {
            PointAt(UnityEngine.Object.FindObjectOfType<LaudanumUsable>());
            // Two frames between moving the pointer, pressing and releasing keep the three input
            // steps in separate updates.
            EngineHost.RunFrames(2);
            Mouse.current.Press(MouseButton.Left);
            EngineHost.RunFrames(2);
            Mouse.current.Release(MouseButton.Left);
        }

        [Fact]
        public void LaudanumFromTheShelfEndsTheAnomalyAtItsSanityCost()
        {
            ToDayTwo(buyLaudanum: true);
            PatientArrives();
            var ghost = UnityEngine.Object.FindObjectOfType<AnimatedAnomalyView>(true);
            DrinkLaudanum();
            var manipulator = Creature<DailyManipulatorCreature>("Manipulator");
            // the anomaly ends: the ghost plays its Hide animation, whose end event removes it
            var animator = ghost.GetComponent<Animator>();
            // The condition is also met if the ghost is already gone; the next assert rules that
            // out, so the test proves the Hide state was seen while the ghost still existed.
            Assert.True(EngineHost.RunUntil(() => ghost == null || animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Hide"), 60 * 5));
            Assert.True(ghost != null);
            Assert.True(EngineHost.RunUntil(() => ghost == null, 60 * 5));
            Assert.Equal(0, manipulator.ActiveAnomaliesCount);
            // Drinking costs three sanity, held in the buffer.
            Assert.Equal(-3, Game.GetModule<SanityModule>().sanityValueBuffer);
            // The bottle is used up and leaves the doctor's items.
            Assert.False(Singleton<GameInventories>.Instance.doctorItems.HasItem("Laudanum"));
        }

        [Fact]
        public void WhileLaudanumDrunkBeforeAVisitWorksNoAnomalyComesAndItsEffectWearsOff()
        {
            ToDayTwo(buyLaudanum: true);
            var sanity = Game.GetModule<SanityModule>();
            DrinkLaudanum();
            Assert.True(EngineHost.RunUntil(() => sanity.IsLaudanumEffectActive, 60 * 5));
            PatientArrives();
            // The search includes inactive objects, so no ghost was made at all.
            Assert.Null(UnityEngine.Object.FindObjectOfType<AnimatedAnomalyView>(true));
            var material = Resources.Load<LaudanumEffectInfo>("LaudanumEffectInfo").effectMaterial;
            // The effect must wear off within 1860 frames.
            Assert.True(EngineHost.RunUntil(() => !sanity.IsLaudanumEffectActive, 60 * 31));
            // The effect strength on the shared material loaded from Resources drops back to zero.
            Assert.Equal(0f, material.GetFloat("_EffectStrength"));
        }
    }
}
