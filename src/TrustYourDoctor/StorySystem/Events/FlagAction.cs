/*
 * Abstract base for story actions that work on a serialized array of flag names.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public abstract class FlagAction : ProgrammableEventAction
    {
        [SerializeField] protected string[] flags;
    }
}
