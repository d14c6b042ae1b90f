using System.IO;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>Shared yield instructions and cache checks.</summary>
    public static class G
    {
        public static readonly WaitForSeconds QuarterSeconds = new WaitForSeconds(0.25f);
        public static readonly WaitForSeconds HalfSeconds = new WaitForSeconds(0.5f);
        public static readonly WaitForSeconds FiveSeconds = new WaitForSeconds(5f);
        public static readonly WaitForSeconds TenSeconds = new WaitForSeconds(10f);

        /// <summary>A cached file is valid when it is there and not empty.</summary>
        public static bool IsCacheValid(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path) && new FileInfo(path).Length > 0;
        }
    }
}
