using System;
using System.Collections.Generic;
using System.Linq;
using Evdevel.UI.Animator;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.Clickable;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
    // scenes are not written: a test makes a scene's own objects itself
    public static class Scenes
    {
        /// <summary>An object made inactive, given its serialized fields, then woken the way a loaded scene wakes it.</summary>
        public static T Make<T>(string name, params (string field, object value)[] fields) where T : Component =>
            MakeUnder<T>(name, null, fields);

        /// <summary>The same, made under a parent.</summary>
        public static T MakeUnder<T>(string name, Transform parent = null, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent) go.transform.SetParent(parent);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields) Fixture.Set(component, field, value);
            go.SetActive(true);
            return component;
        }

        // every scene loaded alone holds an event system with its input module, as the start program makes it; the gameplay
        // scene (the office) a default camera point
        public static void EventSystemAndCameraPoint(Scene scene, LoadSceneMode mode)
        {
            if (mode != LoadSceneMode.Single) return;
            new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule));
            if (scene.buildIndex != 2) return;
            var focus = new GameObject("DefaultFocus").AddComponent<CameraFocusPoint>();
            focus.point = focus.transform;
        }

        // the office's door and the path from it to the desk
        public static void DoorAndPath()
        {
            var door = Make<InteractableDoor>("Door", ("door", new GameObject("Door leaf")), ("knockPrefab", Resources.Load<KnockAnimation>("Prefabs/DoorKnock")));
            var wayPoints = Enumerable.Range(0, 4).Select(i => new GameObject("Waypoint " + i).transform).ToArray();
            Make<CharacterComePath>("CharacterComePath", ("door", door), ("wayPoints", wayPoints));
        }

        // the office's two shelves: the medicine shelf with the given medicines and the doctor's (empty) item shelf
        public static void Shelves(params MedicineComponent[] medicines) =>
            Make<GameInventories>("GameInventories",
                ("medicines", Make<TreatmentMedicines>("Medicines", ("medicineComponents", new List<MedicineComponent>(medicines)))),
                ("doctorItems", Make<GameItemsContainer>("DoctorItems", ("gameItemPoints", new GameItemPoint[0]))));

        // the classic mode as its button chooses it (after the bootstrap's audio manager; with its achievements module and saves
        // map where a test has not made them) and the treatment module started on the mode's shipped data
        public static TreatmentModule ClassicTreatment()
        {
            var global = GameModulesHandler.GlobalModules;
            if (!global.TryGetModule(out MiteZa.Runtime.Achievements.AchievementsModule _)) global.AddModule<MiteZa.Runtime.Achievements.AchievementsModule>();
            (global.TryGetModule(out SavesMapGameModule saves) ? saves : global.AddModule<SavesMapGameModule>()).SetGameMode(MiteZa.SaveSystem.SaveNode.GameMode.ClassicMode);
            var treatment = GameModulesHandler.GameModules.AddModule<TreatmentModule>();
            treatment.Start();
            return treatment;
        }

        // a UI panel with its animator, and the panel's icon bound to the animator under "icon"
        public static (GameObject panel, GameObject icon, UIAnimator animator) AnimatedPanel()
        {
            var panel = new GameObject("Panel", typeof(RectTransform), typeof(CanvasGroup), typeof(UIAnimator));
            var icon = new GameObject("Icon", typeof(RectTransform));
            icon.transform.SetParent(panel.transform);
            var animator = panel.GetComponent<UIAnimator>();
            animator.bindings.Add(new Binding { key = "icon", bindObject = new Binding.BindingObject(icon) });
            return (panel, icon, animator);
        }

        // the player clicks the door whenever someone knocks on it
        public static bool AnswerTheDoorUntil(Func<bool> done, int frames)
        {
            var door = UnityEngine.Object.FindObjectOfType<InteractableDoor>();
            return EngineHost.RunUntil(() =>
            {
                if (door.IsInteractable) door.MouseDown();
                return done();
            }, frames);
        }
    
        // the player points the mouse at the object's place on the screen
        public static void PointAt(Component target)
        {
            var camera = GameModulesHandler.GameModules.GetModule<CameraModule>().Camera;
            Mouse.current.Move(camera.ViewportToScreenPoint(camera.WorldToViewportPoint(target.transform.position)));
        }

        public static void Tap(Key key)
        {
            Keyboard.current.Press(key);
            EngineHost.Step();
            Keyboard.current.Release(key);
            EngineHost.Step();
        }

        // the patient inside the office
        public static PatientModel Patient =>
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess p) ? p.Visitor as PatientModel : null;

        // the doctor draws a dose (1..9) from the humor's bottle with its number key and injects it
        public static void Treat(IllnessCategory humor, int dose)
        {
            var bottle = Singleton<GameInventories>.Instance.medicines.GetMainMedicine(humor);
            GameModulesHandler.GameModules.GetModule<SyringeModule>().StartUseSyringe(bottle);
            EngineHost.RunFrames(60);
            Tap(Key.Digit1 + dose - 1);
            EngineHost.RunFrames(30);
            bottle.Use();
            Xunit.Assert.True(EngineHost.RunUntil(() => Patient.TreatmentModel.TreatmentScore != 0, 60 * 5));
        }

        // the doctor looks down at the card on the table and signs it with the sign key (a new doctor first writes
        // their name, ended as the field ends an edit); the patient takes it and leaves
        public static void SignTheCard(string name = "Smith")
        {
            Tap(Key.S);
            EngineHost.RunFrames(60);
            Tap(Key.Enter);
            var nameInput = UnityEngine.Object.FindObjectOfType<TMP_InputField>();
            if (nameInput != null)
            {
                nameInput.text = name;
                nameInput.onEndEdit.Invoke(nameInput.text);
            }
            Xunit.Assert.True(EngineHost.RunUntil(() => Patient == null, 60 * 30));
        }

        // the patient at the desk gets the dose of the humor their illness was rolled with, and the card signed
        public static float HealAndSign()
        {
            var illness = Patient.TreatmentModel.Illness;
            Treat(illness.Category, illness.Value);
            var score = Patient.TreatmentModel.TreatmentScore;
            SignTheCard();
            return score;
        }
    }
}
