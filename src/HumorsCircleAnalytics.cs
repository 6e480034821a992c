/*
 * Gathers per-day statistics on humor circle use during treatment and sends them as three design
 * events when night begins. When a patient arrives, each change to a treatment-story slot is
 * recorded as an attempt. Each attempt is flagged by whether a humor circle scroll happened since
 * the previous attempt. When that same patient leaves, the attempts are totalled into one summary.
 * At night the summaries are summed, sent under a group named after the current day, and cleared.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.AnalyticsModule;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

public class HumorsCircleAnalytics : MonoBehaviour
{
    [System.NonSerialized] private List<Attempt> attempts = new List<Attempt>();
    [SerializeField]       private List<Analytics> dailyAnalytics = new List<Analytics>();

    [System.NonSerialized] private PatientModel patient;
    [System.NonSerialized] private bool usedHumorCircleForCurrentMedicine;

    private void Awake()
    {
        if (!GameModulesHandler.GlobalModules.TryGetModule<AnalyticsGameModule>(out var analyticsModule))
        {
            // With no analytics module registered, the object removes itself and returns before
            // subscribing to any event.
            Destroy(gameObject);
            return;
        }

        var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
        eventGameModule.VisitorEventBus.VisitorArrived += OnVisitorArrived;
        eventGameModule.VisitorEventBus.VisitorLeft += OnVisitorLeft;
        eventGameModule.CodexBookEventBus.OnHumorCircleScroll += OnUsedHumorCircle;
        eventGameModule.DayFlowEventsBus.OnDayStateChanged += OnStateChanged;
    }

    private void OnVisitorLeft(IVisitor argVisitor)
    {
        // Only the patient being tracked produces a summary; other visitors leaving are ignored.
        if (argVisitor != patient)
            return;
        
        var analytics = new Analytics
        {
            allAttempts = attempts.Count,
            humorCircleAttempts = attempts.Count(a => a.humourCircle),
            successfullHumorCircleAttempts = attempts.Count(a => a.humourCircle && a.scoreDelta > 0)
        };
        dailyAnalytics.Add(analytics);
        // The attempts list is not emptied here; it is cleared when the next patient arrives.
        patient = null;
    }

    private void OnStateChanged(DayState argState)
    {
        // Events are sent only on entering night and only if at least one patient summary exists,
        // so a day with no finished patient sends nothing.
        if (argState is NightState && !dailyAnalytics.IsNullOrEmpty())
        {
            var totalAllAttempts = dailyAnalytics.Sum(d => d.allAttempts);
            var totalHumorCircleAttempts = dailyAnalytics.Sum(d => d.humorCircleAttempts);
            var totalSuccessfullHumorCircleAttempts = dailyAnalytics.Sum(d => d.successfullHumorCircleAttempts);
            var analyticsModule = GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>();

            // The group name is "Day " followed by the current day number, e.g. "Day 3".
            var attemptGroup = $"Day {GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay()}";
            var allAttemptsEvent = new DesignEvent(attemptGroup, "AllAttempts") {Value = totalAllAttempts};
            var hcAttemptsEvent = new DesignEvent(attemptGroup, "HumorCircleAttempts") {Value = totalHumorCircleAttempts};
            var successfullhcAttemptsEvent = new DesignEvent(attemptGroup, "SuccessfullHumorCircleAttempts") {Value = totalSuccessfullHumorCircleAttempts};
            analyticsModule.TriggerEvent(allAttemptsEvent);
            analyticsModule.TriggerEvent(hcAttemptsEvent);
            analyticsModule.TriggerEvent(successfullhcAttemptsEvent);
            dailyAnalytics.Clear();
        }
    }

    private void OnUsedHumorCircle()
    {
        // Any number of scrolls between two treatments set the same flag once, and the next
        // recorded attempt uses it up.
        usedHumorCircleForCurrentMedicine = true;
    }

    private void OnVisitorArrived(IVisitor argVisitor)
    {
        if (argVisitor is not PatientModel patientModel)
            return;
        
        patient = patientModel;
        ResetPatientAnalytics();
        patientModel.TreatmentModel.treatmentStoryModel.OnSlotChanged += OnTreatmentApplied;
    }

    private void OnTreatmentApplied(int a, TreatmentSlot argSlot)
    {
        attempts.Add(new Attempt()
        {
            scoreDelta = argSlot.scoreDelta,
            humourCircle = usedHumorCircleForCurrentMedicine
        });
        // Resetting after each attempt means one scroll credits only the treatment that follows
        // it.
        usedHumorCircleForCurrentMedicine = false;
    }

    private void ResetPatientAnalytics()
    {
        attempts.Clear();
        usedHumorCircleForCurrentMedicine = false;
    }
    
    public struct Attempt
    {
        public bool humourCircle;
        public float scoreDelta;
    }

    public struct Analytics
    {
        public int humorCircleAttempts;
        public int allAttempts;
        public int successfullHumorCircleAttempts;
    }
}
