/*
 * Base of the bridge between the game and the native app layer. Most calls become CallAction_Void
 * or CallAction_Retstr with a numeric action code and a string packed with separators. The native
 * side answers through Native_Callback, which splits out tag, value and action and routes them to
 * HandleActionCallback, to a SendMessage broadcast, or to the fallback f. Purchases, removed ads
 * and first-run flags live in PlayerPrefs; reward-video unlocks and click times live only in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using TORVILOR;
using PlistCS;
using UnityEngine;

namespace TORVILOR
{
    public abstract class LBNative : TORVILOR.INative
    {
        #region Fields
        /// <summary>
        /// Filled by Instance on first access; if it is set earlier, Instance returns that object
        /// and does not call LBNativeReceiver.Create.
        /// </summary>
        public static LBNative _native = null;

        public LBNative.HuaWeiGiftCodeDelegate OnHuaWeiGiftCodeSuccessed;
        #endregion


        /// <summary>
        /// Native_Callback splits incoming messages on this token into tag, value and action.
        /// </summary>
        protected string[] ACTION_MESSAGE_SEPARATOR = new string[]
        {
            "#$#"
        };

        /// <summary>
        /// When true, any purchase reported as action 11 also marks ads removed and removes the
        /// banner.
        /// </summary>
        public bool s_removeAdsByPurchaseAnything = true;

        /// <summary>
        /// Reward-video callbacks 53, 54 and 55 report this key, and 53 also unlocks it.
        /// </summary>
        protected string s_lastWatchGetFreeLockKey = string.Empty;
        /// <summary>
        /// Unlocked state per lock key, kept in memory only, so it starts empty on each run.
        /// </summary>
        protected Dictionary<string, bool> s_getFreeUnlockedMap = new Dictionary<string, bool>();

        public System.Action<string> OnMtLogTracked;

        /// <summary>
        /// Set by Start; UpdateMoreGameData quits the app while it is false.
        /// </summary>
        protected bool s_started = false;

        /// <summary>
        /// While true, IsInAppPurchased answers true for every product and InAppRestore does
        /// nothing.
        /// </summary>
        protected bool s_iapDisabled = false;

        /// <summary>
        /// Filled once by GetProductInfoList and returned unchanged on every later call.
        /// </summary>
        protected List<object> sProductInfoListCache;
        /// <summary>
        /// Fallback for native callbacks that HandleActionCallback does not consume; it receives
        /// the tag and value.
        /// </summary>
        protected System.Action<int, string> f;
        protected bool s_adIsVisible = false;
        protected bool mIsShowChartboostOnPlayButtonPlayed;

        #region abstracts
        public abstract bool CheckAppSignature(string signature);

        public abstract void SetTorvilorNativeAndroidVersion(int version = 2);

        public abstract bool IsUseNewAndroidAdRule();

        public abstract void CheckIapPurchaseFinish();

        public abstract void CallAction_Void(int actiontype, string param = "");

        public abstract void CallAction_Void_Callback(int actiontype, int callbackTag, string param = "", System.Action<int, string> callbackDelegate = null);

        public abstract string CallAction_Retstr(int actiontype, string param = "");

        public abstract void InAppPurchase(int callbackTag, string iapId, System.Action<int, string> callback);

        public abstract void SyncHuaWeiStorePlist();

        public abstract void SaveTextureToSystemAlbum(Texture2D texture, string folderName = "");

        public abstract void SaveLastScreenshotToSystemAlbum(string folderName = "");

        public abstract void StartBanner();

        public abstract void ShowBanner(string adsId, char adSize, int x, int y);

        public abstract Vector2 GetBannerRealSize(char adSize);

        public abstract void ShowInterstitialOnPlayButton();

        public abstract void FirstTimeRating(string title, string msg, string rateUrl);

        public abstract string GetPlatformStoreName();

        public abstract string GetChannelName();

        public abstract string GetDeviceOSFullname();

        protected abstract void AddLocalNotification(string notifiText, float waitSecond, bool clearAllNotifi = false, string soundFileName = "notifi.mp3");

        public abstract bool IsGetFreeRewardVideoReady(bool removeGetFreeByAdsRemoved = true, string getFreeLockKey = "");

        public abstract void PlayGetFreeRewardVideo(string getFreeLockKey, bool removeThisGetFreeUnlocked = true);

        #endregion


        public enum ReviewStatus
        {
            Uninitialized = -1,
            NotInReview = 0,
            InReview = 1
        }

        #region static properties
        /// <summary>
        /// Lazily creates the Android implementation and its receiver object on first access; later
        /// reads return the same object.
        /// </summary>
        public static LBNative Instance
        {
            get
            {
                if (_native == null)
                {
                    _native = new LBNative_Android();
                    LBNativeReceiver.Create();
                }
                return _native;
            }
        }

        #endregion

        #region properties

        public event Action realNameAuthenticationSuceess;

        public event Action realNameAuthenticationUIClose;

        public event Action<string> OnInAppPurchaseRetrySuccess;

        public Action<string> OnSubscription
        {
            get;
            set;
        }

        public Action<string> OnIapFail
        {
            get;
            set;
        }

        public event Action OnChartboostParentControlCallback;

        #endregion

        #region IN_GAME_AD_CALLBACK
        public event Action onInterstitialStart;

        public event Action onInterstitialStop;

        public event Action onInterstitialFail;

        public event Action OnFeedListStart;

        public event Action OnFeedListStop;

        public event Action OnBannerShow;

        public event Action OnBannerHide;

        public event Action OnMoreGameShow;

        public event Action OnMoreGameHide;

        public event Action OnFeedListShow;

        public event Action OnFeedListHide;

        public event Action<int> onAdsClick;

        #endregion

        #region GET_FREE_REWARD_VIDEO_CALLBACK

        public event RewardVideoCallbackDelegate OnGetFreeRewardVideoCallback;

        public event RewardVideoCallbackDelegate OnGetFreeRewardVideoClose;

        public event RewardVideoCallbackDelegate OnGetFreeRewardVideoStart;

        #endregion

        #region RATE_CLICKED_CALLBACK

        public event Action OnRateClickedCallback;

        #endregion

        #region OFFERWALL_CALLBACK

        public event OfferwallCallbackDelegate OnOfferwallCallback;

        public event Action OnShowGDPRDialog;

        #endregion

        #region SHARE_EVENT

        public event ShareResultCallbackDelegate OnShareResultCallback;
        #endregion


        #region RewardVideoCallbackDelegate
        public delegate void RewardVideoCallbackDelegate(string getFreeLockKey, int rewarded);

        #endregion


        public delegate void HuaWeiGiftCodeDelegate();

        public delegate void MoreGameButtonClickedCallbackDelegate();

        public delegate void MoreGameDialogClickedCallbackDelegate();

        public delegate void OfferwallCallbackDelegate(int credits);

        public delegate void RateClickedCallbackDelegate();

        #region SHAREDELEGATE

        #endregion


        public delegate void ShareResultCallbackDelegate(bool result, string msg);

        #region INative
        /// <summary>
        /// Marks the bridge started and keeps the first-run flags. The first Start of an install
        /// only clears isFirstRunAfterInstall2, so IsFirstRunAfterInstall stays true through that
        /// whole session. Any later Start clears isFirstRunAfterInstall: the first launch leaves it
        /// at its default 1, and the second sets it to 0.
        /// </summary>
        public virtual void Start(string packageName, string signature, bool checkSignature = true)
        {
            Debug.Log(string.Format("LBNative_Editor:Start>packageName:{0} signature{1} checkSignature{2}", packageName, signature, checkSignature));
            this.s_started = true;
            if (PlayerPrefs.GetInt("isFirstRunAfterInstall2", 1) == 1)
            {
                PlayerPrefs.SetInt("isFirstRunAfterInstall2", 0);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.SetInt("isFirstRunAfterInstall", 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Reads the flag that Start clears from the second launch on; it defaults to 1 when never
        /// written.
        /// </summary>
        public virtual bool IsFirstRunAfterInstall()
        {
            return PlayerPrefs.GetInt("isFirstRunAfterInstall", 1) == 1;
        }

        /// <summary>
        /// Hands the URL to Unity's Application.OpenURL; subclasses can override this.
        /// </summary>
        public virtual void OpenURL(string url, bool openInApp = false)
        {
            Application.OpenURL(url);
        }

        public virtual void Login()
        {
        }

        /// <summary>
        /// Packs the mail as to|subject|content|attachment, with empty strings for missing parts,
        /// and sends it as action 2.
        /// </summary>
        public virtual void SendEMail(string toAddress, string subject, string content = "", string attachment = "")
        {
            StringBuilder stringBuilder = new StringBuilder(toAddress);
            stringBuilder.Append("|").Append(subject).Append("|").Append(content).Append("|").Append(attachment);
            this.CallAction_Void(2, stringBuilder.ToString());
        }

        /// <summary>
        /// Sends an already packed string as action 2, so its layout must match the four-part form
        /// above.
        /// </summary>
        public virtual void SendEMail(string allInOne)
        {
            this.CallAction_Void(2, allInOne);
        }

        public virtual void FacebookUploadPhoto(string photoFileName, string description = "", string facebookId = "")
        {
            // The id comes first here, giving id|file|description, sent as action 8.
            StringBuilder stringBuilder = new StringBuilder(facebookId);
            stringBuilder.Append("|").Append(photoFileName).Append("|").Append(description);
            this.CallAction_Void(8, stringBuilder.ToString());
        }

        public virtual void SharePhoto(string photoFileName, string description, string facebookId)
        {
            this.FacebookUploadPhoto(photoFileName, description, facebookId);
        }

        public virtual void RichSharePhoto(string photoFileName, string description, string URL, string hashTag)
        {
            // Four fields joined by | for action 125, in the order file, description, URL,
            // hashtag.
            this.CallAction_Void(125, string.Format("{0}|{1}|{2}|{3}", photoFileName, description, URL, hashTag));
        }

        public virtual string GetThisAppVerName()
        {
            return Application.version;
        }

        /// <summary>
        /// Calls funcName through SendMessage on every active GameObject that FindObjectsOfType
        /// returns. DontRequireReceiver lets objects without such a method pass silently. The whole
        /// scene is scanned, so the cost grows with the number of objects.
        /// </summary>
        public void Broadcast(string funcName)
        {
            GameObject[] gameObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
            int i = 0;
            int count = gameObjects.Length;
            while (i < count)
            {
                gameObjects[i].SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
                i++;
            }
        }

        /// <summary>
        /// Same scan, passing param as the single argument of the called method.
        /// </summary>
        public void Broadcast(string funcName, object param)
        {
            GameObject[] gameObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
            int i = 0;
            int count = gameObjects.Length;
            while (i < count)
            {
                gameObjects[i].SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
                i++;
            }
        }

        /// <summary>
        /// Expects tag#$#value#$#action; a message with any other number of parts is ignored, and a
        /// non-integer tag or action makes int.Parse throw. Action 56 carries funcName,param in
        /// value and is broadcast, so value "Refresh,3" calls Refresh("3") on every object. Other
        /// actions go to HandleActionCallback, and f receives the tag and value only when that
        /// returns false.
        /// </summary>
        public virtual void Native_Callback(string param)
        {
            string[] parts = param.Split(this.ACTION_MESSAGE_SEPARATOR, StringSplitOptions.None);
            if (parts.Length != 3)
            {
            }
            else
            {
                int tag = int.Parse(parts[0]);
                string value = parts[1];
                int action = int.Parse(parts[2]);
                if (action == 56)
                {
                    // Only the first comma splits, so the parameter may itself hold commas; a
                    // value without any comma drops the message.
                    int commaIndex = value.IndexOf(',');
                    if (commaIndex < 0)
                    {
                        return;
                    }
                    string funcName = value.Substring(0, commaIndex);
                    string funcParam = value.Substring(commaIndex + 1, value.Length - commaIndex - 1);
                    this.Broadcast(funcName, funcParam);
                }
                else if (!this.HandleActionCallback(tag, value, action) && this.f != null)
                {
                    this.f(tag, value);
                }
            }
        }

        /// <summary>
        /// Returns true when the action is fully handled here, which keeps it from reaching f. Each
        /// event is raised only if it has subscribers.
        /// </summary>
        public virtual bool HandleActionCallback(int tag, string value, int action)
        {
            switch (action)
            {
                case 8002:
                    if (this.realNameAuthenticationSuceess != null)
                    {
                        this.realNameAuthenticationSuceess();
                    }
                    return true;
                case 8003:
                    if (this.realNameAuthenticationUIClose != null)
                    {
                        this.realNameAuthenticationUIClose();
                    }
                    return true;
                case 7002:
                    if (this.OnFeedListStart != null)
                    {
                        this.OnFeedListStart();
                    }
                    return true;
                case 7003:
                    if (this.OnFeedListStop != null)
                    {
                        this.OnFeedListStop();
                    }
                    return true;
                // Interstitial start mutes all audio through AudioListener. Action 120 restores
                // full volume only if WJSound2D is not muted, so the player's own mute survives an
                // ad. The reward-video pair 54/55 and the pair 94/95 follow the same rule.
                case 119:
                {
                    AudioListener.volume = 0f;
                    if (this.onInterstitialStart != null)
                    {
                        this.onInterstitialStart();
                    }
                    return true;
                }
                case 120:
                {
                    if (!WJSound2D.Mute)
                    {
                        AudioListener.volume = 1f;
                    }
                    if (this.onInterstitialStop != null)
                    {
                        this.onInterstitialStop();
                    }
                    return true;
                }
                case 121:
                {
                    if (this.onInterstitialFail != null)
                    {
                        this.onInterstitialFail();
                    }
                    return true;
                }
                // value must be an integer here; Int32.Parse throws on anything else.
                case 122:
                {
                    if (this.onAdsClick != null)
                    {
                        this.onAdsClick(System.Int32.Parse(value));
                    }
                    return true;
                }
                // Reward granted: unlocks the last watched lock key in memory, then passes that
                // key and the tag to OnGetFreeRewardVideoCallback.
                case 53:
                {
                    this.SetGetFreeUnlocked(s_lastWatchGetFreeLockKey, true);
                    if (OnGetFreeRewardVideoCallback != null)
                    {
                        OnGetFreeRewardVideoCallback(s_lastWatchGetFreeLockKey, tag);
                    }
                    return true;
                }
                case 54:
                {
                    AudioListener.volume = 0f;

                    if (OnGetFreeRewardVideoStart != null)
                    {
                        OnGetFreeRewardVideoStart(s_lastWatchGetFreeLockKey, tag);
                    }
                    return true;
                }
                case 55:
                {
                    if (!WJSound2D.Mute)
                    {
                        AudioListener.volume = 1f;
                    }

                    if (OnGetFreeRewardVideoClose != null)
                    {
                        OnGetFreeRewardVideoClose(s_lastWatchGetFreeLockKey, tag);
                    }
                    return true;
                }
#pragma warning disable 612
                // Actions 68, 69 and 70 forward more-game show, close and selection to
                // WJApplication when an app instance exists; action 74 is consumed with no effect.
                case 68:
                {
                    if (WJApplication.AppInstance != null)
                    {
                        WJApplication.AppInstance.OnMoreGameEvent(WJApplication.MoreGameEvent.Show);
                    }
                    return true;
                }
                case 69:
                {
                    if (WJApplication.AppInstance != null)
                    {
                        WJApplication.AppInstance.OnMoreGameEvent(WJApplication.MoreGameEvent.Close);
                    }
                    return true;
                }
                case 70:
                {
                    if (WJApplication.AppInstance != null)
                    {
                        WJApplication.AppInstance.OnMoreGameEvent(WJApplication.MoreGameEvent.Selected);
                    }
                    return true;
                }
                case 74:
                {
                    return true;
                }
#pragma warning restore 612
                case 141:
                {
                    if (this.OnFeedListShow != null)
                    {
                        OnFeedListShow();
                    }
                    return true;
                }
                case 142:
                {
                    if (this.OnFeedListHide != null)
                    {
                        OnFeedListHide();
                    }
                    return true;
                }
                // Purchase success: value is the product id and becomes a PlayerPrefs key set to
                // 1. Returning false passes the result on to f. When f is null and
                // OnInAppPurchaseRetrySuccess has subscribers, the purchase is treated as a retry
                // and reported there instead.
                case 11:
                {
                    SetInAppPurchased(value, true);
                    if (s_removeAdsByPurchaseAnything)
                    {
                        SetBannerRemoved(true);
                        RemoveBanner();
                    }
                    if (f == null && action == 11 && OnInAppPurchaseRetrySuccess != null)
                    { //retry success
                        OnInAppPurchaseRetrySuccess(value);
                        return true;
                    }
                    return false;
                }
                case 129:
                {
                    if (OnIapFail != null)
                    {
                        OnIapFail(value);
                    }

                    return true;
                }
                case 127:
                {
                    if (OnSubscription != null)
                    {
                        OnSubscription(value);
                    }

                    return true;
                }
#pragma warning disable 612
                // Action 16 quits the app outright.
                case 16:
                {
                    Application.Quit();
                    return true;
                }
                case 94:
                {
                    AudioListener.volume = 0f;
                    return true;
                }
                case 95:
                {
                    if (!WJSound2D.Mute)
                    {
                        AudioListener.volume = 1f;
                    }
                    return true;
                }
                case 109:
                {
                    //华为礼包码兑换后获得要刷新数据的回调
                    if (OnHuaWeiGiftCodeSuccessed != null)
                    {
                        OnHuaWeiGiftCodeSuccessed();
                    }
                    return true;
                }
#pragma warning restore 612
                case 131:
                {
                    if (this.OnShowGDPRDialog != null)
                    {
                        this.OnShowGDPRDialog();
                    }

                    return true;
                }
                // Unknown actions return false, so Native_Callback passes them to f.
                default:
                    return false;
            }
        }

        public virtual void CheckSubscriptionActive()
        {
            CallAction_Void(128);
        }

        /// <summary>
        /// Returns at once while IAP is disabled, so the callback is never called in that case.
        /// </summary>
        public virtual void InAppRestore(int callbackTag, Action<int, string> callback)
        {
            if (s_iapDisabled)
            {
                return;
            }
            CallAction_Void_Callback(37, callbackTag, "", callback);
        }

        /// <summary>
        /// The product id itself is the PlayerPrefs key, and Save writes the change out at once.
        /// </summary>
        public void SetInAppPurchased(string iapId, bool purchased)
        {
            PlayerPrefs.SetInt(iapId, purchased ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A product counts as bought when IAP is disabled, when iapAllId is itself bought, or when
        /// its own key holds 1. For example, IsInAppPurchased("pack1", "all") is true if either key
        /// holds 1.
        /// </summary>
        public bool IsInAppPurchased(string iapId, string iapAllId = null)
        {
            if (s_iapDisabled)
            {
                return true;
            }
            if (iapAllId != null)
            {
                if (IsInAppPurchased(iapAllId))
                {
                    return true;
                }
            }
            return PlayerPrefs.GetInt(iapId, 0) == 1;
        }

        /// <summary>
        /// Converts the native string to an int: "1" is InReview, "0" is NotInReview and "-1" is
        /// Uninitialized. A null string gives 0, and a non-numeric one makes Convert throw.
        /// </summary>
        public ReviewStatus IsInReviewStatus()
        {
            return (ReviewStatus)Convert.ToInt32(CallAction_Retstr(151));
        }

        #region IAP_DISABLE_FEATURE
        /// <summary>
        /// Read by IsInAppPurchased and InAppRestore.
        /// </summary>
        public void SetIapDisabled(bool disabled)
        {
            s_iapDisabled = disabled;
        }

        public bool IsIapDisabled()
        {
            return s_iapDisabled;
        }
        #endregion

        public virtual bool CreatePath(string path)
        {
            Directory.CreateDirectory(path);
            return true;
        }

        /// <summary>
        /// Same folder as GetWritableFolderPath in this base class.
        /// </summary>
        public virtual string GetCachesFolderPath(string folder = "")
        {
            return GetWritableFolderPath(folder);
        }

        /// <summary>
        /// Creates the folder when it is missing; with the default empty name, the result is the
        /// persistent data path with a trailing slash.
        /// </summary>
        public virtual string GetWritableFolderPath(string folder = "")
        {
            string path = Application.persistentDataPath + "/" + folder;
            if (Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Tries two writable-folder locations and then the copy in streaming assets, caching
        /// whichever is read first for the rest of the run. The plist root must be an array, or the
        /// cast throws.
        /// </summary>
        public List<object> GetProductInfoList()
        {
            if (sProductInfoListCache != null)
            {
                return sProductInfoListCache;
            }
            // GetCachesFolderPath("") already ends in a slash, so this path is appended without
            // one and the next path with one.
            var productInfoFilePath = GetCachesFolderPath("") + "Data/Raw/store/productInfo.plist";
            var productInfoFilePath2 = GetCachesFolderPath("") + "/store/productInfo.plist";
            var productInfoFilePath3 = Application.streamingAssetsPath + "/store/productInfo.plist";

            if (File.Exists(productInfoFilePath))
            {
                sProductInfoListCache = (List<object>)Plist.readPlist(productInfoFilePath);
            }
            else if (File.Exists(productInfoFilePath2))
            {
                sProductInfoListCache = (List<object>)Plist.readPlist(productInfoFilePath2);
            }
            else
            {
                // The streaming-assets copy is read as text through LBUnityHelper and parsed from
                // its UTF-8 bytes rather than by path.
                var productinfoText = LBUnityHelper.ReadFileAllText(productInfoFilePath3);
                sProductInfoListCache = (List<object>)Plist.readPlist(Encoding.UTF8.GetBytes(productinfoText));
            }

            return sProductInfoListCache;
        }

        public virtual void ShowMessageBox(string titleAndMessage)
        {
        }

        /// <summary>
        /// Joins title and message with | into the one-string form that subclasses override.
        /// </summary>
        public void ShowMessageBox(string title, string message)
        {
            ShowMessageBox(title + "|" + message);
        }

        public virtual void ShowMessageBoxYesNo(string titleAndMessage, int callbackTag, Action<int, string> callback)
        {
        }

        public void ShowMessageBoxYesNo(string title, string message, int callbackTag, Action<int, string> callback)
        {
            ShowMessageBoxYesNo(title + "|" + message, callbackTag, callback);
        }

        public virtual void HideBanner()
        {
            CallAction_Void(13);
        }

        /// <summary>
        /// HideBanner sends action 13 and RemoveBanner sends action 35. A purchase calls
        /// RemoveBanner when any purchase removes ads.
        /// </summary>
        public virtual void RemoveBanner()
        {
            CallAction_Void(35);
        }

        /// <summary>
        /// True only when the native side answers exactly "Y"; IsBannerReallyVisible applies the
        /// same test to action 57.
        /// </summary>
        public bool IsBannerVisible()
        {
            string str = CallAction_Retstr(36);
            return str.Equals("Y");
        }

        public bool IsBannerReallyVisible()
        {
            string str = CallAction_Retstr(57);
            return str.Equals("Y");
        }

        /// <summary>
        /// Shares the isRemovedAds key with IsAdsRemoved and SetAdsRemoved, so both pairs read and
        /// write the same flag.
        /// </summary>
        public bool IsBannerRemoved()
        {
            return PlayerPrefs.GetInt("isRemovedAds", 0) == 1;
        }

        public void SetBannerRemoved(bool value)
        {
            PlayerPrefs.SetInt("isRemovedAds", value ? 1 : 0);
            PlayerPrefs.Save();
        }

        [Obsolete("废弃 早期的全屏广告", true)]
        public virtual void PrepareAdsFullScreen(string interstitialId)
        {
            CallAction_Void(41, interstitialId);
        }

        [Obsolete("废弃 早期的全屏广告", true)]
        public virtual void ShowAdsFullScreen()
        {
            CallAction_Void(42);
        }

        /// <summary>
        /// Always true in this base class; subclasses can override it.
        /// </summary>
        public virtual bool IsInterstitialReady()
        {
            return true;
        }

        /// <summary>
        /// The location is sent as the text of its integer value.
        /// </summary>
        public virtual void ShowInterstitial(ChartboostLocation location)
        {
            CallAction_Void(31, ((int)location).ToString());
        }

        [System.Obsolete("废弃 iOS Chartboost广告家长控制弹窗选择结果")]
        public virtual void ChartboostParentControlPass(bool didPass)
        {
            CallAction_Void(82, didPass ? "1" : "0");
        }

        [System.Obsolete("弃用:国内安卓展示交叉推广广告，已废弃", true)]
        public virtual void ShowTorvilorCrossInterstitial()
        {
            CallAction_Void(135);
        }

        /// <summary>
        /// True for either a file or a folder.
        /// </summary>
        public virtual bool IsPathExist(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>
        /// These file helpers call System.IO directly and let its exceptions through, so the bool
        /// result is true whenever they return.
        /// </summary>
        public virtual bool WriteFile(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
            return true;
        }

        public virtual bool WriteFileString(string path, string content)
        {
            File.WriteAllText(path, content);
            return true;
        }

        public virtual byte[] ReadFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        public virtual string ReadFileString(string path)
        {
            return File.ReadAllText(path);
        }

        public virtual void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public string GetNativeAdInfo()
        {
            return CallAction_Retstr(3006);
        }
        #region FEED_LIST
        /// <summary>
        /// Packs the rectangle as x|||y|||width|||height with two decimals in the invariant
        /// culture, so a locale with a decimal comma still sends a dot. For example, (10, 20.5,
        /// 300, 0) becomes "10.00|||20.50|||300.00|||0.00".
        /// </summary>
        public virtual void ShowFeedList(float x = 0, float y = 0, float width = 0, float height = 0)
        {
            string allInOne = x.ToString("0.00", CultureInfo.InvariantCulture) + "|||" + y.ToString("0.00", CultureInfo.InvariantCulture) + "|||" +
                              width.ToString("0.00", CultureInfo.InvariantCulture) + "|||" + height.ToString("0.00", CultureInfo.InvariantCulture);

            CallAction_Void(139, allInOne);
        }

        public virtual void HideFeedList()
        {
            CallAction_Void(140);
        }

        public virtual void StartFeedList()
        {
            CallAction_Void(7004);
        }
        #endregion

        #region FLOAT_ADS

        /// <summary>
        /// A comma-separated pair, which relies on invariant formatting to keep the decimal mark a
        /// dot: (1.5, 2) gives "1.50,2.00".
        /// </summary>
        public virtual void ShowFloatAds(float x, float y)
        {
            string param = x.ToString("0.00", CultureInfo.InvariantCulture) + "," + y.ToString("0.00", CultureInfo.InvariantCulture);
            CallAction_Void(7021, param);
        }

        public virtual void HideFloaterAds()
        {
            CallAction_Void(7022);
        }
        #endregion

        #region RATING

        /// <summary>
        /// Sends action 23 when prompt is set (PromptForRating) and 22 otherwise
        /// (CheckRatingOnStartup). The four fields are joined by commas, the last being 1 or 0.
        /// </summary>
        protected virtual void CallRating(bool prompt, string title, string msg, string rateUrl, bool bnewVersionRateAgain)
        {
            int action = prompt ? 23 : 22;
            StringBuilder all = new StringBuilder(title);
            all.Append(",").Append(msg).Append(",").Append(rateUrl).Append(",").Append(bnewVersionRateAgain ? "1" : "0");
            CallAction_Void(action, all.ToString());
        }

        public virtual void CheckRatingOnStartup(string title, string msg, string rateUrl, bool bnewVersionRateAgain)
        {
            CallRating(false, title, msg, rateUrl, bnewVersionRateAgain);
        }

        public virtual void PromptForRating(string title, string msg, string rateUrl, bool bnewVersionRateAgain)
        {
            CallRating(true, title, msg, rateUrl, bnewVersionRateAgain);
        }

        [System.Obsolete("弃用:iOS打开评价弹窗的家长控制开关，已废弃", true)]
        public virtual void SetRateClickCallbackEnabled(bool enabled)
        {
            CallAction_Void(86, enabled ? "1" : "0");
        }

        [System.Obsolete("弃用://iOS在评价弹窗的家长控制中选择继续进行评价，已废弃", true)]
        public virtual void RateDoRating(string rateUrl)
        {
            CallAction_Void(88, ",," + rateUrl);
        }

        #endregion

        #region SHARE EVENT

        #endregion

        /// <summary>
        /// Packs topFileName, five 1/0 flags (top touchable, top fullscreen, background touchable,
        /// background fullscreen, camera frame) and otherParams with |. They go out as action 30
        /// with the tag and callback.
        /// </summary>
        public virtual void ShowARCamera(int callbackTag, string topFileName, bool topTouchAble = true, bool topFullscreen = false, bool bgTouchAble = false, bool bgFullscreen = false, Action<int, string> callback = null, bool cameraFrame = false, string otherParams = "")
        {
            StringBuilder all = new StringBuilder(topFileName);
            all.Append("|").Append(topTouchAble ? "1" : "0").Append("|").Append(topFullscreen ? "1" : "0").Append("|").Append(bgTouchAble ? "1" : "0").Append("|").Append(bgFullscreen ? "1" : "0").Append("|").Append(cameraFrame ? "1" : "0").Append("|").Append(otherParams);
            CallAction_Void_Callback(30, callbackTag, all.ToString(), callback);
        }

        public virtual string GetDeviceType()
        {
            return "unknown";
        }

        #region DEVICE_TYPE
        /// <summary>
        /// These device checks return fixed values in this base class.
        /// </summary>
        public bool IsIPhone()
        {
            return false;
        }

        public bool IsIPad()
        {
            return false;
        }

        /// <summary>
        /// Compares width over height with 9/16. A 1080x2340 portrait screen gives about 0.46 and
        /// counts; 1080x1920 gives exactly 0.5625 and does not; any landscape screen gives more
        /// than 1 and does not.
        /// </summary>
        public bool IsAndroidNotchSupport()
        {
            float ratio = (float)Screen.width / Screen.height;

            float inRatio = 0.5625f; //这里我们按照16:9为宽屏手机的临界值，实际为19.5:9≈2.17 ratio 要大于 1/16:9

            return ratio < inRatio;
        }

        public bool IsIphoneXSeries()
        {
            return false;
        }

        public bool IsIPhone5()
        {
            return false;
        }

        public bool IsIosLowPerformanceDevice()
        {
            return false;
        }

        public bool IsIosLowPerformanceDeviceIPad2()
        {
            return false;
        }

        public bool IsIosLowPerformanceDeviceIPad2Mini1()
        {
            return false;
        }

        public float getIOSDisplayScaleTimes()
        {
            float scale = 1.0f;
            return scale;
        }

        public bool IsIosRetina()
        {
            return false;
        }
        #endregion

        public float GetDeviceOSVersion()
        {
            return 0.0f;
        }

        public string GetPackageName()
        {
            return CallAction_Retstr(73);
        }

        public virtual string GetCompassBIStyleDeviceType()
        {
            return "";
        }

        /// <summary>
        /// Unity's SystemInfo.deviceUniqueIdentifier.
        /// </summary>
        public virtual string GetDeviceUID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public virtual bool HasIDFA()
        {
            return false;
        }

        public virtual void RegisterNotification()
        {
            CallAction_Void(123);
        }

        public virtual void ClearAllLocalNotifications()
        {
            CallAction_Void(49);
        }

        /// <summary>
        /// Splits on ||| and returns one part at random. Random.Range with ints excludes the upper
        /// bound, so every index can be picked and none past the end. A string without ||| is
        /// returned whole.
        /// </summary>
        private string getRandomString(string str)
        {
            var options = str.Split(new string[]
            {
                "|||"
            }, StringSplitOptions.None);
            return options[UnityEngine.Random.Range(0, options.Length)];
        }

        /// <summary>
        /// Schedules seven local notifications measured from now: one for the next day, three with
        /// day357Msg at noon and three with day468Msg at 18:00. Each message may hold several
        /// choices separated by |||, and one is picked at random per notification.
        /// </summary>
        public void AddCommonLocalNotifications(string morrowMsg, string day357Msg, string day468Msg)
        {
            DateTime now;
            int waitTime = 0;

            now = DateTime.Now;

            // From 06:00 to 22:59 the first message comes 86400 seconds, one day, later. At 23:30
            // the next branch waits until 22:00 tomorrow, 81000 seconds. At 03:00 the last branch
            // waits until 22:00 today, 68400 seconds.
            if (now.Hour >= 6 && now.Hour <= 22) //推送第二天 6点-22点间
            {
                AddLocalNotification(getRandomString(morrowMsg), 86400);
            }
            else if (now.Hour > 22) //推送明天
            {
                waitTime = (int) (new DateTime(now.Year, now.Month, now.Day, 22, 0, 0).AddDays(1) - now).TotalSeconds;
                AddLocalNotification(getRandomString(morrowMsg), waitTime);
            }
            else
            {
                waitTime = (int) (new DateTime(now.Year, now.Month, now.Day, 22, 0, 0) - now).TotalSeconds;
                AddLocalNotification(getRandomString(morrowMsg), waitTime);
            }

            //3、5、7天 中午12点推送
            for (var day = 2; day <= 6; day += 2)
            {
                // Before 06:00 the count starts one day earlier, so day 2 means noon tomorrow;
                // otherwise it means noon two days ahead. At 10:00 with day 2 the wait is two days
                // and two hours, 180000 seconds.
                if(now.Hour < 6)
                {
                    waitTime = (int) (new DateTime(now.Year, now.Month, now.Day, 12, 0, 0).AddDays(day - 1) - now)
                        .TotalSeconds;
                    AddLocalNotification(getRandomString(day357Msg), waitTime);
                }
                else
                {
                    waitTime = (int) (new DateTime(now.Year, now.Month, now.Day, 12, 0, 0).AddDays(day) - now).TotalSeconds;
                    AddLocalNotification(getRandomString(day357Msg), waitTime);                    
                }

            }

            //4、6、8天 傍晚18点推送
            for (var day = 3; day <= 7; day += 2)
            {
                // Same rule at 18:00 for days 3, 5 and 7. At 10:00 with day 3 the wait is three
                // days and eight hours, 288000 seconds.
                if(now.Hour < 6)
                {
                    waitTime = (int) (new DateTime(now.Year, now.Month, now.Day, 18, 0, 0).AddDays(day - 1) - now)
                        .TotalSeconds;
                    AddLocalNotification(getRandomString(day468Msg), waitTime);
                }
                else
                {
                    waitTime = (int) (new DateTime(now.Year, now.Month, now.Day, 18, 0, 0).AddDays(day) - now).TotalSeconds;
                    AddLocalNotification(getRandomString(day468Msg), waitTime);
                }
            }
        }

        #region GAME_CENTER

        public virtual void GameCenterLogin()
        {
            CallAction_Void(58);
        }

        public virtual void GameCenterShowLeaderBoard()
        {
            CallAction_Void(59);
        }

        public virtual void GameCenterShowAchievement()
        {
            CallAction_Void(60);
        }

        /// <summary>
        /// Sent as score,category, with the score in its default long text.
        /// </summary>
        public virtual void GameCenterSubmitScore(long score, string category)
        {
            string str = score + "," + category;
            CallAction_Void(61, str);
        }

        /// <summary>
        /// F2 with the invariant culture, so 75.5 and "a1" give "75.50,a1".
        /// </summary>
        public virtual void GameCenterSubmitAchievement(float percent, string achievement)
        {
            string str = string.Format(CultureInfo.InvariantCulture, "{0:F2},{1}", percent, achievement);
            CallAction_Void(62, str);
        }

        #endregion

        #region GET_FREE_REWARD_VIDEO

        /// <summary>
        /// Unknown keys count as locked.
        /// </summary>
        public bool IsGetFreeUnlocked(string getFreeLockKey)
        {
            if (s_getFreeUnlockedMap.TryGetValue(getFreeLockKey, out var value))
            {
                return value;
            }

            return false;
        }

        /// <summary>
        /// Overwrites any earlier value for the key.
        /// </summary>
        public void SetGetFreeUnlocked(string getFreeLockKey, bool value)
        {
            s_getFreeUnlockedMap[getFreeLockKey] = value;
        }

        public void ClearGetFreeUnlocked()
        {
            s_getFreeUnlockedMap.Clear();
        }

        public string GetLastRewardVideoLockKey()
        {
            return s_lastWatchGetFreeLockKey;
        }

        #endregion

        #region DIALOG

        public void ShowAwardDialog(string thisAppId, string url)
        {
            CallAction_Void(29, thisAppId + "|" + url);
        }

        public void ShowForParentDialog(string thisAppId, string url)
        {
            CallAction_Void(63, thisAppId + "|" + url);
        }

        #endregion

        #region NETWORK

        /// <summary>
        /// Any reachability counts here, while IsWifiNetworkAvailable accepts only local-area
        /// reachability.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool IsWifiNetworkAvailable()
        {
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        #endregion

        #region UMENG
        [System.Obsolete("弃用: 早期项目发送友盟事件的接口 游戏内事件不再使用友盟记录", true)]
        public virtual void UmengEvent(string eventId, params string[] values)
        {
            string allInOne = eventId;
            for (int i = 0; i < values.Length; i++)
            {
                allInOne += ("," + values[i]);
            }
            CallAction_Void(43, allInOne);
        }
        #endregion

        #region HUA_WEI_API

        public virtual void OpenHuaWeiGiftCode()
        {
            CallAction_Void(108);
        }

        public void ShowHuaweiSignInButton()
        {
            CallAction_Void(115);
        }

        public void HideHuaweiSignInButton()
        {
            CallAction_Void(116);
        }

        #endregion

        /// <summary>
        /// Number of handlers subscribed to OnOfferwallCallback, or 0 when there are none.
        /// </summary>
        public int GetOnOfferwallCallbackInvokeListCount()
        {
            if (OnOfferwallCallback == null)
            {
                return 0;
            }
            return OnOfferwallCallback.GetInvocationList().Length;
        }

        [Obsolete("弃用: Offer Wall广告是否加载成功，已废弃", true)]
        public bool IsOfferwallReady()
        {
            return CallAction_Retstr(93) == "1";
        }

        [Obsolete("弃用: 展示Offer Wall广告，已废弃", true)]
        public void ShowOfferwall()
        {
            CallAction_Void(92);
        }

        [Obsolete("弃用: 检查Offer Wall广告的奖励，已废弃", true)]
        public void CheckOfferwallRewardOnStartup()
        {
            CallAction_Void(96);
        }

        public virtual void SetGDPRAdsConsent(bool consent)
        {
        }

        /// <summary>
        /// The base class always reports consent; subclasses can override it.
        /// </summary>
        public virtual GDPRConsentStatus GetGDPRAdsConsent()
        {
            return GDPRConsentStatus.HAS_USER_CONSENT;
        }

        public virtual void PlayUIImpactFeedback(int type)
        {
        }

        public string GetLocaleCountryCode()
        {
            return CallAction_Retstr(134);
        }

        public void SetMaxUserID(string userID)
        {
            CallAction_Void(7031, userID);
        }

        /// <summary>
        /// Raises OnMoreGameShow or OnMoreGameHide from game code rather than from a native
        /// callback.
        /// </summary>
        public void InvokeMoreGameEvent(bool isShow)
        {
            if (isShow)
            {
                if (OnMoreGameShow != null)
                {
                    OnMoreGameShow();
                }
            }
            else
            {
                if (OnMoreGameHide != null)
                {
                    OnMoreGameHide();
                }
            }
        }

        /// <summary>
        /// Last accepted click time per key, shared by all callers and kept for the whole run.
        /// </summary>
        private static Dictionary<string, float> s_canClickLastTimeMap = new Dictionary<string, float>();

        public static bool CanClick(float t = 0.5f)
        {
            return CanClick("_default_", t);
        }

        /// <summary>
        /// Debounces taps per key using real time since startup. The first call for a key passes;
        /// later calls pass only more than t seconds after the last accepted one. With t = 0.5,
        /// taps at 10.0, 10.3 and 10.6 give true, false, true, because a rejected tap does not
        /// reset the timer.
        /// </summary>
        public static bool CanClick(string key, float t = 0.5f)
        {
            var now = Time.realtimeSinceStartup;
            float lastTime;
            if (!s_canClickLastTimeMap.TryGetValue(key, out lastTime))
            {
                s_canClickLastTimeMap.Add(key, now);
                return true;
            }
            else if (now - lastTime > t)
            {
                s_canClickLastTimeMap[key] = now;
                return true;
            }

            return false;
        }

        public string GetAppBundleID()
        {
            return CallAction_Retstr(73);
        }

        public void TryGetNativeAdInfo()
        {
            CallAction_Void(3005);
        }

        public void NavigateToMiniGame(string packageId)
        {
            CallAction_Void(3003, packageId);
        }

        public void ReportNativeAdClick(string nativeAdId)
        {
            CallAction_Void(3004, nativeAdId);
        }

        public void ReportNativeAdShow(string nativeAdId)
        {
            CallAction_Void(3007, nativeAdId);
        }

        public event MoreGameButtonClickedCallbackDelegate OnMoreGameButtonClickedCallback;

        public void ShowMoreGame()
        {
        }

        public void HideMoreGame()
        {
        }

        /// <summary>
        /// Eight comma-separated fields for action 19: x, y, w, h, textColor, thisAppId, defUrl,
        /// and 1 or 0 for clickCallback.
        /// </summary>
        public void ShowMoreGameButton(int x, int y, int w, int h, string thisAppId, string defUrl,
            char textColor = '1', bool clickCallback = false)
        {
            var allInOne = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", x, y, w, h, textColor, thisAppId, defUrl, clickCallback ? '1' : '0');
            CallAction_Void(19, allInOne);
        }

        public virtual bool CheckPermission(string permission)
        {
            return false;
        }

        public virtual void RequestCameraPermission()
        {
        }

        public void HideMoreGameButton()
        {
            CallAction_Void(20);
        }

        /// <summary>
        /// Requires Start to have run; otherwise it logs an error and quits the app. The packed
        /// string begins with an empty field and a 0 before thisAppId.
        /// </summary>
        public void UpdateMoreGameData(string thisAppId)
        {
            if (!s_started)
            {
                Debug.LogError("TORVILOR.LBNative.Instance.Start not right, Call Application.Quit");
                Application.Quit();
                return;
            }

            string allInOne = ",0," + thisAppId;
            CallAction_Void(21, allInOne);
        }

        public void ShowMoreGameDialog(string thisAppId, string defUrl)
        {
            string allInOne = thisAppId + "," + defUrl;
            CallAction_Void(25, allInOne);
        }

        /// <summary>
        /// Any answer other than exactly "0" counts as enabled, including an empty one.
        /// </summary>
        public bool IsMoreGameEnabled()
        {
            return !"0".Equals(CallAction_Retstr(79));
        }

        public void RequestMoreGameData()
        {
            CallAction_Void(144);
        }

        public event MoreGameDialogClickedCallbackDelegate OnMoreGameDialogClickedCallback;

        public void ReportMoreGameShow(string param)
        {
            CallAction_Void(145, param);
        }

        public void ReportMoreGameClick(string param)
        {
            CallAction_Void(146, param);
        }

        #endregion

        #region ADS_PROPERTY

        /// <summary>
        /// Same isRemovedAds key as IsBannerRemoved.
        /// </summary>
        public bool IsAdsRemoved()
        {
            return PlayerPrefs.GetInt("isRemovedAds", 0) == 1;
        }

        public void SetAdsRemoved(bool value)
        {
            PlayerPrefs.SetInt("isRemovedAds", value ? 1 : 0);
            PlayerPrefs.Save();
        }

        #endregion ADS_PROPERTY

        #region OLD_v3.8_Admob_KuaiShou_AD
        #endregion

        public void InitPromote()
        {
        }

        public void ShowPromoteInter()
        {
        }
    }
}
