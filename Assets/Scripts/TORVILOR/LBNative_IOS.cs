/*
 * Implements the native bridge for iOS on the same action-code contract as the other platforms:
 * fire-and-forget calls, calls with a callback tag and delegate, and string-returning queries. The
 * store name, the channel and the signature check are fixed in C#. Banner sizes come from fixed ad
 * dimensions times a display scale, and ad consent is read back from a two-character code. Saving
 * an image writes a file first and passes its path to action 34, and local notifications drop any
 * sound name whose file is missing.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using UnityEngine.Scripting;
/**
 * iOS平台调用Native操作的实现类
 * 
 * 如果新增功能,需要在这个类中添加相应代码。
 * - 使用CallAction 方法调用native层s方法
 */
namespace TORVILOR
{
	[Preserve]
	public class LBNative_IOS	: LBNative
	{
		/// <summary>
		/// Only forwards to the base Start; no package or signature comparison happens here.
		/// </summary>
		public override void Start(string packageName, string signature, bool checkSignature = true)
		{
			base.Start(packageName, signature, checkSignature);
		}

		public override bool CheckAppSignature (string signature) {
			return true;
		}

		public override void SetTorvilorNativeAndroidVersion (int version = 2) {}
		public override bool   IsUseNewAndroidAdRule() { return false; }

		public override void CheckIapPurchaseFinish()
		{
			CallAction_Void (137);
		}
		
		public override string GetThisAppVerName()
		{
			return Application.version;
		}

		private static void ios_callaction_void(int actiontype, IntPtr param)
		{
		}

		private static void ios_callaction_void_callback(int actiontype, int callbackTag, IntPtr param)
		{
		}

		private static IntPtr ios_callaction_retstr(int actiontype, IntPtr param)
		{
			return IntPtr.Zero;
		}
		
		public override void
		CallAction_Void(int actiontype, String param = "")
		{
		}

		public override void
		CallAction_Void_Callback(int actiontype, int callbackTag, String param = "", Action<int, String> callbackDelegate = null)
		{
			//设置回调委托(调用native方法前，必须先设置委托对象)
			f = callbackDelegate;
		}

		public override String
		CallAction_Retstr(int actiontype, String param = "")
		{
			// Every action answers "unknown" here, so tests for "1" give false and tests for an
			// empty string see a non-empty value.
			return "unknown";
		}


		/* ---------------------------------------------------------------- *
		 * 轻论插件部分
		 * ---------------------------------------------------------------- */
		public override void
		InAppPurchase(int callbackTag, String iapId, Action<int, String> callback)
		{
			if (s_iapDisabled) {
				return;
			}

			//调用Native方法
			String productId = iapId;
			CallAction_Void_Callback (11, callbackTag, productId, callback);
		}

		/// <summary>
		/// iOS平台应用商店无需同步
		/// </summary>
		public override void SyncHuaWeiStorePlist()
		{
		}

		public override void ShowMessageBox(String titleAndMessage)
		{
			// Passes tag -1 and the default null delegate, so any stored callback delegate is
			// replaced with null.
			CallAction_Void_Callback(7, -1, titleAndMessage);
		}
		public override void ShowMessageBoxYesNo(String titleAndMessage, int callbackTag, Action<int, string> callback)
		{
			CallAction_Void_Callback(3, callbackTag, titleAndMessage, callback);
		}

		public override void SaveTextureToSystemAlbum(Texture2D texture, String folderName = "")
		{
			// The texture goes to a temporary file whose path is the only parameter of action 34;
			// folderName is not used.
			CallAction_Void(34 , LBCaptureHelper.SaveTextureToTemporaryFolderPath(texture));
		}
		public override void SaveLastScreenshotToSystemAlbum(String folderName = "")
		{
			String filePath = LBCaptureHelper.SaveLastScreenshot(false);
			// A null or empty path means nothing was saved, and no native call is made.
			if (String.IsNullOrEmpty(filePath)) return;
			CallAction_Void(34, filePath);
		}

		#region Ads

		public override void StartBanner()
		{
			//预加载管理
			CallAction_Void(7010);
		}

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

			String menuStr = adSize + "," + x + "," + y + "," + 0 + "," + 0 + "," + adsId + "," + 0 + "," + 0;
			CallAction_Void(12, menuStr);
		}

