/*
 * Static registry of mod appliers plus the routine that runs them. ApplyMods loads the mods file
 * and splits each entry into a name and arguments. It then calls Apply on every registered applier
 * whose identifier matches the name, ignoring case, and whose applicable state is the game's
 * current state. An applier must be registered before ApplyMods to be considered; ClearMods
 * empties the registry.
 */
using System;
using System.Collections.Generic;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameStates;

namespace TrustYourDoctor.Core.Mods
{
    public static class ModsContainer
    {
        private static List<IModApplier> mods = new List<IModApplier>();
        public static void Register(IModApplier modApplier)
        {
            mods.Add(modApplier);
        }
        public static void ApplyMods()
        {
            ModData data = ModLoader.Load();
            if (data == null)
            {
                return;
            }
            Type currentState = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState.GetType();
            foreach (var mod in data.mods)
            {
                try
                {
                    // Arguments are split on underscores, but a single-quoted argument may contain
                    // them; for example, "mod_'a_b'_c" yields the name mod with arguments a_b and
                    // c.
                    string[] modSplitted = mod.Split("_");
                    string modName = modSplitted[0];
                    List<string> _args;
                    if (modSplitted.Length == 1)
                    {
                        // An entry with no underscore passes null, not an empty list, to Apply.
                        _args = null;
                    }
                    else
                    {
                        _args = new List<string>(modSplitted.Length - 1);
                        for (int i = 1; i < modSplitted.Length; i++)
                        {
                            var arg = modSplitted[i];
                            if (arg.StartsWith('\''))
                            {
                                for (int j = i + 1; j < modSplitted.Length && !(arg.Length > 1 && arg.EndsWith('\'')); j++)
                                {
                                    i++;
                                    var temparg = modSplitted[j];
                                    arg = $"{arg}_{temparg}";
                                    if (temparg.EndsWith('\''))
                                    {
                                        break;
                                    }
                                }
                                arg = arg.Substring(1, arg.Length - 2);
                            }
                            _args.Add(arg);
                        }
                    }
                    foreach (var candidateMod in mods)
                    {
                        if (candidateMod.ModIdentifier.Equals(modName, StringComparison.OrdinalIgnoreCase) && candidateMod.ApplicableState == currentState)
                        {
                            candidateMod.Apply(_args);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        public static void ClearMods()
        {
            mods.Clear();
        }
    }
}
