namespace TrustYourDoctor.Core.Usables {
    /// <summary>
    /// Common base of every usability strategy; UsablesModule picks the concrete check by type.
    /// </summary>
    public interface IUsableStrategy {
    }
}
