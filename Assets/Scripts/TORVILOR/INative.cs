/*
 * Declares the contract for a host-side native bridge that a Unity game calls for platform
 * services: startup signature checks, in-app purchases, message boxes, banner, interstitial and
 * reward-video ads, rating prompts, an AR camera, device queries, local notifications, Game
 * Center, network state, GDPR consent, haptics and locale. Requests that finish asynchronously
 * take an int callbackTag and a System.Action<int, string>, while ad and rating lifecycles are
 * exposed as events. Members marked Obsolete with true turn every call into a compile error, but
 * any class implementing the interface must still define them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TORVILOR
{
    /**
     * PelreNix的宿主端提要，标识了有哪些提要
     */
    public interface INative
    {
        //===================================================================================
        #region 系统接口
        /**
         * 系统启动，安卓美国版本加载完前插后开始调用check包名和数字签名是否正确
         */
        void Start(string packageName, string signature, bool checkSignature = true);

        /**
         * 检查数字签名是否正确
         */
        bool CheckAppSignature(string signature);

        /**
         * 设置PelreNix接口版本
         * 版本一：安卓使用com.torvilor.util, iOS返回HCG
         * 版本二：安卓使用com.torvilor, iOS返回LibiiNative
         */
        void SetTorvilorNativeAndroidVersion(int version = 2);

        /**
         * 是否采用的是安卓11的接口规范
         */
        bool IsUseNewAndroidAdRule();

        /**
         * 启动时检测一下IAP有没有结束购买
         */
        void CheckIapPurchaseFinish();

        /**
         * 是否是第一次跑
         */
        bool IsFirstRunAfterInstall();

        /**
         * 打开URL iOS / Android两套逻辑
         */
        void OpenURL(string url, bool openInApp = false);

        /**
         * 发送邮件
         */
        void SendEMail(string toAddress, string subject, string content = "", string attachment = "");
        /**
         * 发送邮件，所有参数合并为一个字符串
         */
        void SendEMail(string allInOne);

        /**
         * 上传图片到FB
         */
        void FacebookUploadPhoto(string photoFileName, string description = "", string facebookId = "");

        /**
         * 发送FB上传图片事件
         * iOS端废弃该方法，使用RichSharePhoto方法
         */
        void SharePhoto(string photoFileName, string description, string facebookId);

        /**
         * 分享一张图片，可分享文本、网址、hashTag, 多平台共用
         * photoFileName, 本地图片的路径
         * description, 分享描述文本
         * URL, 分享网址
         * hashTag, hashTag内容
         */
        void RichSharePhoto(string photoFileName, string description, string URL, string hashTag);
        
        /**
         * 获取App版本号
         */
        string GetThisAppVerName();

        /**
         * 执行某个操作，一对一的，无返回值
         */
        void CallAction_Void(int actiontype, string param = "");
        /**
         * 执行某个操作，一对一的，无返回值, 带回调函数
         */
        void CallAction_Void_Callback(int actiontype, int callbackTag, string param = "", System.Action<int, string> callbackDelegate = null);

        /**
         * 执行某个操作，一对一的，返回字符串
         */
        string CallAction_Retstr(int actiontype, string param = "");

        /**
         * 广播Unity消息到native
         */
        void Broadcast(string funcName);
        /**
         * 广播Unity消息到native，带参数
         */
        void Broadcast(string funcName, object param);

        /**
         * 外置回调函数
         */
        void Native_Callback(string param);

        /**
         * 统一处理系统回调的逻辑
         * tag iOS Callback标记
         * value 外部回调附带参数字符串
         * action 插件端的action
         */
        bool HandleActionCallback(int tag, string value, int action);
        #endregion

        //===================================================================================
        #region 内置支付请求
        /**
         * 对外接口, 订阅回调
         */
        System.Action<string> OnSubscription { get; set; }

        /**
         * 对外接口, 支付失败回调
         */
        System.Action<string> OnIapFail { get; set; }

        /**
         * 检索订阅支付信息
         */
        void CheckSubscriptionActive();

        /**
         * 支付
         */
        void InAppPurchase(int callbackTag, string iapId, System.Action<int, string> callback);

        /**
         * 支付恢复，iap Restore
        */
        [System.Obsolete("苹果内购的Restore功能，安卓不支持\tHCG的内购使用第三方收据验证，已重新用IapManager.cs进行封装，不使用这个Action进行调用")]
        void InAppRestore(int callbackTag, System.Action<int, string> callback);

        /**
         * 设置某个内部支付已支付或未支付
        */
        void SetInAppPurchased(string iapId, bool purchased);

        /**
         * 某个内部支付是否已支付
        */
        bool IsInAppPurchased(string iapId, string iapAllId = null);

        /**
         * 禁用所有内部支付
        */
        void SetIapDisabled(bool disabled);

        /**
         * 是否禁用了所有内部支付
        */
        bool IsIapDisabled();

        /**
         * 获取内置支付列表
         */
        List<object> GetProductInfoList();

        /**
         * 弃用: 华为应用渠道同步内购信息，已移动到原生端执行，废弃
         */
        [System.Obsolete("弃用: 华为应用渠道同步内购信息，已移动到原生端执行，废弃", true)]
        void SyncHuaWeiStorePlist();
        #endregion

        //===================================================================================
        #region 提示框
        /**
         * 显示提示框
         */
        void ShowMessageBox(string titleAndMessage);
        /// <summary>
        /// This overload receives the title and message as separate arguments, whereas the overload
        /// above gets both in one string. The interface does not say how that single string is
        /// split.
        /// </summary>
        void ShowMessageBox(string title, string message);

        /**
         * 显示Yes/No提示框
         */
        void ShowMessageBoxYesNo(string titleAndMessage, int callbackTag, System.Action<int, string> callback);
        /// <summary>
        /// This overload follows the same split as ShowMessageBox: separate title and message here,
        /// and a single combined string in the overload above. The callbackTag and callback pair
        /// has the same shape as in CallAction_Void_Callback, InAppPurchase and ShowARCamera.
        /// ShowARCamera's declaration labels the callback's int and string arguments as tag and
        /// value.
        /// </summary>
        void ShowMessageBoxYesNo(string title, string message, int callbackTag, System.Action<int, string> callback);

        #endregion
        //===================================================================================
        #region Banner
        /**
         * 把一个纹理存储到手机相册中
         */
        void SaveTextureToSystemAlbum(Texture2D texture, string folderName = "");

        /**
         * 保存截屏图片到系统相册
         */
        void SaveLastScreenshotToSystemAlbum(string folderName = "");

        /**
         * 初始化banner
         */
        void StartBanner();

        /**
         * 展示横幅广告
         */
        void ShowBanner(string adsId, char adSize, int x, int y);

        /**
         * 隐藏横幅广告
         */
        void HideBanner();

        /**
         * 彻底移除横幅广告
         */
        void RemoveBanner();

        /**
         * 横幅广告是否可见
         */
        bool IsBannerVisible();

        /**
         * 横幅广告是否真的可见了
         */
        bool IsBannerReallyVisible();

        /**
         * 横幅广告是否被移除
         */
        bool IsBannerRemoved();

        /**
         * 记录横幅广告是否被移除过
         */
        void SetBannerRemoved(bool value);

        /**
         * 获取横幅在设备上的实际显示大小
         */
        Vector2 GetBannerRealSize(char adSize);
        #endregion

        //===================================================================================
        #region 插屏广告
        /**
         * @废弃
         * 准备全屏、插屏广告
         */
        [System.Obsolete("废弃 早期的全屏广告", true)]
        void PrepareAdsFullScreen(string interstitialId);
        /**
         * @废弃
         * 展示全屏広告
         */
        [System.Obsolete("废弃 早期的全屏广告", true)]
        void ShowAdsFullScreen();
        /**
         * ios Chartboost广告家长控制回调
         */
        event System.Action OnChartboostParentControlCallback;

        /**
         * 全屏广告回调，开始
         */
        event System.Action onInterstitialStart;
        /**
         * 全屏广告回调，结束
         */
        event System.Action onInterstitialStop;
        /**
         * 全屏广告回调，失败
        */
        event System.Action onInterstitialFail;

        /**
         * iOS交叉推广弹窗出现
         */
        event System.Action OnFeedListStart;
        /**
         * iOS交叉推广弹窗消失
         */
        event System.Action OnFeedListStop;

        /**
         * 广告点击回调
         */
        event System.Action<int> onAdsClick;

        /**
         * 插屏广告是否已准备好
         */
        bool IsInterstitialReady();
        /**
         * 显示插屏广告
         */
        void ShowInterstitial(ChartboostLocation location);
        /**
         * 显示开始游戏前的插屏广告
         */
        void ShowInterstitialOnPlayButton();

        /**
         * @废弃
         * iOS Chartboost广告家长控制弹窗选择结果
         */
        [System.Obsolete("废弃 iOS Chartboost广告家长控制弹窗选择结果", true)]
        void ChartboostParentControlPass(bool didPass);

        /**
         * @弃用
         * 国内安卓展示交叉推广广告
         */
        [System.Obsolete("弃用:国内安卓展示交叉推广广告，已废弃", true)]
        void ShowTorvilorCrossInterstitial();

        /**
         * 显示FeedList广告
         */
        void ShowFeedList(float x, float y, float width, float height);

        /**
         * 隐藏FeedList广告
         */
        void HideFeedList();

        /**
         * 预加载FeedList
         */
        void StartFeedList();

        /**
         * 悬浮窗广告展示
         */
        void ShowFloatAds(float x, float y);
        /**
         * 隐藏悬浮窗广告
         */
        void HideFloaterAds();

        #endregion

        //===================================================================================
        #region 评价
        /**
         * 启动时检查评分提示
         */
        void CheckRatingOnStartup(string title, string msg, string rateUrl, bool bnewVersionRateAgain);

        /**
         * 弹出评分提示框
         */
        void PromptForRating(string title, string msg, string rateUrl, bool bnewVersionRateAgain);

        /**
         * 初始化评分对话框
         */
        void FirstTimeRating(string title, string msg, string rateUrl);

        /**
         * iOS家长控制, 选择继续评价的回调
         */
        event System.Action OnRateClickedCallback;

        /**
         * @弃用
         * 打开评价弹窗的家长控制开关
         */
        [System.Obsolete("弃用:iOS打开评价弹窗的家长控制开关，已废弃", true)]
        void SetRateClickCallbackEnabled(bool enabled);

        /**
         * @弃用
         * 在评分弹窗的家长控制中选择继续评分
         */
        [System.Obsolete("弃用://iOS在评价弹窗的家长控制中选择继续进行评价，已废弃", true)]
        void RateDoRating(string rateUrl);

        #endregion

        //===================================================================================
        #region ThirdPartyLib
	
    	/**
        * 展示AR相机
        * @param callbackTag: iOS回调标记
        * @param topFileName: AR相机的顶层图层image名字不含后缀名，传入null或者“”会使用AR相机默认的截图按钮图片
        * @param topTouchAble: 顶层图片是否可以点击，不点击穿透到底部相机
        * @param topFullscreen: 顶层图片是否全屏铺满屏幕
        * @param bgTouchAble: 底部相机接收点击
        * @param bgFullscreen: 底部相机图片铺满屏幕
        * @param callback 事件回调
        */
        void ShowARCamera(int callbackTag, string topFileName, bool topTouchAble = true, bool topFullscreen = false
                          , bool bgTouchAble = false, bool bgFullscreen = false, System.Action<int/*tag*/, string/*Value*/> callback = null, bool cameraFrame = false, string otherParams = "");
        #endregion

        //===================================================================================
        #region 工具
        /**
         * 获取设备类型
         */
        string GetDeviceType();
        /**
         * 判断是否为iPhone
         */
        bool IsIPhone();
        /**
         * 判断是否为IPad
         */
        bool IsIPad();
        /**
         * 是否是安卓的刘海屏
         */
        bool IsAndroidNotchSupport();
        /**
         * 是否是iPhone刘海屏
         */
        bool IsIphoneXSeries();
        /**
         * 是否是iPhone5尺寸屏幕
         */
        bool IsIPhone5();
        /**
         * 判断是否为低配置iOS设备
         */
        bool IsIosLowPerformanceDevice();
        /**
         * 判断是否为低配置iPad
         * 主要是ipad 2 作为低配置支持
         */
        bool IsIosLowPerformanceDeviceIPad2();
        /**
         * 判断是否为老iPad型号
         * 主要是于 iPad 2、 iPad Mini 作为支持
         */
        bool IsIosLowPerformanceDeviceIPad2Mini1();
        /**
         * 获取iOS屏幕尺寸倍数
         */
        float getIOSDisplayScaleTimes();
        /**
         * 判断是否为Retina屏设备
         */
        bool IsIosRetina();
        /**
         * 获取设备系统版本
         */
        float GetDeviceOSVersion();
        /**
         * 获取平台发布信息
         */
        string GetPlatformStoreName();
        /**
         * 获取游戏渠道信息
         */
        string GetChannelName();
        /**
         * 获取包名
         */
        string GetPackageName();

        //Returns a device type string for the compass BI system.
        string GetCompassBIStyleDeviceType();
        //Returns the long form hardware/OS version string
        string GetDeviceOSFullname();
        // Returns the UID of device
        string GetDeviceUID();
        //Returns true if IDFA is available on this device.
        bool HasIDFA();

        #endregion
        //===================================================================================
        #region 推送
        /**
         * 推送, 注册推送消息
         */
        void RegisterNotification();

        /**
         * 推送, 取消所有推送
         */
        void ClearAllLocalNotifications();

        /**
         * 推送, 通用提升推送， iOS安卓都要使用的
         */
        void AddCommonLocalNotifications(string morrowMsg, string day357Msg, string day468Msg);
    	#endregion
        //===================================================================================
        #region GameCenter
        /**
         * GameCenter登录
         */
        void GameCenterLogin();

        /**
         * 显示GameCenter排行榜
         */
        void GameCenterShowLeaderBoard();

        /**
         * 显示GameCenter成就
         */
        void GameCenterShowAchievement();

        /**
         * Submit score to game center
         */
        void GameCenterSubmitScore(long score, string category);

        /**
         * Submit achievement to game center
         */
        void GameCenterSubmitAchievement(float percent, string achievement);

        #endregion
        //===================================================================================
        #region 视频广告
        /**
         * 是否已经执行过视频广告, Get Free锁
         */
        bool IsGetFreeUnlocked(string getFreeLockKey);
        /**
         * 对某个视频广告解锁, Get Free锁
         */
        void SetGetFreeUnlocked(string getFreeLockKey, bool value);

        /**
         * 清除the Get Free locks
         */
        void ClearGetFreeUnlocked();

        /**
         * 判断GetFree视频广告是否准备好
         * removeGetFreeByAdsRemoved => 移除广告所有视频广告锁
         * getFreeLockKey => 解锁锁
         */
        bool IsGetFreeRewardVideoReady(bool removeGetFreeByAdsRemoved = true, string getFreeLockKey = "");
        /**
         * 展示一个奖赏视频
         * removeThisGetFreeUnlocked => 移除当前GetFree解锁锁，默认会移除
         * getFreeLockKey 传入解锁锁
         */
        void PlayGetFreeRewardVideo(string getFreeLockKey, bool removeThisGetFreeUnlocked = true);

        /**
         * 获取前一个播放成功的视频广告的lock名
         */
        string GetLastRewardVideoLockKey();

        /**
         * 展示奖励网页
         */
        void ShowAwardDialog(string thisAppId, string url);

        /**
         * Unity调起给家长看的网页的方法
         */
        void ShowForParentDialog(string thisAppId, string url);
        #endregion
        //===================================================================================
        #region 网络
        /**
         * 当前网络是否可用
         */
        bool IsNetworkAvailable();

        /**
         * 是否是Wifi
         */
        bool IsWifiNetworkAvailable();
        #endregion
        //===================================================================================
        #region 友盟
        /**
         * 友盟事件上报
         */
        [System.Obsolete("弃用: 早期项目发送友盟事件的接口 游戏内事件不再使用友盟记录", true)]
        void UmengEvent(string eventId, params string[] values);
        #endregion
        //===================================================================================
        #region Hauwei
        /**
         * 华为应用内激活码
         */
        void OpenHuaWeiGiftCode();

        /**
         * 华为快活动 显示签到按钮
         */
        void ShowHuaweiSignInButton();

        /**
         * 华为快活动 隐藏签到按钮
         */
        void HideHuaweiSignInButton();

        /**
         * 获取offWall回调列表容量
         */
        int GetOnOfferwallCallbackInvokeListCount();

        /**
         * offerwall是否加载成功
         * @弃用
         */
        [System.Obsolete("弃用: Offer Wall广告是否加载成功，已废弃", true)]
        bool IsOfferwallReady();

        /**
         * offerwall显示
         * @弃用
         */
        [System.Obsolete("弃用: 展示Offer Wall广告，已废弃", true)]
        void ShowOfferwall();

        /**
         * offerwall检查奖励
         * @弃用
         */
        [System.Obsolete("弃用: 检查Offer Wall广告的奖励，已废弃", true)]
        void CheckOfferwallRewardOnStartup();
        #endregion
        //===================================================================================
		
		
         /**
         * gdpr
         * 设置广告同意状态
         */
		void SetGDPRAdsConsent(bool consent);
		
	    /**
         * gdpr
         * 获取广告同意状态
         */
		GDPRConsentStatus GetGDPRAdsConsent();
   
        //===================================================================================
        #region 界面震动
        /**
        * 界面震动
        */
        void PlayUIImpactFeedback(int type);
        #endregion
        //===================================================================================
        #region 地区
        /**
        * 获取国家标识码
        */
        string GetLocaleCountryCode();
        #endregion

            /**
         * 发送最大用户ID
         */
        void SetMaxUserID(string userID);
    }
}
