/*
 * Story action that writes its serialized text to the Unity console.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class DebugEventAction : ProgrammableEventAction
    {
        [SerializeField] private string debugText;

        /// <summary>
        /// Joining with an empty string turns a null text into an empty line.
        /// </summary>
        public override void ProcessAction() => Debug.Log(debugText + "");
    }
}
