using TORVILOR;

namespace ColorMyWorld
{
    /// <summary>The game's ad calls, kept off once ads are removed (the same PlayerPrefs flag LBNative writes).</summary>
    public static class AdUtil
    {
        public static bool IsAdsRemoved()
        {
            return LBNative.Instance.IsAdsRemoved();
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
