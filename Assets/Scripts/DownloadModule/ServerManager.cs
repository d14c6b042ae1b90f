/*
 * Sends the game's requests to the server and turns the replies into typed results. A caller
 * builds a request object and a Promise<ServerResponse<T>>, then hands both to PostDataAsync.
 * PostDataAsync serializes the object, runs a UnityWebRequest coroutine, passes the reply text
 * through ParseResponse, and resolves or rejects the promise; each public method reacts in Done.
 * InitServer must run first, because every request reads downloadAsset to choose test or official
 * endpoints. The synced time and the cached product list are state kept here for later calls, and
 * the artwork upload reads the config version held by DownloadManager.
 */
using RSG;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace DownloadModule
{
    /// <summary>
    /// Keeps the failed UnityWebRequest beside the message, so handlers can inspect its status. The
    /// message is Unity's error text or the reply body.
    /// </summary>
    public class RequestException : Exception
    {
        public UnityWebRequest Request { get; set; }
        public RequestException(string message, UnityWebRequest request) : base(message) { Request = request; }
    }

    /// <summary>
    /// Reply envelope used by every typed call: callers treat code 0 as success and read data,
    /// which ParseResponse can only fill after unwrapping quoted JSON.
    /// </summary>
    [Serializable]
    public class ServerResponse<T>
    {
        public int code;
        public string message;
        public T data;
    }

    [Serializable]
    public class ServerResponse
    {
        public int code;
        public string message;
        public string data;
    }

    [Serializable]
    public class ServerTimeResponse
    {
        public string time;
    }

    /// <summary>
    /// Field names are the JSON keys, because JsonUtility writes public fields under their own
    /// names.
    /// </summary>
    [Serializable]
    public class ProductRequest
    {
        public string device_id;
        public string bundle_id;
        public string channel;
    }

    [Serializable]
    public class ProductResponse
    {
        public List<ProductInfo> products;
    }

    [Serializable]
    public class ProductInfo
    {
        public string product_code;
        public string product_name;
        public int price;
        public string description;
    }

    [Serializable]
    public class DailyTaskRequest
    {
        public int configVersion;
        public int isfirst;
    }

    [Serializable]
    public class DailyTaskResponse
    {
        public List<ColorMyWorld.TaskInfo> taskinfo;
    }

    /// <summary>
    /// Scene singleton, so the request coroutines run on it and Update can keep saving the synced
    /// time.
    /// </summary>
    public class ServerManager : MonoSingleton<ServerManager>
    {
        private const string _configTestUrl = "http://192.168.0.253:6004/doodle212/client/configv2";
        private const string _configUrl = "https://color.example/doodle212/client/config";

        private const string _imgLogUrlTest = "http://192.168.0.253:6004/doodle212/client/imglog";
        private const string _imgLogUrl = "https://color.example/doodle212/client/imglog";

        private const string _productUrlTest = "http://192.168.0.253:6004/doodle212/client/get_product";
        private const string _productUrl = "https://color.example/doodle212/client/get_product";

        private const string _serverTimeUrlTest = "http://192.168.0.253:6004/doodle212/client/tm";
        private const string _serverTimeUrl = "https://color.example/doodle212/client/tm";

        private const string _dailyTaskUrlTest = "http://192.168.0.253:6004/doodle212/client/dailyupdate";
        private const string _dailyTaskUrl = "https://color.example/doodle212/client/dailyupdate";
        

        /// <summary>
        /// Seconds added up since the synced time was last saved; reset once it passes 10.
        /// </summary>
        private float totalSeconds = 0;
        /// <summary>
        /// 同步的时间
        /// </summary>
        public SyncTime ServerTime { get; private set; }

        public void InitServer()
        {
            downloadAsset = Resources.Load<DownloadSettingAsset>("DownloadSettingAsset");
        }

        protected override void Awake()
        {
        }

        /// <summary>
        /// Saves ServerTime about every 10 seconds once Initialized has created it. At frames of
        /// about 0.0167 s the sum passes 10 after roughly 600 frames, and any overshoot is dropped
        /// at the reset.
        /// </summary>
        private void Update()
        {
            if (ServerTime != null)
            {
                totalSeconds += Time.deltaTime;
                if (totalSeconds > 10)
                {
                    totalSeconds = 0;
                    this.ServerTime.SaveGameTime();
                }
            }
        }

        /// <summary>
        /// 初始化服务器时间 回调保证, 失败默认使用本地
        /// 先初始化本地时间, 保证能够使用时间
        /// </summary>
        public void Initialized(Action endcall)
        {
            // Created before the request, so a time object exists while the reply is pending.
            ServerTime = new SyncTime();
            var promiseServerTime = new Promise<ServerResponse<ServerTimeResponse>>();
            // No request object is passed, so the body sent is the empty JSON object.
            PostDataAsync(promiseServerTime, downloadAsset.UseTestServer ? _serverTimeUrlTest : _serverTimeUrl);
            promiseServerTime.Done((response) =>
            {
                if (response.code == 0)
                {
                    this.ServerTime.SyncServerTime(response.data);
                    Debug.Log("[Server] 同步服务器时间");
                }
                // A refused reply keeps the local clock that ServerTime started with.
                if (endcall != null) { endcall(); }
            }, (exception) =>
            {
                // On any failure the local clock is turned into a Unix timestamp string and fed
                // through the same sync call, so endcall still runs without a server.
                Debug.Log("[Server] 同步服务器时间 失败, 启用本地时间 " + exception);
                ServerResponse<ServerTimeResponse> res = new ServerResponse<ServerTimeResponse>();
                res.data = new ServerTimeResponse();
                res.data.time = Convert.ToString(ColorMyWorld.CJQUtil.DateTimeToUnixTimeStamp(System.DateTime.Now));
                this.ServerTime.SyncServerTime(res.data);
                if (endcall != null) { endcall();}
            });
        }

        /// <summary>
        /// Public field, separate from the configVersion parameter of InitDailyTask, which hides it
        /// inside that method.
        /// </summary>
        public int configVersion = 0;
        public string cdnPrefix = null;

        /// <summary>
        /// Set by InitServer from Resources and null before that, yet every request method
        /// dereferences it.
        /// </summary>
        public DownloadSettingAsset downloadAsset { get; set; }

        /// <summary>
        ///  关卡下载 配置 DownLoadConfig
        /// </summary>
        /// <param name="endCall"></param>
        public void DownLoadResConfig(Action<ResConfigData> endCall)
        {
            ResConfigRequest request = new ResConfigRequest();
            // The bundle id comes from the template for the current channel, the same channel name
            // that is sent as channelId.
            request.bundleId = CommonTemplateByte.Instance.Tem(TORVILOR.LBNative.Instance.GetChannelName()).PACKAGE_NAME;
            request.channelId = TORVILOR.LBNative.Instance.GetChannelName();
            request.appVersion = Application.version;
            // 1 requests test config and 2 official config, as derived in DownloadSettingAsset.
            request.status = downloadAsset.Status;
            var promiseConfigResponse = new Promise<ServerResponse<ResConfigData>>();
            PostDataAsync<ResConfigData>(promiseConfigResponse, downloadAsset.UseTestServer ? _configTestUrl : _configUrl, request);
            promiseConfigResponse.Done((response) =>
            {
                Debug.Log("[DownloadManager] 拉取 服务器数据 成功");

                // The reply code is not checked here; endCall gets the parsed data as it is.
                if (endCall != null) { endCall(response.data); }

            }, (exception) =>
            {
                Debug.Log("[DownloadManager] 服务器 数据 失败");
                // null is how the caller learns that the fetch failed.
                if (endCall != null) { endCall(null); }
            });
        }

        public static string GetChannelID()
        {
            return TORVILOR.LBNative.Instance.GetChannelName();
        }

        /// <summary>
        ///  初始化服务器每日任务 
        /// </summary>
        /// <param name="endCall"></param>
        public void InitDailyTask(int configVersion, bool isFirstDay, Action<bool> endCall)
        {
            DailyTaskRequest request = new DailyTaskRequest();
            request.configVersion = configVersion;
            // The server takes an integer flag, so the bool becomes 1 or 0.
            request.isfirst = isFirstDay ? 1 : 0;
            var promiseDailyTaskResponse = new Promise<ServerResponse<DailyTaskResponse>>();
            PostDataAsync<DailyTaskResponse>(promiseDailyTaskResponse, downloadAsset.UseTestServer ? _dailyTaskUrlTest : _dailyTaskUrl, request);
            promiseDailyTaskResponse.Done((response) =>
            {
                if (response.code == 0)
                {
                    // The tasks go to the daily task manager before endCall(true), so the callback
                    // can already read them.
                    ColorMyWorld.DailyTaskManager.Instance.InitData(response.data.taskinfo);
                    Debug.Log("[Server] 同步 每日任务");
                    if (endCall != null) { endCall(true); }
                }
                else
                {
                    if (endCall != null) { endCall(false); }
                }
            },
            (exception) =>
            {
                Debug.LogError("[Server] 同步 每日任务 异常" + exception);
                // false tells the caller that the tasks did not load.
                if (endCall != null) { endCall(false); }
            });
        }

        /// <summary>
        /// 同步商品列表
        /// </summary>
        public void InitServerProducts(Action endCall)
        {
            ProductRequest request = new ProductRequest();
            request.device_id = TORVILOR.LBNative.Instance.GetDeviceUID();
            request.bundle_id = CommonTemplateByte.Instance.Tem(TORVILOR.LBNative.Instance.GetChannelName()).PACKAGE_NAME;
            request.channel = TORVILOR.LBNative.Instance.GetChannelName();
            var promiseProductResponse = new Promise<ServerResponse<ProductResponse>>();
            PostDataAsync<ProductResponse>(promiseProductResponse, downloadAsset.UseTestServer ? _productUrlTest : _productUrl, request);
            promiseProductResponse.Done((response) =>
            {
                if (response.code == 0)
                {
                    Debug.Log("[Server] 同步服务器商品信息");
                    // Cached here for GetProducts and GetProductInfoByCode.
                    this.ProductInfo = response.data.products;
                    if (endCall != null) { endCall(); }
                }
            },
            (exception) =>
            {
                Debug.LogError("[Server] 同步服务器商品信息 异常" + exception);
            });
        }

        /// <summary>
        /// Null until the first product sync succeeds.
        /// </summary>
        public List<ProductInfo> ProductInfo { get; private set; }

        /// <summary>
        /// Calls endCall at once when the list is cached. Otherwise it fetches the list, and
        /// endCall then runs only from that fetch's success path.
        /// </summary>
        public void GetProducts(Action endCall)
        {
            if (ProductInfo != null)
            {
                if (endCall != null) { endCall(); }
            }
            else
            {
                InitServerProducts(endCall);
            }
        }

        /// <summary>
        /// 根据 product_code 查找 商品信息
        /// </summary>
        /// <param name="product_code"></param>
        /// <returns></returns>
        public ProductInfo GetProductInfoByCode(string product_code)
        {
            if (ProductInfo != null)
            {
                // Exact, case-sensitive match on product_code; if codes repeat, the first entry
                // wins.
                ProductInfo info = ProductInfo.Find(n => n.product_code == product_code);
                if (info != null)
                {
                    return info;
                }
                else
                {
                    Debug.LogError("[Server] 没有该商品信息");
                    return null;
                }
            }
            else
            {
                Debug.LogError("[Server] 没有服务器商品列表");
                // With no server list, the lookup falls back to the purchase manager and treats
                // the code as an IAP id.
                return ColorMyWorld.PurchaseManager.GetProductInfoByIapId(product_code);
            }
        }

        /// <summary>
        /// 上传 填色完成后的 截图信息 
        /// </summary>
        public void PostImageInfo()
        {
            // Fire-and-forget: the caller gets no result, and the outcome is only logged.
            StartCoroutine(DoPostImgLog());
        }

        private IEnumerator DoPostImgLog()
        {
            // FindCategoryId fills all three ids for the current artwork through out parameters.
            int theme_id, category_id, category_parent_id;
            Game.ColoringMyWorld.CSScripts.Common.ImageRecordManager.Instance.FindCategoryId(out theme_id, out category_id, out category_parent_id);
            var platform = "android";
            WWWForm wf = new WWWForm();
            wf.AddField("bundleId", CommonTemplateByte.Instance.Tem(TORVILOR.LBNative.Instance.GetChannelName()).PACKAGE_NAME);
            wf.AddField("channelId", TORVILOR.LBNative.Instance.GetChannelName());
            // Reads DownloadManager's loaded ResConfigData, so the resource config must be fetched
            // before any upload.
            wf.AddField("configVersion", MonoSingleton<DownloadManager>.Instance.ResConfigData.configVersion.ToString());
            wf.AddField("appVersion", Application.version);
            // The artwork bytes go as a binary part of the multipart form; the other values are
            // text fields in the same form.
            wf.AddBinaryData("imgFile", Game.ColoringMyWorld.CSScripts.Common.ImageRecordManager.Instance.ImgFile);
            wf.AddField("imgId", Game.ColoringMyWorld.CSScripts.Common.ImageRecordManager.Instance.ImgId);
            wf.AddField("colorInfo", Game.ColoringMyWorld.CSScripts.Common.ImageRecordManager.Instance.ColorInfo);

            wf.AddField("themeId", theme_id);
            wf.AddField("categoryId", category_id);
            wf.AddField("parentId", category_parent_id);
            wf.AddField("platform", platform);
            

            Debug.Log(string.Format("--------- 填色上报信息 {0}", wf.data));

            // A WWWForm post sends multipart form data, unlike the JSON bodies built by
            // PostDataAsync.
            UnityWebRequest www = UnityWebRequest.Post(downloadAsset.UseTestServer ? _imgLogUrlTest : _imgLogUrl, wf);
            // Five-second timeout, with no retry.
            www.timeout = 5;
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete!");
            }
        }


        #region 核心函数

        /// <summary>
        /// GET version of the typed call: it starts the request, then parses the reply text into
        /// ServerResponse&lt;T&gt;. The loop repeats only while starting the request throws, so a
        /// request that fails later is never resent.
        /// </summary>
        private void GetDataAsync<T>(Promise<ServerResponse<T>> promiseResponse, string api, bool withBlock = false)
        {
            Promise<string> promise = new Promise<string>();
            var retryTime = 5;
            for (var i = 0; i < retryTime; i++)
            {
                try
                {
                    this.GetDataAsync(api, promise, withBlock);
                }
                catch (Exception)
                {
                    continue;
                }

                break;
            }

            promise.Done(s => { promiseResponse.Resolve(ParseResponse<T>(api, s)); });
        }


        private void GetDataAsync(string api, Promise<string> promise, object obj = null, bool withBlock = true)
        {
            StartCoroutine(
                DoGetRequestAsync(api,
                    (data) => { promise.Resolve(data); },
                    (ex) => { promise.Reject(ex); }, true)
            );
        }

        /// <summary>
        /// Issues a GET with a 5-second timeout and reports through exactly one of its two
        /// callbacks.
        /// </summary>
        private IEnumerator DoGetRequestAsync(string url, Action<string> successCallback = null, Action<Exception> failureCallback = null, bool withBlock = true)
        {
            var request = UnityWebRequest.Get(url);
            request.timeout = 5;
            // onRequest and onResponse bracket the wait so listeners can react to its start and
            // end; both may be null.
            onRequest?.Invoke(withBlock);
            yield return request.SendWebRequest();
            onResponse?.Invoke(withBlock);
            // Transport and HTTP error statuses fail with Unity's error text. Any other status
            // that is not 200 fails with the reply body as the message.
            if (request.isHttpError || request.isNetworkError)
            {
                failureCallback(new RequestException(request.error, request));
                yield break;
            }
            else
            {
                if (request.responseCode != 200)
                {
                    Debug.LogError("[Server] " + request.downloadHandler.text);
                    failureCallback(new RequestException(request.downloadHandler.text, request));
                    yield break;
                }
            }

            successCallback(request.downloadHandler.text);
        }

        /// <summary>
        /// Wraps the string promise: the coroutine resolves or rejects it, and its text is parsed
        /// into ServerResponse&lt;T&gt;. A failure reaches promiseResponse as the original
        /// exception.
        /// </summary>
        private void PostDataAsync<T>(Promise<ServerResponse<T>> promiseResponse, string api, object obj = null, bool withBlock = false)
        {
            Promise<string> promise = new Promise<string>();
            // Repeats only when starting the request throws synchronously; the first start that
            // does not throw ends the loop.
            var retryTime = 5;
            for (var i = 0; i < retryTime; i++)
            {
                try
                {
                    this.PostDataAsync(api, promise, obj,withBlock);
                }
                catch (Exception)
                {
                    continue;
                }

                break;
            }

            promise.Done(s => { promiseResponse.Resolve(ParseResponse<T>(api, s)); },
                exception => { promiseResponse.Reject(exception); });
        }

        /// <summary>
        /// Serializes obj with JsonUtility, or sends {} when obj is null.
        /// </summary>
        private void PostDataAsync(string api, Promise<string> promise, object obj = null, bool withBlock = true)
        {
            string parameters = "{}";
            if (obj != null)
            {
                parameters = JsonUtility.ToJson(obj);
            }

            StartCoroutine(
                DoPostDataAsync(api, parameters,
                    (data) => { promise.Resolve(data); },
                    (ex) => { promise.Reject(ex); }, true)
            );
        }

        /// <summary>
        /// POST with a raw UTF-8 JSON body and a 3-second timeout, shorter than the 5 seconds used
        /// for GET and for the image upload.
        /// </summary>
        private IEnumerator DoPostDataAsync(string url, string parameters, Action<string> successCallback = null, Action<Exception> failureCallback = null, bool withBlock = true)
        {
            UnityWebRequest req = new UnityWebRequest(url, "POST");
            req.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(parameters));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.SetRequestHeader("Content-Type", "application/json");
            onRequest?.Invoke(withBlock);
            req.timeout = 3;

            yield return req.SendWebRequest();
            onResponse?.Invoke(withBlock);

            // Same failure rules as the GET coroutine: Unity's error text for transport and HTTP
            // errors, and the body text for any other status that is not 200.
            if (req.isNetworkError || req.isHttpError)
            {
                failureCallback(new RequestException(req.error, req));
                yield break;
            }
            else
            {
                if (req.responseCode != 200)
                {
                    Debug.LogError("[Server] " + req.downloadHandler.text);
                    failureCallback(new RequestException(req.downloadHandler.text, req));
                    yield break;
                }
            }

            // Starts empty, so successCallback still runs with an empty string if reading the text
            // throws.
            var result = string.Empty;
            try
            {
                result = req.downloadHandler.text;
            }
            catch (Exception)
            {
                Debug.LogWarning("[Server]  result is empty");
            }

            successCallback(result);
        }

        /// <summary>
        /// Unwraps payloads sent as JSON text inside a string before parsing. For
        /// {"code":0,"data":"{\"time\":\"5\"}"}, the first two replacements drop the quotes around
        /// the inner object and the third removes the backslashes, giving
        /// {"code":0,"data":{"time":"5"}}, which parses into
        /// ServerResponse&lt;ServerTimeResponse&gt;.
        /// </summary>
        public static ServerResponse<T> ParseResponse<T>(string api, string result)
        {
            result = result.Replace("\"{", "{");
            result = result.Replace("}\"", "}");
            // Every backslash is removed, including those in other string fields, so escaped
            // characters in any value lose their escape.
            result = result.Replace("\\", string.Empty);
            ServerResponse<T> response = new ServerResponse<T>();
            try
            {
                // A parse failure is only logged; the promise resolves with code -1, which callers
                // take as a failure.
                if (!JsonTool.StringToJson<ServerResponse<T>>(result, out response))
                {
                    response = new ServerResponse<T>();
                    response.code = -1;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            return response;
        }

        #endregion

        /// <summary>
        /// 请求回调
        /// </summary>
        public System.Action<bool> onRequest;
        /// <summary>
        /// Raised when the request finishes, before its result is checked; the bool is the
        /// withBlock value the coroutine was started with.
        /// </summary>
        public System.Action<bool> onResponse;
    }
}
