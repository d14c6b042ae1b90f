/*
 * Decides whether an artwork is locked, and reports ad events to MagicTavernHelper.Track. The lock
 * check uses the artwork's lockType, unlock lists saved locally as '#'-joined text, purchase state
 * and a remote five-star setting. Unlock lists and ad-source codes live in PlayerPrefs, so they
 * persist across runs. Callers such as SubApplicationScene store the current source with
 * SetMTAdsSource, and the callbacks read it back when the native layer reports start, stop,
 * failure or click. InitAll subscribes those callbacks to LBNative events. AddGetFreeEvent swaps
 * in one extra caller-supplied handler for rewarded-video close.
 */
using System;
using System.Collections.Generic;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using UnityEngine;

namespace ColorMyWorld
{
    public class LockManager
    {
        /// <summary>
        /// The ordinal values matter because IsItemLock compares the raw lockType int: Video is 2,
        /// Purchase 4, Daily 5 and frag 6. Inserting or reordering members would shift those
        /// numbers.
        /// </summary>
        public enum LockType
        {
            Free,
            Coin,
            Video,
            VideoMore,
            Purchase,
            Daily,//每日解锁
            frag,
            Card,//卡片
        }

        public enum OpenType
        {
            AdsButton,
            LackCoin,
            NoNet,
        }

        /// <summary>
        /// PlayerPrefs key for the '#'-joined artwork keys unlocked for lockType 2. IsItemLock
        /// lifts the lock for any key listed here.
        /// </summary>
        public const string ARTISTGETTED = "artistgetted";
        /// <summary>
        /// PlayerPrefs key for the '#'-joined list of daily (lockType 5) artworks already unlocked.
        /// </summary>
        public const string DAILYGETTED = "dailygetted"; //每周解锁作品
       
        /// <summary>
        /// PlayerPrefs key reused through SetMTAdsSource to hold the Unix seconds when the app last
        /// lost focus. SubApplicationScene compares it on return to space out interstitials.
        /// </summary>
        public const string InterstitialPlayTime = "InterstitialPlayTime";


        //--------------------------- Source ------------------------------
        public const string MTInterstitialSource = "MTInterstitialSource";
        public static bool isPlayInterstitial = true;
        /// <summary>
        /// Values stored under MTInterstitialSource. None (0) is also what GetMTAdsSource returns
        /// when nothing was saved, so an untagged interstitial reports 0.
        /// </summary>
        public enum MTInterstitialSourceEnum
        {
            None = 0,
            WillEnterForeground, //<--enter foreground
            EnterDraw,           //<--enter draw
            BackStart,           //<--enter back start
            Home,                //<--enter back to home
        }


        public const string MTGetFreeAdsAdsSource = "MTGetFreeAdsAdsSource";
        /// <summary>
        /// Source codes saved under MTGetFreeAdsAdsSource and read back by the rewarded-video
        /// start, completion, close and click tracking.
        /// </summary>
        public enum MTGetFreeAdsAdsSourceEnum
        {
            None = 0,
            UnlockArtist,         //<--解锁艺术家作品
            Notice,               //<--上电台VIP（按钮）
            DoubleNotice,         //<--上电台VIP（弹框）
            WaterMark,            //<--去广告上电台
            TipStore,             //<--tip店
            Purchase,             //<--购买页面
            AutoDraw,             //<--一键上色
            Bomb,                 //<--炸弹
            DoubleReward_Task,    //<--双倍奖励弹框
            DoubleReward_Box,     //<--双倍奖励宝箱
        }

        public const string MTInfoAdsAdsSource = "MTInfoAdsAdsSource";
        public enum MTInfoAdsAdsSourceEnum
        {
            None = 0,
            SettleAccount,    //<--结算页面领取金币
            InfoPopup,        //<--结算页面一键填色金币图标
        }

        public const string MTBannerAdsAdsSource = "MTBannerAdsAdsSource";
        public enum MTBannerAdsAdsSourceEnum
        {
            None = 0,
            BannerAds, //<--bannerAds
        }

