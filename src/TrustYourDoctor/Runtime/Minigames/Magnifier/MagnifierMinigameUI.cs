/*
 * Widget that holds the magnifier controls and the parent transform for body part close-ups;
 * setting a context that is not a MagnifierMinigameManager throws.
 */
using System;
using MiteZa.Core.UI;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MagnifierMinigameUI : Widget
    {
        public MagnifierControls magnifierController;
        public Transform bodypartSpawnTransform;

        protected override void OnContextSet()
        {
            base.OnContextSet();
            if (ContextObject is not MagnifierMinigameManager contextObject)
                throw new NullReferenceException("Context object is null");
        }
    }
}
