/*
 * Tests for pointer interactions and character body switching in running game modules. Pointer
 * starts the input module with a camera whose raycaster is set active with null passed for both
 * mouse providers. Office adds the office props to the scene with build index 2 when a classic
 * game boots. The tests pet the owl with the mouse, drag a medicine onto a tray and then into
 * empty space, and swap a visitor's body to an alternate and back. restore holds the teardown that
 * Dispose runs before resetting the input system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Pet;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class InteractionTests : IDisposable
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static GameModuleContainer Global => GameModulesHandler.GlobalModules;
        /// <summary>
        /// Only the owl test sets this; in the other tests it stays null, which the
        /// null-conditional call in Dispose allows.
        /// </summary>
        private Action restore;

        public void Dispose()
        {
            restore?.Invoke();
            UnityEngine.InputSystem.InputSystem.Reset();
        }

        // the input module and the game's camera, its raycaster following the mouse as the desktop gameplay input sets it
        private static void Pointer()
        {
            Fixture.Reset();
            UnityEngine.InputSystem.InputSystem.Reset();
            Fixture.StartGlobalModules(typeof(InputModule));
            Game.AddModule<EventGameModule>();
            var cameraModule = Game.AddModule<CameraModule>();
            var fixedCamera = new GameObject("GameCamera").AddComponent<FixedCamera>();
            fixedCamera.unityCamera = fixedCamera.gameObject.AddComponent<Camera>();
            // Fixture.Set writes the module's gameCamera member by name, handing it the camera
            // made here.
            Fixture.Set(cameraModule, "gameCamera", fixedCamera);
            var raycaster = Global.GetModule<InputModule>().Raycaster;
            // The raycaster is pointed at the new camera and switched on by hand.
            raycaster.SetCamera(fixedCamera.unityCamera);
            raycaster.SetMouseInputProvider(null);
            raycaster.SetMouseStateProvider(null);
            raycaster.SetActive(true);
        }

        // each scene's event system; the office's camera point (two steps before the owl's perch), door and path, and its
        // (empty) shelves
        private static void Office(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            Scenes.EventSystemAndCameraPoint(scene, mode);
            // Every loaded scene passes through here; the index check keeps the camera point move,
            // door, path and shelves to scene 2.
            if (scene.buildIndex != 2) return;
            Object.FindObjectOfType<CameraFocusPoint>().transform.position = new Vector3(0, 0, -2);
            Scenes.DoorAndPath();
            Scenes.Shelves();
        }

        [Fact]
        public void TheOwlInTheOfficeOfANewClassicGameIsPettedByThePointer()
        {
            // restore is set before the game starts, so Dispose ends the boot with the same scene
            // hook even if a later assert fails.
            restore += () => Fixture.EndBoot(Office);
            Fixture.StartClassicGame(Office);
            // past the start cutscene, the first day's tutorial hands the office to the gameplay input
            Assert.True(EngineHost.RunUntil(() => Global.GetModule<InputModule>().ActiveInputProfile is TrustYourDoctor.Runtime.InputSystem.GameStateInputProfile, 60 * 20));
            var owl = Object.FindObjectOfType<PettingInteraction>();
            // The owl's animator is read from its animator member so its IsPetting parameter can
            // be checked.
            var animator = Fixture.Field<Animator>(owl, "animator");
            var interacted = 0;
            // interacted counts pet events from the event bus: pressing alone must leave it at 0,
            // and the release must raise exactly one.
            Game.GetModule<EventGameModule>().InteractableEventBus.OnPetInteracted += () => interacted++;

            // the mouse pointed at the owl on its perch and pressed, then released away from it: the owl sees the button up itself
            Scenes.PointAt(owl);
            Press(true);
            EngineHost.RunFrames(10);
            Assert.True(animator.GetBool(PettingInteraction.IsPetting));
            Assert.Equal(0, interacted);
            UnityEngine.InputSystem.Mouse.current.Move(Vector2.zero);
            EngineHost.Step();
            Press(false);
            EngineHost.Step();
            Assert.False(animator.GetBool(PettingInteraction.IsPetting));
            Assert.Equal(1, interacted);
        }

        /// <summary>
        /// Presses or releases the left button, then steps one frame so the change has a frame to
        /// be handled before the caller checks.
        /// </summary>
        private static void Press(bool down)
        {
            var mouse = UnityEngine.InputSystem.Mouse.current;
            if (down) mouse.Press(UnityEngine.InputSystem.LowLevel.MouseButton.Left);
            else mouse.Release(UnityEngine.InputSystem.LowLevel.MouseButton.Left);
            EngineHost.Step();
        }

        /// <summary>
        /// Records drag callbacks in order. OnDrag adds "drag" only when the last entry is not
        /// already "drag", so a run of drag calls logs once and the expected lists do not depend on
        /// how many frames the drag lasts.
        /// </summary>
        private class Item : MonoBehaviour, IDragEventReceiver
        {
            public readonly List<string> calls = new();
            public void OnBeginDrag() => calls.Add("begin");
            public void OnDrag() { if (calls.Last() != "drag") calls.Add("drag"); }
            public void OnDropFailed() => calls.Add("failed");
            public void OnDrop(DropTarget target) => calls.Add("drop on " + target.name);
        }

        [Fact]
        public void DraggedItemFollowsThePointerIsDroppedOnTheTargetUnderItAndReturnsWhenDroppedOutside()
        {
            // Adds the drag and drop module on top of the pointer setup and records each target
            // that OnDropCompleted reports.
            Pointer();
            var dnd = Game.AddModule<DragAndDropModule>();
            Game.Start();
            var completed = new List<DropTarget>();
            dnd.OnDropCompleted += (_, target) => completed.Add(target);

            // a medicine on the table in front of the camera and the patient's tray beside it
            var medicine = new GameObject("Medicine", typeof(MeshCollider), typeof(Item));
            medicine.transform.position = new Vector3(0, 0, 5);
            medicine.AddComponent<DragTarget>();
            var tray = new GameObject("Tray", typeof(MeshCollider)).AddComponent<DropTarget>();
            tray.transform.position = new Vector3(2, 0, 5);
            // Fixture.Set writes a size of one into every MeshCollider found, the medicine's and
            // the tray's.
            foreach (var box in Object.FindObjectsOfType<MeshCollider>()) Fixture.Set(box, "size", Vector3.one);
            EngineHost.Step();
            var item = medicine.GetComponent<Item>();
            var collider = medicine.GetComponent<MeshCollider>();

            Scenes.PointAt(collider);
            EngineHost.Step();
            Press(true);
            // Dragging is already true here because Press stepped a frame after pressing over the
            // medicine.
            Assert.True(dnd.Dragging);
            Assert.False(collider.enabled);   // the rays reach what lies beneath
            Scenes.PointAt(tray);
            EngineHost.RunFrames(2);
            // The medicine has moved toward the tray, x rising, while keeping its depth of z = 5
            // to three decimals.
            Assert.True(medicine.transform.position.x > 0.1f);
            Assert.Equal(5f, medicine.transform.position.z, 3);
            Assert.Same(tray, dnd.currentDropTarget);
            Press(false);
            Assert.Equal(new[] { "begin", "drag", "drop on Tray" }, item.calls);
            Assert.Equal(new[] { tray }, completed);
            // After a drop on the tray, the medicine is expected back at its start (0, 0, 5) with
            // its collider on again.
            Assert.Equal(new Vector3(0, 0, 5), medicine.transform.position);
            Assert.True(collider.enabled);
            Assert.False(dnd.Dragging);

            // dropped over nothing, it fails and comes back
            item.calls.Clear();
            Scenes.PointAt(collider);
            EngineHost.Step();
            Press(true);
            // The pointer moves 150 pixels up from where it is, so the medicine rises (y > 0.1)
            // but no target lies under it.
            UnityEngine.InputSystem.Mouse.current.Move(UnityEngine.InputSystem.Mouse.current.position.ReadValue() + new Vector2(0, 150));
            EngineHost.RunFrames(2);
            Assert.True(medicine.transform.position.y > 0.1f);
            Press(false);
            Assert.Equal(new[] { "begin", "drag", "failed" }, item.calls);
            // completed still holds only the tray from the first drop, so the failed drop raised
            // no completion.
            Assert.Single(completed);
            Assert.Equal(new Vector3(0, 0, 5), medicine.transform.position);
            Assert.Null(dnd.currentDropTarget);
        }

        /// <summary>
        /// The shown body is a new copy of the alternate's creature body, placed under the view and
        /// made active while the own body is deactivated. A repeat switch calls back at once and
        /// keeps the copy at full alpha. Switching back reactivates the own body at once but calls
        /// back only after a fade of more than 30 frames. A later switch reuses the copy, leaving
        /// one definition component under the view.
        /// </summary>
        [Fact]
        public void VisitorSwitchesToItsAlternateBodyAtOnceAndFadesBackToItsOwnReusingTheSameAlternate()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            Game.AddModule<EventGameModule>();
            Game.Start();
            Game.AddModule<LightingGameModule>().CurrentLighting = new BasicLamp();
            var view = Object.Instantiate(Resources.Load<CharacterView>("Prefabs/VillagerView"));
            var visitor = new CharacterModel(ScriptableObject.CreateInstance<CharacterInfoObject>());
            view.InitializeCharacter(visitor);
            visitor.SetVisibilityState(CharacterView.VisibilityState.Present);
            var body = view.GetCharacterDefinition().animator;

            // the anomaly's alternate look, as its prefab holds it
            var alternate = new GameObject("Creature").AddComponent<CharacterDefinitionComponent>();
            var creatureBody = new GameObject("Creature body", typeof(Animator), typeof(MeshRenderer));
            creatureBody.transform.SetParent(alternate.transform);
            creatureBody.SetActive(false);
            // The skin's _TotalAlpha float is read later and expected to be 1 after the repeated
            // switch.
            var skin = new Material((Shader)null);
            creatureBody.GetComponent<MeshRenderer>().sharedMaterial = skin;
            alternate.characterDefinition = new CharacterDefinition { animator = creatureBody.GetComponent<Animator>(), eyes = new GameObject("Creature eyes") };
            var switcher = new CharacterSwitcher(view, alternate);

            switcher.SetCharacterDefAlternate();
            var shown = view.GetCharacterDefinition().animator;
            // NotSame shows a new instance is shown rather than the prefab's own animator, while
            // the name still matches.
            Assert.NotSame(creatureBody.GetComponent<Animator>(), shown);
            Assert.Equal("Creature body", shown.name);
            // The chain runs from the shown body, to the alternate's copy, to the view.
            Assert.Same(view.transform, shown.transform.parent.parent);
            Assert.True(shown.gameObject.activeSelf);
            Assert.False(body.gameObject.activeSelf);
            // a second switch to the body already shown keeps it, not faded out
            var done = false;
            switcher.SetCharacterDefAlternate(() => done = true);
            Assert.True(done);
            Assert.Same(shown, view.GetCharacterDefinition().animator);
            Assert.True(shown.gameObject.activeSelf);
            Assert.Equal(1f, skin.GetFloat("_TotalAlpha"));

            var back = false;
            switcher.SetCharacterDefOriginal(() => back = true);
            Assert.True(body.gameObject.activeSelf);
            // After 30 frames the callback has not run; RunUntil then allows up to 60 more frames
            // for it.
            EngineHost.RunFrames(30);
            Assert.False(back);
            Assert.True(EngineHost.RunUntil(() => back, 60));
            Assert.Same(body, view.GetCharacterDefinition().animator);
            Assert.False(shown.gameObject.activeSelf);

            switcher.SetCharacterDefAlternate();
            Assert.Same(shown, view.GetCharacterDefinition().animator);
            Assert.Single(view.GetComponentsInChildren<CharacterDefinitionComponent>());
        }
    }
}
