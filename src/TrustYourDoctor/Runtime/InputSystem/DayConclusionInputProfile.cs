/*
 * An input profile whose KeepCached override returns true.
 */
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.Runtime.InputSystem
{
    public class DayConclusionInputProfile : InputProfile
    {
        public override bool KeepCached => true;
    }
}
