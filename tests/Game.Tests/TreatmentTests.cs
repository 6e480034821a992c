/*
 * Exercises the treatment side of the game against real game modules and assets: difficulty choice
 * for endless and day modes, hint combo selection, allergy penalties, the dose a self-medicated
 * patient took, the linking of special bottles on the shelves, and the medical card's story slots.
 * Each test starts from Fixture.Reset, either directly or through Treatment, before it adds
 * modules to the container behind GameModulesHandler. Data objects are filled with
 * JsonUtility.FromJsonOverwrite or with Fixture.Set on private fields. The tests then call the
 * public methods and compare the results with hand-worked values.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.AnalyticsModule;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.TreatmentGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TreatmentTests
    {
        /// <summary>
        /// An expression-bodied property, so it reads the current game container on every access
        /// and follows whatever container Fixture.Reset leaves in place.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        /// <summary>
        /// The variables save module goes into SaveData before GlobalGameVariablesModule is added
        /// and started. The started module is returned so tests can set flags or read the day.
        /// </summary>
        private static GlobalGameVariablesModule Variables()
        {
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            return variables;
        }

        // a shipped humor: Sanguine is vital, Choleric digestive
        private static IllnessCategory Humor(string name) => Resources.Load<IllnessCategory>("Illnesses/" + name);

        /// <summary>
        /// Wraps a comma-separated list of difficulty/probability objects in the selector's JSON
        /// shape. For example, Selector("{'difficulty':0,'probability':100}") gives
        /// {'difficultyProbabilities':[{'difficulty':0,'probability':100}]}.
        /// </summary>
        private static string Selector(string chances) => "{'difficultyProbabilities':[" + chances + "]}";

        [Fact]
        public void EndlessDifficultyStepsUpWithThePatientsSeenSeparatelyForFishmen()
        {
            Fixture.Reset();
            var endless = Game.AddModule<EndlessBaseModule>();
            // the mode's data: Easy from the start, Hard_2 after 3 patients; fishmen Medium_2 from the start
            var generator = ScriptableObject.CreateInstance<EndlessModeDifficultyGenerator>();
            // The regular table lists its steps highest patientCount first. With totalPatients at
            // 0, only the patientCount 0 step (difficulty 0, Easy) has been reached, while the
            // fishman table has just one step at difficulty 3, Medium_2.
            JsonUtility.FromJsonOverwrite("{'difficultyData':[" +
                "{'patientCount':3,'difficultySelector':" + Selector("{'difficulty':4,'probability':100}") + "}," +
                "{'patientCount':0,'difficultySelector':" + Selector("{'difficulty':0,'probability':100}") + "}]," +
                "'fishmanDifficultyData':[{'patientCount':0,'difficultySelector':" + Selector("{'difficulty':3,'probability':100}") + "}]}", generator);
            // The provider reads totalPatients from the EndlessBaseModule added above. The
            // Fixture.Set calls below change its answers without building a new provider.
            var provider = generator.GetProvider();

            Assert.Equal(Difficulty.Easy, provider.GetDifficulty(false));
            Assert.Equal(Difficulty.Medium_2, provider.GetDifficulty(true));
            // Three patients reach the patientCount 3 step, so the regular table now yields
            // difficulty 4, Hard_2. The fishman table has only its 0 step and stays at Medium_2.
            Fixture.Set(endless, "totalPatients", 3);
            Assert.Equal(Difficulty.Hard_2, provider.GetDifficulty(false));
            Assert.Equal(Difficulty.Medium_2, provider.GetDifficulty(true));
            // a new run's provider starts again from the first step
            Fixture.Set(endless, "totalPatients", 0);
            Assert.Equal(Difficulty.Easy, generator.GetProvider().GetDifficulty(false));
        }

        [Fact]
        public void DayDifficultyRollsOnlyPositiveWeightsAndTakesFishmenFromTheirOwnTable()
        {
            Fixture.Reset();
            // The day generator's ranges here cover only day 1, the day a freshly started
            // variables module is expected to report.
            Variables();
            var generator = ScriptableObject.CreateInstance<DayDifficultyGenerator>();
            // Weights 0 and -5 must never be drawn, which leaves 0.5 as the only positive weight.
            // So difficulty 2, Hard_1, wins every roll even though the weights sum to nowhere near
            // 100.
            JsonUtility.FromJsonOverwrite("{'difficulty':[{'minDay':1,'maxDay':1,'difficultySelector':" +
                Selector("{'difficulty':0,'probability':0},{'difficulty':1,'probability':-5},{'difficulty':2,'probability':0.5}") + "}]," +
                "'fishmanDifficulty':[{'minDay':1,'maxDay':1,'difficultySelector':" + Selector("{'difficulty':4,'probability':7}") + "}]}", generator);
            // Twenty rolls make a lucky pass unlikely if a zero or negative weight could ever win.
            for (var i = 0; i < 20; i++)
            {
                Assert.Equal(Difficulty.Hard_1, generator.GetDifficulty(false));
                Assert.Equal(Difficulty.Hard_2, generator.GetDifficulty(true));
            }
        }

        [Fact]
        public void HintsComeFromTheMatchingComboNearestTheVisitsDifficulty()
        {
            Fixture.Reset();
            // Start runs before the databases are filled in below, so the assigned arrays are what
            // GetHints reads.
            var hints = Game.AddModule<HintsModule>();
            hints.Start();
            // Builds an entry whose only data is its localization key, so the returned hints can
            // be compared by LocalizationKey.
            DialogueEntry Line(string key) => JsonUtility.FromJson<DialogueEntry>("{'messageLocalized':{'key':'" + key + "'}}");
            hints.HintsDatabase.healthTypeHints = new[]
            {
                new HealthTypeHints { illnessHealthType = IllnessHealthType.Vital, dialogueEntries = new List<DialogueEntry> { Line("vital") } },
                new HealthTypeHints { illnessHealthType = IllnessHealthType.Digestive, dialogueEntries = new List<DialogueEntry> { Line("gut") } },
            };
            hints.HintsDatabase.doseHints = new[] { new DoseHints { dose = IllnessDose.High, dialogueEntries = new List<DialogueEntry> { Line("high") } } };
            // A null condition leaves the condtitions list empty, which the Easy combo below
            // relies on to hold for any illness.
            HintCombo Combo(Difficulty difficulty, HintComboCondition condition, params SymptomHint[] shown)
            {
                var combo = new HintCombo { comboDifficulty = difficulty };
                if (condition != null) combo.condtitions.Add(condition);
                foreach (var hint in shown) combo.hints.Add(hint);
                return combo;
            }
            // The first Hard_2 combo holds only when the illness has no dialogue symptom, since
            // invertResult flips that check. The second Hard_2 combo holds only with a tool
            // symptom.
            hints.HintCombos.combos = new[]
            {
                Combo(Difficulty.Easy, null, new Health(), new Dose()),
                Combo(Difficulty.Hard_2, new HasDialogueSymptom { invertResult = true }, new Dose()),
                Combo(Difficulty.Hard_2, new HasToolSymptom(), new Health()),
            };
            // Joins the keys of the returned entries. It gives none only when GetHints returns
            // null; an empty list would join to an empty string.
            string Said(Illness illness, Difficulty difficulty) =>
                string.Join(" ", hints.GetHints(illness, difficulty)?.Select(e => e.LocalizationKey) ?? new[] { "none" });

            // The talking illness is digestive with a dialogue symptom. The silent one is vital
            // with no symptom. The tool one is vital with both a dialogue and a stethoscope
            // symptom.
            var talking = new Illness(Humor("Choleric"), 8);
            talking.symptoms.Add(ScriptableObject.CreateInstance<DialogueSymptom>());
            var silent = new Illness(Humor("Sanguine"), 8);
            var tool = new Illness(Humor("Sanguine"), 2);
            tool.symptoms.Add(ScriptableObject.CreateInstance<DialogueSymptom>());
            tool.symptoms.Add(ScriptableObject.CreateInstance<StethoscopeSymptom>());

            Assert.Equal("gut high", Said(talking, Difficulty.Medium_1));  // only the Easy combo holds
            Assert.Equal("high", Said(silent, Difficulty.Medium_2));       // Hard_2 is nearer than Easy
            // The tool illness has a dialogue symptom, so the first Hard_2 combo fails. The second
            // matches on the stethoscope and gives only the health hint.
            Assert.Equal("vital", Said(tool, Difficulty.Hard_2));
            // The only combo's physical-symptom condition fails for the tool illness. GetHints
            // must then return null, not an empty list, for Said to print none.
            hints.HintCombos.combos = new[] { Combo(Difficulty.Easy, new HasPhysicalSymptom()) };
            Assert.Equal("none", Said(tool, Difficulty.Easy));
        }

        // the treatment modules of a day and the office shelves with the big syringe on them
        private static (GlobalGameVariablesModule, IllnessCategory[]) Treatment()
        {
            Fixture.Reset();
            Fixture.StartGlobals();
            var variables = Variables();
            Game.AddModule<EventGameModule>().Start();
            Game.AddModule<SyringeModule>();
            // The medicine categories of the classic treatment are kept; the tests below index
            // them from 0 up to 3, the last humor.
            var categories = Scenes.ClassicTreatment().TreatmentParameters.medicineCategories;
            Scenes.Shelves();
            // A point filtered to the big_syringe item, with that item placed on it, becomes the
            // doctor inventory's only item point.
            var syringe = ScriptableObject.CreateInstance<GameItemInfo>();
            syringe.itemKey = "big_syringe";
            var point = new GameObject("SyringePoint").AddComponent<GameItemPoint>();
            Fixture.Set(point, "itemFilter", syringe);
            var item = new GameObject("Syringe").AddComponent<GameItem>();
            item.gameItemInfo = syringe;
            point.PlaceItem(item);
            Fixture.Set(GameInventories.Instance.doctorItems, "gameItemPoints", new[] { point });
            return (variables, categories);
        }

        /// <summary>
        /// Every patient gets a dialogue symptom. The patient model's own TreatmentModel link stays
        /// unset unless a test assigns it.
        /// </summary>
        private static TreatmentModel Patient(IllnessCategory category, int value, CharacterInfoObject character)
        {
            var illness = new Illness(category, value);
            illness.symptoms.Add(ScriptableObject.CreateInstance<DialogueSymptom>());
            return new TreatmentModel(illness, new PatientModel(character));
        }

        [Fact]
        public void AllergiesCostTwoOnlyWhenActiveAndOnlyForThePatientsTheyFit()
        {
            var (variables, categories) = Treatment();

            AllergyInfo Allergy(MedicineAllergy rule)
            {
                var info = ScriptableObject.CreateInstance<AllergyInfo>();
                info.restrictedMedicine = rule;
                return info;
            }
            // old women are allergic to high doses of the first medicine; everyone to digestive splashes
            var omar = new OmarMedicineAllergy { illnessCategory = categories[0], doseType = IllnessDose.High, ageCategory = AgeCategory.Old, genderType = Gender.Female, anyGender = false };
            var health = new HealthMedicineAllergy();
            Fixture.Set(health, "healthMedicineAllergy", IllnessHealthType.Digestive);
            var container = new AllergyContainer();
            // A null entry stays in the list, and the scores and counts below expect the container
            // to pass over it.
            Fixture.Set(container, "allergies", new List<AllergyInfo> { Allergy(omar), Allergy(health), null });
            TreatmentModel Aged(int age, Gender gender)
            {
                var character = ScriptableObject.CreateInstance<CharacterInfoObject>();
                character.characterAge = age;
                character.characterGender = gender;
                character.allergyContainer = container;
                return Patient(categories[0], 6, character);
            }
            // Measures only the change in TreatmentScore caused by one medicine, so each call is
            // independent of what the model scored before.
            float Score(TreatmentModel model, Medicine medicine)
            {
                var before = model.TreatmentScore;
                model.UseMedicine(medicine);
                return model.TreatmentScore - before;
            }
            MainMedicine Dose(int value) => new MainMedicine(categories[0], value);

            var grandma = Aged(75, Gender.Female);
            Assert.Equal(1, Score(grandma, Dose(7)));  // allergies are not in play yet
            variables.AddFlags("allergy_active");
            // With the flag set, dose 7 for this value-6 illness counts as High. Grandma is also
            // Old and Female, so the +1 becomes -2.
            Assert.Equal(-2, Score(grandma, Dose(7)));
            Assert.Equal(1, Score(grandma, Dose(4)));  // a low dose is fine
            // A digestive colour medicine meets the health allergy, which sets no age or gender,
            // so it also costs -2.
            Assert.Equal(-2, Score(grandma, new ColorMedicine(IllnessHealthType.Digestive)));
            // A woman of 40 and a man of 75 each miss one condition of the rule, so the same dose
            // scores +1.
            Assert.Equal(1, Score(Aged(40, Gender.Female), Dose(7)));
            Assert.Equal(1, Score(Aged(75, Gender.Male), Dose(7)));
            // Grandma fits both allergies. The 30-year-old man fits only the health one.
            Assert.Equal(2, container.RestrictedAllergiesCount(grandma.patientModel.CharacterInfo));
            Assert.Equal(1, container.RestrictedAllergiesCount(Aged(30, Gender.Male).patientModel.CharacterInfo));
        }

        [Fact]
        public void ASelfMedicatedPatientTookADoseThreeOrFourStepsAroundTheRingFromTheIllness()
        {
            var (variables, categories) = Treatment();
            variables.AddFlags("UseSelfMedication");
            var treatment = Game.GetModule<TreatmentModule>();
            // the highest dose of the last humor: the ring wraps round to the first humor
            var model = Patient(categories[3], 10, ScriptableObject.CreateInstance<CharacterInfoObject>());
            // MedicineUsedBeforeCome takes the patient model, so its back link to the treatment is
            // set by hand.
            model.patientModel.TreatmentModel = model;
            var taken = 0;
            // Seeds 0 to 39 fix Unity's random state in turn. Seeds where nothing was taken are
            // skipped, but at least one seed must take a medicine.
            for (var seed = 0; seed < 40; seed++)
            {
                Random.InitState(seed);
                if (!treatment.MedicineUsedBeforeCome(model.patientModel, out var medicine)) continue;
                taken++;
                var used = Assert.IsType<MainMedicine>(medicine);
                // the harmful but not lethal band is 3 to 5 steps, and the roll stops one short of its end
                Assert.InRange(Evdevel.Extensions.NumericExtensions.CircleNumericDistance(used.illnessCategory.Id * 10 + used.value, categories[3].Id * 10 + 10, 40), 3, 4);
            }
            Assert.True(taken > 0);
        }

        [Fact]
        public void PanaceaAndCultBottlesSitRightOfBlackBileWhenTheOfficeStarts()
        {
            Fixture.Reset();
            Game.AddModule<CameraModule>();
            Game.AddModule<EventGameModule>().Start();
            // Each bottle starts inactive, so its components and its Identifier backing field are
            // in place before Unity runs any of its Awake or OnEnable callbacks.
            T Bottle<T>(string id) where T : MedicineComponent
            {
                var go = new GameObject(id);
                go.SetActive(false);
                var medicine = go.AddComponent<T>();
                Fixture.Set(medicine, "<Identifier>k__BackingField", id);
                go.AddComponent<MedicineFocusPoint>();
                return medicine;
            }
            // One pass for the panacea bottle and one for the cult bottle, each beside a fresh
            // black-bile bottle.
            foreach (var right in new[] { Bottle<PanaceaMedicineComponent>("Panacea"), (MedicineComponent)Bottle<CultMedicineComponent>("Cult") })
            {
                var bile = Bottle<MainMedicineComponent>("Black bile");
                Scenes.Shelves(bile, right);
                bile.gameObject.SetActive(true);
                right.gameObject.SetActive(true);
                EngineHost.Step();
                // After one engine step, the focus points must link both ways, with bile on the
                // left and the special bottle on the right.
                Assert.Same(bile.GetComponent<MedicineFocusPoint>(), right.GetComponent<MedicineFocusPoint>().leftFocusPoint);
                Assert.Same(right.GetComponent<MedicineFocusPoint>(), bile.GetComponent<MedicineFocusPoint>().rightFocusPoint);
                // Destroying the inventories object and stepping once clears the shelves before
                // the next pass builds them again.
                Object.Destroy(GameInventories.Instance.gameObject);
                EngineHost.Step();
            }
        }

        /// <summary>
        /// Unity's bool conversion of parent skips the SetParent call when parent is null.
        /// </summary>
        private static T Make<T>(string name, Component parent = null) where T : Component
        {
            var component = new GameObject(name).AddComponent<T>();
            if (parent) component.transform.SetParent(parent.transform);
            return component;
        }

        [Fact]
        public void MedicalCardStoryShowsOneNumberedSlotPerDoseAndFollowsOnlyTheCurrentPatient()
        {
            var (_, c) = Treatment();
            var character = ScriptableObject.CreateInstance<CharacterInfoObject>();
            character.allergyContainer = new AllergyContainer();
            // The slot prefab is kept inactive, and its private references are wired to child
            // objects made under it.
            var prefab = Make<TreatmentStorySlotView>("Slot");
            prefab.gameObject.SetActive(false);
            var usage = Make<MedicineUsageWithIcon>("usage", prefab);
            Fixture.With(prefab, ("effectText", Make<TextMeshProUGUI>("effect", prefab)), ("indexText", Make<TextMeshProUGUI>("index", prefab)),
                ("fillImage", Make<Image>("fill", prefab)), ("colorByScore", new Gradient()), ("container", Make<RectTransform>("container", prefab)),
                ("medicineUsageJustText", Make<LocalizedText>("text", prefab)),
                ("medicineUsageWithIcon", Fixture.With(usage, ("icon", Make<Image>("icon", usage)), ("doseText", Make<TextMeshProUGUI>("dose", usage)))));
            // The pool pairs the prefab with a Slots parent, and Shown reads the slots it has in
            // use.
            var pool = new com.MiteZa.Misc.Pool<TreatmentStorySlotView>();
            Fixture.Set(pool, "poolInfo", new com.MiteZa.Misc.Pool<TreatmentStorySlotView>.PoolInfo(prefab, Make<RectTransform>("Slots")));
            var view = Fixture.With(Make<TreatmentStoryView>("Story"), ("treatmentStorySlotPool", pool));
            // Lists each used slot as index:effect text, for example 1:+1 for a dose that scored
            // +1, or 2: for a blank slot.
            string Shown() => string.Join(" ", pool.used.Select(s => Fixture.Field<TMP_Text>(s, "indexText").text + ":" + Fixture.Field<TMP_Text>(s, "effectText").text));

            var first = Patient(c[0], 6, character);
            first.UseMedicine(new MainMedicine(c[0], 7));
            // After one dose the card shows three numbered slots: +1 in the first and the other
            // two blank.
            view.Initialize(first.treatmentStoryModel);
            Assert.Equal("1:+1 2: 3:", Shown());
            first.UseMedicine(new ColorMedicine(IllnessHealthType.Digestive));
            first.UseMedicine(new MainMedicine(c[1], 1));
            Assert.Equal("1:+1 2:-1 3:", Shown());   // the splash takes no slot of its own

            var next = Patient(c[1], 2, character);
            // Initializing the view with the next patient's story resets every slot to blank.
            view.Initialize(next.treatmentStoryModel);
            Assert.Equal("1: 2: 3:", Shown());
            // The first patient's dose no longer reaches the view, while the next patient's dose
            // fills slot 1.
            first.UseMedicine(new MainMedicine(c[0], 6));
            next.UseMedicine(new MainMedicine(c[1], 4));
            Assert.Equal("1:+1 2: 3:", Shown());
        }
    }
}
