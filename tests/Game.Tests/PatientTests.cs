/*
 * Builds the classic office entirely in code and drives patients through it. BuildOffice resets
 * the fixture, registers the global modules, save modules and game modules, and wires the camera
 * points, door path, syringe, medicine bottles and medical card, keeping the handles the tests
 * need in an Office. PatientArrives waits for a visitor to reach the desk and for the card to be
 * placed. Draw then aims the syringe at a bottle and sends a number key as the dose, and using the
 * bottle injects. The modules are shared through the static GameModulesHandler containers and
 * singletons, so BuildOffice must run before any other helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.AnalyticsModule;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides;
using TMPro;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.Clickable;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.MedicineCard;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.TreatmentGame;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;
using static Game.Tests.Scenes;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each of the five tests starts by calling BuildOffice, whose first step is Fixture.Reset,
    /// before touching any module or scene object.
    /// </summary>
    public class PatientTests
    {
        /// <summary>
        /// Read afresh on every access, so it returns the container as it stands once BuildOffice
        /// has filled it.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        /// <summary>
        /// Only usable after BuildOffice has added EventGameModule; every call looks it up again.
        /// </summary>
        private static EventGameModule Events => Game.GetModule<EventGameModule>();

        // ---- the office scene, made the way the scene and the game mode would hold it ----

        private static Transform Child(string name, Transform parent)
        {
            // A null parent leaves the new object at the scene root, which is how most of the
            // office's loose points are made.
            var transform = new GameObject(name).transform;
            transform.SetParent(parent);
            return transform;
        }

        private static LiquidWobbleController Liquid(Transform parent)
        {
            // Used for both the syringe's liquid prefab and each bottle; the wobble controller is
            // wired to the renderer through its "liquidRenderer" field.
            var renderer = MakeUnder<MeshRenderer>("liquid", parent);
            renderer.sharedMaterial = new Material(Shader.Find("Liquid"));
            return MakeUnder<LiquidWobbleController>("wobble", parent, ("liquidRenderer", renderer));
        }

        /// <summary>
        /// Holds what the tests reach for after building; medicines is made by a Select over
        /// categories, so medicines[i] is the bottle for categories[i].
        /// </summary>
        private sealed class Office
        {
            public IllnessCategory[] categories;
            public TreatmentParameter parameters;
            public MainMedicineComponent[] medicines;
            public Syringe syringe;
            public Button signButton;
        }

        private static Office BuildOffice()
        {
            // Must come first, because everything below registers into the shared containers and
            // singletons.
            Fixture.Reset();
            var office = new Office();
            // global pieces the bootstrap made
            var states = GameModulesHandler.GlobalModules.AddModule<GameStatesModule>();
            states.gameStateMachine = new GameObject("GameStateMachine").AddComponent<GameStateMachine>();
            GameModulesHandler.GlobalModules.AddModule<AnalyticsGameModule>();
            GameModulesHandler.GlobalModules.AddModule<LocalizationModule>();
            GameModulesHandler.GlobalModules.AddModule<CursorModule>();
            var audioObject = new GameObject("Audio Manager");
            // The object is made inactive before AudioManager is added and is never activated, so
            // Unity does not run the component's Awake or OnEnable; its instance, references and
            // TransitionManager are set by reflection below instead.
            audioObject.SetActive(false);
            var audio = audioObject.AddComponent<AudioManager>();
            // A null target makes this a write to the static "instance" property; the next two
            // lines set properties on this one object.
            typeof(AudioManager).GetProperty("instance").SetValue(null, audio);
            typeof(AudioManager).GetProperty("references").SetValue(audio, Resources.Load<FMODEventReference>("FMODEventReferenceDatabase"));
            typeof(AudioManager).GetProperty("TransitionManager").SetValue(audio, new AudioTransitionManager());

            // the save of a run on day 1 with a named doctor
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            SaveUtils.SaveData.AddModule(new PlayerSaveModule { doctorName = "House" });
            SaveUtils.SaveData.AddModule(new CharactersSaveModule());
            SaveUtils.SaveData.AddModule(new FishmanSaveModule());
            SaveUtils.SaveData.AddModule(new BaseCharactersSaveModule());

            // the game modules, as the game mode lists them
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            // Some modules are started by hand right after being added and others are only added;
            // the order follows the game mode's list.
            Game.AddModule<EventGameModule>().Start();
            Game.AddModule<ClassicModeGameTimeModule>();
            var camera = Game.AddModule<CameraModule>();
            Game.AddModule<LightingGameModule>();
            Game.AddModule<CreaturesModule>();
            Game.AddModule<ClassicFishmanModule>();
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            Game.AddModule<SyringeModule>();
            Game.AddModule<VisitorModule>().Start();
            Game.AddModule<DailyRecordsGameModule>().Start();
            var hints = Game.AddModule<HintsModule>();
            hints.Start();

            // The treatment module's parameters supply the illness categories that the bottles
            // below are built from.
            var treatment = Scenes.ClassicTreatment();
            var parameters = office.parameters = treatment.TreatmentParameters;
            var categories = office.categories = parameters.medicineCategories;
            Game.AddModule<SymptomsGenerationModule>().Start();
            Game.AddModule<TrustYourDoctor.Core.Reputation.ReputationModule>();
            Game.AddModule<TrustYourDoctor.Core.Gravedigger.GravediggerGameModule>().Start();

            // camera focus points of the office
            MakeUnder<CameraFocusPoint>("Desk", null, ("cameraFocusType", FixedCamera.FocusPointsType.Default), ("point", Child("desk point", null)));
            // The table point later parents the medicine card, and the full-visit test focuses
            // OnTable before signing.
            var table = MakeUnder<TrustYourDoctor.Runtime.ListPaper.MultiObjectsFocusPoint>("Table", null, ("cameraFocusType", FixedCamera.FocusPointsType.OnTable), ("point", Child("table point", null)));
            Fixture.Set(camera, "gameCamera", MakeUnder<FixedCamera>("GameCamera", null));
            // Starts the camera on the desk point, so a focus change later has somewhere to move
            // from.
            camera.CurrentFocusPoint = camera.GetFocusPoint(FixedCamera.FocusPointsType.Default);

            // the path from the door to the desk
            var door = MakeUnder<InteractableDoor>("Door", null, ("door", new GameObject("door leaf")));
            // Four waypoints at x = 0, 1, 2 and 3; a patient who has walked in stands on the last
            // one, so the full-visit test expects (3, 0, 0).
            var wayPoints = new Transform[4];
            for (var i = 0; i < 4; i++)
            {
                wayPoints[i] = Child("waypoint" + i, null);
                wayPoints[i].position = new Vector3(i, 0, 0);
            }
            MakeUnder<CharacterComePath>("CharacterComePath", null, ("door", door), ("wayPoints", wayPoints));

            // the desk: the syringe on its shelf and the medicine bottles
            var syringeInfo = ScriptableObject.CreateInstance<GameItemInfo>();
            syringeInfo.itemKey = "big_syringe";
            var syringeRoot = Child("Syringe", null);
            // Ten fill colliders, with valueIndex i and liquidValue i / 10: 0, 0.1, and so on up
            // to 0.9.
            var colliders = new SyringeFillCollider[10];
            for (var i = 0; i < 10; i++)
                colliders[i] = MakeUnder<SyringeFillCollider>("fill" + i, syringeRoot, ("valueIndex", i), ("liquidValue", i / 10f));
            var liquidPrefab = MakeUnder<SyringeLiquid>("SyringeLiquid", null, ("liquidWobbleController", Liquid(null)));
            var pool = new com.MiteZa.Misc.Pool<SyringeLiquid>();
            // The pool spawns copies of the liquid prefab under the syringe root, and the factory
            // draws its liquids from that pool.
            Fixture.Set(pool, "poolInfo", new com.MiteZa.Misc.Pool<SyringeLiquid>.PoolInfo(liquidPrefab, syringeRoot));
            var factory = new LiquidFactory();
            Fixture.Set(factory, "liquidsPool", pool);
            // The root stays inactive while Syringe and its animation controller are added and
            // wired; Unity runs their Awake only when the object is reactivated below, so the
            // fields are already set by then.
            syringeRoot.gameObject.SetActive(false);
            var syringe = office.syringe = syringeRoot.gameObject.AddComponent<Syringe>();
            syringe.gameItemInfo = syringeInfo;
            syringe.syringeFillColliders = colliders;
            syringe.handleTransform = Child("handle", syringeRoot);
            syringe.canMixMedicines = true;
            Fixture.Set(syringe, "liquidFactory", factory);
            var controller = syringeRoot.gameObject.AddComponent<DoTweenAnimationController>();
            // Three keyed animations, named activation, inject and deactivation; the deactivation
            // entry is a plain DoTweenAnimation.
            Fixture.Set(controller, "animations", new List<DoTweenAnimationController.KeyedAnimation>
            {
                new() { key = "activation", animation = syringeRoot.gameObject.AddComponent<SyringeActivationAnimation>() },
                new() { key = "inject", animation = syringeRoot.gameObject.AddComponent<SyringeInjectAnimation>() },
                new() { key = "deactivation", animation = syringeRoot.gameObject.AddComponent<DoTweenAnimation>() },
            });
            syringe.animationController = controller;
            syringeRoot.gameObject.SetActive(true);
            // The point's filter is the syringe's own item info, so PlaceItem puts the syringe on
            // the shelf that DoctorItems holds.
            var syringePoint = MakeUnder<GameItemPoint>("SyringePoint", null, ("itemFilter", syringeInfo));
            syringePoint.PlaceItem(syringe);
            var shelf = MakeUnder<GameItemsContainer>("DoctorItems", null, ("gameItemPoints", new[] { syringePoint }));

            // Every bottle gets the same inactive-then-active treatment as the syringe. Refill
            // with a maxCount of 9 gives the 9 doses the tests count from: a draw of 5 leaves 4.
            office.medicines = categories.Select(c =>
            {
                var bottle = Child("Bottle " + c.name, null);
                bottle.gameObject.SetActive(false);
                var medicine = bottle.gameObject.AddComponent<MainMedicineComponent>();
                medicine.illnessCategory = c;
                medicine.liquid = Liquid(bottle);
                medicine.syringeComePoint = Child("come point", bottle);
                medicine.isMixable = true;
                // "big_syringe" matches syringeInfo.itemKey, the only syringe in this office.
                Fixture.Set(medicine, "syringeToUse", new[] { "big_syringe" });
                Fixture.Set(medicine, "maxCount", 9);
                bottle.gameObject.AddComponent<TrustYourDoctor.Runtime.Level.VileEffect.VileObject>();
                bottle.gameObject.SetActive(true);
                medicine.Refill();
                return medicine;
            }).ToArray();
            var medicines = MakeUnder<TreatmentMedicines>("Medicines", null, ("medicineComponents", office.medicines.Cast<MedicineComponent>().ToList()));
            // Tests reach the shelf and the bottles through Singleton<GameInventories>.Instance,
            // for example to check CanUseMedicines.
            MakeUnder<GameInventories>("GameInventories", null, ("doctorItems", shelf), ("medicines", medicines));

            // the medical card on the desk
            office.signButton = MakeUnder<Button>("SignButton", null);
            var signArea = MakeUnder<SignArea>("SignArea", null, ("signButton", office.signButton),
                ("signInputField", MakeUnder<TMP_InputField>("SignInput", null)), ("signText", MakeUnder<TextMeshProUGUI>("SignText", null)));
            var slotPrefab = MakeUnder<TreatmentStorySlotView>("Slot", null, ("effectText", MakeUnder<TextMeshProUGUI>("effect", null)),
                ("indexText", MakeUnder<TextMeshProUGUI>("index", null)), ("fillImage", MakeUnder<Image>("fill", null)), ("colorByScore", new Gradient()),
                ("container", MakeUnder<RectTransform>("container", null)), ("medicineUsageJustText", MakeUnder<LocalizedText>("text", null)),
                ("medicineUsageWithIcon", MakeUnder<MedicineUsageWithIcon>("usage", null, ("icon", MakeUnder<Image>("icon", null)), ("doseText", MakeUnder<TextMeshProUGUI>("dose", null)))));
            // The story view takes its slot views from this pool, which spawns copies of the slot
            // prefab wired above.
            var slots = new com.MiteZa.Misc.Pool<TreatmentStorySlotView>();
            Fixture.Set(slots, "poolInfo", new com.MiteZa.Misc.Pool<TreatmentStorySlotView>.PoolInfo(slotPrefab));
            var story = MakeUnder<TreatmentStoryView>("Story", null, ("treatmentStorySlotPool", slots));
            var info = MakeUnder<PatientInfoBlockView>("PatientInfo", null, ("characterImage", MakeUnder<Image>("photo", null)),
                ("nameText", MakeUnder<LocalizedText>("name", null)), ("genderText", MakeUnder<LocalizedText>("gender", null)),
                ("ageText", MakeUnder<TextMeshProUGUI>("age", null)), ("allergiesText", MakeUnder<TextMeshProUGUI>("allergies", null)));
            var pencil = Child("Pencil", null);
            var observer = MakeUnder<MedicalCardFocusObserver>("CardFocus", null, ("medicalPencil", pencil.gameObject.AddComponent<MedicalPencil>()),
                ("medicalPencilObject", pencil.gameObject), ("pencilFocusPoint", Child("pencil focus", null)), ("pencilUnFocusPoint", Child("pencil rest", null)),
                ("canvasGroup", MakeUnder<CanvasGroup>("canvas", null)));
            // The card is parented to the table focus point; the observer, made first, has its
            // "view" set just after, closing the two-way link.
            var card = MakeUnder<MedicineCardView>("MedicineCard", table.transform, ("focusObserver", observer), ("patientInfoBlockView", info),
                ("treatmentStoryView", story), ("canvasGroup", MakeUnder<CanvasGroup>("card canvas", null)), ("signArea", signArea),
                ("dayText", MakeUnder<TextMeshProUGUI>("day", null)));
            Fixture.Set(observer, "view", card);
            var mask = MakeUnder<Image>("mask", null);
            // The sign mask starts empty, at a fillAmount of 0.
            mask.fillAmount = 0;
            // Short durations of 0.2, 0.2 and 0.3 seconds keep signing and handing over the card
            // within a few frames.
            MakeUnder<SignAnimation>("SignAnimation", null, ("signMask", mask), ("canvasGroup", MakeUnder<CanvasGroup>("sign canvas", null)),
                ("view", card), ("medCardTransform", card.transform), ("pencil", pencil), ("pencilRenderer", MakeUnder<MeshRenderer>("pencil mesh", null)),
                ("pencilPlacedTransform", Child("pencil placed", null)), ("initialSignTransform", Child("sign start", null)),
                ("signAnimationDuration", 0.2f), ("bringAnimationDuration", 0.2f), ("givingDuration", 0.3f));

            return office;
        }

        /// <summary>The work-time state picks the next patient; the visit runs until the patient stands at the desk.</summary>
        private static PatientVisitProcess PatientArrives()
        {
            var visitors = Game.GetModule<VisitorModule>();
            IVisitor arrived = null;
            // The handler is attached before the pick so the arrival event cannot be missed; it is
            // never removed.
            Events.VisitorEventBus.VisitorArrived += v => arrived = v;
            visitors.PickRandomPatientProcess();
            Assert.True(EngineHost.RunUntil(() => arrived != null, 60 * 10));
            // The visitor from the event must be the patient of the process now inside, which the
            // next line checks by identity.
            Assert.True(visitors.TryGetInsideProcess(out PatientVisitProcess process));
            Assert.Same(process.Patient, arrived);
            // the medical card lands on the desk; only then are the medicines usable
            Assert.True(EngineHost.RunUntil(() => MedicineCardView.Instance.IsPlaced, 60 * 5));
            return process;
        }

        /// <summary>The doctor focuses a bottle (the syringe comes to it) and presses a number key for the dose.</summary>
        private static void Draw(MainMedicineComponent medicine, int dose)
        {
            // Gives the syringe 60 frames to reach the bottle, then sends the dose as a number key
            // and waits 30 more frames for the fill.
            Game.GetModule<SyringeModule>().StartUseSyringe(medicine);
            EngineHost.RunFrames(60);
            Events.InputsEventBus.InvokeNumberDown(dose);
            EngineHost.RunFrames(30);
        }

        [Fact]
        public void PatientVisitGoesFromTheDoorThroughAnInjectionAndTheSignedCardToLeaving()
        {
            var office = BuildOffice();
            var process = PatientArrives();
            var patient = process.Patient;
            Assert.Contains(patient.CharacterInfo, Resources.LoadAll<CharacterInfoObject>("Character"));   // a shipped villager
            var value = patient.TreatmentModel.Illness.Value;
            // The dose an easy patient's illness can have lies between 3 and 7.
            Assert.InRange(value, 3, 7);   // an easy patient's dose
            var path = CharacterComePath.Instance;
            // The patient stands on the last waypoint of the door path.
            Assert.Equal(new Vector3(3, 0, 0), path.CurrentCharacter.transform.position);
            Assert.True(Singleton<GameInventories>.Instance.medicines.CanUseMedicines);

            // the right medicine at the right dose
            var medicine = office.medicines[patient.TreatmentModel.Illness.Category.Id];
            Draw(medicine, value);
            // Each bottle starts with 9 doses, so drawing the exact dose of 5 would leave 4.
            Assert.Equal(9 - value, medicine.Count);
            Assert.True(Game.GetModule<SyringeModule>().CanInject());
            // Using the bottle with a filled syringe injects; the score is set a few frames later,
            // hence the wait.
            medicine.Use();
            Assert.True(EngineHost.RunUntil(() => patient.TreatmentModel.TreatmentScore != 0, 60 * 5));
            // The right category at the exact dose scores 3, and story slot 0 records that
            // medicine.
            Assert.Equal(3, patient.TreatmentModel.TreatmentScore);
            Assert.True(new MainMedicine(medicine.illnessCategory, value).MedicineEquals(patient.TreatmentModel.treatmentStoryModel.GetSlot(0).medicine));

            // the doctor looks at the card and signs it; the patient takes it and leaves
            TreatmentModel ended = null;
            IVisitor left = null;
            // Both handlers are attached before the click, because signing sets off the hand-over
            // and the exit.
            Events.VisitorEventBus.OnTreatmentEnd += t => ended = t;
            Events.VisitorEventBus.VisitorLeft += v => left = v;
            var camera = Game.GetModule<CameraModule>();
            // The card is signed while the camera is on the table point; five frames let the focus
            // change settle.
            camera.FocusCamera(FixedCamera.FocusPointsType.OnTable);
            EngineHost.RunFrames(5);
            office.signButton.onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => left != null, 60 * 20));
            Assert.Same(patient.TreatmentModel, ended);
            Assert.Same(patient, left);
            Assert.Null(path.CurrentCharacter);
            Assert.False(Game.GetModule<VisitorModule>().HasInsideProcess());
            Assert.Equal(ProcessPlaceState.Left, process.ProcessPlaceState);
            // the day's record and the fee
            var record = Assert.Single(Game.GetModule<DailyRecordsGameModule>().DailyRecords);
            // A score of 3 earns a base income of 10, and GetCoins reports 10 after the visit.
            Assert.Equal((3, 10), (record.result, record.baseIncome));
            Assert.Equal(10, Game.GetModule<GlobalGameVariablesModule>().GetCoins());
        }

        [Fact]
        public void SyringeMixesLayersOnlyWithTheFlagSumsEachCategoryAndStopsAtNineDoses()
        {
            var office = BuildOffice();
            // the patient's hints: three lines about the dose
            var hints = Game.GetModule<HintsModule>();
            // Three entries keyed A, B and C, parsed from JSON that holds only a localized key.
            var lines = new[] { "A", "B", "C" }.Select(k => JsonUtility.FromJson<DialogueEntry>("{'messageLocalized':{'key':'" + k + "'}}")).ToList();
            // The same lines serve both the Low and the High dose, so the patient's dose hint is
            // these lines whichever of the two applies.
            hints.HintsDatabase.doseHints = new[] { IllnessDose.Low, IllnessDose.High }.Select(d => new DoseHints { dose = d, dialogueEntries = lines }).ToArray();
            var combo = new HintCombo();
            // A single combo made of one Dose hint, so the hint the patient gives is the dose
            // lines above.
            combo.hints.Add(new Dose());
            hints.HintCombos.combos = new[] { combo };
            var patient = PatientArrives().Patient;
            var spoken = new List<IDialogueEntry>();
            patient.DialogueModel.OnDialogueAdded += c => spoken.Add(c.dialogueContext.dialogueEntry);
            var (illness, value) = (patient.TreatmentModel.Illness.Category.Id, patient.TreatmentModel.Illness.Value);
            var same = office.medicines[illness];
            // The bottle two places on from the illness's, out of four categories.
            var other = office.medicines[(illness + 2) % 4];
            var syringe = office.syringe;

            Draw(same, 2);
            // Without the "mix_medicine" flag the toggle leaves the syringe holding a
            // single-category medicine.
            syringe.ToggleMixMode(); // mixing is not unlocked yet
            Assert.IsType<CategorySyringeMedicine>(syringe.SyringeMedicine);
            Game.GetModule<GlobalGameVariablesModule>().AddFlags("mix_medicine");
            syringe.ToggleMixMode();
            Assert.IsType<MixedSyringeMedicine>(syringe.SyringeMedicine);
            // Worked through for value 5: the bottle of the illness gives 2 and the other gives 3,
            // then the draw of 9 is capped at the 4 left. The syringe holds 9, the illness's
            // category 6 (value + 1), and the bottles keep 3 and 6.
            Draw(other, 8 - value);
            Draw(same, 9); // a new layer of the first bottle, capped by the 9 doses the syringe holds
            Assert.Equal(9, syringe.SyringeMedicine.TotalDose);
            Assert.Equal((8 - value, value + 1), (same.Count, other.Count));
            // DosageOf adds both layers from the same bottle: 2 + (value - 1) = value + 1.
            Assert.Equal(value + 1, syringe.SyringeMedicine.DosageOf(same));

            same.Use();
            // the first hint is still being said: starting the injection puts the rest up at once, unspoken
            Assert.Empty(spoken);
            Assert.Equal(lines, patient.DialogueModel.Entries.Select(e => e.dialogueEntry));
            Assert.True(EngineHost.RunUntil(() => patient.TreatmentModel.TreatmentScore != 0, 60 * 5));
            var mix = Assert.IsType<MixedMedicine>(patient.TreatmentModel.treatmentStoryModel.GetSlot(0).medicine);
            // The mix lists the illness's category first, with value + 1, then the far category
            // with 8 - value.
            Assert.Equal(new[] { (illness, value + 1), ((illness + 2) % 4, 8 - value) }, mix.medicines.Select(m => (m.illnessCategory.Id, m.value)));
            // Written as 1 - 3, the expected score is -2.
            Assert.Equal(1f - 3f, patient.TreatmentModel.TreatmentScore);   // one off, and far off
            EngineHost.RunFrames(60);
            // Sixty frames after the injection the syringe holds no medicine.
            Assert.Null(syringe.SyringeMedicine);
        }

        [Fact]
        public void StoryOverridesBendTheScoreAndADeadPatientIsCarriedOutWithoutPay()
        {
            BuildOffice();
            var process = PatientArrives();
            var model = process.Patient.TreatmentModel;
            // A dose of 3 in the category two places on from the illness.
            var wrong = new MainMedicine(Game.GetModule<TreatmentModule>().TreatmentParameters.medicineCategories[(model.Illness.Category.Id + 2) % 4], 3);
            void Override(ITreatmentOverrideProvider provider)
            {
                var action = new SetTreatmentOverrideAction();
                Fixture.Set(action, "overrideProvider", provider);
                action.ProcessAction();
            }

            // With this override in place, two wrong doses leave the score at -2.
            Override(new UndyingPatientProvider());
            model.UseMedicine(wrong);
            model.UseMedicine(wrong);
            Assert.Equal(-2, model.TreatmentScore);
            // After this override a panacea leaves the score at -2, and the visit earns nothing.
            Override(new NoEffectTreatmentProvider());
            model.UseMedicine(new PanaceaMedicine(1));
            Assert.Equal(-2, model.TreatmentScore);
            Assert.Equal((0, 0), model.GetTreatmentIncome());

            var dead = 0;
            Events.VisitorEventBus.OnVisitorDead += () => dead++;
            // With this override in place, a color medicine of the illness's own health type kills
            // the patient.
            Override(new MarianneEverythingAllergyProvider());
            model.UseMedicine(new ColorMedicine(model.Illness.HealthType));
            Assert.True(model.IsDead);
            var view = process.CharacterView;
            // the death animation plays out and its end event fires
            Assert.True(EngineHost.RunUntil(() => !MedicineCardView.Instance.gameObject.activeSelf, 120));
            // The animation's end event is sent by hand; the dead sequence waits for it before
            // carrying the body out.
            view.CharacterAnimator.GetComponent<AnimationEventPropagation>().DoSendEvent();
            Assert.True(EngineHost.RunUntil(() => process.ProcessPlaceState == ProcessPlaceState.Left, 60 * 5));
            Assert.Equal(1, dead);
            // Unity's overloaded == makes a destroyed view compare equal to null.
            Assert.True(view == null);
            var record = Assert.Single(Game.GetModule<DailyRecordsGameModule>().DailyRecords);
            // The dead patient's record holds a result of -3 and no base income.
            Assert.Equal((-3, 0), (record.result, record.baseIncome));
        }

        [Fact]
        public void SymptomsComeFromTheNearestDifficultyAndToolSymptomsNeedTheirFlag()
        {
            var office = BuildOffice();
            var c = office.categories;
            T Symptom<T>() where T : Symptom => ScriptableObject.CreateInstance<T>();
            var (talk, lowSpots, spots, heart, eye) = (Symptom<DialogueSymptom>(), Symptom<PhysicalSymptom>(), Symptom<PhysicalSymptom>(), Symptom<StethoscopeSymptom>(), Symptom<MagnifiedViewSymptom>());
            var database = Game.GetModule<TreatmentModule>().SymptomsDatabase;
            // Category 1 offers only the dialogue symptom; the two physical ranges overlap at 4
            // and 5.
            database.illnessCategorySymptoms[1].symptoms = new List<Symptom> { talk };
            database.physicalSymptoms = new[]
            {
                new PhysicalSymptoms { minValue = 1, maxValue = 5, symptoms = new List<Symptom> { lowSpots } },
                new PhysicalSymptoms { minValue = 4, maxValue = 10, symptoms = new List<Symptom> { spots } },
            };
            database.toolSymptoms = new[]
            {
                new ToolSymptoms { symptoms = new List<Symptom> { eye, heart }, toolMedicine = new ToolSymptoms.CategoryToolMedicine { illnessCategory = c[1] } },
                new ToolSymptoms { symptoms = new List<Symptom> { heart }, toolMedicine = new ToolSymptoms.DoseToolMedicine { dose = IllnessDose.High } },
            };
            GenerationRule Rule(params SymptomPicker[] pickers)
            {
                var rule = ScriptableObject.CreateInstance<GenerationRule>();
                foreach (var picker in pickers) rule.symptomPickers.Add(picker);
                return rule;
            }
            // The current game mode's generation list is cleared and refilled with three sets:
            // Easy, Medium_2 and Hard_2.
            var generation = GameModulesHandler.GlobalModules.GetModule<TrustYourDoctor.Runtime.SaveMap.SavesMapGameModule>().CurrentGameMode.GameDataReferences.generationParameters.symptomsGenerations;
            generation.Clear();
            generation.Add(new SymptomsGeneration { difficulty = Difficulty.Easy, generationRules = new[] { Rule(new CategorySymptomPicker()) } });
            generation.Add(new SymptomsGeneration { difficulty = Difficulty.Medium_2, generationRules = new[] { Rule(new PhysicalSymptomPicker(), new ToolSymptomPicker()) } });
            // the hardest set offers only tool symptoms: it stays out until a tool is unlocked
            generation.Add(new SymptomsGeneration { difficulty = Difficulty.Hard_2, generationRules = new[] { Rule(new ToolSymptomPicker()) } });

            // Builds a fresh treatment for category 1 at the given value, with a villager as the
            // patient, and returns the symptoms generated for it.
            List<Symptom> Symptoms(Difficulty difficulty, int value) =>
                new TreatmentModel(new Illness(c[1], value), new PatientModel(Resources.Load<CharacterInfoObject>("Character/Villager")), difficulty).Illness.symptoms;
            // Medium_1 gets the Easy set's dialogue symptom. Hard_1, and Hard_2 before the flag,
            // both get the Medium_2 set, where value 4 yields lowSpots only.
            Assert.Equal(new Symptom[] { talk }, Symptoms(Difficulty.Medium_1, 4));
            Assert.Equal(new Symptom[] { lowSpots }, Symptoms(Difficulty.Hard_1, 4));
            Assert.Equal(new Symptom[] { lowSpots }, Symptoms(Difficulty.Hard_2, 4));
            Game.GetModule<GlobalGameVariablesModule>().AddFlags("StethoscopeSymptoms");
            // Once "StethoscopeSymptoms" is set, Hard_2 with value 2 yields heart, and Medium_2
            // with value 7, inside only the second range, yields spots then heart.
            Assert.Equal(new Symptom[] { heart }, Symptoms(Difficulty.Hard_2, 2));
            Assert.Equal(new Symptom[] { spots, heart }, Symptoms(Difficulty.Medium_2, 7));
        }

        [Fact]
        public void LaudanumOnTheShelfIsDrunkOnceThroughTheUsablesModuleAndLeavesItsPoint()
        {
            var office = BuildOffice();
            // UsablesModule is added only here, since no other test uses it.
            Game.AddModule<TrustYourDoctor.Core.Usables.UsablesModule>();
            var info = ScriptableObject.CreateInstance<TrustYourDoctor.Core.GameItems.UsableItems.UsableItemInfo>();
            info.itemKey = "Laudanum";
            info.useItemCommand = new TrustYourDoctor.Runtime.UsableItems.LaudanumUseCommand();
            var point = MakeUnder<GameItemPoint>("LaudanumPoint", null, ("itemFilter", info));
            var bottle = MakeUnder<TrustYourDoctor.Runtime.UsableItems.LaudanumUsable>("Laudanum", null);
            bottle.gameItemInfo = info;
            point.PlaceItem(bottle);
            // One frame passes after placing the bottle, before the handler is attached and the
            // bottle is used.
            EngineHost.RunFrames(1);
            var drunk = 0;
            Events.InteractableEventBus.OnDrankLaudanum += () => drunk++;

            // Blocking disables interaction and unblocking restores it, before any use begins.
            bottle.SetBlock(true);
            Assert.False(bottle.CanInteract());
            bottle.SetBlock(false);
            Assert.True(bottle.CanInteract());
            bottle.StartUseItem();
            // The second start comes while the first use is running, and the counter later shows a
            // single drink.
            bottle.StartUseItem(); // a use in progress cannot be interrupted
            EngineHost.RunFrames(3);
            Assert.Equal(1, drunk);
            Assert.True(point.IsFree);
            // Unity's == reports the destroyed bottle as null, the point is free again, and the
            // module holds no current usable.
            Assert.True(bottle == null);
            Assert.Null(Game.GetModule<TrustYourDoctor.Core.Usables.UsablesModule>().Current);
        }
    }
}
