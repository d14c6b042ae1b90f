/*
 * Drives one picture cell in the grid. SetParam binds the picture data and computes two texture
 * paths: the saved coloring at the runtime SVG icon path, and the original icon inside a
 * downloaded bundle. It also shows the default texture, wires the click and attaches at most one
 * lock overlay chosen by lockType. The first call to CheckReloadItem starts the download check;
 * later calls queue ReloadItem until an original texture is held. ReloadItem shows the saved
 * coloring for pictures in either progress dictionary, otherwise the original icon once
 * downloaded. When the icon is culled, the cell drops back to the default texture and releases
 * both textures.
 */
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class UI_PageItem : MonoBehaviour
    {
        public RawImage icon;
        public RectTransform iconRT;
        public GameObject newTag;
        public ChangeTextByLanguage newText;
        public GameObject hotTag;
        public ChangeTextByLanguage hotText;
        public RectTransform maskRT;
        public RectTransform lightRT;
        public RectTransform frameRT;
        public ButtonBase buttonBase;

        [HideInInspector]
        public GameObject allMask;
        [HideInInspector]
        public Transform screenCenter;

        /// <summary>
        /// Loaded straight from disk and owned by this item, so it is freed with Destroy rather
        /// than handed back to DynamicAssetManager.
        /// </summary>
        private Texture2D saveTex;
        /// <summary>
        /// Obtained from DynamicAssetManager under originPath and released with RemoveTexture on
        /// the same path.
        /// </summary>
        private Texture2D originTex; //加载的Icon原始image

        private UI_DownloadLock uiDownloadLock;
        private Vector2 originSize;
        private Vector2 originLightSize;
        private TextureMsg textureMsg;
        /// <summary>
        /// Set true by an LRU cache hit, an existing bundle file, or a successful download
        /// callback; a failed download leaves it false.
        /// </summary>
        private bool isDownLoadComplete;
        /// <summary>
        /// Ensures DownloadFun runs at most once per SetParam lifetime of this item.
        /// </summary>
        private bool addDownload;

        private ArtistClass artistData;
        public Texture2D defaultTex;

        /// <summary>
        /// Written to LockManager.picIndex when the cell is clicked.
        /// </summary>
        public int indexSelf;

        /// <summary>
        /// Only the original texture counts. A cell showing its saved coloring keeps queuing
        /// ReloadItem, which then skips work because its guard finds saveTex already on the icon.
        /// </summary>
        private bool isDone { get { return originTex != null; } }

        private void Start()
        {
            newText.SetText("sign:new");
            hotText.SetText("sign:hot");
        }

        private void OnDestroy()
        {
            // The icon is cleared first so the RawImage no longer references a texture about to be
            // released.
            if (icon != null)
            {
                icon.texture = null;
            }

            if (originTex != null && originPath.Length > 0)
            {
                DynamicAssetManager.Instance.RemoveTexture(originPath);
                originTex = null;
            }

            if (saveTex != null)
            {
                Destroy(saveTex);
                saveTex = null;
            }
        }

        /// <summary>
        /// The icon, mask and frame share the cell size; only the light rect uses the larger size.
        /// </summary>
        private void SetParamNative(Vector2 originSize, Vector2 originLightSize)
        {
            iconRT.sizeDelta = originSize;
            maskRT.sizeDelta = originSize;
            frameRT.sizeDelta = originSize;
            lightRT.sizeDelta = originLightSize;
        }

        //当物体进入屏幕才加载 
        private void DownloadFun()
        {
            // The key must be a decimal integer string, since int.Parse throws otherwise.
            string downloadPath = DownloadManager.Instance.GetDownloadFilePath(eDownloadType.ImgWebpType, int.Parse(artistData.key), 0);

            // A cache hit counts as complete and skips both the bundle check and the download
            // queue.
            if (LBLibraryLRUCache.LRUManager.Instance.HasKey(downloadPath))
            {
                isDownLoadComplete = true;
                return;
            }

            isDownLoadComplete = DownloadAssetBundleManager.Instance.IsExist(downloadPath);

            if (!isDownLoadComplete) //图标不存在就加载
            {
                // The callback sets the flag only when isComplete is true. The texture itself is
                // picked up later by a queued ReloadItem, not here.
                DownloadManager.Instance.AddDownloadQueue(new DownloadInfo(eDownloadType.ImgWebpType, int.Parse(artistData.key), -1, null, (bool isComplete) =>
                 {
                     print("AddDownloadQueue End Call!!!： " + artistData.key + "  " + isComplete + "   " + LBNative.Instance.IsPathExist(artistData.iconPath));

                     if (isComplete)
                     {
                         isDownLoadComplete = true;
                     }
                 }));
            }
        }

        private void ReloadItem()
        {
            if (icon != null)
            {
                if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(artistData.key)
                || ParseJsonData.incompleteArtClass.incompleteArtDic.ContainsKey(artistData.key))//finished and drawing pic
                {
                    // Reloads when no saved texture exists or the icon shows something else, for
                    // example after a cull reset destroyed saveTex.
                    if (!saveTex || icon.texture != saveTex)
                    {
                        SetParamNative(originSize, originLightSize);
                        frameRT.gameObject.SetActive(true);
                        saveTex = Texture2DIO.LoadTexture2DByIO(savePath);

                        if (saveTex)
                        {
                            CJQUtil.SetItemSize(iconRT, saveTex);
                            icon.texture = saveTex;
                        }
                        else
                        {
                            //finished pic
                            if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(artistData.key))
                            {
                                ParseJsonData.completeArtClass.completeArtDic.Remove(artistData.key);
                            }
                            //剔除item
                            if (ParseJsonData.incompleteArtClass.incompleteArtDic.ContainsKey(artistData.key))
                            {
                                ParseJsonData.incompleteArtClass.incompleteArtDic.Remove(artistData.key);
                            }

                            SetParamNative(originSize, originLightSize);
                            frameRT.gameObject.SetActive(true);
                            originTex = DynamicAssetManager.Instance.GetTexture(originPath);

                            if (originTex)
                            {
                                originTex.filterMode = FilterMode.Bilinear;
                                icon.texture = originTex;
                            }
                        }
                    }
                }
                else//undo picture
                {
                    if (!originTex || icon.texture != originTex)
                    {
                        // Before the download completes nothing changes and the default texture
                        // stays.
                        if (isDownLoadComplete)
                        {
                            SetParamNative(originSize, originLightSize);
                            frameRT.gameObject.SetActive(true);
                            originTex = DynamicAssetManager.Instance.GetTexture(originPath);

                            if (originTex)
                            {
                                originTex.filterMode = FilterMode.Bilinear;
                                icon.texture = originTex;
                            }
                        }
                    }
                }
            }
        }

        public void CheckReloadItem()
        {
            // Once an original texture is held, no further download or reload work is queued.
            if (isDone) return;

            if (!addDownload)
            {
                DownloadFun();
                addDownload = true;
            }
            else
            {
                // Reloads run on the "PageItem" queue of CoroutineManager rather than inline.
                CoroutineManager.Instance.QueueAction("PageItem", () =>
                {
                    ReloadItem();
                });
            }
        }

        string savePath = "";
        string originPath = "";
        /// <summary>
        /// posIndex is stored in LockManager on click, isPopupPurchase goes to the purchase lock
        /// and lockCallBack to the fragment lock. Callers must pass an imageListSceneManager whose
        /// allMask and displayArea are set.
        /// </summary>
        public void SetParam(ArtistClass artistDataParam, int levelType, Vector2 cellSize, ImageListSceneManager imageListSceneManager, int index, int posIndex = 0, bool isPopupPurchase = true, System.Action lockCallBack = null)
        {
            indexSelf = index;

            allMask = imageListSceneManager.allMask.gameObject;
            screenCenter = imageListSceneManager.displayArea;
            artistData = artistDataParam; //卡片的数据
            textureMsg = ParseJsonData.ParseTextureMsgFromJson(artistData.key);

            originSize = cellSize;
            //Very Important!!
            originLightSize = new Vector2(cellSize.x + 36f, cellSize.y + 36f);
            SetParamNative(originSize, originLightSize);

            newTag.gameObject.SetActive(false);
            hotTag.gameObject.SetActive(false);

            savePath = CJQUtil.GetRuntimeSVGIconPath(artistData.key);
            // Bundle path and asset name joined by "|"; the same string is the key for GetTexture
            // and RemoveTexture.
            originPath = artistData.iconPath + "|" + DownloadAssetBundleManager.Instance.GetAssetName(AssetType.PatternIcon, artistData.iconName);

            icon.texture = defaultTex;
            icon.SetNativeSize();
            // onCullStateChanged passes true when the graphic becomes culled. The item then resets
            // to the default texture and releases both textures, so isDone turns false and a later
            // CheckReloadItem reloads them.
            icon.onCullStateChanged.AddListener((value) => {

                if (value)
                {
                    CoroutineManager.Instance.ImmediateAction(() =>
                    {
                        if (icon != null)
                        {
                            SetParamNative(originSize, originLightSize);
                            frameRT.gameObject.SetActive(true);
                            icon.texture = defaultTex;
                            icon.SetNativeSize();
                            if (originTex != null && originPath.Length > 0)
                            {
                                DynamicAssetManager.Instance.RemoveTexture(originPath);
                                originTex = null;
                            }

                            if (saveTex != null)
                            {
                                Destroy(saveTex);
                                saveTex = null;
                            }
                        }
                    });
                }
            });

            //点打开界面
            buttonBase.InitButton((GameObject obj) => {
                // The first callback shows the global mask. The complete-page and no-net paths
                // hide it again, while the Loading path leaves it shown.
                allMask.gameObject.SetActive(true);
            }, (GameObject obj) => {
                LockManager.picIndex = indexSelf;
                LockManager.find_PartIndex = posIndex;
                //有sve,就加载Complete界面
                if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(artistData.key))
                {
                    UIBase<UI_CompletePage>.Create(PageRequire.PageDic["UI_CompletePage"], screenCenter, (UI_CompletePage page) =>
                    {
                        page.iconKey = artistData.key;
                        page.iconName = artistData.iconName;
                        page.isAutoPlay = true;
                        allMask.gameObject.SetActive(false);
                    });
                }
                else
                {
                    //加载Loading界面
                    if (LBNative.Instance.IsNetworkAvailable())
                    {
                        UIBase<Loading>.Create(PageRequire.PageDic["Loading"], null, (Loading loading) => {
                            // The coloring scene receives the picture key, icon name and
                            // levelType.
                            loading.sceneName = "p001_Coloring";
                            loading.targetKey = artistData.key;
                            loading.targetName = artistData.iconName;
                            loading.levelType = levelType;
                        });
                    }
                    else
                    {
                        UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], imageListSceneManager.screenCenter);
                        allMask.gameObject.SetActive(false);
                    }
                }
            }, ButtonBase.EffectTypes.SCALE, "Common:006");

            //检查锁定状态
            if (artistData.lockType == (int)LockManager.LockType.Daily && !LockManager.IsItemGetted(artistData.key, "dailygetted")) //日历锁
            {
                UIBase<UI_DailyLock>.Create(PageRequire.PageDic["UI_DailyLock"], transform, (UI_DailyLock uiDailyLock) => {
                    uiDailyLock.sizeDelta = cellSize;
                    uiDailyLock.picKey = artistData.key;
                    uiDailyLock.imageListSceneManager = imageListSceneManager;
                });
            }
            else if (artistData.lockType == (int)LockManager.LockType.Video) //finish pic unlock
            {
                // The video lock is skipped entirely when IsAllGet is set, or for this key once it
                // is recorded under "artistgetted".
                if ((PlayerPrefs.GetInt("IsAllGet", 0) == 0) && !LockManager.IsItemGetted(artistData.key, "artistgetted"))
                {
                    UIBase<UI_Lock>.Create(PageRequire.PageDic["UI_Lock"], transform, (UI_Lock uiLock) => {
                        uiLock.lockType = artistData.lockType;
                        uiLock.saveKey = "artistgetted";
                        uiLock.lockKey = artistData.key;
                        uiLock.imageListSceneManager = imageListSceneManager;
                        uiLock.uiPageItem = this;
                    });
                }
            }
            else if (artistData.lockType == 4) //main theme unlock
            {
                // Pictures without a sub-theme ID never get a purchase lock on this path.
                if ((PlayerPrefs.GetInt("IsAllGet", 0) == 0) && !string.IsNullOrEmpty(artistData.subThemeID))
                {
                    SubThemeClass subThemeClass; //通过artist的pid来查找他所属的主题包
                    ParseJsonData.subThemeDataDic.TryGetValue(artistData.subThemeID, out subThemeClass);
                    // When the sub-theme is not in the dictionary, its product ID becomes an empty
                    // string, so only the picture's own product is checked in practice.
                    string subThemeProductId = (subThemeClass != null) ? subThemeClass.productID : "";

                    if (!PurchaseManager.IsPurchased(artistData.productID) && !PurchaseManager.IsPurchased(subThemeProductId))
                    {
                        UIBase<UI_PurchaseLock>.Create(PageRequire.PageDic["UI_PurchaseLock"], transform, (UI_PurchaseLock uiPurchaseLock) => {
                            uiPurchaseLock.artistProductID = artistData.productID;
                            uiPurchaseLock.imageListSceneManager = imageListSceneManager;
                            uiPurchaseLock.uiPageItem = this;
                            uiPurchaseLock.subThemeKey = artistData.subThemeID;
                            uiPurchaseLock.isPopupPurchase = isPopupPurchase;
                        });
                    }
                }
            }
            else if (artistData.lockType == (int)LockManager.LockType.frag) //MultiPiece
            {
                if (!LocalStorage.IsPieceAllUnlock(artistData.key))
                {
                    UIBase<UI_FragLock>.Create(PageRequire.PageDic["UI_FragLock"], transform, (UI_FragLock uiFragLock) => {
                        uiFragLock.imageListSceneManager = imageListSceneManager;
                        uiFragLock.uiPageItem = this;
                        uiFragLock.artistClass = artistData;
                        uiFragLock.lockCallBack = lockCallBack;
                    });
                }
            }
            else //图片锁
            {
                // Every remaining lockType lands here, but the five-star lock is considered only
                // outside the four listed channels.
                string channelName = LBNative.Instance.GetChannelName();
                if (channelName != "APP_STORE" && channelName != "GOOGLE_PLAY" && channelName != "XYX233" && channelName != "TOUTIAO")
                {
                    // The setting must hold at least two "|"-separated fields: the first is the
                    // reward type and the second the picture key.
                    string [] fiveStarRewardArray = GlobeSetupByte.Instance.Tem("FiveStarReward").value.Split('|');

                    string fiveStarRewardType = fiveStarRewardArray[0];
                    string fiveStarRewardPictureKey = fiveStarRewardArray[1];

                    // Locked only while IsFiveRate is 0, the type field equals "1" and the key
                    // field matches this picture.
                    if (PlayerPrefs.GetInt("IsFiveRate", 0) == 0 && fiveStarRewardType == "1" && fiveStarRewardPictureKey == artistData.key)
                    {
                        UIBase<UI_5RateLock>.Create(PageRequire.PageDic["UI_5RateLock"], transform, (UI_5RateLock ui5RateLock) => {
                            ui5RateLock.sizeDelta = cellSize;
                            ui5RateLock.picKey = artistData.key;
                            ui5RateLock.imageListSceneManager = imageListSceneManager;
                        });
                    }
                }
            }
        }
    }
}
