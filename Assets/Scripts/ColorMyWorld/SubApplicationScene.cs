/*
 * Keeps one object alive across scene loads that times how long the app was away. Losing focus
 * saves the current Unix seconds under LockManager.InterstitialPlayTime, and regaining focus may
 * show an interstitial.
 */
using UnityEngine;
using TORVILOR;
using System;

namespace ColorMyWorld
{
    public class SubApplicationScene : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }
        void OnApplicationFocus(bool hasFocus)
        {
           
            if (hasFocus)
            {
                ApplicationWillEnterForeground();
            }
            else
            {
                LockManager.SetMTAdsSource(Convert.ToInt32(new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds()), LockManager.InterstitialPlayTime);
            }
        }

        void ApplicationWillEnterForeground()
        {
            
            // The channel named here never gets this interstitial.
            if (LBNative.Instance.GetChannelName() != "TOUTIAO")
            {

                int curTime = Convert.ToInt32(new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds());
                // Example: focus lost at 1000 and regained at 1090 is 90 seconds, under the
                // 120-second gap other channels need. The 60 * 0 gap for the store channel lets
                // any return with a non-negative elapsed time pass. With no saved time, preTime is
                // 0, so the gap is met.
                int preTime = LockManager.GetMTAdsSource(LockManager.InterstitialPlayTime);
                //下次打开APP间隔插屏播放
                if ((LBNative.Instance.GetChannelName() == "APP_STORE" && (curTime - preTime) >= 60 * 0) ||
                    (LBNative.Instance.GetChannelName() != "APP_STORE" && (curTime - preTime) >= 60 * 2))
                {
                    // The source is stored before showing, so the interstitial tracking callbacks
                    // report WillEnterForeground; GetHashCode on this int-based enum gives its
                    // underlying value 1.
                    LockManager.SetMTAdsSource(LockManager.MTInterstitialSourceEnum.WillEnterForeground.GetHashCode(), LockManager.MTInterstitialSource);
                    AdUtil.ShowChartBoostLoadingOutGame();
                }
            }
        }
    }
}
