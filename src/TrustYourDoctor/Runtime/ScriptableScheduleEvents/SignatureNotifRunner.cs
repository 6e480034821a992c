/*
 * Shows a tutorial subtitle reminding the player to sign while a patient is being treated. When a
 * patient arrives and the reminder cap is not yet reached, the runner watches that patient's
 * treatment score. Once a score of 2 or more arrives, a cycle starts: wait Cooldown seconds, show
 * the subtitle for Duration seconds, hide it and wait again. Starting to sign, the patient leaving
 * or End stops the cycle and hides the subtitle if it is still the one shown. timerRoutine is the
 * single timer slot, and a non-null value means a cycle is running.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.ScriptableScheduleEvents
{
    public class SignatureNotifRunner : EventRunnerBase
    {
        /// <summary>
        /// Seconds the subtitle stays up before it is hidden and the cooldown restarts.
        /// </summary>
        private readonly float Duration = 6;
        /// <summary>
        /// Seconds to wait before each attempt to show the subtitle, retries included.
        /// </summary>
        private readonly float Cooldown = 12;

        private PatientModel pm = null;
        private Coroutine timerRoutine;
        private LocalizedField subtitle;

        private readonly int remindersToDo;
        private int remindersDone = 0;

        /// <summary>
        /// Subscribes to the signing event at construction, so the runner reacts from then until
        /// End detaches it.
        /// </summary>
        public SignatureNotifRunner(int reminders)
        {
            remindersToDo = reminders;
            subtitle = new LocalizedField { key = "HowToPlay/SingatureNotif" };
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.OnStartToSign += OnStartToSign;
        }

        protected override void End()
        {
            base.End();
            CutSubtitle();
            if (pm != null)
            {
                pm.TreatmentModel.OnScoreChanged -= OnPatientScoreChanged;
                pm = null;
            }
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
            {
                eventGameModule.InteractableEventBus.OnStartToSign -= OnStartToSign;
            }
        }

        /// <summary>
        /// Once remindersDone (subtitles shown) reaches remindersToDo no new patient is tracked.
        /// </summary>
        protected override void OnVisitorArrive(IVisitor argVisitor)
        {
            if (remindersDone >= remindersToDo)
            {
                return;
            }
            // Only a patient visit process counts; for other visitors pm stays unchanged.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess<PatientVisitProcess>(out var process))
            {
                pm = process.Patient;

                BeginReminderEvents();
            }
        }

        protected override void OnVisitorLeft(IVisitor argVisitor)
        {
            if(argVisitor == pm)
            {
                // The subtitle is stopped and the score handler detached before pm is cleared.
                CutSubtitle();
                if (pm != null) pm.TreatmentModel.OnScoreChanged -= OnPatientScoreChanged;
                pm = null;
            }
        }

        /// <summary>
        /// The score handler stays attached, so a later score of 2 or more can start a fresh cycle
        /// for the same patient.
        /// </summary>
        private void OnStartToSign()
        {
            if(pm != null){

                CutSubtitle();
            }
        }

        private void BeginReminderEvents()
        {
            pm.TreatmentModel.OnScoreChanged += OnPatientScoreChanged;
        }

        private void OnPatientScoreChanged(float argScore)
        {
            // The timerRoutine check stops each score change from starting a parallel timer.
            if(argScore < 2 || timerRoutine != null)
            {
                return;
            }

            BeginSubtitleRoutine();
        }

        private void BeginSubtitleRoutine()
        {
            timerRoutine = GameModuleManager.Instance.DoAfterTime(Cooldown, TryShowSubtitle);
        }

        /// <summary>
        /// If the camera is on the table, or another subtitle occupies the TutorialSubtitles
        /// widget, the attempt waits another full Cooldown. Each shown subtitle counts toward
        /// remindersDone, but the cap is only checked on arrival, so a running cycle continues for
        /// the current patient. Example: a score of 2.5 at t=0 shows the subtitle at t=12, hides it
        /// at t=18 and shows it again at t=30.
        /// </summary>
        private void TryShowSubtitle()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            if (cameraModule.CurrentFocusType == FixedCamera.FocusPointsType.OnTable)
            {
                BeginSubtitleRoutine();
                return;
            }
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            if (uiModule.GetWidget<TutorialTextWidget>("TutorialSubtitles", out var otherSub) && otherSub.CurrentContext != subtitle)
            {
                BeginSubtitleRoutine();
                return;
            }

            uiModule.ShowWidgetAtOnce("TutorialSubtitles", subtitle);
            remindersDone++;
            // EndSubtitle clears timerRoutine before BeginSubtitleRoutine stores the next timer.
            timerRoutine = GameModuleManager.Instance.DoAfterTime(Duration, () => { EndSubtitle(); BeginSubtitleRoutine(); });
        }

        /// <summary>
        /// Stops the pending timer, then hides the subtitle.
        /// </summary>
        private void CutSubtitle()
        {
            if(timerRoutine != null)
            {
                GameModuleManager.Instance.StopCoroutine(timerRoutine);
            }
            EndSubtitle();
        }

        /// <summary>
        /// Hides the widget only while it holds this runner's subtitle, so another tutorial's text
        /// stays on screen.
        /// </summary>
        private void EndSubtitle()
        {
            timerRoutine = null;
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            if (uiModule.GetWidget<TutorialTextWidget>("TutorialSubtitles", out var widget))
            {
                if (widget.CurrentContext == subtitle)
                {
                    uiModule.HideWidgetAtOnce("TutorialSubtitles");
                }
            }
        }
    }
}
