/*
 * Story action that tells the camera module to focus on one of the fixed camera's focus point
 * types, chosen in the inspector.
 */
using System;
using UnityEngine;
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class FocusCameraEventAction : CameraEventAction
    {
        [SerializeField] private FixedCamera.FocusPointsType focusPointType;

        public override void ProcessAction() =>
            GameModulesHandler.GameModules.GetModule<CameraModule>().FocusCamera(focusPointType);
    }
}
