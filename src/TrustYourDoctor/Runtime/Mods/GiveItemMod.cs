/*
 * The GiveItems mod applies in gameplay. It passes each argument as an item identifier to the
 * inventories singleton's AddDoctorItemSimple, so a repeated identifier is passed once per
 * occurrence.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Mods;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Mods
{
    public class GiveItemMod : IModApplier
    {
        public string ModIdentifier => "GiveItems";

        public Type ApplicableState => typeof(GameplayState);

        public void Apply(List<string> args)
        {
            // A null or empty argument list gives nothing.
            if(args.IsNullOrEmpty())
            {
                return;
            }
            foreach (var item in args)
            {
                var gameItems = Singleton<GameInventories>.Instance;
                gameItems.AddDoctorItemSimple(item);
            }
        }

        [RuntimeInitializeOnLoadMethod]
        private static void Register()
        {
            ModsContainer.Register(new GiveItemMod());
        }
    }
}
