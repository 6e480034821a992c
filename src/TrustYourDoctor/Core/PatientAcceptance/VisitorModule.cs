/*
 * Tracks at most one visitor process waiting outside and one inside, and creates random patient
 * visits. StartProcess puts a new process in the outside slot and then follows its place changes:
 * entering moves it to the inside slot, and leaving clears that slot and drops the subscription.
 * The event bus's process-end event clears the slot that matches the ending process's state.
 * PickRandomPatientProcess reseeds the random source, builds a patient with their difficulty,
 * illness and any medicine taken beforehand, then starts the visit through StartProcess.
 */
namespace TrustYourDoctor.Core.PatientAcceptance
{
    using Character;
    using MiteZa.GameModules;
    using GameVariables;
    using NewFishmanSystem;
    using MiteZa.SaveSystem;
    using MiteZa.TrustYourDoctor.Core.TreatmentGame;
    using TrustYourDoctor.Core.Utilities;
    using TrustYourDoctor.Runtime.EventsBus;
    using TrustYourDoctor.Runtime.SaveModules;
    using UnityEngine;

    public class VisitorModule : GameModule
    {
        /// <summary>
        /// Counts the random patients picked so far. Each pick reseeds from this value and then
        /// raises it by one.
        /// </summary>
        int _index;
        /// <summary>
        /// Counts every started process, random or not.
        /// </summary>
        int _procCount;

        VisitorProcess InsideProcess { get; set; }

        VisitorProcess OutsideProcess { get; set; }

        public int StartedProcessesCount => _procCount;

        public override void Start()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
            {
                eventGameModule.ProcessGenerationEventBus.OnProcessEnd += HandleProcessEnd;
            }
        }

        public override void End()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
            {
                eventGameModule.ProcessGenerationEventBus.OnProcessEnd -= HandleProcessEnd;
            }

            // Stops the tick routines of the tracked processes so they do not keep running after
            // the module ends.
            if (InsideProcess?.tickCoroutine != null)
                GameModuleManager.Instance.StopCoroutine(InsideProcess?.tickCoroutine);
            if (OutsideProcess?.tickCoroutine != null)
                GameModuleManager.Instance.StopCoroutine(OutsideProcess?.tickCoroutine);
        }

        public void PickRandomPatientProcess()
        {
            // Reseeding from the game seed plus 1310 per pick makes each pick repeatable for a
            // given seed. With seed 42, the third pick (_index 2) uses 42 + 2 * 1310 = 2662.
            RandomUtility.InitState(GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetSeed() + _index * 1310);
            
            var model = GameModulesHandler.GameModules.GetModule<TreatmentModule>();
            var patientModel = GeneratePatient();
            // Difficulty depends on whether the patient is a fishman, and the illness is then
            // drawn from that difficulty.
            var difficulty = model.GetRandomDiffucltyForDay(patientModel.IsFishman);
            var illness = difficulty.RandomIllness();
            patientModel.TreatmentModel = new TreatmentModel(illness, patientModel, difficulty);
            
            // If the patient took medicine before coming, it is applied to the new treatment with
            // the second argument set to true.
            if (model.MedicineUsedBeforeCome(patientModel, out var usedMedicine))
            {
                patientModel.TreatmentModel.UseMedicine(usedMedicine, true);
            }
            
            PatientVisitProcess process = new PatientProcessFactory(difficulty).CreateProcess(patientModel);
            StartProcess(process);
            // Raised after the start, so the next pick uses the next seed offset.
            _index++;
        }

        public void StartProcess(VisitorProcess argProcess)
        {
            // Replaces any earlier outside process reference.
            OutsideProcess = argProcess;
            _procCount++;

            Debug.Log("Process outside");
            argProcess.OnPlaceStateChanged += HandleProcessPlaceStateChanged;
            argProcess.StartProcess();
        }

        void HandleProcessEnd(VisitorProcess argProcess)
        {
            switch (argProcess.ProcessPlaceState)
            {
                case ProcessPlaceState.Inside:
                    InsideProcess = null;
                    break;
                case ProcessPlaceState.Outside:
                    OutsideProcess = null;
                    break;
                default:
                    break;
            }
        }

        void HandleProcessPlaceStateChanged(VisitorProcess argProcess, ProcessPlaceState argState)
        {
            // Reads the process's own state, which the setter stores before raising the event, so
            // it matches argState.
            switch (argProcess.ProcessPlaceState)
            {
                case ProcessPlaceState.Inside:
                    InsideProcess = argProcess;
                    OutsideProcess = null;
                    break;
                case ProcessPlaceState.Outside:
                    OutsideProcess = argProcess;
                    break;
                case ProcessPlaceState.Left:
                    InsideProcess = null;
                    // After the visitor has left, no further state changes are tracked.
                    argProcess.OnPlaceStateChanged -= HandleProcessPlaceStateChanged;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Get whether patient exists outside
        /// </summary>
        public bool HasOutsideProcess() => OutsideProcess != null;

        /// <summary>
        /// Get whether patient exists inside
        /// </summary>
        public bool HasInsideProcess() => InsideProcess != null;

        /// <summary>
        /// Get process witch is outside
        /// </summary>
        public bool TryGetOutsideProcess<T>(out T outT) where T : VisitorProcess
        {
            outT = OutsideProcess as T;
            return outT != null;
        }

        /// <summary>
        /// Get process witch is inside
        /// </summary>
        public bool TryGetInsideProcess<T>(out T outT) where T : VisitorProcess
        {
            outT = InsideProcess as T;
            return outT != null;
        }

        private PatientModel GeneratePatient()
        {
            var fishmanModule = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
            CharacterInfoObject characterInfo = null;
            // A fishman from the fishman module takes priority. Otherwise the next character from
            // the saved character list is used.
            if (fishmanModule.TryGetFishman(ref characterInfo))
            {
                return new PatientModel(characterInfo)
                {
                    IsFishman = true
                };
            }
            
            var charactersSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            
            return new PatientModel(charactersSaveModule.Characters.GetNextCharacter());
        }
    }
}
