/*
 * Flags enum where None is 0, Male 1 and Female 2, so both genders together give 3.
 */
using System;

namespace TrustYourDoctor.Core.PatientAcceptance {
    [Flags]
    public enum Gender {
        None,
        Male,
        Female
    }
}
