/*
 * The KillerSpeed mod applies in the main menu state. It sets the static killer time scale from
 * its first argument.
 */
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Mods;
using System;
using System.Collections.Generic;

namespace TrustYourDoctor.Runtime.Mods
{
    public class KillerSpeedMod : IModApplier
    {
        public Type ApplicableState => typeof(MainMenuState);

        public string ModIdentifier => "KillerSpeed";

        public void Apply(List<string> args)
        {
            // float.Parse uses the current culture, so "1.5" can fail where the decimal separator
            // is a comma. A missing argument throws.
            KillerCreature.killerTimeScale = float.Parse(args[0]);
        }

        [UnityEngine.RuntimeInitializeOnLoadMethod]
        private static void Register()
        {
            ModsContainer.Register(new KillerSpeedMod());
        }
    }
}
