using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.CreaturesSystem
{
    public abstract class Creature : MonoBehaviour
    {
        public CreatureInfo creatureInfo;

        private bool isActive;

        public bool IsActive => isActive;

        /// <summary>
        /// Called when the creature is activated.
        /// </summary>
        protected abstract void OnActivate();

        /// <summary>
        /// Called when the creature is deactivated.
        /// </summary>
        protected abstract void OnDeactivate();

        public virtual void OnCheat() { }

        /// <summary>
        /// Activates the creature if it is not already active.
        /// </summary>
        public void Activate()
        {
            // Repeated calls are no-ops, so the hook and the activation event fire once per
            // transition.
            if (isActive) return;
            isActive = true;
            OnActivate();

            var module = MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<EventGameModule>();
            module.CreaturesEventBus.InvokeCreatureActivated(this);
        }

        /// <summary>
        /// Deactivates the creature if it is active.
        /// </summary>
        public void Deactivate()
        {
            // Deactivating an inactive creature raises nothing; this keeps bus subscribers
            // balanced with activations.
            if (!isActive) return;
            isActive = false;
            OnDeactivate();

            var module = MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<EventGameModule>();
            module.CreaturesEventBus.InvokeCreatureDectivated(this);
        }
    }
}
