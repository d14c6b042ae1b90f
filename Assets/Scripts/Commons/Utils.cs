using TORVILOR;
using UnityEngine;

namespace Commons
{
    /// <summary>Screen and ad helpers of the game.</summary>
    public static class Utils
    {
        /// <summary>The screen's shape by its long side over its short side.</summary>
        public enum eScreenType
        {
            Unknow,
            /// <summary>4:3 up to 16:10, a tablet.</summary>
            PAD,
            /// <summary>16:9 up to 18:9 and longer, a phone.</summary>
            Ratio_16_9_16_18
        }

        /// <summary>Whether interstitials go through the phone's replacement interstitial.</summary>
        public static bool UseReplacementInterstitial { get; private set; }

        public static void SetUseReplacementInterstitial(bool use)
        {
            UseReplacementInterstitial = use;
        }

        public static eScreenType GetScreenType()
        {
            float longSide = Mathf.Max(Screen.width, Screen.height);
            float shortSide = Mathf.Min(Screen.width, Screen.height);
            if (shortSide <= 0)
                return eScreenType.Unknow;
            return longSide / shortSide < 1.7f ? eScreenType.PAD : eScreenType.Ratio_16_9_16_18;
        }
    }
}
