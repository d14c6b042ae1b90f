/*
 * Runs a cross-promotion ("more games") service: DoInit starts one coroutine loop that fetches
 * entry-icon data and interstitial ad data from a server, caches icon images as PNG files and
 * interstitial videos under persistentDataPath, and uploads queued report events in small batches.
 * Icon caching uses a URL-to-path dictionary persisted in PlayerPrefs, and report events are JSON
 * strings in a static queue persisted under a second PlayerPrefs key. Interstitials wait in a
 * queue that currentInterstitial reads from lazily, and isInterstitialReady moves video items
 * whose file is not cached yet to the back of the queue. UI code reads display models through
 * GetRandomIcon, GetBanners, GetTables and GetInterstitialDisplayModel, whose textures are null
 * while a download is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORVILOR;
using ContainerCoreMain;
using com.force.json;
using UnityEngine;
using UnityEngine.Networking;


namespace MoreGame
{
  public class PromoteManager : MonoSingleton<PromoteManager>
  {
    /// <summary>
    /// Maps an image URL to its local PNG path. OnTextureFetched fills it, and InitDict reloads it
    /// from PlayerPrefs, keeping only entries whose file still exists.
    /// </summary>
    private readonly Dictionary<string, string> mCachedTextures = new Dictionary<string, string>();
    /// <summary>
    /// URLs with a download in flight, so repeated GetTexture calls for one URL start a single
    /// request. OnTextureFetched removes the URL when it arrives.
    /// </summary>
    private readonly List<string> mDownloading = new List<string>();
    private static MoreGameDataModel mMoreGameData;
    /// <summary>
    /// Set from the icon-info response when its act is 1, and read by GetEntryTexAction and
    /// PreloadImages.
    /// </summary>
    private MoreGameEntryData[] mMoreGameEntryDataList;
    private bool isInited;
    /// <summary>
    /// Becomes true once the server answers with act 0 or 1. DoWork requests entry data on every
    /// pass until then.
    /// </summary>
    private bool isMoreGameEntryDataFetchFinished;

    /// <summary>
    /// PlayerPrefs key whose value holds one "url|path" line per cached texture.
    /// </summary>
    private static string CACHE_KEY = "more_game_texs";

    /// <summary>
    /// Cap on queued reports: ReportAd drops the oldest one once 2000 are queued.
    /// </summary>
    private const int SaveMaxNum = 2000;
    /// <summary>
    /// Number of queued reports DoWork sends on each pass of its loop.
    /// </summary>
    private const int SendNumPer = 5;
    /// <summary>
    /// Static, so it outlives one instance; it is persisted with "+++" after each entry.
    /// </summary>
    private static Queue<string> mReportLog = new Queue<string>(64);
    /// <summary>
    /// Set by ReportAd and cleared by SaveReportLog, so an offline pass rewrites PlayerPrefs only
    /// when something new was queued.
    /// </summary>
    private static bool mNeedToSave = false;
    private const string MORE_GAME_REPORT_EVENT = "MORE_GAME_REPORT_EVENT";

    /// <summary>
    /// Gates every Log method below. The runtime debug command registered in DoInit toggles it.
    /// </summary>
    public static bool isPromoteLogEnabled = false;

    private void Start()
    {
      // Reloads reports persisted by a previous session into the static queue.
      InitReportLog();
    }

    /// <summary>
    /// Prefixes "PROMOTE: " and writes only while logging is enabled.
    /// </summary>
    public static void Log(string msg, UnityEngine.Object context = null)
    {
      if (isPromoteLogEnabled)
      {
        msg = "PROMOTE: " + msg;
        if (context == null) Debug.Log(msg);
        else Debug.Log(msg, context);
      }
    }

    public static void LogError(string msg, UnityEngine.Object context = null)
    {
      if (isPromoteLogEnabled)
      {
        msg = "PROMOTE: " + msg;
        if (context == null) Debug.LogError(msg);
        else Debug.LogError(msg, context);
      }
    }

    /// <summary>
    /// The exception overload passes the exception through without the prefix.
    /// </summary>
    public static void LogError(System.Exception e, UnityEngine.Object context = null)
    {
      if (isPromoteLogEnabled)
      {
        if (context == null) Debug.LogError(e);
        else Debug.LogError(e, context);
      }
    }

    public static void LogWarning(string msg, UnityEngine.Object context = null)
    {
      if (isPromoteLogEnabled)
      {
        msg = "PROMOTE: " + msg;
        if (context == null) Debug.LogWarning(msg);
        else Debug.LogWarning(msg, context);
      }
    }

    public bool isChinese { get { return I18N.isChinese; } }

    /// <summary>
    /// Example: queue [A uncached video, B picture]. A is recycled, giving queue [B, A], and B is
    /// not recycled, so the recursive read checks B and returns true. If B were also an uncached
    /// video, B would be recycled and A would come back flagged, so the flags are reset and false
    /// is returned.
    /// </summary>
    public bool isInterstitialReady
    {
      get
      {
        // The queue is empty and nothing is held, so a fetch is still pending or failed.
        if ((mInterstitialData == null || mInterstitialData.Count == 0) && currentInterstitial == null)
        {
          Log("INTERSTITIAL: count==0  <----http://gamepromote.example/promote_app/cross/ad_info/v1");
          return false;
        }
        if (currentInterstitial == null) return false;
        if (isIntertitialVideo)
        {
          // A picture item is ready at once, but a video item is ready only once its file is on
          // disk.
          if (File.Exists(PromoteManager.Instance.GetVideoFullLocalPath(currentInterstitial.materialsVid.vid))) return true;
          //recycle uncached video in case of abuse of jump
          Recycle();
          if (currentInterstitial == null) return false;
          // A recycled item coming back means the whole queue has been cycled once without a
          // cached video. Clearing the flags starts a fresh cycle on the next call, and returning
          // false stops the recursion.
          if (currentInterstitial.isRecycled) foreach (var q in mInterstitialData) q.isRecycled = false;
          else return isInterstitialReady;
          Log("INTERSTITIAL: video not cached");
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Requires a non-null currentInterstitial. It restarts caching, which also counts a try toward
    /// willDrop, then moves the item to the queue tail and clears the slot so the next read
    /// dequeues another item.
    /// </summary>
    private void Recycle()
    {
      Log("INTERSTITIAL: recycle not cached data");
      CacheVideo(currentInterstitial);
      currentInterstitial.isRecycled = true;
      mInterstitialData.Enqueue(currentInterstitial);
      currentInterstitial = null;
    }

    /// <summary>
    /// Reads currentInterstitial without a null check, so callers test it first.
    /// </summary>
    public bool isIntertitialVideo
    {
      get { return currentInterstitial.materialType == "vid"; }
    }

    private InterstitialDataModel _currentInterstitial;

    /// <summary>
    /// The first read after the slot is cleared dequeues an item. If that item is flagged willDrop,
    /// the next item is taken as it is, so at most one item is skipped per read.
    /// </summary>
    public InterstitialDataModel currentInterstitial
    {
      get
      {
        if (_currentInterstitial == null && mInterstitialData.Count > 0)
        {
          _currentInterstitial = mInterstitialData.Dequeue();
          if (_currentInterstitial.willDrop)
          {
            Log("INTERSTITIAL: video cache failed, tried 3 times");
            if (mInterstitialData.Count > 0)
            {
              _currentInterstitial = mInterstitialData.Dequeue();
            }
            else
              _currentInterstitial = null;
          }
        }
        return _currentInterstitial;
      }
      // The assigned value is ignored: any assignment clears the slot, and the next read dequeues
      // a fresh item.
      set { _currentInterstitial = null; }
    }

    /// <summary>
    /// DoWork refills this queue whenever it holds fewer than 2 items.
    /// </summary>
    Queue<InterstitialDataModel> mInterstitialData = new Queue<InterstitialDataModel>();

    /// <summary>
    /// Returns null unless isInterstitialReady. Material fields become "" when that material block
    /// is absent. pictureId and pictureName both carry the picture URL.
    /// </summary>
    public DisplayInterstitialModel GetInterstitialDisplayModel()
    {
      if (isInterstitialReady)
      {
        return new DisplayInterstitialModel()
        {
          videoUrl = currentInterstitial.materialsVid != null ? currentInterstitial.materialsVid.vid : "",
          gameName = currentInterstitial.appName,
          gameDesc = currentInterstitial.materialsVid != null ? currentInterstitial.materialsVid.desc : "",
          gameIconUrl = currentInterstitial.icon,
          videoSkipDelay = currentInterstitial.videoJumpDelay,
          isShowSkip = currentInterstitial.isVideoSkip,
          bgUrl = currentInterstitial.materialsVid != null ? currentInterstitial.materialsVid.pic : "",
          appLink = currentInterstitial.appLink,
          pictureId = currentInterstitial.materialsPic != null ? currentInterstitial.materialsPic.pic : "",
          pictureName = currentInterstitial.materialsPic != null ? currentInterstitial.materialsPic.pic : "",
          videoName = currentInterstitial.materialsVid != null ? currentInterstitial.materialsVid.name : "",
          videoId = currentInterstitial.materialsVid != null ? currentInterstitial.materialsVid.vid : "",
        };
      }
      return null;
    }

    SystemLanguage mLanguage = SystemLanguage.English;

    Texture2D mDefaultIcon;
    Texture2D[] mDefaultIcons;
    public Texture2D defaultIcon
    {
      // Loaded from Resources on first access. Unity's bool test also treats a destroyed texture
      // as missing, so it is reloaded.
      get { return mDefaultIcon ? mDefaultIcon : (mDefaultIcon = Resources.Load<Texture2D>("lbmoregame_button_default")); }
    }

    /// <summary>
    /// The bundled icon is named after the key's text before the first '_'. For example, key
    /// "abc_1" loads "moregame/defaulticons/abc". Returns null when there is no pair or no matching
    /// texture.
    /// </summary>
    public DisplayModel GetRandomDefault()
    {
      var kv = I18N.GetRandomPromoteGame();
      if (kv == null) return null;
      var defTexture = Resources.Load<Texture2D>("moregame/defaulticons/" + kv.key.Split('_')[0]);
      if (defTexture) return new DisplayModel
      {
        icon = defTexture,
        link = kv.value,
        markType = "ad",
        roundAngle = 30
      };
      return null;
    }

    /// <summary>
    /// False both before the fetch ends and when the server sent an empty list.
    /// </summary>
    public bool IsEntryDataReady { get { return isMoreGameEntryDataFetchFinished && mMoreGameEntryDataList.IsNotEmpty(); } }

    /// <summary>
    /// Forces a download of both icon sizes for each entry, bypassing the disk cache, and waits
    /// G.FiveSeconds between entries to spread the requests out.
    /// </summary>
    IEnumerator PreloadImages()
    {
      if (mMoreGameEntryDataList != null)
      {
        foreach (var t in mMoreGameEntryDataList)
        {
          GetTexture(t.highIconUrl, true);
          GetTexture(t.lowIconUrl, true);
          yield return G.FiveSeconds;
        }
      }
    }

    /// <summary>
    /// Takes at most the first 5 banner items and requires mMoreGameData to be set. Icons and
    /// banners are null until their downloads finish, and textureId is the last path segment of the
    /// banner URL.
    /// </summary>
    public List<DisplayModel> GetBanners()
    {
      var models = new List<DisplayModel>();
      var num = Mathf.Min(5, mMoreGameData.appBannerData.Count);
      for (int i = 0; i < num; i++)
      {
        var bannerItem = mMoreGameData.appBannerData[i];
        var model = new DisplayModel()
        {
          appName = bannerItem.appName,
          icon = GetTexture(bannerItem.icon),
          desc = bannerItem.desc,
          banner = GetTexture(bannerItem.banPic),
          textureId = bannerItem.banPic.Split('/').Last(),
          launchUrl = bannerItem.launchUrl,
          packageName = bannerItem.appId,
          link = bannerItem.link,
        };
        models.Add(model);
      }
      return models;
    }

    /// <summary>
    /// Takes every table item and sets the install button text by language.
    /// </summary>
    public List<DisplayModel> GetTables()
    {
      var models = new List<DisplayModel>();
      var num = mMoreGameData.appTableData.Count;
      for (int i = 0; i < num; i++)
      {
        var tableItem = mMoreGameData.appTableData[i];
        var model = new DisplayModel()
        {
          appName = tableItem.appName,
          icon = GetTexture(tableItem.icon),
          desc = tableItem.desc,
          banner = GetTexture(tableItem.banPic),
          buttonText = isChinese ? "安装" : "Install",
          textureId = tableItem.banPic.Split('/').Last(),
          launchUrl = tableItem.launchUrl,
          packageName = tableItem.appId,
          link = tableItem.link,
        };
        models.Add(model);
      }
      return models;
    }

    [System.Obsolete]
    public DisplayModel GetInterstitialInfo()
    {
      // Obsolete: returns an empty model, or null when the queue is null.
      if (mInterstitialData == null)
      {
        return null;
      }
      var model = new DisplayModel();
      return model;
    }

    protected override void Init()
    {
      DoInit();
    }

    /// <summary>
    /// isInited keeps the loop and the debug command to one registration. OnDestroy resets the
    /// flag.
    /// </summary>
    public void DoInit()
    {
      if (!isInited)
      {
        StartCoroutine(DoWork());
        isInited = true;


        // Registers a debug command built from a sequence of screen corners. Its callback switches
        // promote logging on or off.
        RuntimeDebug.CreateRuntimeCommand("PromoteLogSwitcher", new RuntimeDebug.CommandPosEnum[]
        {
          RuntimeDebug.CommandPosEnum.TopLeft,
          RuntimeDebug.CommandPosEnum.BottomRight,
          RuntimeDebug.CommandPosEnum.TopLeft,
          RuntimeDebug.CommandPosEnum.BottomRight,
          RuntimeDebug.CommandPosEnum.TopLeft
        }, (isEnabled) =>
        {
          isPromoteLogEnabled = isEnabled;
        });
      }
    }

    /// <summary>
    /// Returns null until entry data arrives. With an empty list it returns a model with empty
    /// strings, a null icon and roundAngle 30. Otherwise it uses a random entry's low-resolution
    /// icon.
    /// </summary>
    public DisplayModel GetEntryTexAction()
    {
      if (mMoreGameEntryDataList != null)
      {
        var iconUrl = string.Empty;
        var link = string.Empty;
        string markType = string.Empty;
        var roundAngle = 30;

        if (mMoreGameEntryDataList.IsNotEmpty())
        {
          var entryInfo = mMoreGameEntryDataList.GetRandom();
          iconUrl = entryInfo.lowIconUrl;
          link = entryInfo.appLaunchUrl;
          markType = entryInfo.markType;
          roundAngle = entryInfo.roundAngle;
          Log("MoreGame Internal Get Random:" + entryInfo.appLaunchUrl);
        }
        return new DisplayModel
        {
          icon = GetTexture(iconUrl),
          iconUrl = iconUrl,
          textureId = iconUrl.Split('/').Last(),
          link = link,
          markType = markType,
          roundAngle = roundAngle
        };
      }
      return null;
    }

    /// <summary>
    /// Prefers a random URL that already has a cached file, then looks up its link among table
    /// items. The link stays empty when that URL belongs to a banner or entry icon. With nothing
    /// cached, it falls back to a random table item.
    /// </summary>
    public DisplayModel GetTexAction()
    {
      if (mMoreGameData != null)
      {
        var icon = string.Empty;
        var link = string.Empty;
        if (mCachedTextures.Count > 0)
        {
          icon = mCachedTextures.Keys.ToList().GetRandom();
          foreach (var tableItem in mMoreGameData.appTableData)
          {
            if (tableItem.icon == icon)
            {
              Log("MoreGame Internal Get Cached:" + tableItem.link);
              link = tableItem.link;
              break;
            }
          }
        }
        else if (mMoreGameData.appTableData.IsNotEmpty())
        {
          var tableItem = mMoreGameData.appTableData.GetRandom();
          icon = tableItem.icon;
          link = tableItem.link;
          Log("MoreGame Internal Get Random:" + tableItem.link);
        }
        return new DisplayModel
        {
          icon = GetTexture(icon),
          textureId = icon.Split('/').Last(),
          link = link,
        };
      }
      return null;
    }

    /// <summary>
    /// Rebuilds the texture cache from PlayerPrefs, then saves it again so entries whose files are
    /// gone are pruned from storage.
    /// </summary>
    void InitDict()
    {
      mCachedTextures.Clear();
      string str = PlayerPrefs.GetString(CACHE_KEY, "");
      if (string.IsNullOrEmpty(str))
      {
        return;
      }
      string[] split = str.Split('\n');
      foreach (var keyValue in split)
      {
        var kv = keyValue.Split('|');
        // A line must split into exactly two parts, so a URL or path containing '|' is skipped.
        if (kv.Length == 2)
        {
          var key = kv[0];
          var value = kv[1];
          if (File.Exists(value))
          {
            mCachedTextures.Add(key, value);
          }
        }
      }
      SaveDict();
    }

    /// <summary>
    /// Appends the persisted entries to whatever the static queue already holds. Empty pieces
    /// between separators are dropped.
    /// </summary>
    void InitReportLog()
    {
      var str = PlayerPrefs.GetString(MORE_GAME_REPORT_EVENT);
      var log = str.Split(new[] { "+++" }, System.StringSplitOptions.RemoveEmptyEntries);
      foreach (var s in log)
      {
        mReportLog.Enqueue(s);
      }
    }

    /// <summary>
    /// Writes each cached URL and path as one "url|path" line, in the format InitDict parses.
    /// </summary>
    void SaveDict()
    {
      StringBuilder sb = new StringBuilder();
      foreach (var url in mCachedTextures.Keys)
      {
        var path = mCachedTextures[url];
        sb.AppendLine(url + "|" + path);
      }
      PlayerPrefs.SetString(CACHE_KEY, sb.ToString());
      PlayerPrefs.Save();
    }

    public Texture2D GetTexture(string url)
    {
      return GetTexture(url, false);
    }

    /// <summary>
    /// Returns a texture at once only from a valid disk cache; otherwise it starts a download, once
    /// per URL, and returns null, and a later call finds the file. isForFetching skips the cache
    /// lookup so the image is fetched again. Each cache hit creates a new Texture2D that the caller
    /// owns.
    /// </summary>
    public Texture2D GetTexture(string url, bool isForFetching)
    {
      if (string.IsNullOrEmpty(url))
      {
        return null;
      }
      if (!isForFetching && mCachedTextures.ContainsKey(url))
      {
        var path = mCachedTextures[url];
        if (G.IsCacheValid(path))
        {
          try
          {
            // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded PNG.
            Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.LoadImage(System.IO.File.ReadAllBytes(path));
            texture.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
            texture.name = texture.GetInstanceID().ToString();
            return texture;
          }
          catch (System.Exception e)
          {
            LogError(e);
            return null;
          }
        }
      }
      if (!mDownloading.Contains(url))
      {
        // The callback passes isDisposeTex true, so the downloaded texture is destroyed once it is
        // written to disk.
        StartCoroutine(CommonRequests.RequestImage(url, (texture2D, s) => { OnTextureFetched(texture2D, s, true); }));
        mDownloading.Add(url);
      }
      return null;
    }

    /// <summary>
    /// Never returns null. It tries an entry model with a loaded icon (or any entry model when
    /// isSelfFetchEnable), then a bundled default, then a model holding only defaultIcon.
    /// </summary>
    public DisplayModel GetRandomIcon(bool isSelfFetchEnable = false)
    {
      if (IsEntryDataReady)
      {
        var entryModel = GetEntryTexAction();
        if (entryModel != null && (entryModel.icon || isSelfFetchEnable))
        {
          return entryModel;
        }
      }
      var defaultModel = GetRandomDefault();
      if (defaultModel != null)
      {
        return defaultModel;
      }
      return new DisplayModel() { icon = defaultIcon };
    }

    /// <summary>
    /// Writes the texture as PNG into "more_game", replacing any file of the same name. Callers
    /// pass the last URL segment, so two URLs ending in the same segment share one file.
    /// </summary>
    string SaveImage(Texture2D texture, string name, bool disposeTex = true)
    {
      var path = Application.persistentDataPath + "/more_game";
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      var filePath = path + "/" + name;
      if (File.Exists(filePath))
      {
        System.IO.File.Delete(filePath);
      }
      System.IO.File.WriteAllBytes(filePath, texture.EncodeToPNG());
      if (disposeTex)
      {
        // Destroys the texture and forces a garbage collection when the caller hands over
        // ownership.
        DestroyImmediate(texture);
        System.GC.Collect();
      }
      return filePath;
    }

    /// <summary>
    /// Clears the in-flight mark and records the saved path. The dictionary reaches PlayerPrefs
    /// only at the next SaveDict, in InitDict or OnDestroy.
    /// </summary>
    public void OnTextureFetched(Texture2D texture, string url, bool isDisposeTex = true)
    {
      if (mDownloading.Contains(url))
        mDownloading.Remove(url);
      string[] urlParts = url.Split('/');
      var name = urlParts[urlParts.Length - 1];
      var path = SaveImage(texture, name, isDisposeTex);
      mCachedTextures[url] = path;
    }

    public string sessionFlag
    {
      get { return sessionId.ToString(); }
    }

    public bool isMoreGameEnabled { get { return isMoreGameEntryDataFetchFinished && mMoreGameEntryDataList.IsNotEmpty(); } }

    private int _sessionId = -1;

    /// <summary>
    /// The first read on each instance loads the stored value, adds one and writes it back. For
    /// example, a stored 4 becomes 5, and a missing key gives 1. Later reads return the cached
    /// value.
    /// </summary>
    public int sessionId
    {
      get
      {
        if (_sessionId < 1)
        {
          string key = "session_id";
          _sessionId = PlayerPrefs.GetInt(key, -1);
          if (_sessionId != -1)
          {
            _sessionId += 1;
          }
          else
          {
            _sessionId = 1;
          }
          PlayerPrefs.SetInt(key, _sessionId);
        }
        return _sessionId;
      }
    }

    public string channel { get { return LBNative.Instance.GetChannelName(); } }
    public string appId { get { return LBNative.Instance.GetAppBundleID(); } }
    public string language { get { return isChinese ? "cn" : "en"; } }
    /// <summary>
    /// A fixed device type sent in requests and reports.
    /// </summary>
    public string deviceModel { get { return "IOS"; } }
    public string udid { get { return LBNative.Instance.GetDeviceUID(); } }
    public string version { get { return LBNative.Instance.GetThisAppVerName(); } }
    public string appKey { get { return appId; } }

    /// <summary>
    /// Subtracts unscaled time since startup from the local clock to estimate launch time, in
    /// milliseconds since the Unix epoch. For example, after 120 s of play it reports two minutes
    /// before now.
    /// </summary>
    public string launchTime
    {
      get
      {
        DateTime now = DateTime.Now;
        now = now.AddSeconds(-Time.unscaledTime);
        TimeSpan ts = now - new DateTime(1970, 1, 1);
        return ts.TotalMilliseconds.ToString();
      }
    }

    /// <summary>
    /// Reuses an AudioSource on this object, or adds one.
    /// </summary>
    AudioSource mAudioSource
    {
      get
      {
        if (!_audioSource)
        {
          _audioSource = GetComponent<AudioSource>();
        }
        if (!_audioSource)
        {
          _audioSource = gameObject.AddComponent<AudioSource>();
        }
        return _audioSource;
      }
    }

    private AudioSource _audioSource;

    public void PlayClickSound()
    {
    }

    /// <summary>
    /// Drops the oldest entry at the 2000 cap, serializes the event with device fields and local
    /// time and zone, then queues it and marks it for saving. DoWork does the sending.
    /// </summary>
    public void ReportAd(string promoteAppId, string actionType, string pictureId, string adSource,
            string adShowType, string adLocation, string entranceSource, string videoName, string videoId, string pictureName)
    {
      if (mReportLog.Count >= SaveMaxNum)
      {
        mReportLog.Dequeue();
      }
      var json = JsonUtility.ToJson(new ReportRequestModel
      {
        udid = udid,
        appId = appId,
        promoteAppId = promoteAppId,
        deviceType = deviceModel,
        channel = channel,
        version = version,
        actionType = actionType,
        adSource = adSource,
        adShowType = adShowType,
        entranceSource = entranceSource,
        pictureId = pictureId,
        videoName = videoName,
        videoId = videoId,
        pictureName = pictureName,
        adLocation = adLocation,
        localTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
        localTimeZone = DateTime.Now.ToString("zzz"),
      });
      mReportLog.Enqueue(json);
      mNeedToSave = true;
    }

    /// <summary>
    /// Each pass waits ten seconds after its requests. Entry data is requested until resolved, one
    /// interstitial is requested while fewer than 2 are queued, and up to 5 reports are sent.
    /// </summary>
    IEnumerator DoWork()
    {
        InitDict();
      while (true)
      {
        if (!isMoreGameEntryDataFetchFinished)
        {
          // A response with any act value other than 0 or 1 leaves the flag false, so the request
          // repeats on the next pass.
          yield return Requests.RequestInfo<MoreGameEntryDataResponseModel>("http://gamepromote.example/promote_app/more/icon_info/v1", JsonUtility.ToJson(new MoreGameEntryDataRequestModel
          {
            appId = appId,
            channel = channel,
            language = isChinese ? "CN" : "EN",
          }), (request, response) =>
          {
            // act 0 means promotion is disabled: fetching ends with no data, and listeners get
            // false.
            if (response.act == 0)
            {
              isMoreGameEntryDataFetchFinished = true;
              Log("Server disable moregame");
              if (OnMoreGameEntryDataFinished != null) OnMoreGameEntryDataFinished(false);
            }
            else if (response.act == 1)
            {
              isMoreGameEntryDataFetchFinished = true;
              mMoreGameEntryDataList = response.data.appInfo;
              StartCoroutine(PreloadImages());
              if (OnMoreGameEntryDataFinished != null) OnMoreGameEntryDataFinished(true);
            }
          });
        }

        // Adds at most one interstitial per pass, so an empty queue needs two passes to reach 2.
        if (mInterstitialData.Count < 2)
        {
          var model = new InterstitialRequestModel();
          model.appId = appId;
          model.channel = channel;
          model.installList = new string[] { };
          model.language = isChinese ? "CN" : "EN";
          model.deviceType = deviceModel;
          // Orientation is judged by comparing screen width with height.
          model.landOrPort = Screen.width > Screen.height ? "LAND" : "PORT";
          model.udid = udid;
          model.launchTime = launchTime;
          string requestJson = JsonUtility.ToJson(model);

          yield return Requests.RequestInfo("http://gamepromote.example/promote_app/cross/ad_info/v1", requestJson, (request, response) =>
          {
            // act 0 queues nothing and logs the request and the server message.
            if (response.GetInt("act") == 0)
            {
              LogError(request.url + "\n" + requestJson + "\n-> Get Interstitial Failed " + response.GetString("msg"));
              return;
            }
              //Get dataModel
              var dataModel = response.GetJSONObject("data");
              var interstitialDataModel = new InterstitialDataModel
              {
                appLink = dataModel.GetString("appLink"),
                appName = dataModel.GetString("appName"),
                appId = dataModel.GetString("appId"),
                materialType = dataModel.GetString("materialType"),
                icon = dataModel.HasKey("icon") ? dataModel.GetString("icon") : "",
                linkType = dataModel.GetString("linkType"),
                appLaunchUrl = dataModel.GetString("appLaunchUrl"),
                videoJumpDelay = dataModel.GetFloat("videoJumpDelay"),
                isVideoSkip = dataModel.GetBool("isVideoSkip")
              };

              // Only "pic" and "vid" get a materials block. Any other type is queued without one.
              if (interstitialDataModel.materialType == "pic")
              {
                interstitialDataModel.materialsPic = new PicMaterialModel();
                interstitialDataModel.materialsPic.pic = dataModel.GetJSONObject("materials").GetString("pic");
              }
              else if (interstitialDataModel.materialType == "vid")
              {
                          //Cache Video
                          var materials = dataModel.GetJSONObject("materials");
                var vidUrl = materials.GetString("vid");
                interstitialDataModel.materialsVid = new VidMaterialModel
                {
                  vid = vidUrl,
                  name = materials.GetString("name"),
                  pic = materials.GetString("pic"),
                  desc = materials.GetString("desc")
                };
                // Starts the video download as soon as the item is known, so it is more likely
                // cached before it is shown.
                CacheVideo(interstitialDataModel);
              }

              mInterstitialData.Enqueue(interstitialDataModel);

          });
        }

        yield return G.TenSeconds;

        // > No Report Needs to Send
        if (mReportLog.Count == 0) continue;

        // > UnCool No Network
        if (Application.internetReachability == NetworkReachability.NotReachable) { if (mNeedToSave) SaveReportLog(); continue; }

        // > Cool
        var len = SendNumPer <= mReportLog.Count ? SendNumPer : mReportLog.Count;
        // Example: with 12 queued, 5 are dequeued and sent, and 7 remain and are saved. Empty
        // strings are skipped but still count toward the 5.
        for (int i = 0; i < len; i++)
        {
          var data = mReportLog.Dequeue();
          if (data == "") continue;
          yield return Report.Resend(appKey, data);
        }
        SaveReportLog();
      }
    }



    /// <summary>
    /// Video URLs with a download in flight, used to avoid starting a second one.
    /// </summary>
    HashSet<string> mCachingVideos = new HashSet<string>();

    /// <summary>
    /// Skips non-video items and videos already downloading. triedCount rises on each call, and a
    /// call that finds it above 3 flags the item willDrop, which the currentInterstitial getter
    /// then skips. Downloads only when no valid file exists.
    /// </summary>
    void CacheVideo(InterstitialDataModel model)
    {
      if (model.materialType != "vid" || mCachingVideos.Contains(model.materialsVid.vid)) return;
      if (model.triedCount > 3) model.willDrop = true;
      model.triedCount++;
      var url = model.materialsVid.vid;
      if (!File.Exists(GetVideoFullLocalPath(url)))
      {
        StartCoroutine(CacheVideo(url));
      }
    }

    /// <summary>
    /// Stores each queued report followed by "+++". An empty queue stores an empty string.
    /// </summary>
    void SaveReportLog()
    {
      mNeedToSave = false;
      var str = "";
      foreach (var s in mReportLog)
      {
        str += s + "+++";
      }
      PlayerPrefs.SetString(MORE_GAME_REPORT_EVENT, str);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns a path relative to persistentDataPath: the video folder, the MD5 of the URL, then
    /// the URL's extension. It also creates the folder.
    /// </summary>
    public string GetVideoShortLocalPath(string url)
    {
      var videoCacheFolder = "more_game/video/";
      var path = Application.persistentDataPath + "/" + videoCacheFolder;
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return videoCacheFolder + CryptUtils.Md5(url) + Path.GetExtension(url);
    }

    public string GetVideoFullLocalPath(string url)
    {
      var localPath = Application.persistentDataPath + "/" + GetVideoShortLocalPath(url);
      // A file under 10 bytes is deleted as invalid, so File.Exists checks fail and the video is
      // fetched again.
      if (File.Exists(localPath) && new FileInfo(localPath).Length < 10)
      {
        File.Delete(localPath);
      }
      return localPath;
    }

    /// <summary>
    /// The in-flight mark is removed once the response arrives, whether or not it succeeded. Only
    /// bodies over 10 bytes are written, matching the size check in GetVideoFullLocalPath.
    /// </summary>
    IEnumerator CacheVideo(string url)
    {
      mCachingVideos.Add(url);
      using (var request = UnityWebRequest.Get(url))
      {
        yield return request.SendWebRequest();
        mCachingVideos.Remove(url);
        if (request.isHttpError || request.isNetworkError)
        {
          LogError("failed to fetch video: " + url + "\n" + request.error);
          yield break;
        }
        var bytes = request.downloadHandler.data;
        if (bytes.Length > 10)
        {
          Log("INTERSTITIAL: video cache succeed <-- " + url);
          File.WriteAllBytes(GetVideoFullLocalPath(url), bytes);
        }
      }
    }

    void OnApplicationPause(bool pauseStatus)
    {
      // Persists pending reports when the app goes to the background.
      if (pauseStatus)
      {
        SaveReportLog();
      }
    }

    /// <summary>
    /// Invoked with true when entry data arrives and with false when the server disables promotion.
    /// </summary>
    public Action<bool> OnMoreGameEntryDataFinished;

    /// <summary>
    /// Downloads only when the URL is in the cache map but its file fails G.IsCacheValid. Otherwise
    /// it just yields once.
    /// </summary>
    IEnumerator RequestImage(string url, System.Action<Texture2D, string> callback)
    {
      if (!string.IsNullOrEmpty(url) && mCachedTextures.ContainsKey(url) && !G.IsCacheValid(mCachedTextures[url]))
      {
        yield return CommonRequests.RequestImage(url, callback);
      }
      yield return null;
    }

    /// <summary>
    /// Persists both stores, then clears the static report queue so the next instance's Start
    /// reloads it without duplicates, and resets isInited so DoInit can run again.
    /// </summary>
    public override void OnDestroy()
    {
      SaveDict();
      SaveReportLog();
      mReportLog.Clear();
      isInited = false;
      base.OnDestroy();
    }
  }
}
