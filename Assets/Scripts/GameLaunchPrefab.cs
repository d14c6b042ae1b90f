/*
 * Boots the app. Awake installs a texture loader that decodes WebP bytes from asset bundles or
 * Resources and keeps the raw bytes in an LRU cache, then starts analytics and native-platform
 * settings. Start runs InitSingleCoroutine, which starts the native layer with the channel's
 * package name, waits for the asset bundle manager, loads the summary model and hands off to
 * GameManager.StartGame while driving the progress bar. A static part fetches native-ad timing
 * from a server into static fields that the ad widgets read. FetchAds keeps requesting feed ads on
 * that timing, and the static flags let the timing fetch succeed at most once per process.
 */
using System;
using System.Collections;
using AssetBundleBrowser.AssetBundlePacker;
using CommonUI;
using DG.Tweening;
using DownloadModule;
using TORVILOR;
using LitJson;
using MainApp.Scripts.Common;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AssetBundleManager = AssetBundleBrowser.AssetBundlePacker.AssetBundleManager;
using ResourcesManager = AssetBundleBrowser.AssetBundlePacker.ResourcesManager;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

public class GameLaunchPrefab : MonoBehaviour
{
    public static string _baseTestUrl = "http://192.168.0.152:28081";
    public static string _baseUrl = "https://status.example/";

    /// <summary>
    /// Seconds between native ad refreshes in FetchAds. These three defaults stay in force until
    /// GetServerAdsRefreshTime replaces them from a successful reply.
    /// </summary>
    public static int adsFreshTime = 90;
    /// <summary>
    /// Seconds AfterTenSecendsShowAds waits after an ad is closed before showing ads again.
    /// </summary>
    public static int adsClosedAgainShowTime = 10;
    /// <summary>
    /// NativeAdUIAdapter divides this by 100 to scale the close button, so 150 makes it 1.5 times
    /// its size.
    /// </summary>
    public static int adsClosedValideClickRegin = 100; //点击区域比例,默认是100

    private LaunchSceneScript mLaunchSceneScript;

    /// <summary>
    /// Once any reply arrives, the success flag stays true for the rest of the process, and the
    /// in-progress flag blocks overlapping requests. FethAdsFreshTimes checks both.
    /// </summary>
    public static bool s_isGetAdsFreshTimesSucess = false;
    public static bool s_isGetingAdsFreshTimes = false;

    private bool isInitError;
    private bool isContinueInit; //非空状态的执行下面的代码
    private float progress;

    /// <summary>
    /// Retry counter shared by the recursive GetServerAdsRefreshTime calls and reset on each new
    /// fetch.
    /// </summary>
    private static int againTimes = 0;
    /// <summary>
    /// Set only by OnPullNativeAdSucceeded and polled by CheckAndShowFirstAds; nothing here resets
    /// it.
    /// </summary>
    private bool isloadAds;

