/*
 * Tutorial action that sets whether the inside visitor's matching body parts can be magnified. It
 * walks every symptom container on the visitor's view and sets canMagnifyBodypart on each
 * controlled part whose name matches bodyPart.
 */
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class EnableMagnifiedBodyPart : TutorialEventActions
    {
        [SerializeField] private string bodyPart;
        [SerializeField] private bool magnifiable;

        public override void ProcessAction()
        {
            if (!GameModulesHandler.GameModules.GetModule<VisitorModule>()
                    .TryGetInsideProcess(out VisitorProcess visitorProcess))
            {
                return;
            }

            // Names are compared case-insensitively, so "Head" matches "head". Several containers
            // can hold matches, and each match gets the flag.
            foreach (var symptomBodyPart in visitorProcess.CharacterView.symptomContainers.SelectMany(
                         container => container.ControlledBodyParts.Where(bp =>
                             bp.BodyPart.Equals(bodyPart, System.StringComparison.OrdinalIgnoreCase))))
            {
                symptomBodyPart.canMagnifyBodypart = magnifiable;
            }
        }
    }
}
