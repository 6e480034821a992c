/*
 * The DebuggerActive mod applies in the main menu state. It shows or hides the in-game debug
 * console root object of the MainMenu scene from a boolean argument, and registers itself when the
 * game loads.
 */
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Mods;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TrustYourDoctor.Runtime.Mods
{
    public class DebuggerMod : IModApplier
    {
        public string ModIdentifier => "DebuggerActive";

        public Type ApplicableState => typeof(MainMenuState);

        public void Apply(List<string> args)
        {
            Scene mainMenu = SceneManager.GetSceneByName("MainMenu");
            // args[0] must read "true" or "false", in any letter case. bool.Parse throws on other
            // text, and an empty list throws.
            bool enabled = bool.Parse(args[0]);
            // First throws if no root object has that name.
            mainMenu.GetRootGameObjects().First(go => go.name == "IngameDebugConsole").SetActive(enabled);
        }

        [RuntimeInitializeOnLoadMethod]
        private static void Register()
        {
            ModsContainer.Register(new DebuggerMod());
        }
    }
}
