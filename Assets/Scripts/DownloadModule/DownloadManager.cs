/*
 * Keeps local copies of server-listed resources (bulbs, pictures, categories and child categories)
 * up to date and serves downloads to the rest of the game. A config fetched through ServerManager
 * is compared entry by entry, by MD5, with the locally saved ResNodeConfig.json; new or changed
 * entries are marked New. Each finished download sets its entry back to None and resaves the file,
 * so progress survives a restart. InitDownload must succeed first: it sets IsInited, which
 * foreground downloads (P000 batch, P001 single picture, through DoDownLoadList) require, and
 * starts two endless coroutines. One coroutine drains a queue of resource files; the other drains
 * a queue of images kept in an LRU cache as WebP bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine;
using AssetBundleBrowser;
using System;
using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;
using WebP;
using UnityEngine.Networking;
using ColorMyWorld;
using LBLibraryLRUCache;

namespace DownloadModule
{
    /// <summary>
    /// Singleton that owns the local resource record, the download coroutines and the requests that
    /// can be aborted.
    /// </summary>
    public class DownloadManager : MonoSingleton<DownloadManager>
    {
        public const string _configPath = "/ResConfig.cfg";
        /// <summary>
        /// Relative to DownLoadResources.GetResourceRootPath(); Init reads it and UpdateResConfig
        /// and UpdateDownloadInfo write it.
        /// </summary>
        public const string _resNodeConfigPath = "/ResNodeConfig.json";

        /// <summary>
        /// Local record of every resource entry together with its update state; every New/None
        /// check and path lookup reads this, not ResConfigData.
        /// </summary>
        public ResConfigData _resNode;
        /// <summary>
        /// Seconds spent on the current tracked picture download; Update adds to it only while
        /// isStartDaownload is set, and the value is reported to MagicTavernHelper.Track.
        /// </summary>
        private float downloadTimer;
        private bool isStartDaownload = false;
        public bool IsloadCache { get; private set; }


        /// <summary>
        /// Config most recently accepted from the server; its cdnPrefix is the base of every
        /// download URL.
        /// </summary>
        public ResConfigData ResConfigData { get; private set; }

        public bool IsLoading { get; private set; }

        public bool IsInited { get; private set; }

        public List<ProductInfo> ProductInfo { get; private set; }

        /// <summary>
        /// When set, config comes from _resNode without a server call, files are loaded as asset
        /// bundles from DownLoadResources.ResRoot, and JSON saving and file-exists warnings are
        /// skipped.
        /// </summary>
        private bool isDownloadFromH5Web = false;

        /// <summary>
        /// Request of the foreground list download, kept so CancelDownload can abort it.
        /// </summary>
        private WebRequestDownload _curDownloadReq;

        /// <summary>
        /// Request of the background resource queue, aborted by CancelCacheDownload.
        /// </summary>
        private WebRequestDownload _curCacheDownloadReq;

        /// <summary>
        /// Request of the background image queue, aborted by CancelCacheDownload.
        /// </summary>
        private UnityWebRequest _ImgCacheDownloadReq;

        /// <summary>
        /// Accumulates frame time in Update and is reset on reaching one second.
        /// </summary>
        private float deltaTime;

        protected override void Init()
        {
            base.Init();

            IsInited = false;
            IsLoading = false;
            IsloadCache = false;

            ProductInfo = null;

            _curDownloadReq = null;
            _curCacheDownloadReq = null;

            // Start from an empty record so that UpdateResConfig treats a first run as "everything
            // New" when no saved JSON exists.
            _resNode = new ResConfigData();

            // Makes sure the resource root folder exists before any file is read or written under
            // it.
            CJQUtil.CheckAndCreatePath(DownLoadResources.GetResourceRootPath() + "/");

            var path = DownLoadResources.GetResourceRootPath() + _resNodeConfigPath;
            // A saved record from an earlier session replaces the empty one, so only entries whose
            // MD5 changed are downloaded again.
            if (LBNative.Instance.IsPathExist(path))
            {
                _resNode = JsonTool.ReadJson<ResConfigData>(path);
            }
        }

        /// <summary>
        /// 初始化下载
        /// </summary>
        public void InitDownload(Action<bool> endCall)
        {
            // Repeated calls report success at once and do not start the background coroutines a
            // second time.
            if (IsInited)
            {
                Debug.Log("[DownloadManager] : Already Inited!");
                endCall?.Invoke(true);
                return;
            }

            // The background coroutines start only after a usable config is in place, because they
            // resolve entries against _resNode and build URLs from ResConfigData.
            DownLoadResConfig((_b =>
            {
                if (_b)
                {
                    IsInited = true;
                    Debug.LogWarning("[DownloadManager] 配置表 完成");
                    StartCoroutine(DoDownLoadQueueCache());// 开始 缓存下载
                    StartCoroutine(DoDownLoadImgQueueCache());// 开始本地缓存 下载
                }

                // The caller gets the same result as the config step: false when the server
                // returned nothing or no images.
                endCall?.Invoke(_b);
            }));
        }

        /// <summary>
        /// 配置文件的下载
        /// </summary>
        private void DownLoadResConfig(Action<bool> endCall)
        {
            // Uses the locally loaded record as the config and completes synchronously, with no
            // server request.
            if (isDownloadFromH5Web)
            {
                ResConfigData = _resNode;
                endCall(true);
                return;
            }
            StartCoroutine(DoDownLoadResConfig(endCall));
        }

        /// <summary>
        /// 配置文件下载
        /// </summary>
        private IEnumerator DoDownLoadResConfig(Action<bool> endCall)
        {
            // Delays the server request to the end of the current frame.
            yield return new WaitForEndOfFrame();

            IsLoading = true;
            // The callback receives the parsed server config, or null on failure, which is
            // reported as false.
            MonoSingleton<ServerManager>.Instance.DownLoadResConfig((data =>
            {
                if (data != null)
                {
                    CreateResConfig(data, endCall);
                }
                else
                {
                    endCall?.Invoke(false);
                }
            }));
        }

        private void CreateResConfig(ResConfigData result, Action<bool> endCall)
        {
            // A config without any image entries counts as a failed read, so _resNode and the
            // saved JSON are left unchanged.
            if (result == null || result.imgInfo.Count == 0)
            {
                Debug.Log("[DownloadManager] 读取 服务器数据 失败");
                endCall?.Invoke(false);
            }
            else
            {
                //更新配置文件信息 同时更新本地保存的configdata
                UpdateResConfig(result);
                endCall?.Invoke(true);
            }
        }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        private void UpdateResConfig(ResConfigData resConfigData)
        {
            // Copies server state into each new entry, then replaces the local record with it and
            // saves.
            if (resConfigData == null)
            {
                return;
            }
            ResConfigData = resConfigData;

            //判断新旧的资源 对比更新 下载
            if (_resNode.imgInfo.IsEmpty_())
            {
                Debug.LogWarning("[DownloadManager] _resNode.Count: New");
                //第一次进入游戏 配置表为空时才走这个方案
                foreach (BulbInfo tNode in resConfigData.bulbInfo)
                {
                    tNode.updateType = (int)eUpdateMode.New;
                }
                foreach (ImgInfo tNode in resConfigData.imgInfo)
                {
                    tNode.updateType_web = (int)eUpdateMode.New;
                    tNode.updateType_unity = (int)eUpdateMode.New;
                }
                foreach (CategoryInfo tNode in resConfigData.category)
                {
                    tNode.updateType = (int)eUpdateMode.New;
                    foreach (ChildCategoryInfo child in tNode.children)
                    {
                        child.updateType = (int)eUpdateMode.New;
                    }
                }
            }
            else
            {
                Debug.LogWarning("[DownloadManager] _resNode.Count: Update");
                //以本地的配置表 为标准, 更新不一致的文件
                var _oldConfigs = _resNode;
                foreach (BulbInfo tNode in resConfigData.bulbInfo)
                {
                    var _oldInfo = _oldConfigs.bulbInfo.Find(n => { return n.bulbId == tNode.bulbId; });
                    if (_oldInfo == null || !_oldInfo.webpMd5.Equals(tNode.webpMd5))
                        tNode.updateType = (int)eUpdateMode.New;
                    else tNode.updateType = _oldInfo.updateType;
                }
                foreach (ImgInfo tNode in resConfigData.imgInfo)
                {
                    var _oldInfo = _oldConfigs.imgInfo.Find(n => { return n.imgId == tNode.imgId; });

                    // Pictures keep two independent states, one for the WebP file and one for the
                    // Unity bundle, each tied to its own MD5.
                    if (_oldInfo == null || !_oldInfo.webpMd5.Equals(tNode.webpMd5))
                        tNode.updateType_web = (int)eUpdateMode.New;
                    else tNode.updateType_web = _oldInfo.updateType_web;

                    if (_oldInfo == null || !_oldInfo.unityMd5.Equals(tNode.unityMd5))
                        tNode.updateType_unity = (int)eUpdateMode.New;
                    else tNode.updateType_unity = _oldInfo.updateType_unity;
                }
                foreach (CategoryInfo tNode in resConfigData.category)
                {
                    var _oldInfo = _oldConfigs.category.Find(n => { return n.categoryId == tNode.categoryId; });
                    if (_oldInfo == null || !_oldInfo.webpMd5.Equals(tNode.webpMd5))
                        tNode.updateType = (int)eUpdateMode.New;
                    else tNode.updateType = _oldInfo.updateType;

                    // Children of a category that did not exist before are all New; otherwise each
                    // child is matched by its own id inside the old parent.
                    foreach (ChildCategoryInfo child in tNode.children)
                    {
                        if (_oldInfo == null)
                        {
                            child.updateType = (int)eUpdateMode.New;
                        }
                        else
                        {
                            ChildCategoryInfo _oldChildInfo = _oldInfo.children.Find(n => { return n.categoryId == child.categoryId; });
                            if (_oldChildInfo == null || !_oldChildInfo.webpMd5.Equals(child.webpMd5))
                                child.updateType = (int)eUpdateMode.New;
                            else child.updateType = _oldChildInfo.updateType;
                        }
                    }
                }
            }

            // The server object, now carrying the merged states, becomes the local record; entries
            // the server no longer lists drop out of it.
            _resNode = resConfigData;

            //本地的保存配置数据
            CJQUtil.CheckAndCreatePath(DownLoadResources.GetResourceRootPath() + _resNodeConfigPath);
            // Saving here means a restart sees the merged states even if no download finishes.
            JsonTool.SaveJson(DownLoadResources.GetResourceRootPath() + _resNodeConfigPath, _resNode);
        }

        /// <summary>
        /// p000下载
        /// </summary>
        public void StartDownLoadP000(Action<float> updateCall, Action<bool> endCall)
        {
            DownloadP000(updateCall, endCall);
        }

        /// <summary>
        /// P000下载
        /// </summary>
        private void DownloadP000(Action<float> updateCall, Action<bool> endCall)
        {
            // Collects every bulb, category and child category, plus the WebP of each artist key
            // picture; CheckDownLoadInfo later drops the ones already up to date.
            List<DownloadInfo> downloadInfo = new List<DownloadInfo>();
            foreach (BulbInfo tNode in ResConfigData.bulbInfo)
            {
                downloadInfo.Add(new DownloadInfo(eDownloadType.BulbType, tNode.bulbId));
            }
            foreach (CategoryInfo tNode in ResConfigData.category)
            {
                downloadInfo.Add(new DownloadInfo(eDownloadType.CategoryInfoType, tNode.categoryId));
                foreach (ChildCategoryInfo child in tNode.children)
                {
                    // Child entries carry the parent id as id and their own id as childId, which
                    // is how CheckDownLoadInfo, UpdateDownloadInfo and GetDownloadFilePath find
                    // them.
                    downloadInfo.Add(new DownloadInfo(eDownloadType.ChildCategoryInfoType, child.parentId, child.categoryId));
                }
            }
            var artistKeyList = ParseJsonData.cardData?.artistKeyList;
            if (artistKeyList != null && artistKeyList.Count > 0)
            {
                for (int i = 0; i < artistKeyList.Count; i++)
                {
                    // Artist keys are stored as strings; int.Parse throws on a key that is not a
                    // whole number.
                    int id = int.Parse(artistKeyList[i]);
                    downloadInfo.Add(new DownloadInfo(eDownloadType.ImgWebpType, id, 0));
                }
            }
            StartDownLoad(downloadInfo, updateCall, endCall);
        }

        /// <summary>
        /// Queues a background resource download. A request equal in type, id and childId to one
        /// already waiting is merged by adding its callbacks to the waiting item, so one download
        /// answers both callers.
        /// </summary>
        public void AddDownloadQueue(DownloadInfo info)
        {
            if (downloadCache.Count > 0)
            {
                bool _IsExist = false;
                foreach (var item in downloadCache)
                {
                    if (item.type == info.type && item.id == info.id && item.childId == info.childId)
                    {
                        item.updateCall += info.updateCall;
                        item.endCall += info.endCall;
                        _IsExist = true;
                        break;
                    }
                }
                if (!_IsExist)
                    downloadCache.Enqueue(info);
            }
            else
                downloadCache.Enqueue(info);
        }

        /// <summary>
        /// Empties both background queues and aborts their current requests; the coroutines keep
        /// running and pick up later additions.
        /// </summary>
        public void ClearDownloadQueue()
        {
            CancelCacheDownload();
        }
        /// <summary>
        /// p001下载
        /// </summary>
        public void StartDownLoadP001(int id, Action<float> updateCall, Action<bool> endCall)
        {
            DownloadP001(id, updateCall, endCall);
        }

        /// <summary>
        /// p001下载
        /// </summary>
        private void DownloadP001(int id, Action<float> updateCall, Action<bool> endCall)
        {
            //uni统计
            string themeId = string.Empty;
            // themeId stays null when the picture has no theme entry; the value is passed to
            // tracking as is.
            ParseJsonData.artistCorrespondThemeDic.TryGetValue(id.ToString(), out themeId);

            MagicTavernHelper.Track("downloadPicture", 0, id, themeId, 0);
            print("StartDownLoadP001：" + id);
            List<DownloadInfo> downloadInfo = new List<DownloadInfo>();
            downloadInfo.Add(new DownloadInfo(eDownloadType.ImgType, id));
            StartDownLoad(downloadInfo, updateCall, endCall);
        }

        /// <summary>
        /// 根据 资源列表 下载资源
        /// </summary>
        private void StartDownLoad(List<DownloadInfo> assetNames, Action<float> updateCall, Action<bool> endCall)
        {
            DoStartDownLoad(assetNames, updateCall, endCall);
        }

        /// <summary>
        /// Rejects an empty list and refuses to run before InitDownload has succeeded, reporting
        /// false in both cases.
        /// </summary>
        private void DoStartDownLoad(List<DownloadInfo> assetNames, Action<float> updateCall, Action<bool> endCall)
        {
            if (assetNames == null || assetNames.Count == 0)
            {
                Debug.Log("[DownloadManager] DownloadManager: Download Null!");
                endCall?.Invoke(false);
                return;
            }
            IsLoading = true;

            if (!IsInited)
            {
                Debug.LogError("[DownloadManager] 配置表 未完成初始化");
                IsLoading = false;
                endCall?.Invoke(false);
                return;
            }

            DownLoad(assetNames, updateCall, endCall);
        }

        //检查灯泡数据
        private void CheckDownLoadInfo(List<DownloadInfo> downloadInfo, out Queue<DownloadInfo> _queue)
        {
            _queue = new Queue<DownloadInfo>();
            foreach (var info in downloadInfo)
            {
                switch (info.type)
                {
                    case eDownloadType.BulbType:
                        BulbInfo _tBulb = _resNode.bulbInfo.Find(n => { return n.bulbId == info.id; });
                        if (_tBulb != null && _tBulb.updateType == (int)eUpdateMode.New)
                        {
                            _queue.Enqueue(info);
                        }
                        else
                        {
                            Debug.LogWarning(string.Format("[DownloadManager] : 灯泡  {0}  不需要下载", info.id));
                        }
                        break;
                    case eDownloadType.ImgType:
                        ImgInfo _tImg = _resNode.imgInfo.Find(n => { return n.imgId == info.id; });
                        if (_tImg != null && _tImg.updateType_unity == (int)eUpdateMode.New)
                        {
                            _queue.Enqueue(info);
                        }
                        else
                        {
                            Debug.LogWarning("[DownloadManager] :  资源图集 img " + info.id + "不需要下载");
                        }
                        break;
                    case eDownloadType.ImgWebpType:
                        ImgInfo _tImgWebp = _resNode.imgInfo.Find(n => { return n.imgId == info.id; });
                        if (_tImgWebp != null && _tImgWebp.updateType_web == (int)eUpdateMode.New)
                        {
                            _queue.Enqueue(info);
                        }
                        else
                        {
                            Debug.LogWarning("[DownloadManager]:  资源图集 webp " + info.id + "不需要下载");
                        }
                        break;
                    case eDownloadType.CategoryInfoType:
                        CategoryInfo _tCate = _resNode.category.Find(n => { return n.categoryId == info.id; });
                        if (_tCate != null && _tCate.updateType == (int)eUpdateMode.New)
                        {
                            _queue.Enqueue(info);
                        }
                        else
                        {
                            Debug.LogWarning("[DownloadManager]:  主题包 " + info.id + "不需要下载");
                        }
                        break;
                    case eDownloadType.ChildCategoryInfoType:
                        // For child items info.id is the parent category id, and the child is
                        // looked up by childId inside it.
                        CategoryInfo _tParCate = _resNode.category.Find(n => { return n.categoryId == info.id; });
                        if (_tParCate != null)
                        {
                            ChildCategoryInfo _tChildCate = _tParCate.children.Find(n => { return n.categoryId == info.childId; });
                            if (_tChildCate != null && _tChildCate.updateType == (int)eUpdateMode.New)
                            {
                                _queue.Enqueue(info);
                            }
                            else
                            {
                                Debug.LogWarning("[DownloadManager]:  子包 " + info.childId + "不需要下载");
                            }
                        }
                        else
                        {
                            Debug.LogWarning("[DownloadManager]:  主题包 " + info.id + "未找到");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 根据 文件路径 下载
        /// </summary>
        private void DownLoad(List<DownloadInfo> downloadInfo, Action<float> updateCall, Action<bool> endCall)
        {
            Queue<DownloadInfo> queue;
            CheckDownLoadInfo(downloadInfo, out queue);

            // Nothing left to fetch counts as success, so the caller proceeds with files already
            // on disk.
            if (queue.Count == 0)
            {
                Debug.LogError("[DownloadManager]  下载列表为空");
                endCall?.Invoke(true);
                return;
            }

            StartCoroutine(DoDownLoadList(queue, updateCall, endCall));
        }

        /// <summary>
        /// 下载列表
        /// </summary>
        /// <param name="queen">下载列表</param>
        /// <param name="updateCall">刷新下载进度回调</param>
        /// <param name="endCall">下载结束回调</param>
        private IEnumerator DoDownLoadList(Queue<DownloadInfo> queen, Action<float> updateCall, Action<bool> endCall)
        {
            IsLoading = true;
            bool isError = false;
            int readyNum = 0;
            // count is fixed before dequeuing so progress stays on the same scale. Example: count
            // 4, one item done, current file at 0.5 gives 1/4 + 0.5/4 = 0.375.
            int count = queen.Count;

            while (queen.Count > 0)
            {
                DownloadInfo _downLoadInfo = queen.Dequeue();
                bool _docontinue = true;
                string localPath = string.Empty;
                string fileName = string.Empty;
                string _assetName = string.Empty;
                // ParseDownloadInfo fills the local folder, file name and asset name from _resNode
                // and says whether the item still needs fetching.
                _docontinue = _downLoadInfo.ParseDownloadInfo(_resNode, ref localPath, ref fileName, ref _assetName);
                if (isDownloadFromH5Web)
                {
                    _docontinue = true;
                }
                // A skipped item does not raise readyNum, so a list containing one ends with false
                // even though nothing failed.
                if (!_docontinue)
                {
                    Debug.Log("[DownloadManager]: " + fileName + " don not need downloading.");
                }
                else
                {
                    // Starts the timer that UpdateDownloadInfo or the failure path reports and
                    // then stops.
                    downloadTimer = 0f;
                    isStartDaownload = true;

                    if (isDownloadFromH5Web)
                    {
                        if (!localPath.EndsWith("/"))
                        {
                            localPath = localPath + "/";
                        }
                        string path = DownLoadResources.ResRoot + localPath + fileName;
                        yield return AssetBundleManager.Instance.PreloadAssetBundleCoroutine
                            (fileName, path, bundle =>
                            {
                                // The loaded bundle is registered under the same path
                                // GetDownloadFilePath gives for a file on disk, so later lookups
                                // use one key either way.
                                DownloadAssetBundleManager.Instance.AddAssetBundle(GetDownloadFilePath(_downLoadInfo.type, _downLoadInfo.id, _downLoadInfo.childId), bundle);
                            },
                            progress =>
                            {
                                if (updateCall != null)
                                {
                                    updateCall((float)readyNum / count + progress / count);
                                }
                            },
                                exp =>
                                {
                                    Debug.LogError(exp.Message + "  [DownloadManager]  下载出错文件：  " + DownLoadResources.ResRoot + localPath + fileName);
                                    isError = true;
                                });
                    }
                    else
                    {
                        // The URL is the CDN prefix plus the folder part of the asset name, as
                        // GetFileUrl keeps everything up to the last slash.
                        var request = new WebRequestDownload(ResConfigData.cdnPrefix + GetFileUrl(_assetName));
                        _curDownloadReq = request;
                        yield return request.StartYield(DownLoadResources.GetResourceRootPath() + localPath, fileName, 0, delegate (WebRequestDownload t, long be, float s, float p)
                        {
                            if (updateCall != null)
                            {
                                updateCall((float)readyNum / count + p / count);
                            }
                        }, delegate (WebRequestDownload t)
                        {
                            Debug.LogError(t.errorCode + "[DownloadManager]  下载出错文件：  " + DownLoadResources.GetResourceRootPath() + localPath + fileName);
                            isError = true;
                        });
                    }
                    // A short pause before isError is read, letting the error callback of the
                    // finished request run first.
                    yield return new WaitForSeconds(0.05f);

                    if (!isError)
                    {
                        readyNum++;
                        // Marks the entry None and saves the record at once, so a later
                        // interruption does not redo this file.
                        UpdateDownloadInfo(_downLoadInfo);
                    }
                    else
                    {
                        if (_downLoadInfo.type == eDownloadType.ImgType)
                        {
                            string themeId = string.Empty;
                            ParseJsonData.artistCorrespondThemeDic.TryGetValue(_downLoadInfo.id.ToString(), out themeId);

                            // Tracking status 2 marks a failed picture download, with the seconds
                            // spent so far.
                            MagicTavernHelper.Track("downloadPicture", 2, _downLoadInfo.id, themeId, downloadTimer);
                            Debug.Log("[DownloadManager] 网络 错误 下载失败");
                        }
                        downloadTimer = 0f;
                        isStartDaownload = false;
                        endCall?.Invoke(false);
                        // Flags are reset before leaving so the next list starts clean; remaining
                        // items are dropped, not retried.
                        isError = false;
                        IsLoading = false;
                        CancelDownload();
                        yield break;
                    }
                }
            }

            // True only when every item in the queue was downloaded successfully in this run.
            if (readyNum == count)
            {
                endCall?.Invoke(true);
                IsLoading = false;
            }
            else
            {
                endCall?.Invoke(false);
                IsLoading = false;
            }
        }

        /// <summary>
        /// 下本地缓存列表
        /// </summary>
        private IEnumerator DoDownLoadQueueCache()
        {
            while (true)
            {
                bool isError = false;

                if (downloadCache.Count > 0)
                {
                    DownloadInfo _downLoadInfo = downloadCache.Dequeue();
                    bool _docontinue = true;
                    string localPath = string.Empty;
                    string fileName = string.Empty;
                    string _assetName = string.Empty;
                    _docontinue = _downLoadInfo.ParseDownloadInfo(_resNode, ref localPath, ref fileName, ref _assetName);
                    if (isDownloadFromH5Web)
                    {
                        _docontinue = true;
                    }
                    if (!_docontinue)
                    {
                        Debug.Log("[DownloadManager]: " + fileName + " don not need downloading.");
                        // A skipped item is reported as complete, and continue goes straight to
                        // the next waiting item without yielding a frame.
                        _downLoadInfo.updateCall?.Invoke(1);
                        _downLoadInfo.endCall?.Invoke(true);
                        continue;
                    }

                    if (isDownloadFromH5Web)
                    {
                        if (!localPath.EndsWith("/"))
                        {
                            localPath = localPath + "/";
                        }
                        string path = DownLoadResources.ResRoot + localPath + fileName;
                        yield return AssetBundleManager.Instance.PreloadAssetBundleCoroutine
                            (fileName, path, bundle =>
                            {
                                // The extra true argument and isCache below mark this bundle as
                                // coming from the background queue.
                                DownloadAssetBundleManager.Instance.AddAssetBundle(GetDownloadFilePath(_downLoadInfo.type, _downLoadInfo.id, _downLoadInfo.childId), bundle, true);
                            },
                            progress =>
                            {
                            },
                                exp =>
                                {
                                    Debug.LogError(exp.Message + "[DownloadManager]  下载出错文件：  " + DownLoadResources.ResRoot + localPath + fileName);
                                    isError = true;
                                },isCache:true);
                    }
                    else
                    {
                        var request = new WebRequestDownload(ResConfigData.cdnPrefix + GetFileUrl(_assetName));
                        _curCacheDownloadReq = request;
                        // No progress callback is passed, so background items report progress only
                        // through the skip path.
                        yield return request.StartYield(DownLoadResources.GetResourceRootPath() + localPath, (fileName), 0L, null, delegate (WebRequestDownload t)
                        {
                            Debug.LogError(t.errorCode + "[DownloadManager]  下载出错文件：  " + DownLoadResources.GetResourceRootPath() + localPath + "/" + fileName);
                            isError = true;
                        }, 0L);
                    }
                    yield return null;

                    if (!isError)
                    {
                        UpdateDownloadInfo(_downLoadInfo);
                        _downLoadInfo.endCall?.Invoke(true);
                    }
                    else
                    {
                        //重新下载
                        _curCacheDownloadReq = null;
                        print("[DownloadManager] 重新下载：" + _downLoadInfo.id);
                        // Re-enqueuing at the back lets other waiting items run before the failed
                        // one is tried again; its callbacks are kept for that later attempt.
                        downloadCache.Enqueue(_downLoadInfo);
                        isError = false;//重置flag
                        yield return null;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// 更新下载列表中 下载资源信息
        /// </summary>
        public void UpdateDownloadInfo(DownloadInfo downLoadInfo)
        {
            switch (downLoadInfo.type) //每个下载完成后都直接写进配置表
            {
                case eDownloadType.BulbType:
                    _resNode.bulbInfo.Find(n => { return downLoadInfo.id.Equals(n.bulbId); }).updateType = (int)eUpdateMode.None;
                    break;
                case eDownloadType.ImgType:
                    //uni统计
                    string themeId = string.Empty;
                    ParseJsonData.artistCorrespondThemeDic.TryGetValue(downLoadInfo.id.ToString(), out themeId);

                    // Tracking status 1 marks a finished picture download, and its timer is
                    // stopped here.
                    MagicTavernHelper.Track("downloadPicture", 1, downLoadInfo.id, themeId, downloadTimer);
                    downloadTimer = 0f;
                    isStartDaownload = false;
                    _resNode.imgInfo.Find(n => { return downLoadInfo.id.Equals(n.imgId); }).updateType_unity = (int)eUpdateMode.None;
                    break;
                case eDownloadType.ImgWebpType:
                    _resNode.imgInfo.Find(n => { return downLoadInfo.id.Equals(n.imgId); }).updateType_web = (int)eUpdateMode.None;
                    break;
                case eDownloadType.CategoryInfoType:
                    _resNode.category.Find(n => { return downLoadInfo.id.Equals(n.categoryId); }).updateType = (int)eUpdateMode.None;
                    break;
                case eDownloadType.ChildCategoryInfoType:
                    _resNode.category.Find(n => { return downLoadInfo.id.Equals(n.categoryId); }).children.Find(n => { return downLoadInfo.childId.Equals(n.categoryId); }).updateType = (int)eUpdateMode.None;
                    break;
            }
            // In the web mode nothing is written to disk, so the states last only for the session.
            if (!isDownloadFromH5Web)
            {
                JsonTool.SaveJson(DownLoadResources.GetResourceRootPath() + _resNodeConfigPath, _resNode);
            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        public void CancelDownload()
        {
            if (_curDownloadReq != null)
            {
                _curDownloadReq.Abort();
                _curDownloadReq = null;
            }
        }

        private void CancelCacheDownload()
        {
            downloadCache.Clear();
            imgDownloadCache.Clear();
            if (_curCacheDownloadReq != null)
            {
                _curCacheDownloadReq.Abort();
                _curCacheDownloadReq = null;
            }

            if (_ImgCacheDownloadReq != null)
            {
                _ImgCacheDownloadReq.Abort();
                _ImgCacheDownloadReq = null;
            }
        }

        /// <summary>
        /// Aborts all requests of this object when it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            CancelDownload();
            CancelCacheDownload();
        }
        #region 本地缓存图片
        //生成LRU名 localpath/webPath名 文件名称为webpath名
        //判断 lru中是否存在key 存在直接使用，不存在下载并放进缓存库，下载完毕后直接返回过去
        //目前通过UNWebRequest方式下载，会报DownloadHandlerTexture creator is not thread safe 和  CreateTexture creator is not thread safe
        //所以为主线程下载

        private static Queue<DownloadInfo> downloadCache = new Queue<DownloadInfo>();
        /// <summary>
        /// Both queues are static and shared by every instance; CancelCacheDownload empties them.
        /// </summary>
        private static Queue<ImageDownloadInfo> imgDownloadCache = new Queue<ImageDownloadInfo>();

        /// <summary>
        /// Queues an image for the LRU-backed loader. Requests with the same webPath and localPath
        /// are merged by adding the callback to the waiting item.
        /// </summary>
        public void AddImgDownloadQueue(ImageDownloadInfo info)
        {
            if (imgDownloadCache.Count > 0)
            {
                bool _IsExist = false;
                foreach (var item in imgDownloadCache)
                {
                    if (item.webPath == info.webPath && item.localPath == info.localPath)
                    {
                        item.endCall += info.endCall;
                        _IsExist = true;
                        break;
                    }
                }
                if (!_IsExist)
                    imgDownloadCache.Enqueue(info);
            }
            else
                imgDownloadCache.Enqueue(info);
        }
        /// <summary>
        /// Endless loop started by InitDownload that serves one queued image per pass. The LRU
        /// cache is tried first and the CDN otherwise, and endCall receives the texture only on
        /// success. A failure is logged and not retried, and no callback is made.
        /// </summary>
        private IEnumerator DoDownLoadImgQueueCache()
        {
            while (true)
            {
                if (imgDownloadCache.Count > 0)
                {
                    byte[] bytes;
                    Error error = default(Error);
                    ImageDownloadInfo imgInfo = imgDownloadCache.Dequeue();
                    string webPath = imgInfo.webPath;
                    string localPath = imgInfo.localPath;

                    string fileName = Path.GetFileName(webPath);
                    // The cache key is the writable folder for localPath plus the file name of
                    // webPath, so two web paths with the same file name under one localPath share
                    // an entry.
                    string key = LBNative.Instance.GetWritableFolderPath(localPath) + "/" + (fileName);
                    if (Singleton<LRUManager>.Instance.HasKey(key))
                    {
                        bytes = Singleton<LRUManager>.Instance.ReadFile(key);
                        // Cached bytes are WebP, so a hit decodes them back into a Texture2D;
                        // error stays Success on a good decode.
                        var tx = WebP.Texture2DExt.CreateTexture2DFromWebP(bytes, false, true, ref error);
                        if (error != 0)
                        {
                            Debug.LogErrorFormat("[DownloadManager] 加载WebP二进制失败 {0}", key);
                        }
                        else
                        {
                            Debug.Log("[DownloadManager] 从LRU加载");
                            imgInfo.endCall?.Invoke(tx);
                        }
                    }
                    else
                    {
                        yield return DownloadImage(localPath, webPath, (status, texture2D) =>
                        {
                            if (status)
                            {
                                // The downloaded texture is stored as WebP bytes before it is
                                // handed on, so the next request for this key is a cache hit.
                                bytes = texture2D.EncodeToWebP(float.MaxValue, ref error);
                                if (error == Error.Success)
                                {
                                    Singleton<LRUManager>.Instance.WriteFile(key, bytes);
                                    imgInfo.endCall?.Invoke(texture2D);
                                }
                                else
                                {
                                    Debug.LogError("[DownloadManager] 转WebP二进制失败");
                                }
                            }
                            else
                            {
                                Debug.LogError("[DownloadManager] 加载图片失败");
                            }
                        });
                    }

                }
                yield return null;
            }
        }

        /// <summary>
        /// Fetches webPath from the CDN as a texture. The callback gets (true, texture) on success
        /// and (false, null) on a request error.
        /// </summary>
        private IEnumerator DownloadImage(string localPath, string webPath, Action<bool, Texture2D> endCall)
        {
            string url = ResConfigData.cdnPrefix + webPath;
            UnityWebRequest request = new UnityWebRequest(url);
            // Stored so CancelCacheDownload can abort a running image request.
            _ImgCacheDownloadReq = request;// 取消下载
            // The true argument makes the texture readable, which EncodeToWebP in the caller needs
            // in order to read its pixels.
            DownloadHandlerTexture handler = new DownloadHandlerTexture(true); //不是异步转texture会失败
            request.downloadHandler = handler;
            yield return request.SendWebRequest();
            if (string.IsNullOrEmpty(request.error))
            {
                endCall(true, handler.texture);
            }
            else
            {
                endCall(false, null);
                Debug.Log(request.error);
            }

        }
        #endregion

        /// <summary>
        /// Runs every frame to advance the one-second cycle of deltaTime and, during a tracked
        /// download, the download timer.
        /// </summary>
        private void Update()
        {
            deltaTime += Time.deltaTime;

            if (deltaTime >= 1)
            {
                deltaTime = 0;
            }

            if (isStartDaownload)
            {
                downloadTimer += Time.deltaTime;
            }

        }

        /// <summary>
        /// 取得本地文件路径
        /// </summary>
        public string GetDownloadFilePath(eDownloadType type, int id, int childId = 0)
        {
            string _rootPath = DownLoadResources.GetResourceRootPath();
            string _path = string.Empty;

            switch (type)
            {
                case eDownloadType.BulbType:
                    {
                        BulbInfo _tInfo = _resNode.bulbInfo.Find(n => { return n.bulbId == id; });
                        _path = _rootPath + _tInfo.localPath + Path.GetFileName(_tInfo.webpPath);
                        break; //webp
                    }
                case eDownloadType.ImgType:
                    {
                        ImgInfo _tInfo = _resNode.imgInfo.Find(n => { return n.imgId == id; });
                        _path = _rootPath + _tInfo.localPath_unity + _tInfo.imgId + "/" + Path.GetFileName(_tInfo.unityPath);
                        break; //unity_asset
                    }
                case eDownloadType.ImgWebpType:
                    {
                        ImgInfo _tInfo = _resNode.imgInfo.Find(n => { return n.imgId == id; });
                        _path = _rootPath + _tInfo.localPath_webp + _tInfo.imgId + "/" + Path.GetFileName(_tInfo.webpPath);
                        break; //webp
                    }
                case eDownloadType.CategoryInfoType:
                    {
                        CategoryInfo _tCate = _resNode.category.Find(n => { return n.categoryId == id; });
                        _path = _rootPath + _tCate.localPath + _tCate.categoryId + "/" + Path.GetFileName(_tCate.webpPath);
                        break; //webp
                    }
                case eDownloadType.ChildCategoryInfoType:
                    {
                        CategoryInfo _tCate = _resNode.category.Find(n => { return n.categoryId == id; });
                        ChildCategoryInfo _tCChild = _tCate.children.Find(n => { return n.categoryId == childId; });
                        // Child files sit under both the parent and the child id. Example: parent
                        // 3, child 7 gives root + localPath + "3/7/" + file name.
                        _path = _rootPath + _tCChild.localPath + _tCChild.parentId + "/" + _tCChild.categoryId + "/" + Path.GetFileName(_tCChild.webpPath);
                        break; //webp
                    }
            }

            if (!isDownloadFromH5Web)
            {
                // A missing file is only logged; the path is returned anyway so the caller decides
                // what to do.
                if (_path == string.Empty || !LBNative.Instance.IsPathExist(_path))
                {
                    Debug.LogWarning(string.Format("[DownloadManager] 没有该文件 {0}  {1}", type, id));
                }
            }

            return _path;
        }

        /// <summary>
        /// Frees assets that nothing references any more, then forces a garbage collection.
        /// </summary>
        private void Unload()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Returns the folder part of a path, keeping the trailing slash. Example: "art/12/pic.ab"
        /// gives "art/12/"; a string with no slash gives an empty string, because LastIndexOf
        /// returns -1 and the cut is at 0.
        /// </summary>
        public static string GetFileUrl(string str)
        {
            int x = str.LastIndexOf("/") + 1;
            str = str.Substring(0, x);
            return str;
        }

    }
}
