/*
 * Abstract base for story actions that target a pet by its serialized name.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public abstract class PetEventAction : ProgrammableEventAction
    {
        [SerializeField] protected string petName;
    }
}
