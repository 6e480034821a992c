/*
 * Lists the light sources, with None first as the zero default value.
 */
namespace TrustYourDoctor.Core.Lighting {
    public enum LightingType {
        None, BasicLamp, WhiteCandle, BlueCandle, GreenCandle, EndlessLamp 
    }
}
