/*
 * Binds a legacy Input Manager key, with an optional alternative, to an action that runs on the
 * frame either key goes down, but only while enabled. TryExecute has to be polled every frame,
 * because GetKeyDown is true only during the frame of the press.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Runtime.InputSystem
{
    public class InputActionMapping
    {
        public readonly KeyCode keyCode;
        public readonly KeyCode? alternativeKey;
        public bool enabled;
        public Action action;

        /// <summary>
        /// New mappings start disabled unless told otherwise.
        /// </summary>
        public InputActionMapping(KeyCode keyCode, Action action, bool enabled = false, KeyCode? alternativeKey = null)
        {
            this.keyCode = keyCode;
            this.action = action;
            this.enabled = enabled;
            this.alternativeKey = alternativeKey;
        }

        public void TryExecute()
        {
            if (!enabled)
                return;

            if (Input.GetKeyDown(keyCode) || (alternativeKey.HasValue && Input.GetKeyDown(alternativeKey.Value)))
            {
                action();
            }
        }
    }
}
