/*
 * Input profile based on the game-state profile that reports it must not be kept cached.
 */
using TrustYourDoctor.Runtime.InputSystem;

public class DevInputProfile : GameStateInputProfile
{
    public override bool KeepCached => false;
}
