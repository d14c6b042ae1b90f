/*
 * Stand-in for the WebP plug-in: WebP bytes to a Texture2D and back, handed on to SkiaSharp
 * (through the engine stand-in's Texture2D, which decodes and encodes with it).
 */
using SkiaSharp;
using UnityEngine;

namespace WebP
{
    public enum Error
    {
        Success = 0,
        InvalidHeader,
        DecodingError,
        EncodingError
    }

    public static class Texture2DExt
    {
        public delegate void ScalingFunction(ref int width, ref int height);

        public static Texture2D CreateTexture2DFromWebP(byte[] data, bool mipmaps, bool linear, ref Error error,
            bool makeNoLongerReadable = false, ScalingFunction scalingFunction = null, bool hasAlpha = true)
        {
            if (data == null || data.Length < 12)
            {
                error = Error.InvalidHeader;
                return null;
            }
            var texture = new Texture2D(2, 2, hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, mipmaps, linear);
            if (!texture.LoadImage(data, makeNoLongerReadable))
            {
                error = Error.DecodingError;
                return null;
            }
            if (scalingFunction != null)
            {
                int width = texture.width, height = texture.height;
                scalingFunction(ref width, ref height);
                if (width != texture.width || height != texture.height)
                    texture.Resize(width, height);
            }
            error = Error.Success;
            return texture;
        }

        /// <summary>Encodes to WebP; quality is clamped to 0..100.</summary>
        public static byte[] EncodeToWebP(this Texture2D texture, float quality, ref Error error)
        {
            var bytes = texture.Encode(SKEncodedImageFormat.Webp, (int)Mathf.Clamp(quality, 0, 100));
            error = bytes == null || bytes.Length == 0 ? Error.EncodingError : Error.Success;
            return bytes;
        }
    }
}
