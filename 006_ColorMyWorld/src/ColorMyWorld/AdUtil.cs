using TORVILOR;
using UnityEngine;

namespace ColorMyWorld
{
    /// <summary>The game's ad calls, kept off once ads are removed (the same PlayerPrefs flag LBNative writes).</summary>
    public static class AdUtil
    {
        /// <summary>Set while a popup shows the small native ad in place of the big one.</summary>
        public static bool s_isSmall;

        public static bool IsAdsRemoved()
        {
            return LBNative.Instance.IsAdsRemoved();
        }

        public enum AdsPosition
        {
            Top,
            Bottom
        }

        /// <summary>Shows the banner at the top or the bottom of the screen, unless ads are removed.</summary>
        public static void ShowAds(AdsPosition position)
        {
            if (IsAdsRemoved())
                return;
            int y = position == AdsPosition.Top ? 0 : Screen.height - (int)LBNative.Instance.GetBannerRealSize('5').y;
            LBNative.Instance.ShowBanner("", '5', 0, y);
        }

        /// <summary>
        /// The interstitial shown when the player comes back to the game (the startup location),
        /// when one is ready; never once ads are removed.
        /// </summary>
        public static void ShowChartBoostLoadingOutGame()
        {
            if (IsAdsRemoved() || !LBNative.Instance.IsInterstitialReady())
                return;
            LBNative.Instance.ShowInterstitial(ChartboostLocation.Startup);
        }

        /// <summary>Asks the phone for the native feed ad, unless ads are removed.</summary>
        public static void ShowNativeAds()
        {
            if (IsAdsRemoved())
                return;
            LBNative.Instance.ShowFeedList();
        }
    }
}
