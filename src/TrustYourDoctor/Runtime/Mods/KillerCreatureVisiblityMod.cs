/*
 * The TentaclesVisible mod applies in gameplay. It sets a static KillerIndicator flag from its
 * first argument, so the value stays for the rest of the program's run.
 */
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Mods;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Mods
{
    public class KillerCreatureVisiblityMod : IModApplier
    {
        public Type ApplicableState => typeof(GameplayState);

        public string ModIdentifier => "TentaclesVisible";

        public void Apply(List<string> args)
        {
            // bool.Parse throws on text other than true or false, and a missing argument throws.
            KillerIndicator.TentaclesAlwaysVisible = bool.Parse(args[0]);
        }

        [RuntimeInitializeOnLoadMethod]
        private static void Register()
        {
            ModsContainer.Register(new KillerCreatureVisiblityMod());
        }
    }
}
