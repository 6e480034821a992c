/*
 * Resolution helpers over Screen.resolutions. Resolutions are grouped by pixel count, largest
 * first, and each group is represented by its highest-refresh entry; that grouping yields the
 * option list and the fallback choice.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MiteZa.Core.Utils
{
    public static class ResolutionUtils
    {
        public static int Pixels(this Resolution resolution)
        {
            // Area in pixels: 1920x1080 gives 2073600. Sizes with different aspect ratios can
            // share a count and then fall in one group.
            return resolution.height * resolution.width;
        }
        
        public static Resolution GetHighestResolution()
        {
            if (Screen.resolutions.Length == 0)
            {
                throw new ArgumentOutOfRangeException("No resolution for monitor");
            }
            // Sorting by refresh rate before grouping matters: GroupBy keeps source order inside
            // each group, so the first item of a group has the highest rate.
            var groupedByPixels = Screen.resolutions.OrderByDescending(r => r.refreshRateRatio.value).GroupBy(r => Pixels(r)).OrderByDescending(r => r.Key);
            var highestGroup = groupedByPixels.First();
            return highestGroup.First();
        }

        public static Resolution ValidateResolution(Vector2Int pixels)
        {
            var resolutions = Screen.resolutions;
            if (resolutions.Length == 0)
            {
                throw new ArgumentOutOfRangeException("No resolution for monitor");
            }

            foreach (Resolution resolution in resolutions.OrderByDescending(r => r.refreshRateRatio.value))
            {
                if (resolution.height == pixels.y && resolution.width == pixels.x)
                {
                    return resolution;
                }
            }
            
            // An exact size match returns that size's highest-refresh entry; otherwise the largest
            // resolution is returned.
            return GetHighestResolution();
        }

        public static Resolution GetResolutionOptions(Resolution resolution, out Resolution[] options, out int index)
        {
            var groupedByPixels = Screen.resolutions.OrderByDescending(r => r.refreshRateRatio.value).GroupBy(r => Pixels(r)).OrderByDescending(r => r.Key);
            options = groupedByPixels.Select(r => r.First()).ToArray();

            for (var i = 0; i < options.Length; i++)
            {
                var option = options[i];
                if (option.height == resolution.height && option.width == resolution.width)
                {
                    index = i;
                    return option;
                }
            }

            // With no option of the requested size, index 0 and the largest option come back; an
            // empty resolution list makes options[0] throw.
            index = 0;
            return options[0];
        }

        public static string[] GetResolutionTitles(this Resolution[] resolutions, string formatting = "{0}x{1}")
        {
            string[] titles = new string[resolutions.Length];
            for (int i = 0; i < resolutions.Length; i++)
            {
                Resolution resolution = resolutions[i];
                // Width fills {0} and height fills {1}, so the default format gives titles like
                // 1920x1080.
                titles[i] = string.Format(formatting, resolution.width, resolution.height);
            }

            return titles;
        }
    }
}
