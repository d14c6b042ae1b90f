using UnityEngine;

namespace DominantColor
{
    /// <summary>Finds a texture's dominant colour.</summary>
    public interface IDominantColorCalculator
    {
        Color CalculateDominantColor(Texture2D bitmap);
    }

    public static class ColorUtils
    {
        /// <summary>The mean of the red, green and blue of every pixel, opaque; black for an empty texture.</summary>
        public static Color GetAverageRGBColor(Texture2D bitmap)
        {
            var pixels = bitmap.GetPixels32();
            if (pixels.Length == 0)
                return Color.black;
            long r = 0, g = 0, b = 0;
            foreach (var p in pixels)
            {
                r += p.r;
                g += p.g;
                b += p.b;
            }
            float n = pixels.Length * 255f;
            return new Color(r / n, g / n, b / n, 1f);
        }
    }
}
