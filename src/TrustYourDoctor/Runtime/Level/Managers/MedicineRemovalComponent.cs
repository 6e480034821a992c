/*
 * Removes a used-up medicine item when night begins. On every day-state change it checks whether
 * the new state is a NightState and the linked MedicineComponent's count is zero or less. Only
 * then does it tell the item's point to destroy the item. Without a MedicineComponent reference
 * the component removes itself before subscribing. It unsubscribes on destroy when the event
 * module still exists.
 */
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.Managers
{
    public class MedicineRemovalComponent : MonoBehaviour
    {
        [SerializeField] MedicineComponent medicineComponent;
        [SerializeField] GameItem item;

        void Awake()
        {
            if (!medicineComponent)
            {
                Destroy(this);
                return;
            }
            GameModulesHandler.GameModules.GetModule<EventGameModule>().DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
        }

        void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var module))
                module.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChanged;
        }
        
        void OnDayStateChanged(DayState argDayState)
        {
            if (argDayState is NightState &&
                medicineComponent.Count <= 0)
            {
                item.itemPoint.DestroyItem();
            }
        }
    }
}
