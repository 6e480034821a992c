/*
 * Serializable story action that, when processed, adds its configured flags to the global game
 * variables module.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.GameActions;

namespace TrustYourDoctor.StorySystem
{
	[System.Serializable]
	public class AddFlagAction : IAction
    {
        public string[] flags;

		public void Process()
        {
            GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().AddFlags(flags);
        }
    }
}
