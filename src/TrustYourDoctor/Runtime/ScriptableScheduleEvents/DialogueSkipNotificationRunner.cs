/*
 * Shows a tutorial subtitle telling the player that dialogue can be skipped, during the first days
 * of play. The schedule asset creates a runner on each day up to lastNotifDay. While a patient is
 * inside, the runner hooks the dialogue skip event and the patient's new-dialogue event. It counts
 * patient lines between skips, and once enough pass without a skip it shows the reminder for
 * Duration seconds, a limited number of times per patient. When the patient leaves, the schedule
 * ends or the player skips a third time, both events are unhooked and the reminder is hidden.
 */
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.ScriptableScheduleEvents
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Schedules/DialogueSkipNotifSchedule", fileName = "DialogueSkipNotifSchedule")]
    public class DialogueSkipNotifSchedule : Schedule
    {
        [SerializeField] private int lastNotifDay = 1;
        public int remindersPerPatient = 2;
        public int skips = 2;

        protected override void GenerateEvent(int argDay)
        {
            // The bound is inclusive: with the default of 1, only day 1 and any earlier day get a
            // runner.
            if (argDay <= lastNotifDay)
                new DialogueSkipNotificationRunner(remindersPerPatient, skips);
        }
    }

    public class DialogueSkipNotificationRunner : EventRunnerBase
    {
        private readonly float Duration = 10f;

        private readonly int remindersPerPatient;
        private readonly int jumpsBeforeReminder;

        private Coroutine timerRoutine;
        private LocalizedField subtitle;

        private int remindersDone;
        private int jumpsDone;
        private int playerSkips;

        private PatientModel pm;

        public DialogueSkipNotificationRunner(int reminders, int skips)
        {
            // With no reminders wanted, the runner keeps its default fields, so the subtitle is
            // null and the limit is zero, and PatientSpoken returns before showing anything.
            if (reminders <= 0)
                return;
            
            subtitle = new LocalizedField() ;
            subtitle.key = "HowToPlay/SkipNotif";
            remindersPerPatient = reminders;
            jumpsBeforeReminder = skips;
        }

        protected override void OnVisitorArrive(IVisitor argVisitor)
        {
            // Only a patient visit process is tracked; for any other visitor pm stays unset and
            // nothing is hooked.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess<PatientVisitProcess>(out var argInProcess))
            {
                pm = argInProcess.Patient;
                BeginSpeakEvent();
            }
        }

        protected override void OnVisitorLeft(IVisitor argVisitor)
        {
            // This compares by reference with the tracked patient, so other visitors leaving do
            // not tear down the hooks.
            if (argVisitor == pm)
            {
                EndSpeakEvent();
                CutSubtitle();
                pm = null;
            }
        }

        // abupta finalizacion del schedule.
        protected override void End()
        {
            base.End();
            EndSpeakEvent();
            CutSubtitle();
        }

        private void BeginSpeakEvent()
        {
            // The counters restart for each patient, so the reminder limit and the skip count
            // apply per visit.
            remindersDone = 0;
            jumpsDone = 0;
            playerSkips = 0;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().DialogueEventBus.OnDialogueSkip += OnSkip;
            pm.DialogueModel.OnDialogueAdded += PatientSpoken;

        }

        private void OnSkip(QueuedMessage a)
        {
            jumpsDone = 0;
            playerSkips++;

            // punish early skip
            if (playerSkips >= 3)
            {
                // On the third skip the hooks are removed and pm is cleared, so this patient gets
                // no more reminders.
                OnVisitorLeft(pm);
                return;
            }

            // without skipping subs can remain stuck for a bit longer
            CutSubtitle();
        }

        private void EndSpeakEvent()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModule))
                eventModule.DialogueEventBus.OnDialogueSkip -= OnSkip;

            if (pm != null)
            {
                pm.DialogueModel.OnDialogueAdded -= PatientSpoken;
            }
        }
        
        private void PatientSpoken(DialogueEventContext context)
        {
            // Trace with jumpsBeforeReminder at 2: the first two lines raise jumpsDone to 2, and
            // the third line resets it and shows the reminder. OnSkip also resets jumpsDone, so
            // only lines that go unskipped count.
            if (remindersDone >= remindersPerPatient)
                return;
            
            if (jumpsDone < jumpsBeforeReminder)
            {
                jumpsDone++;
                return;
            }
            
            jumpsDone = 0;
            
            // While a reminder is still on screen, no new one is shown; the line is spent but
            // remindersDone is not raised.
            if (timerRoutine != null)
                return;
            
            BeginSubtitle();
        }


        private void BeginSubtitle()
        {
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            // This returns when the widget is found holding a context other than this subtitle,
            // which leaves that text in place.
            if(uiModule.GetWidget<TutorialTextWidget>("TutorialSubtitles", out var widget) && widget.CurrentContext != subtitle)
                return;
            uiModule.ShowWidgetAtOnce("TutorialSubtitles", subtitle);
            remindersDone++;
            // timerRoutine marks the reminder as showing until EndSubtitle clears it.
            timerRoutine = Singleton<GameModuleManager>.Instance.DoAfterTime(Duration, EndSubtitle);
        }

        private void CutSubtitle()
        {
            // The timer is stopped before hiding so that EndSubtitle does not run a second time
            // when the timer fires.
            if (timerRoutine != null)
                Singleton<GameModuleManager>.Instance.StopCoroutine(timerRoutine);

            EndSubtitle();
        }

        private void EndSubtitle()
        {
            timerRoutine = null;
            
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            // The widget is hidden only when it shows this subtitle, so other tutorial text stays
            // up.
            if(uiModule.GetWidget<TutorialTextWidget>("TutorialSubtitles", out var widget) && widget.CurrentContext == subtitle)
                uiModule.HideWidgetAtOnce("TutorialSubtitles");
        }
    }
}
