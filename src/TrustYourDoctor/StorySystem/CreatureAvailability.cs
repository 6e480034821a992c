/*
 * Byte-sized availability in which Regular aliases Available, the zero default.
 */
namespace TrustYourDoctor.StorySystem {
    public enum CreatureAvailability : byte {
        Available, Forced, Disabled,
        Regular = Available
    }
}