    private void Awake() {

        // The loader receives either 'bundle|asset' or a plain Resources path, and returns a
        // texture decoded from WebP, or null when decoding fails.
        DynamicAssetManager.LoadTextureDelegate = (path, writable, hasAlpha) =>
        {
            var pathParts = path.Split('|');


            var lruCachePath = LBNative.Instance.GetWritableFolderPath("LRU_Webp") + "/";

            bool isUseLRU = true; //是否使用Lru
            // Two parts means an asset inside a downloaded bundle. Bundles under the pattern
            // folders bypass the cache. Others are keyed by bundle file name and asset file name,
            // so 'x/patterns_a|pic01' gives LRU_Webp/patterns_a/pic01.
            if (pathParts.Length > 1)
            {
                if (pathParts[0].Contains("[PersistentData]/pattern/") ||
                    pathParts[0].Contains("[PersistentData]/DownloadAsset/pattern/"))
                {
                    isUseLRU = false;
                    Debug.Log(pathParts[0] + " 不使用 Lru ");
                }
                else
                {
                    string folderPath = "LRU_Webp/" + System.IO.Path.GetFileName(pathParts[0]) + "/";
                    LBNative.Instance.GetWritableFolderPath(folderPath);

                    lruCachePath += System.IO.Path.GetFileName(pathParts[0]) + "/" +
                                    System.IO.Path.GetFileName(pathParts[1]);
                }
            }
            else
            {


                // For a plain path, folder and file are both the path's file name, so
                // 'Textures/cover' is keyed LRU_Webp/cover/cover. The path returned by
                // GetWritableFolderPath is not used.
                string folderPath = "LRU_Webp/" + System.IO.Path.GetFileName(path) + "/";
                Debug.Log(lruCachePath + " folderPath " + folderPath);
                LBNative.Instance.GetWritableFolderPath(folderPath);
                lruCachePath += System.IO.Path.GetFileName(path) + "/" + System.IO.Path.GetFileName(path);
            }
            Debug.Log("LRU " + lruCachePath + "  Path:" + path);
            byte[] data = null;

            // A cache hit reads the stored WebP bytes. A miss loads the TextAsset from the bundle
            // or from Resources and takes its bytes.
            if (pathParts.Length > 1)
            {
                if (LBLibraryLRUCache.LRUManager.Instance.HasKey(lruCachePath))
                {
                    data = LBLibraryLRUCache.LRUManager.Instance.ReadFile(lruCachePath);
                }
                else
                {

                    data = MonoSingleton<DownloadAssetBundleManager>.Instance.LoadAsset<TextAsset>(pathParts[0], pathParts[1]).bytes;
                }
            }
            else
            {
                if (LBLibraryLRUCache.LRUManager.Instance.HasKey(lruCachePath))
                {
                    data = LBLibraryLRUCache.LRUManager.Instance.ReadFile(lruCachePath);
                }
                else
                {
                    data = ResourcesManager.Load<TextAsset>(path, false).bytes;
                }

            }



            // Both sources decode the same way, and a failed decode returns null before anything
            // is written to the cache.
            WebP.Error webpError = default(WebP.Error);
            var texture =
                WebP.Texture2DExt.CreateTexture2DFromWebP(data, false, true, ref webpError, writable, null, hasAlpha);
            if (webpError != WebP.Error.Success)
            {
                Debug.LogErrorFormat("加载WebP二进制失败 {0}", path);
                return null;
            }

            // Only the raw WebP bytes are cached, not the texture, and only on a miss with
            // non-empty data, so each key is written once.
            if (isUseLRU)
            {
                if (!LBLibraryLRUCache.LRUManager.Instance.HasKey(lruCachePath))
                {
                    if (data.Length > 0)
                        LBLibraryLRUCache.LRUManager.Instance.WriteFile(lruCachePath, data);
                }
            }
            return texture;
        };


        // Automatic GC calls are turned off in DynamicAssetManager, and analytics start events are
        // sent before any scene loading.
        MonoSingleton<DynamicAssetManager>.Instance.isAutoCallSystemGC = false;
        MagicTavernHelper.Init("YOUR_MT_APP_ID", "YOUR_MT_APP_KEY");
        MagicTavernHelper.TriggerAppStartEvent();
        // For every channel other than APP_STORE, the more-games callback only prints a line and
        // the native Android version is set to 2.
        if (LBNative.Instance.GetChannelName() != "APP_STORE") LBNative.Instance.OnMoreGameButtonClickedCallback += () =>
        {
            print("Show MoreGame: Send MT Event!");

        };

        AppsFlyerEventHelper.Init("YOUR_APPSFLYER_APP_ID");

        if (LBNative.Instance.GetChannelName() != "APP_STORE")
        {
            LBNative.Instance.SetTorvilorNativeAndroidVersion(2);
        }
        // Single touch only, for the whole app.
        Input.multiTouchEnabled = false;


        // ResourcesManager's game folder comes from the settings asset's GameName and is set here,
        // before Start begins loading.
        ResourcesManager.SetGameFolderName(SettingReader.ScriptableObject.GameName);
    }

    private IEnumerator Start() {
        
        mLaunchSceneScript = FindObjectOfType<LaunchSceneScript>();
		yield return InitSingleCoroutine ();
    }

