/*
 * Runs a programmable event as a visitor process. StartProcess spawns the visitor's view, places
 * it on the arrival path and may freeze the clock. E_Tick then walks the event's steps in order:
 * it runs each step's start actions, awaits its sequence and runs its end actions. A patient's
 * death or ForceEnd cuts the walk short. After the walk, a dead patient gets input restored and,
 * unless the end was forced, a death sequence; a living one may go back to the random queue.
 * Finally the process announces the visitor leaving, marks itself as left, unfreezes the clock and
 * ends.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    public class ProgrammableVisitorProcess : VisitorProcess<CharacterModel>
    {
        private readonly ProgrammableEvent _programmableEvent;
        /// <summary>
        /// Index of the step in progress. It is not advanced for a step that breaks out of the
        /// loop.
        /// </summary>
        private int currentStep;
        /// <summary>
        /// Checked only at the top of each step, so a step already running still finishes its
        /// sequence.
        /// </summary>
        private bool forceEndProcess;

        public CharacterModel CharacterModel => visitor;

        /// <summary>
        /// True while the current step's sequence is a visitor treatment sequence or a signature
        /// define sequence.
        /// </summary>
        public override bool CanSignMedicalCard =>
            _programmableEvent.programmableSteps[currentStep].stepSequence is ProgrammableVisitorTreatment
                or ProgrammableSignatureDefine;

        public ProgrammableVisitorProcess(CharacterModel argVisitor, ProgrammableEvent argProgrammableEvent) :
            base(argVisitor)
        {
            _programmableEvent = argProgrammableEvent;
        }

        public void ForceEnd() => forceEndProcess = true;

        public override void StartProcess()
        {
            // Resets the index so CanSignMedicalCard reads the first step before E_Tick starts.
            currentStep = 0;

            // No view is spawned when the event has no character.
            if (visitor != null)
            {
                CharacterView = Object.Instantiate(visitor.CharacterInfo.viewPrefab);
                CharacterView.InitializeCharacter(visitor);
                
                Singleton<CharacterComePath>.Instance.SetCharacter(CharacterView);
            }

            if (_programmableEvent.freezesTime)
            {
                // Stops the clock for the event. E_Tick later sets the scale to 1, not back to its
                // earlier value.
                GameModulesHandler.GameModules.GetModule<Core.TimeModule.TimeGameModule>().clockTimeScale = 0;
            }
            
            base.StartProcess();
        }

        public override IEnumerator E_Tick()
        {
            Debug.Log("Starting event: " + _programmableEvent.name);

            if (visitor is PatientModel)
            {
                // For a patient visit, medicine use is switched off in the inventory when the
                // event starts.
                Singleton<Core.GameItems.GameInventories>.Instance.medicines.SetCanUseMedicines(false);
            }

            foreach (var programmableStep in _programmableEvent.programmableSteps)
            {
                // ForceEnd takes effect only here, between steps.
                if (forceEndProcess) break;

                Debug.Log("Initiating programmable step: " + programmableStep.title);

                foreach (var action in programmableStep.stepStartActions)
                {
                    action.ProcessAction();
                }

                if (programmableStep.stepSequence != null)
                {
                    // Nested coroutine: the step waits here until its sequence finishes.
                    yield return programmableStep.stepSequence.E_Seq();
                }

                // A death after the sequence skips this step's end actions and every later step,
                // and currentStep stays on this step.
                if (CharacterModel is PatientModel { TreatmentModel: { IsDead: true } }) break;

                foreach (var action in programmableStep.stepEndActions)
                {
                    action.ProcessAction();
                }

                currentStep++;
            }

            if (CharacterModel is PatientModel patientModel)
            {
                if (patientModel.TreatmentModel.IsDead)
                {
                    // Clears subtitles, restores gameplay input and lifts the achievement block
                    // before any death sequence plays.
                    new HideSubtitle().ProcessAction();
                    new BeginGameplayInput().ProcessAction();
                    new Runtime.Achievements.SetAchievementBlock { isBlocked = false }.ProcessAction();

                    // A forced end skips the death sequence.
                    if (!forceEndProcess)
                    {
                        yield return new DeadSequence(this).E_Seq();
                    }
                }
                else if (_programmableEvent.returnToRandomPool)
                {
                    // Runs only for a patient who is still alive, and only when the event asks for
                    // it.
                    SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters.AddToQueue(
                        CharacterModel.CharacterInfo.Id, false);
                }
            }

            // Raised for every outcome, including non-patient visits and a null visitor.
            GameModulesHandler.GameModules.GetModule<Runtime.EventsBus.EventGameModule>().VisitorEventBus
                .InvokeVisitorLeave(CharacterModel);

            ProcessPlaceState = ProcessPlaceState.Left;

            Debug.Log("Event over: " + _programmableEvent.name);

            if (_programmableEvent.freezesTime)
            {
                GameModulesHandler.GameModules.GetModule<Core.TimeModule.TimeGameModule>().clockTimeScale = 1;
            }

            // EndProcess is the last call, made after the clock has been restored.
            EndProcess();
        }
    }
}
