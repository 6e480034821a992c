/*
 * Drives a creature that reacts to each patient visit, unless the laudanum effect is on, either by
 * punishing the player or by rolling for a batch of anomalies. When a visit starts, punishment is
 * checked first and the anomaly roll happens only if no punishment ran. If either one happened,
 * the creature subscribes to the process-end event, which stops the effects and settles the
 * anomaly runner. A successful runner raises anomalyLevel. Once anomalyLevel reaches
 * punishmentAnomalyLevel, later visits punish instead. Drinking laudanum disposes the runner,
 * pulls the level back below that threshold and deactivates the creature.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Shaders.DrunkEffect;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.UsableItems;
using UnityEngine;

namespace TrustYourDoctor.Core.Creatures
{
    public abstract class ManipulatorCreature : Creature
    {
        /// <summary>
        /// Instantiated anew on each activation and ended on deactivation.
        /// </summary>
        [SerializeField] protected DrunkEffectController drunkPrefab;
        [SerializeField] protected AnomalyDatabase anomalyDatabase;
        /// <summary>
        /// Punishment starts once anomalyLevel is at or above this value, and laudanum lowers the
        /// level to this value minus one.
        /// </summary>
        [SerializeField] protected int punishmentAnomalyLevel;
        /// <summary>
        /// When false, providers that anomalyHistory reports as repeating are filtered out before a
        /// batch is picked.
        /// </summary>
        [SerializeField] protected bool allowRecurringAnomaly;
        
        /// <summary>
        /// On first punishment one group is chosen, the one whose SanityLevel is closest to the
        /// current sanity.
        /// </summary>
        [SerializeField] private ManipulatorEffectGroup[] punishmentEffects;

        /// <summary>
        /// Non-null only while a batch is in progress; every entry point checks it so that only one
        /// runner exists at a time.
        /// </summary>
        protected AnomalyBatchRunner anomaliesRunner;
        /// <summary>
        /// Recreated in each OnEnable, so repeat filtering only sees anomalies activated since the
        /// last enable.
        /// </summary>
        protected AnomalyHistory anomalyHistory;

        protected int anomalyLevel =0;
        
        /// <summary>
        /// Counts calls that pass the ongoing-runner guard, even when no batch ends up having
        /// usable providers.
        /// </summary>
        protected int anomaliesStarted = 0;

        protected ManipulatorEffectGroup manipulatorEffect;
        protected DrunkEffectController drunkEffect;

        protected abstract bool CheckAnomalyChance();

        public virtual int ActiveAnomaliesCount => anomaliesRunner?.SuccessfullActivations.Count ?? 0;

        /// <summary>
        /// Uses every provider of the batch without the history or CanUseAnomaly filtering, and
        /// refuses while another runner exists.
        /// </summary>
        public virtual void BeginAnomaly(AnomalyBatch batch)
        {
            if (anomaliesRunner != null)
            {
                Debug.LogError("Beginning a new batch while one is ongoing is not supported!");
                
                return;
            }

            anomaliesRunner = new AnomalyBatchRunner(this, batch, batch.AnomalyProviders);
        }
        
        /// <summary>
        /// Recording here is what later lets BeginAnomalyRunner skip repeating providers.
        /// </summary>
        public virtual void OnAnomalyActivated(AnomalyController argActivatedeAnomaly)
        {
            Debug.Log("Anomaly activated " + argActivatedeAnomaly.BoundProvider.name, argActivatedeAnomaly.BoundProvider);
            anomalyHistory.AddAnomaly(argActivatedeAnomaly.BoundProvider);
        }
        
        /// <summary>
        /// OnProcessEnd is not subscribed here; it is added per visit only when a punishment or
        /// anomaly started.
        /// </summary>
        protected virtual void OnEnable()
        {
            anomalyHistory = new AnomalyHistory();
            Debug.Log("Manipulator today");
            var eventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventBus.InteractableEventBus.OnDrankLaudanum += OnLaudanumUsed;
            eventBus.ProcessGenerationEventBus.OnProcessStart += OnVisitorProcessStart;
        }

        /// <summary>
        /// OnProcessEnd is removed as well because it may still be attached from a visit in
        /// progress, and an empty AnomalyEventContext (null anomaly, level 0) is sent on the sanity
        /// bus.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventBus))
            {
                eventBus.InteractableEventBus.OnDrankLaudanum -= OnLaudanumUsed;
                eventBus.ProcessGenerationEventBus.OnProcessStart -= OnVisitorProcessStart;
                eventBus.ProcessGenerationEventBus.OnProcessEnd -= OnVisitorProcessEnd;
                
                eventBus.SanityEventBus.InvokeAnomalyLevelProgress(new AnomalyEventContext());
                
            }
            
            DisposeAnomaly();
            EndEffect();
        }

        protected override void OnActivate()
        {
            drunkEffect = Instantiate(drunkPrefab);
            
            drunkEffect.StartEffect();
        }

        /// <summary>
        /// Clears the punishment group so the next punishment picks one again by current sanity.
        /// </summary>
        protected override void OnDeactivate()
        {
            EndEffect();
            
            drunkEffect?.EndEffect();
            
            drunkEffect = null;
        }
        
        protected virtual void OnVisitorProcessStart(VisitorProcess argVisitorProcess)
        {
            Debug.Log("Manipulator: visitor process start");
            
            // If no patient came to the office, or laudanum effect is on - early break
            if (argVisitorProcess is not PatientVisitProcess
                || GameModulesHandler.GameModules.GetModule<SanityModule>().IsLaudanumEffectActive)
            {
                Debug.Log("Manipulator: can't start anomaly on laudanum effect");
                return;
            }
            
            bool punished = CheckForPunishment(argVisitorProcess);
            
            Debug.Log($"Manipulator: punishment check result: {punished}");
            
            // The short-circuit means a punished visit never rolls for an anomaly.
            bool anomalyOccured = !punished && CheckForAnomaly(argVisitorProcess);

            // The anomaly flag is true even if no batch had providers, so the end handler must
            // cope with a null runner.
            if (punished || anomalyOccured)
                GameModulesHandler.GameModules.GetModule<EventGameModule>().ProcessGenerationEventBus.OnProcessEnd += OnVisitorProcessEnd;
        }
        
        /// <summary>
        /// Unsubscribing first makes the handler run once per visit that subscribed it, and the
        /// effects are only stopped, not cleared, so the next visit can replay the same group.
        /// </summary>
        protected virtual void OnVisitorProcessEnd(VisitorProcess argVisitorProcess)
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().ProcessGenerationEventBus.OnProcessEnd -= OnVisitorProcessEnd;

            if(manipulatorEffect!=null)
                manipulatorEffect.EndEffects();
            
            if (anomaliesRunner != null)
                OnAnomalyRunnerFinished();
        }

        /// <summary>
        /// Example: with punishmentAnomalyLevel 3 and anomalyLevel 5 the level becomes 2, and
        /// Deactivate clears IsActive, so the next visit rolls for anomalies again instead of
        /// punishing.
        /// </summary>
        public virtual void OnLaudanumUsed()
        {
            Debug.Log("Base - on use laudanum");
            
            DisposeAnomaly();
            
            // После приема лауданума манипулятор ослабляет себя.
            if(anomalyLevel >= punishmentAnomalyLevel)
                anomalyLevel = punishmentAnomalyLevel - 1;
           
            Deactivate();
        }

        /// <summary>
        /// Updates anomaly level if runner anomaly was successfull - successfull if at least one 
        /// anomaly in the batch was started without being cancelled
        /// </summary>
        protected virtual void OnAnomalyRunnerFinished()
        {
            Debug.Log("Manipulator: anomaly runner finished");
            
            if (anomaliesRunner.WasSuccessfull)
            {
                int prevAnomalyLevel = anomalyLevel;
                
                anomalyLevel += anomaliesRunner.batch.AnomalyIncrease;
                
                // Anomaly level increased, non-zero activations refers to increasing level batches
                if (anomalyLevel > prevAnomalyLevel)
                {
                    // Notify that anomaly progress level increased
                    GameModulesHandler.GameModules.GetModule<EventGameModule>().SanityEventBus
                        .InvokeAnomalyLevelProgress(new AnomalyEventContext()
                        {
                            majorMissedAnomaly = anomaliesRunner.SuccessfullActivations.FirstOrDefault()?.BoundProvider,
                            progressLevel = anomalyLevel});
                }
            }
            
            DisposeAnomaly();
        }
        
        protected virtual void OnAnomalyDisposed() { }

        /// <summary>
        /// IsActive stays true after Activate, so once punishment has begun every later patient
        /// visit replays it until the creature is deactivated.
        /// </summary>
        protected virtual bool CheckForPunishment(VisitorProcess argVisitorProcess)
        {
            if (IsActive || anomalyLevel >= punishmentAnomalyLevel)
            {
                if (manipulatorEffect == null)
                    BeginPunishment();
                else
                    DoPunishment();

                return true;
            }

            return false;
        }

        protected virtual bool CheckForAnomaly(VisitorProcess argVisitorProcess)
        {
            Debug.Log("Manipulator: check for anomaly");

            if (!CheckAnomalyChance())
            {
                Debug.Log("Manipulator: no anomaly chance");
                return false;
            }
            
            Debug.Log("Manipulator: anomaly chance passed");

            BeginAnomalyRunner();
            
            return true;

        }
        
        /// <summary>
        /// Ends and clears the group and then nulls it, so CheckForPunishment picks a fresh group
        /// through BeginPunishment next time.
        /// </summary>
        private void EndEffect()
        {
            if (manipulatorEffect != null)
            {
                manipulatorEffect.EndEffects();
                manipulatorEffect.ClearEffects();
                manipulatorEffect = null;
            }
        }
        
        /// <summary>
        /// Safe to call repeatedly; OnAnomalyDisposed fires only when a runner actually existed.
        /// </summary>
        private void DisposeAnomaly()
        {
            Debug.Log("Try dispose");
            if (anomaliesRunner != null)
            {
                Debug.Log("Disp success");
                anomaliesRunner.Dispose();
                anomaliesRunner = null;
                OnAnomalyDisposed();
            }
        }

        private void BeginAnomalyRunner()
        {
            if (anomaliesRunner != null)
            {
                Debug.LogError("Manipulator: can't start new anomaly runner while one is ongoing!");
                return;
            }

            Debug.Log("Manipulator: begin anomaly runner");
            anomaliesStarted++;

            // Only batches whose activation level is at or below the current level qualify,
            // nearest first. Example: at level 4 with batches at 0, 2 and 5, the batch at 5 is
            // skipped and 2 is tried before 0. The first batch that still has providers after
            // filtering wins.
            foreach (AnomalyBatch batch in anomalyDatabase.Batches
                         .Where(b => anomalyLevel >= b.ActivationAnomalyLevel)
                         .OrderBy(b => Mathf.Abs(b.ActivationAnomalyLevel - anomalyLevel)))
            {
                AnomalyProvider[] availableProviders = batch.AnomalyProviders
                    .Where(p => (allowRecurringAnomaly || !anomalyHistory.AnomalyRepeats(p))
                                && p.CanUseAnomaly())
                    .ToArray();

                if (availableProviders.IsNullOrEmpty())
                    continue;

                // The batch narrows the filtered providers to its random pick before the runner is
                // created.
                availableProviders = batch.PickRandom(availableProviders);

                availableProviders.DebugCollection("Manipulator: available providers for batch " + batch.name);

                anomaliesRunner = new AnomalyBatchRunner(this, batch, availableProviders);
                return;
            }
        }

        private void DoPunishment()
        {
            if (manipulatorEffect == null)
                return;
            
            manipulatorEffect.StartEffects();
        }

        /// <summary>
        /// Activate runs before the empty check, so the creature and its drunk effect start even
        /// when no punishment groups are configured.
        /// </summary>
        private void BeginPunishment()
        {
            Activate();
            
            if (punishmentEffects.IsNullOrEmpty())
                return;
            
            float sanityValue = GameModulesHandler.GameModules.GetModule<SanityModule>().SanityValue;

            // Example: sanity 60 with groups at 20, 50 and 90 picks 50, at distance 10.
            manipulatorEffect = punishmentEffects
                .OrderBy(e => Mathf.Abs(e.SanityLevel - sanityValue))
                .First();

            DoPunishment();
            
            // Reached only when a group was chosen and started.
            OnPunishmentBegan();
        }
        
        protected virtual void OnPunishmentBegan() {}
    }
}