		/**
		 * 获得实际的banner尺寸
		 */
		public override Vector2 GetBannerRealSize(char adSize)
		{
			// Sizes other than '1' to '4' stay 0; known sizes are multiplied by
			// getIOSDisplayScaleTimes, so '4' at scale 2 gives (1456, 180).
			float w = 0, h = 0;
			/*
				Banner (320x50)  '1'
				Inline Rectangle (300x250)  '2'
				IAB Full Banner (468x60)  '3'
				IAB Leaderboard (728x90)  '4'
			*/
			if (adSize == '1') { 
				w = 320;
				h = 50;
			} else if (adSize == '2') {
				w = 300;
				h = 250;
			} else if (adSize == '3') {
				w = 468;
				h = 60;
			} else if (adSize == '4') {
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
				if (!CanClick("playClick", 3f)) { 
					return ; 
				}
				
				// The Startup interstitial shows at most once per instance and never on the press
				// that clears isFirstPlay.
				if (!mIsShowChartboostOnPlayButtonPlayed && PlayerPrefs.GetInt ("isFirstPlay", 1) != 1) {
					ShowInterstitial (ChartboostLocation.Startup);
					mIsShowChartboostOnPlayButtonPlayed = true;
				}
                if(PlayerPrefs.GetInt ("isFirstPlay", 1) == 1) {
                	PlayerPrefs.SetInt ("isFirstPlay", 0); //not first play
					PlayerPrefs.Save();
                }
		}

		#endregion

		// 评分X
		public override void FirstTimeRating (string title, string msg, string rateUrl)
		{
			// Title, message and URL are joined with commas into one string for action 124, e.g.
			// "Rate,Like it?,u".
			StringBuilder messageBuilder = new StringBuilder (title);
			messageBuilder.Append (",").Append (msg).Append (",").Append (rateUrl);

			CallAction_Void(124, messageBuilder.ToString());
		}

		public override string GetDeviceType()
		{
			return CallAction_Retstr(33);
		}

		public override string GetPlatformStoreName()
		{
			return "iOS";
		}

		/**
		 * 渠道同步时的渠道名
		 */
		public override String GetChannelName()
		{
			return "APP_STORE";
		}

		public override String GetCompassBIStyleDeviceType() {
			return CallAction_Retstr (107);
		}
		public override String GetDeviceOSFullname() {
			return CallAction_Retstr (106);
		}

		/// <summary>
		/// 获得设备ID
		/// </summary>
		/// <returns>设备唯一识别码</returns>
		public override String GetDeviceUID()
		{
			// Only an exactly empty reply from action 105 falls back to action 112.
			String deviceId = CallAction_Retstr(105);
			if (deviceId == "") 
			{
				deviceId = CallAction_Retstr(112);
			}
			return deviceId;
		}

		/// <summary>
		/// 获取是否能获取IDFA
		/// </summary>
		/// <returns><c>true</c> 有IDFA <c>false</c> 无IDFA.</returns>
		public override bool HasIDFA() {
			// True for any reply other than the empty string, including null.
			return CallAction_Retstr(105) != "";
		}

		protected override void AddLocalNotification(string notifiText, float waitSecond, bool clearAllNotifi = false, string soundFileName = "notifi.mp3")
		{
			// The file is looked for at Application.dataPath + "/../" + name; a missing file is
			// sent as an empty sound name.
			soundFileName = File.Exists(Application.dataPath + "/../" + soundFileName) ?  soundFileName: "";

			// Fields are joined with '|': text, seconds, 1 or 0 for clearing, then sound, e.g.
			// "Hi|3600|0|notifi.mp3"; waitSecond is formatted with the current culture.
			String paramString = notifiText + "|" + waitSecond 
				+ "|" + (clearAllNotifi ? "1" : "0") + "|" + soundFileName ;
			CallAction_Void(50, paramString);
		}

		#region 免费获得虚拟道具视频

		public override bool IsGetFreeRewardVideoReady (bool removeGetFreeByAdsRemoved = true, string getFreeLockKey = "")
		{
			// Libii去广告功能开着时，实际显示的视频不显示广告，因此isRewardedVideoReady需返回false
			if (removeGetFreeByAdsRemoved && IsBannerRemoved()) {
				return false;
			}
			return CallAction_Retstr(52, getFreeLockKey).Equals("1");
		}

		public override void PlayGetFreeRewardVideo(string getFreeLockKey, bool removeThisGetFreeUnlocked = true)
		{
			//调用Native方法
			s_lastWatchGetFreeLockKey = getFreeLockKey;
			if (removeThisGetFreeUnlocked) {
				SetGetFreeUnlocked(getFreeLockKey, false);
			}
			CallAction_Void(51, getFreeLockKey);
		}
		#endregion

		#region GDPR

		public override void SetGDPRAdsConsent(bool consent)
		{
			// Consent goes to action 132 as "1" or "0".
			CallAction_Void(132, consent ? "1" : "0");
		}
		
		public override GDPRConsentStatus GetGDPRAdsConsent()
		{
			// "00" or "01" mean not initialized and "10" means no consent; any other reply,
			// including "11" or "unknown", counts as consent.
			string r = CallAction_Retstr(138);
			if (r.Equals("00") || r.Equals("01"))
			{
				return GDPRConsentStatus.SDK_NOT_INITIALIZED;
			}
			else if (r.Equals("10"))
			{
				return GDPRConsentStatus.NO_USER_CONSENT;
			}
			return GDPRConsentStatus.HAS_USER_CONSENT;
		}
		#endregion

		#region 触感输出专用

		public override void PlayUIImpactFeedback(int type)
		{
			CallAction_Void(133, type.ToString());
		}

		#endregion
	}
}
