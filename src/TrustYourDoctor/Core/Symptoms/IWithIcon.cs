/*
 * Anything that exposes a Unity Sprite as its icon.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms {
    public interface IWithIcon {
        public Sprite Icon { get; }
    }
}
