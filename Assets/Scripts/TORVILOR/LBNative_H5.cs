/*
 * Implements the native bridge for WebGL builds, where the bridge methods send nothing and the
 * string-returning one answers "unknown" for every action, so checks that need "1" report false.
 * Values that matter on the web are computed in C#. Device type comes from the screen aspect
 * ratio, and the device ID is a persisted random value. Store and channel names come from a
 * platform name that the constructor reads once into a static field. Start defers to the base
 * class, and the signature check always passes.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace TORVILOR
{
    /// <summary>
    /// Preserve keeps Unity's managed code stripping from removing this type.
    /// </summary>
    [Preserve]
    public class LBNative_H5 : LBNative
    {
        /// <summary>
        /// Shared by all instances; "browser" is the default that GetChannelName maps to TORVILOR_H5,
        /// and every constructor run may overwrite it.
        /// </summary>
        public static string WebGL_Platform = "browser";

        public LBNative_H5()
        {
            // Asks the page itself; a null, empty or "0" reply keeps the current value, anything
            // else is stored lower-cased.
            var platform = h5_callaction_retstr(3000, "");
            if (!String.IsNullOrEmpty(platform) && platform != "0")
            {
                WebGL_Platform = platform.ToLower();
            }
        }

        /// <summary>
        /// Delegate from the latest callback-style call; each call replaces it, with null when none
        /// is given.
        /// </summary>
        Action<int, string> last_callback_delegate;
        
        public override void Start(string packageName, string signature, bool checkSignature = true)
        {
            base.Start(packageName, signature, checkSignature);
        }

        public override bool CheckAppSignature (string signature) {
            return true;
        }

        /// <summary>
        /// Login calls the static stub directly with action 3018 and tag 0, so
        /// last_callback_delegate is left as it was.
        /// </summary>
        public override void Login()
        {
            h5_callaction_void_callback(3018, 0, "");
        }

        public override void SetTorvilorNativeAndroidVersion (int version = 2) {}
        public override bool   IsUseNewAndroidAdRule() { return false; }
        public override void CheckIapPurchaseFinish() {}
        
        /// <summary>
        /// The version comes from Unity's Application.version, not from native code.
        /// </summary>
        public override string GetThisAppVerName()
        {
            return Application.version;
        }

        private static void h5_callaction_void(int actiontype, IntPtr param)
        {
        }

        private static void h5_callaction_void_callback(int actiontype, int callbackTag, string param)
        {
        }

        private static string h5_callaction_retstr(int actiontype, string param)
        {
            return string.Empty;
        }

        public override void
        CallAction_Void(int actiontype, String param = "")
        {
        }

        public override void
        CallAction_Void_Callback(int actiontype, int callbackTag, String param = "", Action<int, String> callbackDelegate = null)
        {
            // //设置回调委托(调用native方法前，必须先设置委托对象)
            Debug.Log("CallAction_Void_Callback: " + actiontype + ", param:" + param);
            // Only the delegate is kept; no request is sent from here, so nothing invokes it in
            // this method.
            last_callback_delegate = callbackDelegate;
        }

        public override String
        CallAction_Retstr(int actiontype, String param = "")
        {   
            return "unknown";
        }


        /* ---------------------------------------------------------------- *
         * 轻论插件部分
         * ---------------------------------------------------------------- */
        public override void
        InAppPurchase(int callbackTag, String iapId, Action<int, String> callback)
        {
            // With purchases disabled this returns before the delegate is stored.
            if (s_iapDisabled) {
                return;
            }

            //调用Native方法
            String productId = iapId;

            CallAction_Void_Callback (11, callbackTag, productId, callback);
        }

        public override void SyncHuaWeiStorePlist()
        {
            //没实现
        }

        #region 拍照$，$保存照片到手机相册$，$权限
        public override void SaveTextureToSystemAlbum(Texture2D texture, String folderName = "")
        {
            //没实现
        }

        public override void SaveLastScreenshotToSystemAlbum(String folderName = "")
        {
            //没实现
        }

        public override void StartBanner()
        {
        }
        #endregion const

        #region Ads

        public override void
        ShowBanner(String adsId, char adSize, int x, int y)
        {
            if (!s_started)
            {
                // 如果没有Start就显示广告 (? 是不是应该走进来显示一个错误界面)
                Debug.LogError("WJUtils not started, quiting!");
                Application.Quit();
                return;
            }

            Debug.Log("show ads.");
            // The banner is marked visible as soon as it is requested, before action 12 is sent.
            s_adIsVisible = true ;

            String menuStr = adSize + "," + x + "," + y + "," + 0 + "," + 0 + "," + adsId + "," + 0 + "," + 0;
            CallAction_Void(12, menuStr);
        }

        /**
         * 获得实际的banner尺寸
         */
        public override Vector2 GetBannerRealSize(char adSize)
        {
            // Codes other than '1' to '4' leave both sizes 0 and return a zero vector; known sizes
            // are scaled by getIOSDisplayScaleTimes, e.g. '1' at scale 2 gives (640, 100).
            float w = 0, h = 0;
            /*
                Banner (320x50)  '1'
                Inline Rectangle (300x250)  '2'
                IAB Full Banner (468x60)  '3'
                IAB Leaderboard (728x90)  '4'
            */
            if (adSize == '1')
            {
                w = 320;
                h = 50;
            }
            else if (adSize == '2')
            {
                w = 300;
                h = 250;
            }
            else if (adSize == '3')
            {
                w = 468;
                h = 60;
            }
            else if (adSize == '4')
            {
                w = 728;
                h = 90;
            }
            float scale = getIOSDisplayScaleTimes();

            return new Vector2(w * scale, h * scale);
        }

        /// <summary>
        /// 是否有插页广告缓存可用
        /// 
        /// </summary>
        public override bool IsInterstitialReady()
        {
            // Libii去广告功能开着时，实际显示的插页不显示广告，因此isInterstitialReady需返回false
            if (IsBannerRemoved()) {
                return false;
            }

            var r = CallAction_Retstr(118);
            return "1".Equals(r);
        }

        public override void ShowInterstitialOnPlayButton() {
            if (!LBUnityHelper.CanClick("playClick", 3f)) { 
                return ; 
            }
            
            // No interstitial is shown here; the branch only sets the once-per-instance flag, and
            // the first press still clears isFirstPlay below.
            if (!mIsShowChartboostOnPlayButtonPlayed && PlayerPrefs.GetInt ("isFirstPlay", 1) != 1) {
                mIsShowChartboostOnPlayButtonPlayed = true;
            }
            if(PlayerPrefs.GetInt ("isFirstPlay", 1) == 1) {
                PlayerPrefs.SetInt ("isFirstPlay", 0); //not first play
                PlayerPrefs.Save();
            }
        }

        #endregion

        #region Invocation Attribute

        // 评分
        public override void FirstTimeRating (string title, string msg, string rateUrl)
        {
        }

        /// <summary>
        /// Compares width/height and height/width against fixed ratios with exact float equality,
        /// so either orientation matches and the first match wins; e.g. 640x1136 matches iPhone5,
        /// while 1920x1080 matches nothing and gives "unknown".
        /// </summary>
        public override string GetDeviceType()
        {
            float ratio = (float)(Screen.width) / (float)(Screen.height);
            float inverseRatio = (float)(Screen.height) / (float)(Screen.width);
            float ip4Ratio = 640 / 960.0f;
            float ip5Ratio = 640 / 1136.0f;
            float ipadRatio = 3 / 4.0f;
            float ipadProRatio = 1668 / 2388.0f;
            float ipX = 1125 / 2436.0f;
            float iphoneXR = 828 / 1792.0f;
            float ipXS = 1242 / 2688.0f;
            string ret = "";
            if (ratio == ip4Ratio || inverseRatio == ip4Ratio)
            {
                ret = "iPhone";
            }
            else if (ratio == ip5Ratio || inverseRatio == ip5Ratio)
            {
                ret = "iPhone5";
            }
            else if (ratio == ipadRatio || inverseRatio == ipadRatio)
            {
                ret = "iPad";
            }
            else if (ratio == ipadProRatio || inverseRatio == ipadProRatio)
            {
                ret = "iPadPro";
            }
            else if (ratio == ipX || inverseRatio == ipX)
            {
                ret = "iPhoneX";
            }
            else if (ratio == iphoneXR || inverseRatio == iphoneXR)
            {
                ret = "iPhoneXR";
            }
            else if (ratio == ipXS || inverseRatio == ipXS)
            {
                ret = "iPhoneXSMax";
            }
            else
            {
                ret = "unknown";
            }
            return ret;
        }

        /// <summary>
        /// web端暂用缓存实现，后续和web端确认方案后再优化
        /// </summary>
        /// <returns></returns>
        public override String GetDeviceUID()
        {
            // A GUID is created on the first call and saved under H5_DEVICE_ID, so later calls
            // return the same ID until that key is removed.
            String UUID = PlayerPrefs.GetString("H5_DEVICE_ID", "");
            if (String.IsNullOrEmpty(UUID))
            {
                UUID = Guid.NewGuid().ToString();
                PlayerPrefs.SetString("H5_DEVICE_ID", UUID);
                PlayerPrefs.Save();
            }
            return UUID;
        }

        public override string GetPlatformStoreName()
        {
            return "H5";
        }

        /**
         * 渠道同步时的渠道名
         */
        public override String GetChannelName()
        {
            // "browser" or empty maps to TORVILOR_H5; any other name is upper-cased with an _H5
            // suffix, e.g. "foo" gives "FOO_H5".
            if (String.IsNullOrEmpty(WebGL_Platform) || WebGL_Platform == "browser") {
                return "TORVILOR_H5";
            }
            return WebGL_Platform.ToUpper() + "_H5";
        }

        public override String GetCompassBIStyleDeviceType() {
            return "";
        }

        public override String GetDeviceOSFullname() {
            return "";
        }

        #endregion

        #region 免费获得虚拟道具视频

        public override bool IsGetFreeRewardVideoReady(bool removeGetFreeByAdsRemoved = true, string getFreeLockKey = "")
        {
            // Libii去广告功能开着时，实际显示的视频不显示广告，因此isRewardedVideoReady需返回false
            if (removeGetFreeByAdsRemoved && IsBannerRemoved())
            {
                return false;
            }

            // The bridge reply here is always "unknown", so when this line is reached the result
            // is false.
            return CallAction_Retstr(52, getFreeLockKey).Equals("1");
        }

        public override void PlayGetFreeRewardVideo(string getFreeLockKey, bool removeThisGetFreeUnlocked = true)
        {
            //调用Native方法
            s_lastWatchGetFreeLockKey = getFreeLockKey;
            // The unlock is revoked before the request, so it stays revoked whether or not a video
            // plays.
            if (removeThisGetFreeUnlocked)
            {
                SetGetFreeUnlocked(getFreeLockKey, false);
            }
            CallAction_Void(51, getFreeLockKey);
        }

        #endregion

		#region Instantiations

		protected override void AddLocalNotification(string notifiText, float waitSecond, bool clearAllNotifi = false, string soundFileName = "notifi.mp3")
		{
		}
		
        #endregion
    }
}
