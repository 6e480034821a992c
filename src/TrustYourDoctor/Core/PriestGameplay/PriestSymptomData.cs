/*
 * Priest instruction listing symptoms for one character. Symptoms are saved by name key and
 * resolved back through the static symptom database. Each instance subscribes to the visitor-left
 * event when it is built. When that character leaves with a treatment score of at least 3, it
 * completes itself through the priest module and unsubscribes in Dispose.
 */
using System;
using System.Linq;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.StaticData;
using Testing.GlobalTests.Priest;

using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.ListGiver;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.PriestGameplay
{
    public class PriestSymptomData : PriestTreatmentData
    {
        public Symptom[] symptoms;

        [Serializable]
        private class _SaveData : SaveData
        {
            public string[] symptoms;

            public override ListElementData Deserialize()
            {
                return new PriestSymptomData()
                {
                    character = SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters.GetCharacterByID(characterId),
                    isComplete = isComplete,
                    symptoms = symptoms.Select(s => Runtime.StaticData.StaticData.symptomsDatabase.First(x => x.SymptomName.key == s)).ToArray()
                };
            }
        }

        public override ListElementSaveData Serialize()
        {
            return new _SaveData()
            {
                isComplete = isComplete,
                characterId = character.Id,
                symptoms = symptoms.Select(s => s.SymptomName.key).ToArray()
            };
        }
        
        public override string GetText()
        {
            string symptomsString = String.Empty;
            for (int i = 0; i < symptoms.Length; i++)
            {
                // The first symptom is prefixed by a space and later ones by ", ".
                symptomsString += (i == 0 ? "" : ",") + " " + symptoms[i].SymptomName.GetTranslation();
            }

            return character.characterName.GetTranslation() + " - " + symptomsString;
        }

        public PriestSymptomData()
        {
            // Every instance subscribes, including those rebuilt by Deserialize, so Dispose must
            // run to detach it.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.VisitorLeft += HandleVisitorLeft;
        }

        public override void Dispose()
        {
            base.Dispose();
            // TryGetModule lets Dispose run even after the event module is gone.
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule module))
            {
                module.VisitorEventBus.VisitorLeft -= HandleVisitorLeft;
            }
        }

        private void HandleVisitorLeft(IVisitor visitor)
        {
            if (visitor is not PatientModel patientModel) return;

            var treatmentScore = patientModel.TreatmentModel.TreatmentScore;
            // A score of 3 or more completes the instruction; a score of 2 leaves it open.
            if (patientModel.CharacterInfo == character && treatmentScore >= 3)
            {
                GameModulesHandler.GameModules.GetModule<PriestGameModule>().Complete(this);
                Dispose();
            }
        }
    }
}
