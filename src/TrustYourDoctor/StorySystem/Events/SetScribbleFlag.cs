/*
 * Story action that adds its serialized names as scribbles in the global game variables module. It
 * declares its own flags array instead of deriving from the flag action base.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class SetScribbleFlag : ProgrammableEventAction
    {
        [SerializeField] protected string[] flags;

        public override void ProcessAction() =>
            GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().AddScribbles(flags);
    }
}
