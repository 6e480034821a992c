/*
 * Forces a RectTransform's layout to be rebuilt immediately, a given number of times in a row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.Extensions
{
    public static class LayoutExtensions
    {
        public static void LayoutRebuildNTimes(this RectTransform rectTransform, int count)
        {
            // A count of zero or less does nothing.
            for (int i = 0; i < count; i++)
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            }
        }
    }
}
