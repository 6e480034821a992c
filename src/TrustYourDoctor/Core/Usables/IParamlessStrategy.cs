/*
 * Usability checks, one without an argument and one typed on TArg, both extending IUsableStrategy.
 */
namespace TrustYourDoctor.Core.Usables {
    public interface IParamlessStrategy : IUsableStrategy {
        bool IsUsable();
    }

    public interface IUsableStrategy<TArg> : IUsableStrategy {
        bool IsUsable(TArg arg);
    }
}
