/*
 * Character model for a visitor who needs treatment; it adds a settable treatment model that the
 * treatment sequences read.
 */
using System;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    [Serializable]
    public class PatientModel : CharacterModel, IPatient
    {
        public TreatmentModel TreatmentModel { get; set; }
        public PatientModel(CharacterInfoObject argCharacterInfo) : base(argCharacterInfo) { }
    }
}
