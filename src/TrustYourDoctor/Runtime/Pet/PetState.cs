/*
 * Pet status, with Outside as the zero default.
 */
namespace TrustYourDoctor.Runtime.Pet {
    public enum PetState {
        Outside,
        Inside,
        Dead
    }
}
