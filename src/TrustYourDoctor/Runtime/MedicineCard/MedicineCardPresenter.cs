/*
 * Stores the MedicineCardView and CharacterModel passed to the constructor. The view stays
 * private, while the model is a public readonly field; none of the other members read either one.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.MedicineCard
{
    public class MedicineCardPresenter : IDisposable
    {
        private readonly MedicineCardView view;
        
        public readonly CharacterModel characterModel;
        public MedicineCardPresenter(MedicineCardView argView,CharacterModel argCharacterModel)
        {
            view = argView;
            characterModel = argCharacterModel;
        }

        public void Init()
        {
            
        }

        private void TreatmentScoreChanged(float score)
        {
            
        }

        public void Dispose()
        {
        }
    }
}
