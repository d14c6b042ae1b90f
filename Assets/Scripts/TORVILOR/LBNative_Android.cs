/*
 * Routes each platform request on Android to static methods of one Java bridge class. A request is
 * an integer action code plus a single string parameter. There are three call shapes:
 * fire-and-forget, fire with a callback tag and delegate, and a blocking string return. Start must
 * run first: it marks the bridge started, updates first-run keys in PlayerPrefs, quits on a
 * package name or signature mismatch, and then asks native code to finish pending purchases.
 * Native replies such as "Y" or "1" are turned into booleans here.
 */
using System;
using System.Text;
using UnityEngine;
using System.IO;
using UnityEngine.Scripting;
/**
 * Android平台调用Native操作的实现类
 * 
 * 如果新增功能,需要在这个类中添加相应代码。
 * - 使用CallAction 方法调用native层s方法
 */
namespace TORVILOR
{
	[Preserve]
	public class LBNative_Android	: LBNative
	{
		/// <summary>
		/// Static cache of the store name; null means not fetched yet, and an empty reply is still
		/// cached.
		/// </summary>
		private static string s_storeName;

		public override void Start(string packageName, string signature, bool checkSignature = true)
		{
			Debug.Log(String.Format("LBNative_Android:Start>packageName:{0} signature{1} checkSignature{2}", packageName, signature, checkSignature));

			s_started = true;

			//低版本sdk安装后第一次运行都会多调用一次onCreate()，因此设置为第二次运行
			if (PlayerPrefs.GetInt("isFirstRunAfterInstall2", 1) == 1)
			{
				// On the first launch only the helper key is cleared; every later launch clears
				// isFirstRunAfterInstall, so that key stays set through one extra Start.
				PlayerPrefs.SetInt("isFirstRunAfterInstall2", 0);
				PlayerPrefs.Save();
			}
			else
			{
				PlayerPrefs.SetInt("isFirstRunAfterInstall", 0);
				PlayerPrefs.Save();
			}

			// The reply to action 73 must equal packageName exactly; Application.Quit only
			// requests shutdown, so the rest of Start still runs in this call.
			String android_package_name = CallAction_Retstr(73);
			if (!android_package_name.Equals(packageName)) {
				Debug.LogError("Package Name Mismatch. Android Package Name : " + android_package_name + ", Unity Package Name : " + packageName);
				Application.Quit();
			}
			if (checkSignature && !CheckAppSignature (signature)) {
				Debug.LogError("Package Signature Mismacth : " + signature);
				Application.Quit ();
			}

			CheckIapPurchaseFinish ();
		}

