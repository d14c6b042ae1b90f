using CommonUI;
using TORVILOR;
using UnityEngine;

namespace ColorMyWorld
{
    /// <summary>
    /// The game's ad calls, kept off once ads are removed: by a purchase (the flag LBNative writes) or
    /// by a redeem code or the debug page (the game's own "IsAdsRemoved").
    /// </summary>
    public static class AdUtil
    {
        /// <summary>Set while a popup shows the small native ad in place of the big one.</summary>
        public static bool s_isSmall;

        public static bool IsAdsRemoved()
        {
            return LBNative.Instance.IsAdsRemoved() || PlayerPrefs.GetInt("IsAdsRemoved", 0) == 1;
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

        /// <summary>
        /// Shows the native ad the phone has pulled in the panel under the canvas (the small one while
        /// s_isSmall is set), unless ads are removed; with none pulled yet, asks the phone for one.
        /// </summary>
        public static void ShowNativeAds()
        {
            if (IsAdsRemoved())
                return;
            string info = LBNative.Instance.GetNativeAdInfo();
            if (string.IsNullOrEmpty(info))
            {
                LBNative.Instance.TryGetNativeAdInfo();
                return;
            }
            NativeAdUI panel = NativeAdUI.Instance ? NativeAdUI.Instance : NativeAdUI.Create(null, s_isSmall);
            s_isSmall = false;
            if (panel)
                panel.ShowNativeAd(info, true);
        }
    }
}
