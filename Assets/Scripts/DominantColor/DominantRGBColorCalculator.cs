/*
 * Implements the dominant-color interface by returning the texture's average RGB color from
 * ColorUtils, so the result is a mean and not a most frequent color.
 */
using UnityEngine;

namespace DominantColor
{
    public class DominantRGBColorCalculator : IDominantColorCalculator
    {
        /// <summary>
        /// Calculates the dominant color with the highest average value
        /// of the colors.
        /// </summary>
        /// <param name="bitmap">
        /// The texture to retrieve the dominant color from.
        /// </param>
        /// <returns>A highest average color.</returns>
        public Color CalculateDominantColor(Texture2D bitmap)
        {
            // The whole result comes from the averaging helper.
            return ColorUtils.GetAverageRGBColor(bitmap);
        }
    }
}
