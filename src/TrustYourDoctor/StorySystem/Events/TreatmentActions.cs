/*
 * Abstract base that groups treatment-related story actions. Its protected constructor does
 * nothing beyond letting subclasses be constructed.
 */
using MiteZa.Core;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.Runtime;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public abstract class TreatmentActions : ProgrammableEventAction
    {
        protected TreatmentActions()
        {
        }
    }
}
