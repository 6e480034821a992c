/*
 * Per-button state read by MagnifierControls; being NonSerialized, each button starts hidden and
 * enabled.
 */
using System;
using Evdevel.UI.Animator;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MagnifierScrollButton : MonoBehaviour
    {
        public UIAnimator animator;
        [NonSerialized] public bool buttonShown;
        [NonSerialized] public bool buttonEnabled = true;
    }
}
