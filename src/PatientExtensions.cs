/*
 * Maps an age in years to AgeCategory bands, so 36 gives MidAdulthood and ages under 18 give the
 * enum's default.
 */
using TrustYourDoctor.Core.PatientAcceptance;

public static class PatientExtensions
{
    public static AgeCategory ToAgeCategory(this in int age)
    {
        return age switch
        {
            >= 18 and <= 35 => AgeCategory.YoungAdult,
            >= 36 and <= 55 => AgeCategory.MidAdulthood,
            >= 56 and <= 69 => AgeCategory.Senior,
            >= 70 => AgeCategory.Old,
            _ => default
        };
    }
}
