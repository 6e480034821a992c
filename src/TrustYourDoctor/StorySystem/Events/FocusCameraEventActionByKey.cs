/*
 * Story action that focuses the camera module on a point found by a serialized string key instead
 * of a focus point type.
 */
using System;
using UnityEngine;
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class FocusCameraEventActionByKey : CameraEventAction
    {
        [SerializeField] private string key;

        public override void ProcessAction() => GameModulesHandler.GameModules.GetModule<CameraModule>().FocusCamera(key);
    }
}
