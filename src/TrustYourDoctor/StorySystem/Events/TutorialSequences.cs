/*
 * Groups tutorial steps under one abstract type. LookAtFocusPoint waits for the player to turn the
 * camera to a given focus point.
 */
using System;
using System.Collections;
using UnityEngine;
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem.Events
{
    public abstract class TutorialSequences : ProgrammableEventSequence
    {
    }

    [Serializable]
    public class LookAtFocusPoint : TutorialSequences
    {
        [SerializeField] private FixedCamera.FocusPointsType focusPointsType;

        public override IEnumerator E_Seq()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();

            // Only watches the camera and never moves it, so the step ends once the current focus
            // point's type matches.
            yield return new WaitUntil(()=> cameraModule.CurrentFocusPoint.cameraFocusType == focusPointsType);
        }
    }
}