		public override bool CheckAppSignature (string signature)
		{
			if (GetChannelName () == "XIAOMI_CPS") {
				return true;
			}

			// Each key byte is 33 plus a remainder mod 87, since * and % bind equally and run left
			// to right, so every byte lies in 33..119.
			byte[] key = new byte[10];
			for (int i = 0; i < 10; i++) {
				key[i] = (byte)(33 + 96217 * (i + 1) % 87);
			}
			String s = CallAction_Retstr(77);
			byte[] a = System.Text.Encoding.ASCII.GetBytes(s);
			int n = a.Length;
			int j = 0;
			// Only even indexes are masked while j cycles through the 10 key bytes: byte 0 uses
			// key[0], byte 2 key[1], byte 20 key[0] again; odd bytes are unchanged.
			for (int i = 0; i < n; i += 2) {
				a[i] = (byte)(a[i] ^ key[j++]);
				if (j >= 10) j = 0; 
			}
			// The masked bytes are Base64-encoded, hashed with CryptUtils.Md5 and compared with
			// signature by ordinal, case-sensitive equality; the digest is logged only while
			// IsFirstRunAfterInstall returns true.
			s = CryptUtils.Md5 (Convert.ToBase64String (a));

			if (!signature.Equals (s)) {
				if (IsFirstRunAfterInstall()) {
					Debug.LogError ("APK Signature : " + s);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only an exact "Y" reply to action 136 sets the flag that IsUseNewAndroidAdRule reads;
		/// nothing here ever clears it.
		/// </summary>
		public override void SetTorvilorNativeAndroidVersion (int version = 2)
		{
			String r = CallAction_Retstr (136, version.ToString());
			if (r == "Y") 
			{
				PlayerPrefs.SetInt("IsNewTorvilorAndroidNativeVersion", 1);
			}
		}

		public override bool IsUseNewAndroidAdRule ()
		{
			return PlayerPrefs.GetInt ("IsNewTorvilorAndroidNativeVersion", 0) == 1;
		}

		public override void CheckIapPurchaseFinish()
		{
			CallAction_Void (137);
		}
		
		/// <summary>
		/// Each call builds a new AndroidJavaClass proxy for the bridge class and invokes a static
		/// Java method with the action code and string.
		/// </summary>
		public override void
		CallAction_Void(int actiontype, String param = "")
		{
			AndroidJavaClass acl = new AndroidJavaClass("wj.utils.LBLibraryAndroidUnity");
			acl.CallStatic("android_callaction_void", actiontype, param);
		}

		public override void
		CallAction_Void_Callback(int actiontype, int callbackTag, String param = "", Action<int, String> callbackDelegate = null)
		{
			// //设置回调委托(调用native方法前，必须先设置委托对象)
			f = callbackDelegate;

			AndroidJavaClass acl = new AndroidJavaClass("wj.utils.LBLibraryAndroidUnity");
			acl.CallStatic("android_callaction_void_callback", actiontype, callbackTag, param);
		}

		public override String
		CallAction_Retstr(int actiontype, String param = "")
		{
			AndroidJavaClass acl = new AndroidJavaClass("wj.utils.LBLibraryAndroidUnity");
			return acl.CallStatic<String>("android_callaction_retstring", actiontype, param);
		}

		public override void
		InAppPurchase(int callbackTag, String iapId, Action<int, String> callback)
		{
			if (s_iapDisabled) {
				return;
			}

			//调用Native方法
			String productId = iapId;
			CallAction_Void_Callback(11, callbackTag, productId, callback);
		}
			
		[Obsolete("弃用: 华为应用渠道同步内购信息，已移动到原生端执行，废弃", true)]
		public override void
		SyncHuaWeiStorePlist()
		{
		}

		public override void ShowMessageBox(String titleAndMessage)
		{
			CallAction_Void_Callback(7, -1, titleAndMessage);
		}

		public override void ShowMessageBoxYesNo(String titleAndMessage, int callbackTag, Action<int, string> callback)
		{
			CallAction_Void_Callback(3, callbackTag, titleAndMessage, callback);
		}

		public override void
		OpenURL(String url, bool openInApp = false)
		{
			String openUrl = url;
			// The bridge takes one string, so the in-app choice rides as a "|||1" suffix on the
			// URL sent with action 1.
			if (openInApp) openUrl += "|||1";
			CallAction_Void(1, openUrl);
		}

		public override void
		SaveTextureToSystemAlbum(Texture2D texture, String folderName = "")
		{
			String filePath = Path.Combine(CallAction_Retstr(5, folderName), LBUnityHelper.GetSystemYMDHMS() + ".png");
			LBCaptureHelper.SaveTextureToDisk(texture, filePath);
			// The file must be on disk before actions 17 and 34 are sent; the first gets the path,
			// the second no parameter.
			CallAction_Void(17, filePath);
			CallAction_Void(34);
		}

		public override void
		SaveLastScreenshotToSystemAlbum(String folderName = "")
		{
			String filePath = Path.Combine(CallAction_Retstr(5, folderName), LBUnityHelper.GetSystemYMDHMS() + ".png");
			bool bOK = LBCaptureHelper.SaveLastScreenshot(filePath, false);
			if (!bOK) return;
			CallAction_Void(17, filePath);
			CallAction_Void(34);
		}

		public static event Action<bool> OnRequestCameraPermissionCallback;
		public override bool CheckPermission(string permission)
		{
			if (CallAction_Retstr(6000, permission) == "Y")
			{
				return true;
			}
			return false;
		}
		public override void RequestCameraPermission()
		{
			CallAction_Void(6001, "android.permission.CAMERA");
		}

		#region Ads

		public override void StartBanner()
		{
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

			// Eight comma-separated fields: size, x, y, 0, 0, ad id, 0, 0; e.g. size '1', x 0, y
			// 100, id "abc" gives "1,0,100,0,0,abc,0,0".
			String menuStr = adSize + "," + x + "," + y + "," + 0 + "," + 0 + "," + adsId + "," + 0 + "," + 0;
			CallAction_Void(12, menuStr);
		}

		/**
		 * 获得实际的banner尺寸
		 */
		public override Vector2 GetBannerRealSize(char adSize)
		{
			/*
				Banner (320x50)  '1'
				Inline Rectangle (300x250)  '2'
				IAB Full Banner (468x60)  '3'
				IAB Leaderboard (728x90)  '4'
			*/
			String r = CallAction_Retstr(102, adSize.ToString());
			Vector2 realSize = LBUnityHelper.ParsePositionString(r);
			return realSize;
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

		/// <summary>
		/// Throttled to one press per 3 seconds via key playClick; the Startup interstitial shows
		/// at most once per instance and never on the first press ever, since isFirstPlay is still
		/// 1 then and is cleared only afterwards.
		/// </summary>
		public override void ShowInterstitialOnPlayButton() {
				if (!CanClick("playClick", 3f)) { 
					return ; 
				}
				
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

		#region Invocation Attribute

		// 评分
		public override void FirstTimeRating (string title, string msg, string rateUrl)
		{
			CallRating(false, title, msg, rateUrl, false);
		}

		public override string GetDeviceType()
		{
			return CallAction_Retstr(33);
		}

		public override string GetPlatformStoreName()
		{
			// The first call queries action 78; later calls reuse the static value and query again
			// only if native returned null.
			if (s_storeName == null) {
				s_storeName = CallAction_Retstr(78);
			}
			return s_storeName;
		}

		/**
		 * 渠道同步时的渠道名
		 */
		public override String GetChannelName()
		{
			// channelName starts empty, so every call queries action 126.
			String channelName = "";

			if (String.IsNullOrEmpty(channelName)) {
				channelName = CallAction_Retstr(126);
			}

			return channelName;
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
			// Only an exactly empty reply from action 105 falls back to action 112; null is
			// returned as is.
			String deviceId = CallAction_Retstr(105);
			if (deviceId == "") 
			{
				deviceId = CallAction_Retstr(112);
			}
			return deviceId;
		}

		protected override void AddLocalNotification(string notifiText, float waitSecond, bool clearAllNotifi = false, string soundFileName = "notifi.mp3")
		{
			String paramString = notifiText + "|" + waitSecond 
				+ "|" + (clearAllNotifi ? "1" : "0") + "|" + soundFileName ;
		}
		#endregion

		#region 免费获得虚拟道具视频

		public override bool IsGetFreeRewardVideoReady (bool removeGetFreeByAdsRemoved = true, string getFreeLockKey = "")
		{
			// Libii去广告功能开着时，实际显示的视频不显示广告，因此isRewardedVideoReady需返回false
			if (removeGetFreeByAdsRemoved && IsBannerRemoved()) {
				return false;
			}
			return CallAction_Retstr(52, getFreeLockKey).Equals("1");
		}
		public override void PlayGetFreeRewardVideo (string getFreeLockKey, bool removeThisGetFreeUnlocked = true)
		{
			// The key is recorded and, if asked, its unlock revoked before action 51 is sent, so
			// the item is locked from the moment playback is requested.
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
			return ;
		}
		
		public override GDPRConsentStatus GetGDPRAdsConsent()
		{
			// Always reports consent; SetGDPRAdsConsent above has no effect on this value.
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
