using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.ListPaper;
using TrustYourDoctor.Runtime.MedicineCard;
using MiteZa.Core.UI;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Character;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.MainMenu.UI;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Runtime.UI.Expenditures;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using TrustYourDoctor.Core.Body;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Runtime.DiagnosisTools;
using TrustYourDoctor.Runtime.Minigames.Magnifier;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    public class FirstDayTests : IDisposable
    {
        public void Dispose() => EndBoot(MakeSceneObjects);

        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // scenes are not written: each holds an event system; the office also its default camera point, the event
        // system's composite pointer module, the door with the path from it to the desk, the table with the medical card,
        // the syringe, the medicine shelf with a bottle of each humor, the doctor's item shelf, the totem shelf and the
        // post-processing volume; the magnifier's minigame scene its manager with the close-up parts
        internal static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "MagnifierMinigame")
            {
                MagnifierScene(scene);
                return;
            }
            EventSystemAndCameraPoint(scene, mode);
            if (scene.buildIndex != 2) return;
            var system = Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>().gameObject;
            var composite = system.AddComponent<CompositePointerInputModule>();
            composite.standaloneInput = system.GetComponent<UnityEngine.InputSystem.UI.InputSystemUIInputModule>();
            composite.bookInputModule = system.AddComponent<BookInputModule>();
            DoorAndPath();
            Desk();
            new GameObject("Totems").AddComponent<TotemsController>();
            var volume = new GameObject("Volume").AddComponent<Volume>();
            volume.profile.components.Add(ScriptableObject.CreateInstance<DepthOfField>());
            Make<PostProcessObject>("PostProcess", ("postProcessVolume", volume));
        }

        private class DepthOfField : VolumeComponent { }

        private static void MagnifierScene(Scene scene)
        {
            var office = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            var parts = new CloseupBodyPart<MagnifiedBodyPart>();
            Set(parts, "variations", new[] { new CloseupBodyPart<MagnifiedBodyPart>.Variation { BodypartName = "Hand", Part = Resources.Load<MagnifiedBodyPart>("Prefabs/Magnifier/Hand") } });
            Make<MagnifierMinigameManager>("Magnifier", ("bodyPartPrefabs", parts), ("_minigameCamera", new GameObject("Camera").AddComponent<Camera>()));
            SceneManager.SetActiveScene(office);
        }

        private static T Under<T>(string name, Transform parent, params (string field, object value)[] fields) where T : Component
        {
            var c = Make<T>(name, fields);
            c.transform.SetParent(parent);
            return c;
        }

        private static LiquidWobbleController Liquid(Transform parent)
        {
            var renderer = Under<MeshRenderer>("liquid", parent);
            renderer.sharedMaterial = new Material(Shader.Find("Liquid"));
            return Under<LiquidWobbleController>("wobble", parent, ("liquidRenderer", renderer));
        }

        private static Transform Point(string name) => new GameObject(name).transform;

        private static void Desk()
        {
            var table = Make<MultiObjectsFocusPoint>("Table", ("cameraFocusType", FixedCamera.FocusPointsType.OnTable), ("point", Point("table point")));
            var office = Object.FindObjectOfType<CameraFocusPoint>();
            (office.downFocusPoint, table.upFocusPoint) = (table, office);
            // the big syringe on its point, its ten fill marks and liquids
            var syringeInfo = Resources.Load<GameItemInfo>("GameItems/BigSyringe");
            var root = Point("Syringe");
            root.gameObject.SetActive(false);
            var pool = new com.MiteZa.Misc.Pool<SyringeLiquid>();
            Set(pool, "poolInfo", new com.MiteZa.Misc.Pool<SyringeLiquid>.PoolInfo(Make<SyringeLiquid>("SyringeLiquid", ("liquidWobbleController", Liquid(null))), root));
            var syringe = root.gameObject.AddComponent<Syringe>();
            syringe.gameItemInfo = syringeInfo;
            syringe.syringeFillColliders = Enumerable.Range(0, 10).Select(i => Under<SyringeFillCollider>("fill" + i, root, ("valueIndex", i), ("liquidValue", i / 10f))).ToArray();
            syringe.handleTransform = Point("handle");
            Set(syringe, "liquidFactory", With(new LiquidFactory(), ("liquidsPool", pool)));
            var controller = root.gameObject.AddComponent<DoTweenAnimationController>();
            Set(controller, "animations", new List<DoTweenAnimationController.KeyedAnimation>
            {
                new() { key = "activation", animation = root.gameObject.AddComponent<SyringeActivationAnimation>() },
                new() { key = "inject", animation = root.gameObject.AddComponent<SyringeInjectAnimation>() },
                new() { key = "deactivation", animation = root.gameObject.AddComponent<DoTweenAnimation>() },
            });
            syringe.animationController = controller;
            root.gameObject.SetActive(true);
            var syringePoint = Make<GameItemPoint>("SyringePoint", ("itemFilter", syringeInfo));
            syringePoint.PlaceItem(syringe);
            // a bottle of each humor
            var bottles = Resources.Load<TreatmentParameter>("GameModeData/TreatmentParameters").medicineCategories.Select(c =>
            {
                var bottle = Point("Bottle " + c.name);
                bottle.gameObject.SetActive(false);
                var medicine = bottle.gameObject.AddComponent<MainMedicineComponent>();
                medicine.illnessCategory = c;
                medicine.liquid = Liquid(bottle);
                medicine.syringeComePoint = Point("come point");
                Set(medicine, "syringeToUse", new[] { "big_syringe" });
                Set(medicine, "maxCount", 9);
                bottle.gameObject.AddComponent<TrustYourDoctor.Runtime.Level.VileEffect.VileObject>().activateWithCreature = new();
                bottle.gameObject.SetActive(true);
                medicine.Refill();
                return (MedicineComponent)medicine;
            }).ToList();
            Make<GameInventories>("GameInventories", ("doctorItems", Make<GameItemsContainer>("DoctorItems", ("gameItemPoints", new[] { syringePoint }))),
                ("medicines", Make<TreatmentMedicines>("Medicines", ("medicineComponents", bottles))));
            // the medical card on the table, its pencil and its signature
            var signInput = Make<TMP_InputField>("SignInput");
            signInput.gameObject.SetActive(false);
            var signArea = Make<SignArea>("SignArea", ("signButton", Make<Button>("SignButton")), ("signInputField", signInput),
                ("signText", Make<TextMeshProUGUI>("SignText")));
            var slots = new com.MiteZa.Misc.Pool<TreatmentStorySlotView>();
            Set(slots, "poolInfo", new com.MiteZa.Misc.Pool<TreatmentStorySlotView>.PoolInfo(Make<TreatmentStorySlotView>("Slot", ("effectText", Make<TextMeshProUGUI>("effect")),
                ("indexText", Make<TextMeshProUGUI>("index")), ("fillImage", Make<Image>("fill")), ("colorByScore", new Gradient()),
                ("container", Make<RectTransform>("container")), ("medicineUsageJustText", Make<LocalizedText>("text")),
                ("medicineUsageWithIcon", Make<MedicineUsageWithIcon>("usage", ("icon", Make<Image>("icon")), ("doseText", Make<TextMeshProUGUI>("dose")))))));
            var info = Make<PatientInfoBlockView>("PatientInfo", ("characterImage", Make<Image>("photo")), ("nameText", Make<LocalizedText>("name")),
                ("genderText", Make<LocalizedText>("gender")), ("ageText", Make<TextMeshProUGUI>("age")), ("allergiesText", Make<TextMeshProUGUI>("allergies")));
            var pencil = Point("Pencil");
            var observer = Make<MedicalCardFocusObserver>("CardFocus", ("medicalPencil", pencil.gameObject.AddComponent<MedicalPencil>()),
                ("medicalPencilObject", pencil.gameObject), ("pencilFocusPoint", Point("pencil focus")), ("pencilUnFocusPoint", Point("pencil rest")),
                ("canvasGroup", Make<CanvasGroup>("canvas")));
            var card = Under<MedicineCardView>("MedicineCard", table.transform, ("focusObserver", observer), ("patientInfoBlockView", info),
                ("treatmentStoryView", Make<TreatmentStoryView>("Story", ("treatmentStorySlotPool", slots))), ("canvasGroup", Make<CanvasGroup>("card canvas")),
                ("signArea", signArea), ("dayText", Make<TextMeshProUGUI>("day")));
            Set(observer, "view", card);
            Make<SignAnimation>("SignAnimation", ("signMask", Make<Image>("mask", ("m_FillAmount", 0f))), ("canvasGroup", Make<CanvasGroup>("sign canvas")),
                ("view", card), ("medCardTransform", card.transform), ("pencil", pencil), ("pencilRenderer", Make<MeshRenderer>("pencil mesh")),
                ("pencilPlacedTransform", Point("pencil placed")), ("initialSignTransform", Point("sign start")),
                ("signAnimationDuration", 0.2f), ("bringAnimationDuration", 0.2f), ("givingDuration", 0.3f));
        }

        private static GlobalGameVariablesModule Variables => Game.GetModule<GlobalGameVariablesModule>();

        // each patient who comes to the desk before closing time is healed and their card signed
        internal static List<(Illness illness, float score)> HealEveryPatientUntilTheBill(UIModule ui)
        {
            var healed = new List<(Illness, float)>();
            while (true)
            {
                Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced || ui.HasWidget("DayConclusionWidget"), 60 * 60));
                if (ui.HasWidget("DayConclusionWidget")) return healed;
                var illness = Patient.TreatmentModel.Illness;
                healed.Add((illness, HealAndSign()));
            }
        }

        // at closing time the day's bill opens with the journal over it; the journal's close button takes it away, the
        // medicine used today is bought back (or the row of another group asked for), the pay button takes the bill;
        // returns the day's income and whether the journal was shown then closed
        internal static (string income, bool journal) PayTheBill(UIModule ui, string buy = "medicine")
        {
            DayConclusionWidget bill = null;
            Assert.True(AnswerTheDoorUntil(() => ui.GetWidget("DayConclusionWidget", out bill), 60 * 60));
            var journal = bill.transform.Find("Journal").gameObject;
            EngineHost.RunFrames(30);
            var shown = journal.activeSelf;
            journal.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(30);
            var income = Field<TMP_Text>(Field<DailyPatientsBlock>(bill, "dailyPatientsBlock"), "dailyIncomeText").text;
            // the doctor buys back the medicine used today (the rows of the unused ones are locked)
            foreach (var row in bill.GetComponentsInChildren<ExpenditureItemRow>().Where(r => Field<ExpenditureModel>(r, "model").Group == buy))
                foreach (var item in Field<com.MiteZa.Misc.Pool<ExpenditureItemButton>>(row, "itemButtonPool").used.Where(b => !b.IsLocked))
                    Field<Button>(item, "button").onClick.Invoke();
            Field<Button>(bill, "payButton").onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => !ui.HasWidget("DayConclusionWidget"), 60 * 10));
            return (income, shown && !journal.activeSelf);
        }

        [Fact]
        public void ClassicRunTreatsSignsAndIsPaidForItsPatientsDayByDayUntilTheLastNightsEndingReturnsToTheMainMenu()
        {
            var ui = (UIModule)null;
            var days = new List<(List<(Illness illness, float score)> healed, bool fullShelf, string income, bool journal)>();
            var endings = new List<string>();
            bool newspaper = false, notes = false;
            var states = new List<string>();

            Assert.Equal("", Errors(() =>
            {
                ui = StartClassicGame(MakeSceneObjects).ui;
                Machine.CurrentStateChanged += s => states.Add(s.GetType().Name);
                // day 1 the calendar's patient, day 2 the creatures' day (a visitor brings the totem, then the fishman and
                // a patient), each patient comes to the desk, is healed and signed for
                for (var day = 1; day <= 2; day++)
                {
                    // the second morning brings the newspaper, put away with the close key
                    if (day == 2 && (newspaper = EngineHost.RunUntil(() => ui.HasWidget("Newspaper"), 60 * 10))) Tap(Key.Escape);
                    var fullShelf = Singleton<GameInventories>.Instance.medicines.Medicines.All(m => m.Count == m.MaxCount);
                    var healed = HealEveryPatientUntilTheBill(ui);
                    var (income, journal) = PayTheBill(ui);
                    days.Add((healed, fullShelf, income, journal));
                }
                // day 3 a visitor hands over the day's notes, put away with the close key; the last night plays the
                // ending, then the main menu shows
                Assert.True(notes = AnswerTheDoorUntil(() => ui.HasWidget("NotesWidget"), 60 * 60));
                Tap(Key.Escape);
                PayTheBill(ui);
                Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is MainMenuState, 60 * 60));
            }));

            Assert.Equal(new[] { "Sanguine 4", "Sanguine 4", "Sanguine 4" }, days.SelectMany(d => d.healed, (_, h) => $"{h.illness.Category.name} {h.illness.Value}"));
            Assert.All(days.SelectMany(d => d.healed), h => Assert.NotEmpty(h.illness.symptoms));
            // a full shelf each morning (what was used bought back); healed and paid: the first patient's visit (5) and
            // each one's reward for a full heal (10); the fishman's humor dose takes him halfway (1.5) for 4
            Assert.Equal(new[] { (true, "15£", true), (true, "14£", true) }, days.Select(d => (d.fullShelf, d.income, d.journal)));
            Assert.Equal(new[] { 3f, 1.5f, 3f }, days.SelectMany(d => d.healed, (_, h) => h.score));
            Assert.True(newspaper && notes);
            Assert.Equal(new[] { nameof(CutsceneState), nameof(MainMenuState) }, states);
            Assert.Equal("Smith", SaveUtils.SaveData.GetModule<TrustYourDoctor.Runtime.SaveModules.PlayerSaveModule>().doctorName);
        }

        [Fact]
        public void ABrokeDoctorWithEmptyBottlesGetsTheBankruptcyEndingAndReturnsToTheMainMenu()
        {
            var states = new List<string>();
            var visitors = new List<string>();

            Assert.Equal("", Errors(() =>
            {
                StartClassicGame(MakeSceneObjects);
                Machine.CurrentStateChanged += s => states.Add(s.GetType().Name);
                Game.GetModule<EventGameModule>().VisitorEventBus.VisitorArrived += v => visitors.Add(v.GetType().Name);
                // the bottles as a doctor who has used them up has them: none left, and no coins to buy more
                foreach (var bottle in Singleton<GameInventories>.Instance.medicines.Medicines) bottle.OnLoad(0);
                Assert.True(AnswerTheDoorUntil(() => Machine.CurrentState is MainMenuState, 60 * 90));
            }));

            Assert.Equal(new[] { nameof(CutsceneState), nameof(MainMenuState) }, states);
            // no patient came: the one visitor was the bankruptcy ending event's creditor
            Assert.Equal(new[] { nameof(CharacterModel) }, visitors);
        }

        [Fact]
        public void AHealInAClassicDayUnlocksItsAchievementThroughSteamWhichKeepsItAfterARestartAndNoTextShownIsARawKey()
        {
            Assert.Equal("", Errors(() =>
            {
                StartClassicGame(MakeSceneObjects);
                Assert.True(AnswerTheDoorUntil(() => Patient != null && MedicineCardView.Instance.IsPlaced, 60 * 60));
                // healed and the card signed, the patient leaves
                HealAndSign();
                // closing time brings the bill: no shown text is a raw key (a missing phrase shows its key in red italics)
                Assert.True(AnswerTheDoorUntil(() => GameModulesHandler.GlobalModules.GetModule<UIModule>().HasWidget("DayConclusionWidget"), 60 * 60));
                EngineHost.RunFrames(30);
                Assert.DoesNotContain(Object.FindObjectsOfType<TMP_Text>(), t => t.text.Contains("<i><color=\"red\">"));
            }));

            // the game starts again over the same data folder: the achievements are read back from Steam
            RestartToMainMenu();
            var achievements = GameModulesHandler.GlobalModules.GetModule<MiteZa.Runtime.Achievements.AchievementsModule>();
            Assert.True(achievements.GetAchievement("heal_1_patient").unlocked);
            Assert.Equal(1, achievements.GetStat("healed_patients"));
        }
    }
}
