/*
 * Loads treatment data from the current game mode in Start and answers treatment questions from
 * it: the difficulty for a day, the money reward for a score, whether a character is dead, allergy
 * penalties, and self-medication taken before a visit. It also passes departing patients to the
 * patient save module. Other modules read its flags and override hook before medicine is used.
 * Start has to run before the other members, because they read the fields it fills.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Character;
using Evdevel.Extensions;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Core.SaveModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class TreatmentModule : GameModule
    {
        public bool canUseMedicine = true;
        public bool mixBlocked = false;

        private TreatmentParameter _treatmentParameters;
        public TreatmentParameter TreatmentParameters => _treatmentParameters;

        private IDifficultyProvider _difficultyProvider;
        
        private SymptomsDatabase _symptomsDatabase;
        public SymptomsDatabase SymptomsDatabase => _symptomsDatabase;

        private RestrictionsDatabase _restrictionsDatabase;
        public RestrictionsDatabase RestrictionsDatabase => _restrictionsDatabase;

        private ReputationTreatmentParameters _reputationTreatmentParameters;
        public ReputationTreatmentParameters ReputationTreatmentParameters => _reputationTreatmentParameters;

        /// <summary>
        /// When set, SyringeModule.InjectActiveSyringe passes the medicine here instead of
        /// injecting.
        /// </summary>
        public System.Action<MedicineComponent> OnMedicineUseOverride;
        
        private IPatientSaveModule saveModule;

        public override void Start()
        {
            SavesMapGameModule savesMapGameModule = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
            GameMode mode = savesMapGameModule.CurrentGameMode;
            
            _symptomsDatabase = mode.GameDataReferences.symptomsDatabase;
            _treatmentParameters = mode.GameDataReferences.treatmentParameters;
            _difficultyProvider = mode.GameDataReferences.difficultyGenerator.GetProvider();
            _reputationTreatmentParameters = mode.GameDataReferences.reputationParams;
            saveModule = SaveUtils.SaveData.FindModule<IPatientSaveModule>();

            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.VisitorLeft += OnVisitorLeft;
        }

        private void OnVisitorLeft(IVisitor argVisitor)
        {
            if (argVisitor is not PatientModel patientModel)
            {
                return;
            }
            
            saveModule.PatientLeft(patientModel);
        }
        
        public Difficulty GetRandomDiffucltyForDay(bool isFishman)
        {
            Difficulty realDifficulty = _difficultyProvider.GetDifficulty(isFishman);

            return realDifficulty;
        }

        /// <summary>
        /// The score is clamped first, so a raw 1000 is looked up as 3; if no reward band matches,
        /// the result is 0.
        /// </summary>
        public int GetTreatmentReward(float argScore)
        {
            argScore = Mathf.Clamp(argScore, -3, 3);
            
            if (_treatmentParameters.TryGetReward(argScore, out TreatmentReward reward))
            {
                // For example, a minimum of 10 and a maximum of 20 give a value from 10 to 20.
                return Random.Range(reward.minMoneyReward, reward.maxMoneyReward + 1); // arguments: (inclusive, exclusive)
            }
            return 0;
        }

        public bool IsDead(CharacterInfoObject argCharacterInfoObject)
        {
            return IsDead(argCharacterInfoObject.Id);
        }

        public bool IsDead(int argCharacterId)
        {
            return saveModule.IsDead(argCharacterId);
        }
        
        /// <summary>
        /// Reports a -2 delta only when the allergy_active flag is set and the patient is allergic
        /// to this medicine; otherwise the delta stays 0 and the method returns false.
        /// </summary>
        public static bool ApplyAllergies(PatientModel argPatientModel, Medicine argMedicine, out float scoreDelta)
        {
            scoreDelta = 0;
            
            if (!GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags("allergy_active"))
            {
                return false;
            }
            if (!argPatientModel.CharacterInfo.allergyContainer.HasAllergy(argMedicine, argPatientModel))
            {
                return false;
            }
            scoreDelta = -2;
            return true;
        }

        /// <summary>
        /// Invents a medicine the patient took on their own, only when the UseSelfMedication flag
        /// is on and the patient is not a fishman.
        /// </summary>
        public bool MedicineUsedBeforeCome(PatientModel argPatient, out Medicine outMedicine)
        {
            outMedicine = null;
            
            if (!GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags("UseSelfMedication"))
            {
                return false;
            }
            if (argPatient.IsFishman)
            {
                return false;
            }
            // Odd rolls from 0..99 skip, so about half of eligible patients self-medicate.
            if (Random.Range(0, 100) % 2 == 1)
            {
                return false;
            }
            // Picks a random score band that is harmful but not lethal, with a score in (-3, 0],
            // then a distance inside that band.
            LiquidMedicineScore info = _treatmentParameters.mainMedicineScores.Where(x => x.score is <= 0 and > -3).ToArray().GetRandom();

            // The upper bound of Random.Range for ints is exclusive, so with the -1 the distance
            // is at most maxValueDistance - 2; bounds of 2 and 5 give 2 or 3.
            int value = Random.Range(info.minValueDistance, info.maxValueDistance - 1);
            
            // The number of category and value combinations; for example, a maximum of 10 with 4
            // categories gives 40.
            int total = _treatmentParameters.maxSymptomValue * _treatmentParameters.medicineCategories.Length;
            
            // Flattens category and value into one index and wraps it around all categories; e.g.
            // with a maximum of 10, category 1 and value 4 plus 3 give 16, which is category 1 and
            // value 7.
            int totalId = (argPatient.TreatmentModel.Illness.Category.Id * _treatmentParameters.maxSymptomValue) + (argPatient.TreatmentModel.Illness.Value - 1) + value;
            totalId = totalId.Loop(0, total);

            // Integer division gives the category and the remainder gives the zero-based value; 16
            // with a maximum of 10 gives category 1 and index 6, returned as value 7.
            int categoryId = totalId / _treatmentParameters.maxSymptomValue;

            int valueId = totalId - (categoryId * _treatmentParameters.maxSymptomValue);

            IllnessCategory category = _treatmentParameters.medicineCategories.First(x => x.Id == categoryId);

            outMedicine = new MainMedicine(category, valueId + 1);
            
            return true;
        }
    }
}
