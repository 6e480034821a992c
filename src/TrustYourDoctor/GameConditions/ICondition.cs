/*
 * A game condition gives true or false when Evaluate is called.
 */
namespace TrustYourDoctor.GameConditions {
    public interface ICondition {
        public bool Evaluate();
    }
}
