/*
 * Base component for UI widgets. It holds the key the viewport assigns, an optional animator for
 * Show and Hide clips, and a context object whose setter calls OnContextSet so subclasses can
 * refresh; enable and disable forward to OnActivate and OnDeactivate.
 */
using Evdevel.UI.Animator;
using UnityEngine;

namespace MiteZa.Core.UI
{
    public class Widget : MonoBehaviour
    {
        public UIAnimator uiAnimator;

        private object _contextObject;
        public object ContextObject
        {
            set
            {
                _contextObject = value;
                OnContextSet();
            }
            get => _contextObject;
        }

        public string key;

        protected virtual void OnContextSet()
        {
        }

        private void OnEnable()
        {
            OnActivate();
        }

        private void OnDisable()
        {
            OnDeactivate();
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }
    }
}
