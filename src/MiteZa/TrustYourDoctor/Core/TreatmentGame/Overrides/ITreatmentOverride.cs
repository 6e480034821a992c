/*
 * A contract for patient-specific rules that replace parts of treatment scoring. Nullable returns
 * and the bool from GetTreatmentIncome let an implementation give no value. The flags say whether
 * restrictions and allergies still apply.
 */
namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides
{
    public interface ITreatmentOverride
    {
        float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine);

        float? GetReputation(TreatmentModel treatmentModel);

        bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome);

        bool ApplyRestrictions { get; }

        bool ApplyAllergies { get; }
    }
}
