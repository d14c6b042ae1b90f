/*
 * Hashes text with MD5 and writes the 16-byte digest as 32 lower-case hex characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace TORVILOR
{
    public static class CryptUtils
    {
        /// <summary>Lower-case hex MD5 of the UTF-8 bytes of text.</summary>
        public static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                var sb = new StringBuilder(hash.Length * 2);
                // "x2" pads each byte to two digits, so 0x0A becomes "0a" and 0xFF becomes "ff".
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
