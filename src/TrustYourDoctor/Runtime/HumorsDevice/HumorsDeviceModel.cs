/*
 * Tracks which humor candidates remain possible for the patient being treated, and narrows the
 * list each time a treatment slot changes. OnPatientArrived subscribes to the patient's leave,
 * death and slot-change events and rebuilds the full candidate list. Each slot change runs every
 * registered calculation that applies to the slot, then publishes the resulting list through
 * OnPossibilityCalculated. On leave or death the handlers are removed and an empty list is
 * published. Dispose runs the leave handling whenever a patient has been assigned.
 */
using System;
using System.Collections.Generic;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Object = UnityEngine.Object;

namespace TrustYourDoctor.Runtime.HumorsDevice
{
    public class HumorsDeviceModel : IDisposable
    {
        public event Action<List<PossibleHumor>> OnPossibilityCalculated;
        
        /// <summary>
        /// Only the main-medicine calculation is registered, so slot changes narrow the list
        /// through that rule alone.
        /// </summary>
        private readonly List<IPossibilityCalculation> PossibilityCalculations = new()
        {
            new MainMedicinePossibilityCalculation(),
        };

        /// <summary>
        /// Shared with the calculations by reference, which remove entries from it in place; it is
        /// rebuilt from scratch on each arrival.
        /// </summary>
        private List<PossibleHumor> _possibleHumors = new();
        private PatientModel _currentPatient;

        public void Dispose()
        {
            if (_currentPatient != null)
            {
                OnPatientLeft();
            }
        }

        private void InitializePossibleHumors()
        {
            _possibleHumors.Clear();
            var treatmentParameter = GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters;
            foreach (var illnessCategory in treatmentParameter.medicineCategories)
            {
                // Produces one candidate per category for every value from 1 to maxSymptomValue
                // inclusive; for example, 3 categories with a maximum of 5 give 15 candidates.
                for (int i = 1; i <= treatmentParameter.maxSymptomValue; i++)
                {
                    _possibleHumors.Add(new (illnessCategory, i));
                }
            }
        }

        public void OnPatientArrived(PatientModel argPatientModel)
        {
            _currentPatient = argPatientModel;
            argPatientModel.OnLeave += OnPatientLeft;
            argPatientModel.OnDeath += OnPatientDeath;
            argPatientModel.TreatmentModel.treatmentStoryModel.OnSlotChanged += OnSlotChanged;
            // Runs after the subscriptions, so every new patient starts from the complete
            // candidate list.
            InitializePossibleHumors();
        }

        private void OnSlotChanged(int argSlot, TreatmentSlot argTreatment)
        {
            // Slots scoring -3 or below are ignored entirely: the list stays unchanged and nothing
            // is published.
            if (argTreatment.score <= -3)
                return;
            
            foreach (var possibilityCalculation in PossibilityCalculations)
            {
                if (possibilityCalculation.MustCalculate(argTreatment))
                {
                    possibilityCalculation.CalculatePossibleHumors(argTreatment, ref _possibleHumors);
                }
            }

            // Listeners receive the same list instance the calculations just modified, not a copy.
            OnPossibilityCalculated?.Invoke(_possibleHumors);
        }

        private void OnPatientLeft()
        {
            UnsubscribeEvents();
            
            // A fresh empty list is published, so listeners see no candidates once the patient is
            // gone.
            OnPossibilityCalculated?.Invoke(new ());
        }

        private void OnPatientDeath()
        {
            UnsubscribeEvents();
            
            OnPossibilityCalculated?.Invoke(new ());
        }

        private void UnsubscribeEvents()
        {
            _currentPatient.OnLeave -= OnPatientLeft;
            _currentPatient.OnDeath -= OnPatientDeath;
            _currentPatient.TreatmentModel.treatmentStoryModel.OnSlotChanged -= OnSlotChanged;
        }
    }
}
