/*
 * Serializable pairs that tie a character either to symptoms to treat or to a polymorphic list of
 * medicines. PriestGameModule turns them into paper entries.
 */
using MiteZa.Core.Localization;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;


namespace Testing.GlobalTests.Priest
{
    [System.Serializable]
    public class CharacterTreatmentPair
    {
        public CharacterInfoObject CharacterInfoObject;
        public Symptom[] symptoms;
    }

    [System.Serializable]
    public class CharacterMedicinesTask
    {
        public CharacterInfoObject character;
        public PolymorphList<Medicine> medicines;
    }
}
