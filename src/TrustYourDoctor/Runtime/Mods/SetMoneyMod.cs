/*
 * The SetMoney mod applies in gameplay. It sets the coin count in the global variables module to
 * its first argument.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Mods;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Mods
{
    public class SetMoneyMod : IModApplier
    {
        public string ModIdentifier => "SetMoney";

        public Type ApplicableState => typeof(GameplayState);

        public void Apply(List<string> args)
        {
            // int.Parse throws on non-integer text such as "10.5", and a missing argument throws.
            int money = int.Parse(args[0]);
            GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().SetCoins(money);
        }

        [RuntimeInitializeOnLoadMethod]
        private static void Register()
        {
            ModsContainer.Register(new SetMoneyMod());
        }
    }
}
