/*
 * Runs one patient's visit as a coroutine: knocking, arrival, dialogue, treatment, then departure
 * or death, in that order. StartProcess builds the character view and places it on the come path
 * before calling the base. E_Tick then yields each sequence in turn while updating
 * ProcessPlaceState and the camera lock. Arrival and leave events are raised around the treatment,
 * and EndProcess closes the visit.
 */
using System;
using System.Collections;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.MedicineCard;
using UnityEngine;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    [Serializable]
    public class PatientVisitProcess : VisitorProcess<PatientModel>
    {
        private Difficulty _difficulty;
        private IDialogueProvider _overrideDialogue;
        public PatientVisitProcess(PatientModel argVisitor, Difficulty argDifficulty, IDialogueProvider dialogueEntryContainer = null) : base(argVisitor)
        {
            _difficulty = argDifficulty;
            _overrideDialogue = dialogueEntryContainer;
        }

        public PatientModel Patient => visitor;
        public Difficulty Difficulty => _difficulty;
        /// <summary>
        /// True only for a score above zero; a score of zero counts as not healed.
        /// </summary>
        public bool IsHealed => visitor.TreatmentModel.TreatmentScore > 0;
        public override void StartProcess()
        {
            // The view is built and placed on the come path before the base call, and the leave
            // step later waits on that same path.
            CharacterView = UnityEngine.Object.Instantiate(Patient.CharacterInfo.viewPrefab);
            CharacterView.InitializeCharacter(Patient, false);
            Singleton<CharacterComePath>.Instance.SetCharacter(CharacterView);

            base.StartProcess();
        }
        
        

        public override IEnumerator E_Tick()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            
            ProcessPlaceState = ProcessPlaceState.Outside;
            // A knock is needed only when more than one process has started; otherwise a single
            // frame passes and the patient comes straight in.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().StartedProcessesCount > 1)
            {
                yield return new KnockSequence().E_Seq();   
            }
            else
            {
                yield return null;
            }
            
            
            // The camera stays locked on the default focus during the arrival and is unlocked once
            // the arrived event has been raised.
            cameraModule.isLocked = true;
            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
            ProcessPlaceState = ProcessPlaceState.Inside;
            
            // Medicines cannot be used from this point of the arrival onward.
            Singleton<GameInventories>.Instance.medicines.SetCanUseMedicines(false);
            yield return new ArriveSequence(this).E_Seq();
            
            EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.InvokeVisitorArrived(Patient);
            
            cameraModule.isLocked = false;
            
            if (_overrideDialogue != null)
            {
                // An override dialogue runs as its own coroutine on the module manager, and the
                // visit waits for it to finish.
                yield return Singleton<GameModuleManager>.Instance.StartCoroutine(new CustomDialogueSequence(visitor, _overrideDialogue).E_Seq());   
            }
            else
            {
                // Only constructed, not yielded, so the visit moves on to the medicine card
                // without waiting here.
                new SkippablePatientDialogueSequence(this);
            }
            
            Singleton<MedicineCardView>.Instance.Initialize(Patient);
            yield return new WaitForSeconds(1f);

            cameraModule.isLocked = false;
            
            
            var treatmentSequence = new TreatmentSequence(this);
            yield return treatmentSequence.E_Seq();
            yield return new WaitForSeconds(1f);

            // The treatment step returns only once its result is no longer None, so only CanLeave
            // and Dead are expected; any other value throws.
            switch (treatmentSequence.treatmentSequenceResult)
            {
                case TreatmentSequence.TreatmentSequenceResult.CanLeave:
                    yield return new PatientLeaveDialogueSequence(visitor).E_Seq();
                    yield return new LeaveSequence(this).E_Seq();
                    break;
                case TreatmentSequence.TreatmentSequenceResult.Dead:
                    yield return new DeadSequence(this).E_Seq();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // Raised after either branch, so a patient who died is also reported as leaving before
            // the process ends.
            eventGameModule.VisitorEventBus.InvokeVisitorLeave(Patient);
            ProcessPlaceState = ProcessPlaceState.Left;
            EndProcess();
        }
    }
}
