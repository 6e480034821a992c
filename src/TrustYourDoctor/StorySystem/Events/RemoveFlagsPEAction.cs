/*
 * Story action that removes its serialized flag names from the global game variables module when
 * it runs.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class RemoveFlagsPEAction : FlagAction
    {
        public override void ProcessAction() => GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>()
            .RemoveFlags(flags);
    }
}
