using System;
using System.IO;

namespace ColorMyWorld
{
    /// <summary>Shared helpers of the game.</summary>
    public static class CJQUtil
    {
        /// <summary>True when the game shows Chinese, as I18N decides from the channel.</summary>
        public static bool isChinese
        {
            get { return I18N.isChinese; }
        }

        /// <summary>Creates the folder that holds path (path itself when it ends with '/').</summary>
        public static void CheckAndCreatePath(string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
        }

        /// <summary>Whole seconds from 1970-01-01 UTC to time.</summary>
        public static long DateTimeToUnixTimeStamp(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }
    }
}
