using System.IO;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Screen captures and texture files for the album and share actions. A capture renders the
    /// main camera into s_lastCSRender and reads it back into a texture of the screen's size.
    /// </summary>
    public static class LBCaptureHelper
    {
        public static RenderTexture s_lastCSRender;
        private static Texture2D s_lastCapture;

        public static Texture2D CaptureScreen(bool isTransparent, int layer)
        {
            if (s_lastCSRender == null || s_lastCSRender.width != Screen.width || s_lastCSRender.height != Screen.height)
                s_lastCSRender = new RenderTexture(Screen.width, Screen.height, 24);
            var camera = Camera.main;
            if (camera != null)
            {
                int mask = camera.cullingMask;
                camera.cullingMask = 1 << layer;
                camera.targetTexture = s_lastCSRender;
                camera.Render();
                camera.targetTexture = null;
                camera.cullingMask = mask;
            }
            var previous = RenderTexture.active;
            RenderTexture.active = s_lastCSRender;
            s_lastCapture = new Texture2D(Screen.width, Screen.height, isTransparent ? TextureFormat.RGBA32 : TextureFormat.RGB24, false);
            s_lastCapture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            s_lastCapture.Apply();
            RenderTexture.active = previous;
            return s_lastCapture;
        }

        public static bool SaveTextureToDisk(Texture2D texture, string path)
        {
            if (texture == null)
                return false;
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, texture.EncodeToPNG());
            return true;
        }

        /// <summary>Writes the last capture (a new one when there is none, or when retake) to path.</summary>
        public static bool SaveLastScreenshot(string path, bool retake)
        {
            if (retake || s_lastCapture == null)
                CaptureScreen(false, 0);
            return SaveTextureToDisk(s_lastCapture, path);
        }

        /// <summary>Writes the last capture to the temporary folder and returns its path.</summary>
        public static string SaveLastScreenshot(bool retake)
        {
            var path = Path.Combine(Application.temporaryCachePath, LBUnityHelper.GetSystemYMDHMS() + ".png");
            return SaveLastScreenshot(path, retake) ? path : null;
        }

        public static string SaveTextureToTemporaryFolderPath(Texture2D texture)
        {
            var path = Path.Combine(Application.temporaryCachePath, LBUnityHelper.GetSystemYMDHMS() + ".png");
            return SaveTextureToDisk(texture, path) ? path : null;
        }
    }
}
