/*
 * Tutorial actions for the medicine card singleton: one fills the card from the patient inside the
 * room, and the other hides the card.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.MedicineCard;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class InitializeMedicineCard : TutorialEventActions
    {
        public override void ProcessAction()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            
            visitorModule.TryGetInsideProcess(out VisitorProcess visitorProcess);
            
            TreatmentUtils.IsPatient(visitorProcess, out PatientModel patient);
            Singleton<MedicineCardView>.Instance.Initialize(patient);
        }
    }
    
    public class HideMedicineCard : TutorialEventActions
    {
        /// <summary>
        /// Hides the card through the same MedicineCardView singleton that InitializeMedicineCard
        /// fills.
        /// </summary>
        public override void ProcessAction()
        {
            Singleton<MedicineCardView>.Instance.Hide();
        }
    }
}
