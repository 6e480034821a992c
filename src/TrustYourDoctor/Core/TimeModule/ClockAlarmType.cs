/*
 * Off and ClockAlarmAnomaly both alias NONE, and GearNightmareAlarmAnomaly aliases AnomalyPig.
 */
namespace TrustYourDoctor.Core.TimeModule {
    public enum ClockAlarmType {
        NONE,
        Bird,
        Pig,
        AnomalyPig,
        Off = NONE,
        ClockAlarmAnomaly = NONE,
        GearNightmareAlarmAnomaly = AnomalyPig
    }
}