    /// <summary>
    /// Static so the ad close button can start it through CoroutineManager after destroying its own
    /// object. The wait is read when the coroutine runs, so a server value fetched earlier applies.
    /// </summary>
    public static IEnumerator AfterTenSecendsShowAds()
    {
        Debug.LogError("原生广告:adsClosedAgainShowTime="+ adsClosedAgainShowTime);
        yield return new WaitForSeconds(adsClosedAgainShowTime);
        ColorMyWorld.AdUtil.ShowNativeAds();
    }

    IEnumerator InitSingleCoroutine() {
        string channelName = LBNative.Instance.GetChannelName();
        
        Debug.Log("CHANNEL:" + channelName);
        
        // Native action 137 reports purchases through the callback. A tag of -1 for a product the
        // native side says is purchased marks it purchased locally.
        LBNative.Instance.CallAction_Void_Callback(
            137, -1, "", (callbackTag,
            callbackValue) =>
            {
                if (callbackTag == -1 && LBNative.Instance.IsInAppPurchased(callbackValue))
                {
                    LBNative.Instance.SetInAppPurchased(callbackValue, true);
                }
            });


        var channelInfo = CommonTemplateByte.Instance.Tem(channelName);

        // An unknown channel falls back to the fixed template, so PACKAGE_NAME below is never read
        // from null.
        if (channelInfo == null)
        {
            Debug.LogError("Null channelInfo");
            channelInfo = CommonTemplateByte.Instance.Tem("OPPO"); 
        }
        LBNative.Instance.Start(channelInfo.PACKAGE_NAME, SettingReader.ScriptableObject.signature);

        // Blocks until the asset bundle manager reports it is ready; the native start and the
        // purchase query have already been issued.
        yield return new  WaitUntil(()=>(MonoSingleton<AssetBundleManager>.Instance.WaitForLaunch()));

        var gameName = SettingReader.ScriptableObject.GameName;
        // LoadSummaryInfo sets isInitError when no summary loads, and InitSingleGameInfo then
        // returns at once either way.
        yield return LoadSummaryInfo(channelName);
        yield return InitSingleGameInfo();
        
        
        Image cover = GameObject.Find("LaunchCanvas/LauchPanel/progress").GetComponent<Image>();
        Image progressBar = cover.transform.Find("bar").GetComponent<Image>();
        
        // The progress cover fades in over 0.15 s, and one frame passes before the game starts.
        cover.DOFade(1,0.15f);
        yield return null;
        
        
        //非空状态的执行下面的代码
        if (!isInitError && !isContinueInit)
        {
            // With bundles, the first half of the bar follows download progress: 30 of 60 done
            // gives progress 0.5 and fillAmount 0.25. Without bundles, progress jumps to 0.99 and
            // the bar to half.
            if (SettingReader.ScriptableObject.isLoadFromAssetBundle) {
                MonoSingleton<GameManager>.Instance.OnAssetBundleDownloadUpdate = (f, f1, arg3) =>
                {
                    progress = f / f1;
                    progressBar.fillAmount = progress / 2;
                };
            }
            else {
                progress = 0.99f;
                progressBar.fillAmount = 0.5f;
            }

            
            Debug.Log("===>"+ gameName);
            // Once GameManager starts the game, the loading scene is loaded asynchronously.
            MonoSingleton<GameManager>.Instance.OnStartGameCallback = () =>
            {
                SceneResourcesManager.LoadSceneAsync("p008_1_Loading");
            };
            MonoSingleton<GameManager>.Instance.StartGame(gameName);
        }
        
        // The coroutine, and so Start, finishes only after progress reaches 0.99.
        while (progress < 0.99f)
        { 
            yield return null;
        }
        
    }
    void OnStartGame()
    {
        // Starts the timing fetch and the endless ad loop; FetchAds runs on GameManager's
        // coroutine host.
        FethAdsFreshTimes();
        MonoSingleton<GameManager>.Instance.StartCoroutine(FetchAds());
    }

    private void OnPullNativeAdSucceeded(string value)
    {
        isloadAds = true;
    }

    public static  void FethAdsFreshTimes()
    {
        // Returns early after a successful reply or while a request is running, so repeated calls
        // from the ad loop cost nothing.
        if(s_isGetAdsFreshTimesSucess||s_isGetingAdsFreshTimes)
            return;
        againTimes = 0;
        s_isGetingAdsFreshTimes = true;
        (MonoSingleton<GameManager>.Instance).StartCoroutine(GetServerAdsRefreshTime());
    }

