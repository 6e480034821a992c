using System;
using UnityEngine;

namespace TrustYourDoctor.Core.InputSystem
{
    /// <summary>
    /// Holds where the scene-independent fallback selectable comes from; the input module sets the
    /// provider when it starts.
    /// </summary>
    public static class SelectionManager
    {
        public static Func<GameObject> NullSelectableProvider { get; set; }
    }
}
