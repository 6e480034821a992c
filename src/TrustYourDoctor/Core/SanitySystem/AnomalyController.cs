/*
 * Base for an anomaly's runtime logic, bound to the provider that created it. Subclasses report an
 * AnomalyEndResult through the callback and implement Hide.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    public abstract class AnomalyController
    {
        private AnomalyProvider root;
        
        public AnomalyProvider BoundProvider => root;
        
        public AnomalyController(AnomalyProvider root)
        {
            this.root = root;
        }
        public abstract void BeginActivationProcess(Action<AnomalyEndResult> onComplete);

        /// <summary>
        /// The default does nothing, so a subclass that doesn't override it keeps running when the
        /// batch runner interrupts it.
        /// </summary>
        public virtual void Interrupt()
        {
            
        }
        
        public abstract void Hide();
    }
}
