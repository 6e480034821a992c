namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides
{
    /// <summary>
    /// Creates a treatment override.
    /// </summary>
    public interface ITreatmentOverrideProvider
    {
        ITreatmentOverride GenerateTreatmentOverride();
    }
}
