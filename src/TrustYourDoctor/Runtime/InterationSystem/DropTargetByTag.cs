/*
 * A drop target that matches a tag with a case-insensitive substring search in its comma-separated
 * tag string.
 */
using System;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.InterationSystem
{
    public class DropTargetByTag : DropTarget
    {
        [SerializeField] private string commaSeparetedTags;

        public bool HasTag(string tag) => commaSeparetedTags.Contains(tag, StringComparison.OrdinalIgnoreCase);
    }
}
