/*
 * Abstract creature base that requires subclasses to answer two yes-or-no capability checks.
 */
using TrustYourDoctor.CreaturesSystem;

namespace TrustYourDoctor.Core.Creatures
{
    public abstract class FishmanCreature : Creature
    {
        public abstract bool CanBeFishman();

        public abstract bool CanSpreadDisease();
    }
}
