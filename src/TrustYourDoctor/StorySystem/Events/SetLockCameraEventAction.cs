/*
 * Story action that sets the camera module's lock flag to the inspector value, so the same action
 * can either lock or unlock.
 */
using System;
using UnityEngine;
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class SetLockCameraEventAction : CameraEventAction
    {
        [SerializeField] private bool isLocked;

        public override void ProcessAction() => GameModulesHandler.GameModules.GetModule<CameraModule>().isLocked = isLocked;
    }
}
