/*
 * Provides the first selectable Behaviour and hooks for moving to the front or the back.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.UI {
    public interface INavigationIntiator {
        public Behaviour FirstSelectableObject { get; }
        public void OnMoveToFront();
        public void OnMoveToBack();
    }
}
