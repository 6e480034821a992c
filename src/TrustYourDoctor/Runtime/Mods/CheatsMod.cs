using MiteZa.GameModules;
using TrustYourDoctor.Cheats;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Mods;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Mods
{
    /// <summary>
    /// Registers the "CheatsActive" identifier. Applying it adds the keyboard cheats to the game modules.
    /// </summary>
    public class CheatsMod : IModApplier
    {
        public Type ApplicableState => typeof(GameplayState);

        public string ModIdentifier => "CheatsActive";

        public void Apply(List<string> args)
        {
            GameModulesHandler.GameModules.AddModule(typeof(KeyboardCheatsModule)).Start();
        }

        [RuntimeInitializeOnLoadMethod]
        private static void Register()
        {
            ModsContainer.Register(new CheatsMod());
        }
    }
}
