/*
 * ScrollRect with an inspector-set AutoScrollSpeed read by AutoScrollOnSelect; zero or less turns
 * auto-scrolling off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Core.UI
{
    public class NavigatableScrollRect : ScrollRect
    {
        [SerializeField] private float autoScrollSpeed;
        public float AutoScrollSpeed => autoScrollSpeed;
    }
}
