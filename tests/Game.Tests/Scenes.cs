using System;
using System.Collections.Generic;
using System.Linq;
using Evdevel.UI.Animator;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.Clickable;
using TrustYourDoctor.Runtime.Level;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    // scenes are not written: a test makes a scene's own objects itself
    public static class Scenes
    {
        /// <summary>An object made inactive, given its serialized fields, then woken the way a loaded scene wakes it.</summary>
        public static T Make<T>(string name, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields) Fixture.Set(component, field, value);
            go.SetActive(true);
            return component;
        }

        // every scene holds an event system with its input module, as the start program makes it; the gameplay scene (the
        // office) a default camera point
        public static void EventSystemAndCameraPoint(Scene scene, LoadSceneMode mode)
        {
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

        // the treatment's parameters: symptoms up to 10, and a dose's score by its distance from the symptom's value
        public static TreatmentParameter TreatmentParameters(IllnessCategory[] categories)
        {
            var parameters = ScriptableObject.CreateInstance<TreatmentParameter>();
            parameters.maxSymptomValue = 10;
            parameters.medicineCategories = categories;
            parameters.mainMedicineScores = new[]
            {
                new LiquidMedicineScore { minValueDistance = 0, maxValueDistance = 1, score = 2 },
                new LiquidMedicineScore { minValueDistance = 1, maxValueDistance = 3, score = 0.5f },
                new LiquidMedicineScore { minValueDistance = 3, maxValueDistance = 16, score = -1.5f },
            };
            return parameters;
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
    }
}
