/*
 * Flag values are powers of two, so age categories combine with bitwise OR.
 */
using System;

namespace TrustYourDoctor.Core.PatientAcceptance {
    [Flags]
    public enum AgeCategory {
        YoungAdult = 1,
        MidAdulthood = 2,
        Senior = 4,
        Old = 8,
    }
}
