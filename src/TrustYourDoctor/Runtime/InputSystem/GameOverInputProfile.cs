/*
 * An input profile whose KeepCached override returns false, unlike the day-conclusion profile.
 */
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.Runtime.InputSystem
{
    public class GameOverInputProfile : InputProfile
    {
        public override bool KeepCached => false;
    }
}
