/*
 * In timed game modes, while the outside visitor is a patient, adds reminder lines to the
 * patient's dialogue when treatment stalls. After the first injection or splash-medicine use, a
 * looping routine checks whether 25 seconds have passed since the last injection, splash use or
 * patient line. If so, it adds a reminder chosen by treatment score. Starting to sign, Dispose or
 * destruction ends this once, stopping the routine and removing the subscriptions.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.Dialogues;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Core.NewDialogueSystem
{
    public class TreatmentReminderPresenter : MonoBehaviour
    {
        [SerializeField] [SerializeReference] [PolymorphEditor]
        private TreatmentReminder treatmentReminder;
        
        /// <summary>
        /// Seconds of Time.time that must pass after the last activity before a reminder.
        /// </summary>
        private float timeBeforeReminder = 25;
        
        private PatientModel patientModel;
        private Coroutine reminderRoutine;
        private bool finalized;
        private float time;
        
        private void Start()
        {
            // Set first so that End has nothing to undo if setup returns early; it is cleared only
            // after both checks pass, just before the subscriptions are made.
            finalized = true;
            
            var savesMapModule = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
            if(!(savesMapModule.CurrentGameMode is ITimedGameMode))
                return;
            
            var visitorProcess = GameModulesHandler.GameModules.GetModule<VisitorModule>()
                .TryGetOutsideProcess<VisitorProcess>(out var process);
            if(process.Visitor is not PatientModel patientM)
                return;
            
            finalized = false;
            patientModel = patientM;
            
            var eventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventBus.InteractableEventBus.OnStartToSign += OnStartToSign;
            eventBus.InteractableEventBus.OnStartToInject += OnStartToInject;
            eventBus.InteractableEventBus.OnStartSplashMedUse += OnSplashMedUse;
            patientM.DialogueModel.OnDialogueAdded += OnSpeak;
        }

        private void InitializeReminder()
        {
            // The loop condition never turns false, so TryReminder keeps running until End stops
            // the routine. The null check keeps it to a single routine.
            if(!finalized && reminderRoutine == null)
                reminderRoutine = Singleton<GameModuleManager>.Instance.DoWhile(() => true, TryReminder);
        }

        private void OnSplashMedUse(MedicineComponent argMed)
        {
            SetTime();
            InitializeReminder();
        }
        
        private void SetTime()
        {
            time = Time.time;
        }

        private void OnSpeak(DialogueEventContext a)
        {
            SetTime();
        }

        private void OnStartToInject()
        {
            SetTime();
            InitializeReminder();
        }

        private void OnStartToSign()
        {
            End();
        }
        
        private void TryReminder()
        {
            // Example: last activity at 100 gives a reminder at 125 or later. Resetting the time
            // here spaces further reminders 25 apart while nothing else happens.
            if (Time.time >= time + timeBeforeReminder)
            {
                SetTime();
                DoReminder();
            }
        }

        private void DoReminder()
        {
            float treatScore = patientModel.TreatmentModel.TreatmentScore;

            // A score of -3 or lower gets no reminder, and 3 or higher gets the full-healed one.
            // Anything in between, such as 2.5, gets the common one.
            if (treatScore <= -3)
                return;
            
            IDialogueEntry entry;
            if (treatScore >= 3)
            {
                entry = treatmentReminder.GetFullHealedSignatureReminder();
            }
            else
            {
                entry = treatmentReminder.GetCommonSignatureReminder();
            }

            // Either reminder getter may return null, which skips the reminder.
            if (entry != null)
                patientModel.DialogueModel.AddEntry(entry, null, null);
        }
        
        private void End()
        {
            if (finalized)
                return;
            finalized = true;
            
            // Unity's bool check skips stopping the routine when the manager singleton is already
            // destroyed.
            if (reminderRoutine != null && Singleton<GameModuleManager>.Instance)
            {
                Singleton<GameModuleManager>.Instance.StopCoroutine(reminderRoutine);
            }
            
            // Unsubscribing needs the event module; when it is absent, End returns after stopping
            // the routine.
            if (!GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventBus))
                return;
            
            eventBus.InteractableEventBus.OnStartToSign -= OnStartToSign;
            eventBus.InteractableEventBus.OnStartToInject -= OnStartToInject;
            eventBus.InteractableEventBus.OnStartSplashMedUse -= OnSplashMedUse;
            if (patientModel != null)
            {
                patientModel.DialogueModel.OnDialogueAdded -= OnSpeak;
            }
        }

        public void Dispose()
        {
            End();
        }

        private void OnDestroy()
        {
            End();
        }
    }
}
