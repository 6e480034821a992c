/*
 * Alpha helpers for Image, Color and Material. Each builds a new Color that keeps red, green and
 * blue and replaces only alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.Extensions
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Adds a to the current alpha rather than setting it. The result is not clamped.
        /// </summary>
        public static void ChangeAlpha(this Image img, float a) => SetAlpha(img, img.color.a + a);
        public static void SetAlpha(this Image img, float a) => img.color = new Color(img.color.r, img.color.g, img.color.b, a);
        public static Color SetAlpha(this Color color, float a) => new(color.r, color.g, color.b, a);
        public static void SetAlpha(this Material mat, float a) => mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, a);
    }
}
