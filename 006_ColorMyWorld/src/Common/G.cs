using UnityEngine;

namespace TORVILOR
{
    /// <summary>Shared yield instructions.</summary>
    public static class G
    {
        public static readonly WaitForSeconds QuarterSeconds = new WaitForSeconds(0.25f);
        public static readonly WaitForSeconds HalfSeconds = new WaitForSeconds(0.5f);
        public static readonly WaitForSeconds FiveSeconds = new WaitForSeconds(5f);
        public static readonly WaitForSeconds TenSeconds = new WaitForSeconds(10f);
    }
}
