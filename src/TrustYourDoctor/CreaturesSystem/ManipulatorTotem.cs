/*
 * Plays the totem's progress or regress steps whenever the anomaly level changes. While the steps
 * run, it holds a process lock on the current working state. Only one progression runs at a time;
 * level changes that arrive during a run are dropped rather than queued. The last handled anomaly
 * context is remembered, so the next change plays only the steps between the old and new levels.
 */
using System.Collections;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using FMODUnity;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.CreaturesSystem
{
    public class ManipulatorTotem : Totem
    {
        [SerializeField]
        private EventReference bounceSound;
        
        private AnomalyEventContext lastAnomaly = new AnomalyEventContext { progressLevel = 0 };
        private Coroutine progressCoroutine;

        public AnomalyProvider LastAnomaly => lastAnomaly?.majorMissedAnomaly;

        #region Events Binding

        private void OnEnable()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();

            eventModule.SanityEventBus.OnAnomalyLevelProgress += OnAnomalyChanged;
        }

        private void OnDisable()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.SanityEventBus.OnAnomalyLevelProgress -= OnAnomalyChanged;
            }

            // Deactivating the object stops its coroutines without running their cleanup.
            if (progressCoroutine != null && !gameObject.activeInHierarchy)
            {
                // A disabled component on an active object keeps its coroutine running, so in that
                // case the cleanup is left to the finally block.
                progressCoroutine = null;

                if (GameModulesHandler.GameModules.TryGetModule<DayFlowGameModule>(out var module)
                    && module.DayStateMachine.CurrentState is IWorkingState workingState)
                {
                    workingState.RemoveProcessLock(this);
                }
            }
        }
        
        #endregion
        private void OnAnomalyChanged(AnomalyEventContext context)
        {
            if (progressCoroutine == null)
            {
                progressCoroutine = StartCoroutine(E_TotemProgression(context));
            }
        }


        private IEnumerator E_TotemProgression(AnomalyEventContext context)
        {
            var module = GameModulesHandler.GameModules.GetModule<DayFlowGameModule>();

            if (module.DayStateMachine.CurrentState is IWorkingState workingState)
            {
                workingState.AddProcessLock(this);
            }
            
            var lastLevel = lastAnomaly.progressLevel;
            // Example: going from level 1 to 3 plays the progress steps at levels 2 and 3; going
            // from 3 to 1 plays the regress steps at levels 1 and 2. Steps with a negative level
            // play on every change in that direction. An unchanged level takes the regress branch,
            // where only negative-level steps match.
            var sequence = (context.progressLevel > lastLevel
                        ? totemSequenceData.totemProgressSteps.Where(s => s.level < 0 || (s.level > lastLevel && s.level <= context.progressLevel))
                        : totemSequenceData.totemRegressSteps.Where(s => s.level < 0 || (s.level >= context.progressLevel && s.level < lastLevel))).ToArray();

            // Stored before playback. Changes dropped while the steps run are never recorded, so
            // the next handled change is measured from this level.
            lastAnomaly = context;

            try
            {
                if (!sequence.IsNullOrEmpty())
                {
                    foreach (var step in sequence)
                    {
                        foreach (var action in step.stepStartActions)
                        {
                            action.ProcessAction();
                        }

                        Debug.Log($"Begin totem sequence: {step.title}");

                        yield return step.stepSequence.E_Seq();

                        foreach (var action in step.stepEndAction)
                        {
                            action.ProcessAction();
                        }
                    }
                }
            }
            finally
            {
                // Runs when the steps finish or throw. It frees the slot for the next change and
                // releases the lock taken at the start.
                progressCoroutine = null;

                if (module.DayStateMachine.CurrentState is IWorkingState workingState1)
                {
                    workingState1.RemoveProcessLock(this);
                }
            }
        }

        public void A_DoBounceSound()
        {
            AudioManager.instance.PlayOneShot(bounceSound, transform.position);
        }
    }
}
