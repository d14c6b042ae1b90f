using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Small helpers the native layer uses: file text, time stamps for file names, the native side's
    /// "x,y" replies and a click throttle.
    /// </summary>
    public static class LBUnityHelper
    {
        private static readonly Dictionary<string, float> s_lastClickTime = new Dictionary<string, float>();

        public static string ReadFileAllText(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static string GetSystemYMDHMS()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>Parses "x,y" (or "x|y"); anything else gives (0,0).</summary>
        public static Vector2 ParsePositionString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Vector2.zero;
            var parts = text.Split(',', '|');
            float x, y;
            if (parts.Length < 2
                || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return Vector2.zero;
            return new Vector2(x, y);
        }

        /// <summary>True when key was not clicked within the last interval seconds; a true answer starts the interval.</summary>
        public static bool CanClick(string key, float interval)
        {
            float last;
            float now = Time.realtimeSinceStartup;
            if (s_lastClickTime.TryGetValue(key, out last) && now - last < interval)
                return false;
            s_lastClickTime[key] = now;
            return true;
        }
    }
}