        public const string MTIAPSource = "MTIAPSource";
        /// <summary>
        /// Source codes saved under MTIAPSource. PurchaseManager.Purchase(string, Action) passes
        /// the stored value to the iap tracking event.
        /// </summary>
        public enum MTIAPSourceEnum
        {
            None = 0,
            SubTheme, //<--SubTheme
            P000, //<--P000
            Page, //<--PagePopup
            Tips, //<--Tips
        }

        //--------------------------------------------------------


        private static LBNative.RewardVideoCallbackDelegate getFreeCloseCallback;

        public static int featureKey = 0;

        public static int picIndex = int.MaxValue;

        //3 主题界面
        public static int gallery_ThemeIndex = 0;

        //4 画集界面
        public static int gallery_ThemePageIndex = int.MaxValue;

        public static int find_PartIndex = 0;

        public static string myArt_picKey = "";

        public static float reward_verticalNormalizedPos = -1;

        public static int reward_iconIndex = -1;

        public static int reward_currentIndex = -1;

        public static float reward_currentPos = 0;

        public static bool reward_isPopup = false;

        public static bool reward_isPopupCard = false;
        /// <summary>
        /// Appends key to the '#'-joined list under saveKey, or does nothing if it is already
        /// there. Example: stored "a#b" plus key "c" saves "a#b#c". With nothing stored, the split
        /// gives one empty entry that adds no text; because '#' is only written once saveStr is
        /// non-empty, the result is just "c". Keys must not contain '#', since IsItemGetted would
        /// split them apart and never match.
        /// </summary>
        public static void SetItemGetted(string key, string saveKey)
        {
            if (IsItemGetted(key, saveKey))
                return;

            string[] strItemGetted = PlayerPrefs.GetString(saveKey, "").Split('#');
            List<string> itemList = new List<string>();
            if (strItemGetted.Length > 0)
            {
                itemList = new List<string>(strItemGetted);
            }

            itemList.Add(key);

            string saveStr = "";
            for (int i = 0; i < itemList.Count; i++)
            {
                if (saveStr != "")
                {
                    saveStr += "#";
                }

                saveStr += itemList[i];
            }


            PlayerPrefs.SetString(saveKey, saveStr);
        }

