/*
 * Stand-in for the maker's redeem-code service, which checks a code typed in the game-settings panel
 * and tells what it gives (0: the ads removed). The service is not here: like a licence server, this
 * stand-in refuses every code.
 */
using UnityEngine;

namespace TORVILOR
{
    public static class RedeemCodeService
    {
        /// <summary>True with what the code gives when the service accepts it; this stand-in never does.</summary>
        public static bool Use(string code, out int value)
        {
            Debug.Log("[RedeemCodeService] code refused: " + code);
            value = -1;
            return false;
        }
    }
}
