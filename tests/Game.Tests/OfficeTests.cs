using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Character;
using TrustYourDoctor.Runtime.MedicineCard;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using TrustYourDoctor.Runtime.Clickable;
using Object = UnityEngine.Object;
using Xunit;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    // the classic office, played from the main menu's classic button on the scene objects alone
    public class OfficeTests : System.IDisposable
    {
        public void Dispose() => EndBoot(Office);

        // the first day's office, its door four steps before the camera's points with its collider
        private static void Office(Scene scene, LoadSceneMode mode)
        {
            FirstDayTests.MakeSceneObjects(scene, mode);
            if (scene.buildIndex != 2) return;
            var door = Object.FindObjectOfType<InteractableDoor>();
            door.transform.position = new Vector3(0, 0, 4);
            Fixture.Set(door.gameObject.AddComponent<MeshCollider>(), "size", new Vector3(1, 2, 0.1f));
        }

        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static VisitorProcess Inside => Game.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess p) ? p : null;

        // a dose far from the illness (score -3) kills the patient, once: the view plays its death animation, whose end
        // event lets the dead sequence carry the body out, and the day goes on
        [Fact]
        public void APatientKilledByAWrongDoseIsCarriedOutAndTheDayGoesOn()
        {
            CharacterView view = null;
            var deaths = 0;
            Assert.Equal("", Errors(() =>
            {
                StartClassicGame(Office);
                Assert.True(AnswerTheDoorUntil(() => Inside?.Visitor is PatientModel && MedicineCardView.Instance.IsPlaced, 60 * 60));
                var treatment = Patient.TreatmentModel;
                treatment.OnDead += () => deaths++;
                view = Inside.CharacterView;
                // the humor two places on from the illness's, whose every dose lies far from it on the humors' ring
                var humors = Game.GetModule<TreatmentModule>().TreatmentParameters.medicineCategories;
                Treat(humors[(treatment.Illness.Category.Id + 2) % humors.Length], 5);
                Assert.Equal((-3, true), (treatment.TreatmentScore, treatment.IsDead));
                Assert.True(EngineHost.RunUntil(() => view == null, 60 * 10));
                Assert.True(EngineHost.RunUntil(() => Inside == null, 60 * 10));
                Assert.True(AnswerTheDoorUntil(() => GameModulesHandler.GlobalModules.GetModule<UIModule>().HasWidget("DayConclusionWidget"), 60 * 60));
            }));
            Assert.Equal(1, deaths);
        }

        // whenever someone knocks, the player points the mouse at the door and clicks it, till the patient comes in
        [Fact]
        public void AClickAtTheDoorsScreenPositionLetsThePatientIn()
        {
            StartClassicGame(Office);
            var door = Object.FindObjectOfType<InteractableDoor>();
            var mouse = Mouse.current;
            Assert.True(EngineHost.RunUntil(() =>
            {
                if (mouse.leftButton.ReadValue() > 0) mouse.Release(MouseButton.Left);
                else if (door.IsInteractable)
                {
                    PointAt(door);
                    mouse.Press(MouseButton.Left);
                }
                return Patient != null;
            }, 60 * 60));
        }
    }
}