        /// <summary>
        /// Splits the stored list on '#' and looks for an exact, case-sensitive match. A missing
        /// saveKey reads as an empty string.
        /// </summary>
        public static bool IsItemGetted(string key, string saveKey)
        {
            string[] strItemGetted = PlayerPrefs.GetString(saveKey).Split('#');
            foreach (string item in strItemGetted)
            {
                if (item == key)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only for keys found in ParseJsonData.artistDataDic; unknown keys count as
        /// unlocked.
        /// </summary>
        public static bool IsItemLock(string key)
        {
            if (ParseJsonData.artistDataDic.TryGetValue(key, out ArtistClass curArtist))
            {
                //每日解锁
                if (curArtist.lockType == 5 && !IsItemGetted(curArtist.key, DAILYGETTED))
                {
                    return true;
                }
                // The daily check stands apart from this if/else chain. A lockType 5 artwork that
                // is already unlocked therefore still reaches the else branch below and its
                // five-star check.
                if (curArtist.lockType == 2)
                {
                    // A nonzero "IsAllGet" flag lifts both this lock and the purchase lock.
                    // Otherwise the key must be in the ARTISTGETTED list.
                    if (PlayerPrefs.GetInt("IsAllGet", 0) == 0 && !IsItemGetted(curArtist.key, ARTISTGETTED))
                    {
                        return true;
                    }
                }
                else if (curArtist.lockType == 4)
                {
                    // An artwork with an empty subThemeID is never locked by this branch.
                    if (PlayerPrefs.GetInt("IsAllGet", 0) == 0 && !String.IsNullOrEmpty(curArtist.subThemeID))
                    {
                        SubThemeClass subTheme;
                        ParseJsonData.subThemeDataDic.TryGetValue(curArtist.subThemeID, out subTheme);
                        // If the sub-theme is not found, subTheme stays null and the id becomes
                        // "". IsPurchased treats that as not bought, so only the artwork's own
                        // productID can unlock it.
                        string subProductId = subTheme?.productID ?? "";
                        // Buying either the artwork's own product or its sub-theme's product
                        // unlocks it.
                        if (!PurchaseManager.IsPurchased(curArtist.productID) &&
                            !PurchaseManager.IsPurchased(subProductId))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // lockType 6 stays locked until LocalStorage reports all of the artwork's
                    // pieces unlocked.
                    if (curArtist.lockType == 6 && !LocalStorage.IsPieceAllUnlock(curArtist.key))
                    {
                        return true;
                    }
                    //c平台五星奖励
                    string channel = LBNative.Instance.GetChannelName();
                    // On every channel except the four named, one artwork can be held back as a
                    // five-star rating reward.
                    if (channel != "APP_STORE"
                        && channel != "GOOGLE_PLAY"
                        && channel != "TOUTIAO"
                        && channel != "XYX233")
                    {
                        // The setting is read as two '|'-separated fields and needs at least one
                        // '|' so str[1] exists. The lock applies while the first field is "1", the
                        // second equals this artwork's key, and the "IsFiveRate" flag is still 0.
                        string[] str = GlobeSetupByte.Instance.Tem("FiveStarReward").value.Split('|');
                        string RewartKey = str[0];
                        string RewartArtist = str[1];
                        if (PlayerPrefs.GetInt("IsFiveRate", 0) == 0 && RewartKey == "1" && RewartArtist == curArtist.key)
                        {
                            return true;
                        }

                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Wi-Fi wins over any other connection. A connection without Wi-Fi counts as carrier data,
        /// and no connection gives "NotReachable", the value m_MT_OnInterstitialFailCallback tests
        /// for.
        /// </summary>
        public static string GetMTAdsNetState()
        {
            bool isConnectedToNetwork = LBNative.Instance.IsNetworkAvailable();
            bool isConnectedToWiFi = LBNative.Instance.IsWifiNetworkAvailable();
            
            if (isConnectedToWiFi)
            {
                return "ReachableViaLocalAreaNetwork"; //wifi
            }
            else if (isConnectedToNetwork && !isConnectedToWiFi)
            {
                return "ReachableViaCarrierDataNetwork"; //cell
            }

            return "NotReachable";
        }


        /// <summary>
        /// Plain PlayerPrefs int store. Besides ad-source codes, it also holds the
        /// InterstitialPlayTime timestamp.
        /// </summary>
        public static void SetMTAdsSource(int source,string saveKey)
        {
            PlayerPrefs.SetInt(saveKey, source);
        }

        /// <summary>
        /// Returns 0 for a key never set, which equals None in every source enum.
        /// </summary>
        public static int GetMTAdsSource(string saveKey)
        {
            return PlayerPrefs.GetInt(saveKey, 0);
        }


        /// <summary>
        /// adsStyle 1, 2 and 3 pick banner, interstitial and rewarded video; any other value is
        /// ignored. Across these handlers the second Track argument is 1 on start, 2 on stop or
        /// completion, 3 on failure and 4 on click. Banner clicks send a fixed "1" instead of a
        /// stored source.
        /// </summary>
        private static void m_MT_OnAdsClickCallback(int adsStyle)
        {
            if (adsStyle == 1) //<--banner
            {
                MagicTavernHelper.Track("banner",
                    4,
                    "1",
                    "",
                    GetMTAdsNetState());
            }
            else if (adsStyle == 2) //<--AD_STYLE_INTERSTITIAL
            {
                MagicTavernHelper.Track("interstitial",
                    4,
                    GetMTAdsSource(MTInterstitialSource),
                    "",
                    GetMTAdsNetState());
            }
            else if (adsStyle == 3) //<--AD_STYLE_REWARDED_VIDEO
            {
                MagicTavernHelper.Track("rewardedVideo",
                    4,
                    GetMTAdsSource(MTGetFreeAdsAdsSource),
                    "",
                    GetMTAdsNetState());
            }
        }

        private static void m_MT_OnInterstitialStartCallback()
        {
            MagicTavernHelper.Track("interstitial",
                1,
                GetMTAdsSource(MTInterstitialSource),
                "",
                GetMTAdsNetState());
        }

        private static void m_MT_OnInterstitialStopCallback()
        {
            MagicTavernHelper.Track("interstitial",
                2,
                GetMTAdsSource(MTInterstitialSource),
                "",
                GetMTAdsNetState());
        }

        /// <summary>
        /// The failure reason is chosen in order: offline gives "NetworkNotReachable", online with
        /// no ad ready gives "NotReady", and otherwise "Cooldown".
        /// </summary>
        private static void m_MT_OnInterstitialFailCallback()
        {
            if (GetMTAdsNetState() == "NotReachable")
            {
                MagicTavernHelper.Track("interstitial",
                3,
                GetMTAdsSource(MTInterstitialSource),
                "NetworkNotReachable",
                GetMTAdsNetState());
            }
            else
            {
                if (!LBNative.Instance.IsInterstitialReady())
                {
                    MagicTavernHelper.Track("interstitial",
                3,
                GetMTAdsSource(MTInterstitialSource),
                "NotReady",
                GetMTAdsNetState());
                }
                else
                {
                    MagicTavernHelper.Track("interstitial",
                3,
                GetMTAdsSource(MTInterstitialSource),
                "Cooldown",
                GetMTAdsNetState());
                }
            }
        }

        private static void m_MT_OnGetFreeRewardVideoStartCallback( string getFreeLockKey, int rewarded)
        {
            MagicTavernHelper.Track("rewardedVideo",
                        1,
                        GetMTAdsSource(MTGetFreeAdsAdsSource),
                        "",
                        GetMTAdsNetState());
        }

        private static void m_MT_OnGetFreeRewardVideoCallback(string getFreeLockKey, int rewarded)
        {
            MagicTavernHelper.Track("rewardedVideo",
                        2,
                        GetMTAdsSource(MTGetFreeAdsAdsSource),
                        "",
                        GetMTAdsNetState());
        }

        /// <summary>
        /// A close is tracked as "UserCancel" only when the video did not unlock the lock key.
        /// </summary>
        private static void m_MT_OnGetFreeRewardVideoCloseCallback(string getFreeLockKey, int rewarded)
        {
            if (!LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
            {
                MagicTavernHelper.Track("rewardedVideo",
                        3,
                        GetMTAdsSource(MTGetFreeAdsAdsSource),
                        "UserCancel",
                        GetMTAdsNetState());
            }
        }

        private static void m_MT_OnInfoStartCallback(string getFreeLockKey, int rewarded)
        {

        }

        /// <summary>
        /// Each call adds another subscription, so this must run once or every event is tracked
        /// more than once.
        /// </summary>
        public static void InitAll()
        {
            LBNative.Instance.onInterstitialStart += m_MT_OnInterstitialStartCallback;
            LBNative.Instance.onInterstitialStop += m_MT_OnInterstitialStopCallback;
            LBNative.Instance.onInterstitialFail += m_MT_OnInterstitialFailCallback;


            LBNative.Instance.OnGetFreeRewardVideoStart += m_MT_OnGetFreeRewardVideoStartCallback;
            LBNative.Instance.OnGetFreeRewardVideoCallback += m_MT_OnGetFreeRewardVideoCallback;
            LBNative.Instance.OnGetFreeRewardVideoClose += m_MT_OnGetFreeRewardVideoCloseCallback;
            LBNative.Instance.onAdsClick += m_MT_OnAdsClickCallback;
        }

        /// <summary>
        /// Keeps at most one caller handler on the close event. The previous one is removed before
        /// the new one is added, and passing null just removes it. The tracking handler from
        /// InitAll is separate and stays subscribed.
        /// </summary>
        public static void AddGetFreeEvent(LBNative.RewardVideoCallbackDelegate callBack)
        {

            if (getFreeCloseCallback != null)
                LBNative.Instance.OnGetFreeRewardVideoClose -= getFreeCloseCallback;

            if (callBack != null)
                LBNative.Instance.OnGetFreeRewardVideoClose += callBack;


            getFreeCloseCallback = callBack;
        }

    }

}
