/*
 * Runs one batch of anomalies at once. The constructor starts an activation process on the
 * controller of each given provider and keeps every controller it starts. Controllers report back
 * through OnAnomalyActivated. The first successful non-parallel controller sets activationFlag,
 * interrupts the other non-parallel controllers and drops them from the list, while parallel
 * controllers keep running. Every success is recorded and forwarded to the manipulator. Dispose
 * hides whatever is still tracked and sets the list to null, so Begin must not be called after it.
 */
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.Creatures;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    public class AnomalyBatchRunner
    {
        /// <summary>
        /// True as soon as any controller, parallel or not, has reported Success.
        /// </summary>
        public bool WasSuccessfull => successfullActivations.Count > 0;
        public List<AnomalyController> SuccessfullActivations => successfullActivations;

        private readonly ManipulatorCreature manipulator;
        public readonly AnomalyBatch batch;

        private List<AnomalyController> activeControllers;
        private List<AnomalyController> successfullActivations;

        /// <summary>
        /// Set by the first non-parallel success. From then on, Begin starts only parallel
        /// providers.
        /// </summary>
        private bool activationFlag = false;

        public AnomalyBatchRunner(ManipulatorCreature manipulator, AnomalyBatch batch, params AnomalyProvider[] anomalies)
        {
            activeControllers = new List<AnomalyController>();
            successfullActivations = new List<AnomalyController>();
            this.batch = batch;
            this.manipulator = manipulator;

            Begin(anomalies);
        }

        public void Begin(AnomalyProvider[] anomalies)
        {
            foreach (var provider in anomalies)
            {
                // Before any non-parallel success every provider starts; after it only parallel
                // ones do.
                if (!activationFlag || provider.IsParallel)
                {
                    var controller = provider.GetAnomalyController();

                    // A provider that returns no controller is skipped and never tracked.
                    if (controller != null)
                    {
                        activeControllers.Add(controller);
                        // The lambda captures this controller, so each result is attributed to the
                        // controller that produced it.
                        controller.BeginActivationProcess((AnomalyEndResult result) => OnAnomalyActivated(controller, result));
                    }
                }
            }
        }
        
        public void Dispose()
        {
            Debug.Log("Disposing runners...");
            
            // Hides every controller still tracked: the non-parallel winner, parallel ones, and
            // any that never reported success.
            foreach (var controller in activeControllers)
            {
                Debug.Log($"Disposing {controller.BoundProvider.name}...");
                
                controller.Hide();
            }

            activeControllers = null;
        }

        ~AnomalyBatchRunner()
        {
            
        }
        
        private void OnAnomalyActivated(AnomalyController activatedController, AnomalyEndResult result)
        {
            // Results other than Success are ignored, and the controller stays in
            // activeControllers until Dispose hides it.
            if (result == AnomalyEndResult.Success)
            {
                successfullActivations.Add(activatedController);
                
                if (!activatedController.BoundProvider.IsParallel)
                {
                    activationFlag = true;
                    
                    // The list is not changed inside this loop; it is replaced only after the loop
                    // ends.
                    foreach (var controller in activeControllers)
                    {
                        if (activatedController != controller && !controller.BoundProvider.IsParallel)
                        {
                            controller.Interrupt();
                        }
                    }
                    // Keeps only the winner and the parallel controllers, so Dispose later hides
                    // only those.
                    activeControllers = activeControllers.Where((c) => (c == activatedController || c.BoundProvider.IsParallel)).ToList();
                }

                // Parallel successes reach the manipulator too, without interrupting anything.
                manipulator.OnAnomalyActivated(activatedController);
            }
        }
    }
}
