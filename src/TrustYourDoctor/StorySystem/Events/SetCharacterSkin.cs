/*
 * Sets the skin of the current visitor's character view. It prefers the inside process and falls
 * back to the outside one.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class SetCharacterSkin : ProgrammableEventSequence
    {
        [SerializeField] private string skin;

        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            // The outside lookup runs only when no inside process exists. Both calls share the
            // process variable.
            if (!visitorModule.TryGetInsideProcess(out VisitorProcess process) &&
                !visitorModule.TryGetOutsideProcess(out process))
            {
                // Throwing null raises a NullReferenceException when no visitor process exists at
                // all.
                throw null;
            }

            process.CharacterView.SetSkin(skin);

            yield break;
        }
    }
}
