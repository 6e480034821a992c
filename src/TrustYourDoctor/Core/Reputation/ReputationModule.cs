using TrustYourDoctor.Core.Bankruptcy;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Reputation
{
    /// <summary>
    /// Управляет <see cref="_reputation"/> игрока, изменяя его в зависимости от качества лечения игроком.
    /// </summary>
    public class ReputationModule: GameModule
    {
        private float _reputation;
        private float _reputationDayChange;

        /// <summary>
        /// Only changes at day conclusion; patient results collect in the day change first.
        /// </summary>
        public float Reputation => _reputation;
        public float ReputationDayChange => _reputationDayChange;
        
        public override void Start()
        {
            _reputation = SaveUtils.SaveData.GetModule<GlobalVariablesSaveModule>().GlobalVariables.reputation;
            
            EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.VisitorLeft += OnVisitorLeft;
            eventGameModule.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
        }

        public override void End()
        {
            EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.VisitorLeft -= OnVisitorLeft;
            eventGameModule.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChanged;
        }

        /// <summary>
        /// If visitor is a patient - calculate and apply reputation change depending on how well the patient was treated
        /// </summary>
        /// <param name="argVisitor">visitor that left the office</param>
        private void OnVisitorLeft(IVisitor argVisitor)
        {
            PatientModel patient = argVisitor as PatientModel;
            if (patient == null)
                return;

            // Only patients affect reputation; other visitors are ignored.
            _reputationDayChange += patient.TreatmentModel.GetTreatmentReputation();
        }

        /// <summary>
        /// On Finishing work day - applying changes, that can include bankrupt updates
        /// </summary>
        /// <param name="dayState"> new Gameplay DayState </param>
        private void OnDayStateChanged(DayState dayState)
        {
            if (dayState is IWorkingState)
                _reputationDayChange = 0; 

            if(dayState is not DayConclusionState)
                return;

            BankruptcyModule bankruptcy = GameModulesHandler.GameModules.GetModule<BankruptcyModule>();
            float bankruptcyDamage = 0;
            if (bankruptcy.bankruptcyType != BankruptcyModule.BankruptcyType.None)
            {
                // Damage grows with days since bankruptcy began; 2 damage per day over 3 days
                // takes 6 reputation.
                int workingDays = GameModulesHandler.GameModules.GetModule<TimeGameModule>().ElapsedGameTime.Item1 -
                                  bankruptcy.bankruptcyStartTime;
                bankruptcyDamage = bankruptcy.BankruptcyInfo.reputationDamage * workingDays;
            }

            _reputation += _reputationDayChange - bankruptcyDamage;
            // Kept in [0;100] after applying the day's change and damage.
            _reputation = Mathf.Clamp(_reputation, min: 0f, max: 100f);
        }
    }
}
