/*
 * Serializable factories, so a chosen rule can be stored as data and turned into an override on
 * demand. Each call returns a new instance, so overrides never share state between uses.
 */
using System;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides
{
    public interface ITreatmentOverrideProvider
    {
        ITreatmentOverride GenerateTreatmentOverride();
    }
    [Serializable]
    public class NoEffectTreatmentProvider : ITreatmentOverrideProvider
    {
        public ITreatmentOverride GenerateTreatmentOverride()
        {
            return new IneffectiveTreatmentOverride();
        }
    }

    [Serializable]
    public class MarianneEverythingAllergyProvider : ITreatmentOverrideProvider
    {
        public ITreatmentOverride GenerateTreatmentOverride()
        {
            return new MarianneAllergyOverride();
        }
    }

    [Serializable]
    public class ThomasPanaceaProvider : ITreatmentOverrideProvider
    {
        public ITreatmentOverride GenerateTreatmentOverride()
        {
            return new ThomasPanaceaOverride();
        }
    }

    [Serializable]
    public class UndyingPatientProvider : ITreatmentOverrideProvider
    {
        public ITreatmentOverride GenerateTreatmentOverride()
        {
            return new UndyingTreatmentOverride();
        }
    }
}
