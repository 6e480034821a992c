/*
 * A game action runs through a single Process call.
 */
namespace TrustYourDoctor.GameActions {
    public interface IAction {
        public void Process();
    }
}
