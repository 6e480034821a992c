/*
 * Stocks a dose medicine as an array of throwable objects, one per unit, with the first Count of
 * them kept visible. Use plays the animation of the last visible object and lowers Count only in
 * the callback passed to PlayAnimation. Each object's UseMedicineAction applies a ParityMedicine
 * of this dose to whoever is the current patient.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Gadgets;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public sealed class ParityMedicineComponent : MedicineComponent
    {
        [Header("Medicine Info")] 
        public IllnessDose medicineDose;
        
        public ThrowMedicineAnimation[] medicineObjects;

        public override string GetLocalizationKey()
        {
            return $"Medicine/{medicineDose}";
        }

        private void Start()
        {
            foreach (var medicine in medicineObjects)
            {
                // The lambda looks up the visitor each time it runs, not once at Start, so it
                // always targets the patient present at that moment.
                medicine.UseMedicineAction = () =>
                {
                    if (!GameModulesHandler.GameModules.GetModule<VisitorModule>()
                            .TryGetInsideProcess<VisitorProcess>(out var visitorModule))
                    {
                        return;
                    }

                    if (visitorModule.Visitor is not IPatient patient)
                    {
                        return;
                    }
                    
                    patient.TreatmentModel.UseMedicine(new ParityMedicine(medicineDose), false);
                };
            }
        }

        /// <summary>
        /// Unlike CanUse, this calls GetModule rather than TryGetModule, so the VisitorModule is
        /// assumed to be present.
        /// </summary>
        public override void Use()
        {
            if (!GameModulesHandler.GameModules.GetModule<VisitorModule>()
                    .TryGetInsideProcess<VisitorProcess>(out var visitorModule))
            {
                return;
            }

            if (visitorModule.Visitor is not IPatient)
            {
                return;
            }

            // Objects 0 to Count-1 are the visible ones, so with Count 3 this picks
            // medicineObjects[2], which is hidden again once Count drops to 2. Count must be
            // between 1 and the array length.
            var component = medicineObjects[Count - 1];
            
            GameModulesHandler.GameModules.GetModule<EventGameModule>()
                .InteractableEventBus.InvokeOnStartSplashMedUse(this);

            component.PlayAnimation(null, 
                () =>
                {
                    Count--;
                    OnCountChanged();
                });
        }

        /// <summary>
        /// Shows exactly the first Count objects: with Count 2 and four objects, indices 0 and 1
        /// are active and 2 and 3 are hidden.
        /// </summary>
        protected override void OnCountChanged()
        {
            for (var i = 0; i < medicineObjects.Length; i++)
            {
                medicineObjects[i].gameObject.SetActive(i < Count);
            }
        }
    }
}
