/*
 * Serializable story action that, when processed, removes its configured flags from the global
 * game variables module; the counterpart of AddFlagAction.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.GameActions;

namespace TrustYourDoctor.StorySystem
{
    [System.Serializable]
    public class RemoveFlagAction : IAction
    {
        public string[] flags;

        public void Process()
        {
            GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().RemoveFlags(flags);
        }
    }
}
