/*
 * Tracks the single syringe currently in use for liquid medicines. StartUseSyringe asks the
 * medicine for its syringe, tries to end the previous one if it differs, and starts use.
 * TryEndUseSyringe keeps the syringe active while a mixable medicine is in focus with a mixed
 * syringe, or while it is injecting. CanInject and InjectActiveSyringe both require a visitor
 * inside who is a patient. An injection plays a sound and raises the button event, then hands the
 * medicine to the treatment module's override if one is set, and otherwise injects.
 */
using MiteZa.GameModules;
using Evdevel.Extensions;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class SyringeModule : GameModule
    {
        private Syringe _activeSyringe;
        public Syringe ActiveSyringe => _activeSyringe;

        public void StartUseSyringe(LiquidMedicineComponent liquidMedicineComponent)
        {
            Syringe availableSyringe;
            liquidMedicineComponent.TryGetSyringeForUse(out availableSyringe);

            if (availableSyringe != _activeSyringe)
            {
                if (_activeSyringe)
                {
                    // TryEndUseSyringe can return without ending the syringe, for example during
                    // an injection; the field is reassigned on the next line either way.
                    TryEndUseSyringe();
                }
                _activeSyringe = availableSyringe;
            }

            _activeSyringe.StartUse(liquidMedicineComponent);
        }
        
        public void TryEndUseSyringe()
        {
            CameraFocusPoint currentFocusPoint = GameModulesHandler.GameModules.GetModule<CameraModule>().CurrentFocusPoint;

            if (!_activeSyringe)
            {
                return;
            }
        
            MedicineFocusPoint focusPoint = currentFocusPoint as MedicineFocusPoint;
            if (focusPoint != null)
            {
                LiquidMedicineComponent medicine = focusPoint.medicineComponent as LiquidMedicineComponent;
                // A mixed syringe stays active while the camera focuses a mixable liquid medicine.
                if (medicine is { isMixable: true } && _activeSyringe.SyringeMedicine is MixedSyringeMedicine)
                {
                    return;
                }
            }
        
            if (_activeSyringe.isInjecting == true)
            {
                return;
            }

            _activeSyringe.EndUse(null);
            _activeSyringe = null;
        }

        public bool CanInject()
        {
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess process);
            if (process == null)
            {
                return false;
            }

            return _activeSyringe && _activeSyringe.CanInject() && TreatmentUtils.IsPatient(process, out _);
        }

        public void InjectActiveSyringe()
        {
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess process);

            if (!_activeSyringe || !_activeSyringe.CanInject() || !_activeSyringe.CurrentMedicine || !TreatmentUtils.IsPatient(process, out PatientModel patient))
            {
                return;
            }
        
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.useButtonSound, _activeSyringe.CurrentMedicine.transform.position);
        
            // The override is read before the event fires, so a handler that changes it only
            // affects later clicks.
            var action = GameModulesHandler.GameModules.GetModule<TreatmentModule>().OnMedicineUseOverride;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().SyringeEventBus.InvokeUseMedicineButtonClicked();
            if (action != null)
            {
                action(_activeSyringe.CurrentMedicine);
                return;
            }
        
            _activeSyringe.Inject(patient);
        }
    }
}