    private static  IEnumerator GetServerAdsRefreshTime()
    {
        string url = string.Format("https://status.example/review_app/h5/ad_param/v1?channel={0}&appId=com.example.h5g212&appVersion={1}",
            LBNative.Instance.GetChannelName(), Application.version);
        Debug.LogError("GetServerAdsRefreshTime:" + url);
        using UnityWebRequest webRequest = new UnityWebRequest(new Uri(url.Trim()));
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        // The request carries the channel name and app version. HTTP or network errors retry by
        // nesting the same coroutine up to three times, so at most four requests are made.
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.LogError("GetServerAdsRefreshTime:" + url + "=>" + webRequest.error);
            if (againTimes < 3)
            {
                againTimes++;
                Debug.LogError("GetServerAdsRefreshTime:" + url + "=>againTimes=" + againTimes);
                yield return GetServerAdsRefreshTime();
            }
        }
        else
        {
            // Any reply counts as success, even if parsing fails below, so later calls do not ask
            // again.
            s_isGetAdsFreshTimesSucess = true;
            s_isGetingAdsFreshTimes = false;
            string result = webRequest.downloadHandler.text;
            Debug.LogError("GetServerAdsRefreshTime:" + url + "=>" + result);
            try
            {
                C_AdsRefreshTime adsFreshTimes = JsonMapper.ToObject<C_AdsRefreshTime>(result);
                // Values change only when msg is exactly 'successfully'. Parse exceptions are
                // logged and leave the defaults in place.
                if (adsFreshTimes.msg == "successfully")
                {
                    adsClosedAgainShowTime = adsFreshTimes.data.nativeNextTime;
                    adsFreshTime = adsFreshTimes.data.nativeRefTime;
                    adsClosedValideClickRegin = adsFreshTimes.data.nativeCloseButtRange;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        // Clears the in-progress flag after success and after the last failed retry, so a later
        // call can try again if none succeeded.
        s_isGetingAdsFreshTimes = false;
        yield return null;
    }


    /// <summary>
    /// Repeats until a NativeAdUI exists. Each round requests the feed, then checks isloadAds up to
    /// six times with G.FiveSeconds between checks. A loaded ad triggers the timing fetch and a
    /// second feed request, then exits. Otherwise TryGetNativeAdInfo is called and the round
    /// repeats after G.QuarterSeconds.
    /// </summary>
    IEnumerator CheckAndShowFirstAds()
    {
        bool Jump = false;
        while (!NativeAdUI.Instance)
        {
            LBNative.Instance.ShowFeedList();
            if (!NativeAdUI.Instance)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (isloadAds)
                    {
                        FethAdsFreshTimes();
                        LBNative.Instance.ShowFeedList();
                        Jump = true;
                        break;
                    }

                    yield return G.FiveSeconds; //每次请求后5s测试有没有广告，如果没有
                }

                LBNative.Instance.TryGetNativeAdInfo();
            }

            if (Jump)
            {
                break;
            }

            yield return G.QuarterSeconds;
        }

        yield return null;
    }
    IEnumerator FetchAds()
    {
        yield return CheckAndShowFirstAds();
        // Endless refresh. adsFreshTime is read on each pass, so a server value applies from the
        // next wait; the default wait is 90 s.
        while (true)
        {
            Debug.LogError("原生广告:adsFreshTime="+ adsFreshTime);
            yield return new WaitForSeconds(adsFreshTime);
            FethAdsFreshTimes();
            LBNative.Instance.ShowFeedList();
            LBNative.Instance.TryGetNativeAdInfo();
        }
    }

    IEnumerator LoadSummaryInfo(string channelName) {
        Debug.Log("GameLaunch ----> LoadSummaryInfo");
        yield return SummaryModel.Load(SettingReader.ScriptableObject.MainAppName, channelName);
        // A null summary marks initialisation as failed, which skips StartGame in
        // InitSingleCoroutine.
        if (SummaryModel.Instance == null) {
            isInitError = true;
        }
    }
    IEnumerator InitSingleGameInfo() {
        if (isInitError) yield break;
        yield break;
    }
}
