/*
 * Shows the daily-picture page: today's picture behind a lock the player taps to claim it, a
 * countdown to the next server day, and a grid of earlier claimed pictures read from a
 * '#'-separated PlayerPrefs string. Start sets up texts and the sub-grid, then calls ShowDaily.
 * ShowDaily copies today's index and picture list from daliyPartCS, wires the buttons and fills
 * the grid once a prefab loads. ReloadSpecialItem picks today's texture and runs from the download
 * callback and the ten-frame poll in Update. FreshScroll lays out the content again whenever the
 * countdown or the grid changes size.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using AssetBundleBrowser.AssetBundlePacker;
using DownloadModule;
using Spine;
using Spine.Unity;

#endregion

namespace ColorMyWorld
{
    public class UI_DetailDailyPage : UIBase<UI_DetailDailyPage>
    {
        public ScrollRect scroll;
        public RectTransform title;
        public ChangeTextByLanguage textName;
        public ButtonBase textClose;

        public RectTransform dailyScrollContentRT;
        public RawImage dailyGet;
        public RectTransform detailGrid;
        public GridLayoutGroup gridLayout;
        public GameObject subGridPrefab;
        public GameObject pastGet;

        public GameObject lockObj;
        public ButtonBase dailyBtnBase;
        public ButtonBase lockBtnBase;

        public ChangeTextByLanguage todayText;
        public SkeletonGraphic lockAnim;

        public TextMeshProUGUI lockText;

        public RectTransform dailyGetPanel;
        public RectTransform moreBG;
        public TextMeshProUGUI moreText;

        public RectTransform countDown;

        public ChangeTextByLanguage descriptionText;
        public ChangeTextByLanguage timeText;

        [HideInInspector] public UI_DaliyPart daliyPartCS;
        [HideInInspector] public ImageListSceneManager imageListSceneManager;

        /// <summary>
        /// The same list object as daliyPartCS.dailyPicture, assigned in ShowDaily and indexed by
        /// todayGet.
        /// </summary>
        private List<string> dailyPicture;


        private RSG.PromiseTimer promiseTimer;
        private GameObject subGrid;
        /// <summary>
        /// Items built from the claimed history; ShowDaily destroys and clears them before
        /// rebuilding, and FreshCullIcon polls them.
        /// </summary>
        private List<UI_PageItem> dailyItems = new List<UI_PageItem>();
        /// <summary>
        /// savePath is the runtime icon file used once today's key is in the complete or incomplete
        /// art dictionary; fullPath is the 'iconPath|assetName' address for DynamicAssetManager.
        /// Both are set in ShowDaily in the same step that sets todayArtistData.
        /// </summary>
        private string savePath = "";
        private string fullPath = "";
        /// <summary>
        /// Result of fitting the sub-grid in ShowDaily; FreshScroll subtracts it from the content
        /// height.
        /// </summary>
        private float oldWidth;
        /// <summary>
        /// Index of today's entry in dailyPicture; a value at or past Count means there is no
        /// picture today, and the 'more patterns' background is shown instead.
        /// </summary>
        private int todayGet;
        private UI_DownloadLock uiDownloadLock;
        /// <summary>
        /// saveTex is loaded from disk here and destroyed before it is replaced; originTex comes
        /// from DynamicAssetManager.
        /// </summary>
        private Texture2D saveTex;
        private Texture2D originTex;
        private TextureMsg textureMsg;
        /// <summary>
        /// Size of dailyGet recorded in ShowDaily and restored on every reload and every cull, so
        /// SetItemSize always starts from the same box.
        /// </summary>
        private Vector2 originSize;

        /// <summary>
        /// Null until ShowDaily finds today's artist data; ReloadSpecialItem does nothing while it
        /// is null.
        /// </summary>
        private ArtistClass todayArtistData;

        // Start is called before the first frame update
        void Start()
        {
            textName.SetText("title:dailyUpdate");
            descriptionText.SetText("tips:nextUpdate");
            todayText.SetText("sign:today");
            timeText.SetText("");
            StringsTemplateByte.StringsTemplate tem;
            TMP_FontAsset fontAsset =
                ResourcesManager.LoadMainAppResource("Font/SourceHanSansSC-Regular SDF.asset") as TMP_FontAsset;
            moreText.font = fontAsset;
            lockText.font = fontAsset;

            tem = StringsTemplateByte.Instance.Tem("tips:morePatterns");
            // Regex.Unescape turns escape sequences in the template text, such as \n, into real
            // characters; a missing template keeps the prefab's text.
            moreText.text = tem == null ? moreText.text : Regex.Unescape(tem.Text);
            tem = StringsTemplateByte.Instance.Tem("tips:getPic");
            lockText.text = tem == null ? lockText.text : tem.Text;

            textClose.InitButton(null, (obj) =>
            {
                Close();
            }, ButtonBase.EffectTypes.SCALE, "Common:button");

            // subGrid must exist before ShowDaily, which measures it and parents the claimed items
            // under it.
            subGrid = Instantiate(subGridPrefab, detailGrid.transform);

            ShowDaily();
        }

        // Update is called once per frame
        void Update()
        {
            // Culling checks run only on frames whose count is a multiple of 10, e.g. 10, 20, 30.
            if (Time.frameCount % 10 != 0)
                return;

            FreshCullIcon();
            if (dailyGet && dailyGet.canvasRenderer.cull == false)
            {
                ReloadSpecialItem();
            }
        }

        /// <summary>
        /// Asks every visible claimed item to reload its icon, then reloads today's picture if
        /// dailyGet is visible. This pairs with the cull listeners, which drop textures when an
        /// image scrolls out of view.
        /// </summary>
        public void FreshCullIcon()
        {
            if (dailyItems != null)
            {
                // Unity's bool check on objects is false for destroyed items and missing icons, so
                // those are skipped.
                foreach (var item in dailyItems.Where((t) => t && t.icon && !t.icon.canvasRenderer.cull))
                {
                    item.CheckReloadItem();
                }
            }

            if (dailyGet && dailyGet.canvasRenderer.cull == false)
            {
                ReloadSpecialItem();
            }
        }


        /// <summary>
        /// Chooses today's texture. Once the key is in either art dictionary, the file at savePath
        /// is loaded and sized to it; otherwise the asset at fullPath is shown at originSize. A
        /// texture is fetched only when it is missing or no longer assigned, and any download
        /// overlay is closed in both branches.
        /// </summary>
        private void ReloadSpecialItem()
        {
            if (todayArtistData != null && dailyGet != null)
            {
                if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(todayArtistData.key) ||
                    ParseJsonData.incompleteArtClass.incompleteArtDic.ContainsKey(todayArtistData.key))
                {
                    dailyGet.rectTransform.sizeDelta = originSize;
                    if (!saveTex || dailyGet.texture != saveTex)
                    {
                        if (saveTex) Destroy(saveTex);
                        saveTex = Texture2DIO.LoadTexture2DByIO(savePath);
                        // SetItemSize fits the rect to the loaded texture after sizeDelta was
                        // reset to originSize above.
                        CJQUtil.SetItemSize(dailyGet.rectTransform, saveTex);
                        dailyGet.texture = saveTex;
                    }

                    if (uiDownloadLock != null)
                    {
                        uiDownloadLock.Close();
                        uiDownloadLock = null;
                    }
                }
                else
                {
                    dailyGet.rectTransform.sizeDelta = originSize;
                    if (!originTex || dailyGet.texture != originTex)
                    {
                        originTex = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(fullPath, false);
                        originTex.filterMode = FilterMode.Bilinear;
                        dailyGet.texture = originTex;
                    }

                    if (uiDownloadLock != null)
                    {
                        uiDownloadLock.Close();
                        uiDownloadLock = null;
                    }
                }
            }
        }


        /// <summary>
        /// Converts a Unix time in seconds to local time at 10,000,000 ticks per second; e.g. 86400
        /// becomes 864,000,000,000 ticks, one day after the local epoch.
        /// </summary>
        System.DateTime GetDateTime(long timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long lTime = timeStamp * 10000000;
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// Formats the time left until the server's next midnight as zero-padded HH:MM:SS. Duration
        /// makes the span positive, so the order of subtraction does not matter; e.g. a server time
        /// of 21:30:15 gives 02:29:45. TimeSpan.Days is not printed.
        /// </summary>
        public string GetTimeToNextDay()
        {
            DateTime serverTime = MonoSingleton<ServerManager>.Instance.ServerTime.Now;
            DateTime nextTime = serverTime.AddDays(1).Date;
            TimeSpan serverSpan = new TimeSpan(serverTime.Ticks);
            TimeSpan nextSpan = new TimeSpan(nextTime.Ticks);
            TimeSpan timeLeft = serverSpan.Subtract(nextSpan).Duration();
            string result = (timeLeft.Hours >= 10 ? timeLeft.Hours.ToString() : "0" + timeLeft.Hours) +
                            ":" + (timeLeft.Minutes >= 10 ? timeLeft.Minutes.ToString() : "0" + timeLeft.Minutes) +
                            ":" + (timeLeft.Seconds >= 10 ? timeLeft.Seconds.ToString() : "0" + timeLeft.Seconds);
            return result;
        }

        /// <summary>
        /// Updates the countdown text. When isFresh is true it also rebuilds the page through
        /// ShowDaily, snaps the content back to x = 0 and forces layout at once, so positions are
        /// correct this frame.
        /// </summary>
        public void TimeFresh(bool isFresh)
        {
            timeText.text.text = GetTimeToNextDay();
            if (isFresh)
            {
                ShowDaily();
                Vector3 oldPos = dailyScrollContentRT.localPosition;
                dailyScrollContentRT.localPosition = new Vector3(0, oldPos.y, oldPos.z);
                LayoutRebuilder.ForceRebuildLayoutImmediate(dailyScrollContentRT);
            }
        }

        /// <summary>
        /// Shows one of three states. If today's picture is claimed under 'dailygetted', the
        /// countdown appears. If it is not claimed, the lock appears with its idle loop on track 0.
        /// If there is no picture today, the 'more' background appears.
        /// </summary>
        private void RefreshLock()
        {
            if (todayGet < dailyPicture.Count && (dailyPicture[todayGet] != null))
            {
                if (LockManager.IsItemGetted(dailyPicture[todayGet], "dailygetted"))
                {
                    // 这里会发现用户已经领取
                    countDown.gameObject.SetActive(true);
                    lockObj.gameObject.SetActive(false);
                    moreBG.gameObject.SetActive(false);
                }
                else
                {
                    // 加载锁
                    countDown.gameObject.SetActive(false);
                    lockObj.gameObject.SetActive(true);
                    moreBG.gameObject.SetActive(false);
                    lockAnim.AnimationState.SetAnimation(0, "aniIdle", true);
                }
            }
            else
            {
                countDown.gameObject.SetActive(false);
                lockObj.gameObject.SetActive(false);
                moreBG.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Today's panel, download, cull handling, buttons and lock state are set up synchronously.
        /// The claimed grid is filled only after the PageItem prefab loads, so FreshScroll runs
        /// again once those items exist.
        /// </summary>
        public void ShowDaily()
        {
            todayGet = daliyPartCS.todayGet;
            dailyPicture = daliyPartCS.dailyPicture;

            // 清除旧的Item
            for (int i = 0; i < dailyItems.Count; i++)
            {
                Destroy(dailyItems[i].gameObject);
            }
            dailyItems.Clear();

            // oldWidth is measured here, before the new grid items are created; FreshScroll uses
            // it later.
            RectTransform subGridRT = subGrid.GetComponent<RectTransform>();

            ContentSizeFitter contentSizeFitter = subGrid.GetComponent<ContentSizeFitter>();
            // 自适应宽度
            oldWidth = CJQUtil.HandleSelfFittingAlongAxis(subGridRT, contentSizeFitter);

            if (todayGet < dailyPicture.Count && (dailyPicture[todayGet] != null))
            {
                // 加载数据
                if (ParseJsonData.artistDataDic.TryGetValue(dailyPicture[todayGet], out todayArtistData))
                {
                    // hasTheme and themeKeys are captured by the lock button's click handler for
                    // tracking.
                    bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(dailyPicture[todayGet],
                        out string themeKeys);
                    originSize = dailyGet.rectTransform.sizeDelta;
                    savePath = CJQUtil.GetRuntimeSVGIconPath(todayArtistData.key);
                    // Address in 'iconPath|assetName' form, the same pattern the popup page uses
                    // for theme icons.
                    fullPath = todayArtistData.iconPath + "|" + MonoSingleton<DownloadAssetBundleManager>.Instance.GetAssetName(AssetType.PatternIcon, todayArtistData.iconName);

                    // The overlay is added only while no texture is shown. It sits at sibling
                    // index 2 of the panel, takes originSize through the create callback, and
                    // ReloadSpecialItem closes it.
                    if (dailyGet != null && (dailyGet.texture == null))
                    {
                        uiDownloadLock = UIBase<UI_DownloadLock>.Create(PageRequire.PageDic["UI_DownloadLock"],
                            dailyGetPanel.transform, (uiDownloadLock) =>
                            {
                                uiDownloadLock.sizeDelta = this.originSize;
                            });
                        uiDownloadLock.transform.SetSiblingIndex(2);
                    }

                    // Queues today's picture as a WebP download keyed by the numeric artist key;
                    // int.Parse throws on a non-numeric key.
                    MonoSingleton<DownloadManager>.Instance.AddDownloadQueue(new DownloadInfo(eDownloadType.ImgWebpType,
                        int.Parse(todayArtistData.key), -1, null, (isComplete) =>
                        {
                            if (isComplete)
                            {
                                ReloadSpecialItem();
                            }
                        }));

                    // Old listeners are removed first because ShowDaily can run more than once. On
                    // cull the texture is dropped and the size is reset, and Update reloads it
                    // once it is visible again.
                    dailyGet.onCullStateChanged.RemoveAllListeners();
                    dailyGet.onCullStateChanged.AddListener((value) =>
                    {
                        if (value)
                        {
                            dailyGet.rectTransform.sizeDelta = originSize;
                            dailyGet.texture = null;
                        }
                    });

                    // A completed picture opens the complete page with auto-play; any other
                    // picture loads the coloring scene with level type 3.
                    dailyBtnBase.InitButton(null, (obj) =>
                    {
                        if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(todayArtistData.key))
                        {
                            UIBase<UI_CompletePage>.Create(PageRequire.PageDic["UI_CompletePage"],
                                imageListSceneManager.displayArea, (page) =>
                                {
                                    page.iconKey = todayArtistData.key;
                                    page.iconName = todayArtistData.iconName;
                                    page.isAutoPlay = true;
                                });
                        }
                        else
                        {
                            UIBase<Loading>.Create(PageRequire.PageDic["Loading"], null, (loading) =>
                            {
                                loading.sceneName = "p001_Coloring";
                                loading.targetKey = todayArtistData.key;
                                loading.targetName = todayArtistData.iconName;
                                loading.levelType = 3;
                            });
                        }
                    }, ButtonBase.EffectTypes.SCALE, "Common:006");

                    // The first callback disables the button. The click tracks the claim, records
                    // it under 'dailygetted' and plays aniOpen. The Complete handler hides the
                    // lock for any finished entry, but stores GetTime, shows the countdown,
                    // re-enables the button and refits the scroll only for aniOpen.
                    lockBtnBase.InitButton((obj) =>
                    {
                        lockBtnBase.ButtonState(false);
                    }, (obj) =>
                    {
                        MagicTavernHelper.Track("dailyPicture", new object[]
                        {
                            1,
                            dailyPicture[todayGet],
                            hasTheme ? themeKeys : "",
                        });

                        LockManager.SetItemGetted(dailyPicture[todayGet], "dailygetted");

                        lockAnim.AnimationState.Complete += (entry) =>
                        {
                            // 播放完毕
                            if (entry.ToString() == "aniOpen")
                            {
                                PlayerPrefs.SetInt("GetTime",
                                    Convert.ToInt32(MonoSingleton<ServerManager>.Instance.ServerTime.NowStamp / 100));
                                countDown.gameObject.SetActive(true);
                                lockBtnBase.ButtonState(true);
                                FreshScroll();
                            }

                            lockObj.SetActive(false);
                        };
                        lockAnim.AnimationState.SetAnimation(0, "aniOpen", false);
                    }, ButtonBase.EffectTypes.SCALE, "Common:button");
                }

                // Runs even when artist data was not found, so the lock state still follows the
                // claim record.
                RefreshLock();
            }
            else
            {
                // No picture today: hide the lock and countdown, show the 'more patterns'
                // background and refit now.
                lockObj.gameObject.SetActive(false);
                countDown.gameObject.SetActive(false);
                moreBG.gameObject.SetActive(true);
                FreshScroll();
            }

            // Claimed keys are read from the PlayerPrefs string under the same 'dailygetted' name
            // that is passed to LockManager.
            string[] dailyGetted = PlayerPrefs.GetString("dailygetted").Split('#');
            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["PageItem"])
                .Then((pageItemPrefab) =>
                {
                    // Walks from the end, so the last stored key comes first in the grid. The i
                    // given to each item is its position in the stored list, not its place in the
                    // grid.
                    for (int i = dailyGetted.Length - 1; i >= 0; i--)
                    {
                        // Today's picture is left out because it is shown in the top panel; if
                        // there is no picture today, every stored key is listed.
                        if ((todayGet < dailyPicture.Count && (dailyPicture[todayGet] != dailyGetted[i])) || (todayGet >= dailyPicture.Count))
                        {
                            if (ParseJsonData.artistDataDic.TryGetValue(dailyGetted[i], out ArtistClass artistClass))
                            {
                                GameObject go = Instantiate(pageItemPrefab as GameObject, subGrid.transform);
                                go.name = artistClass.key;
                                UI_PageItem pageItem = go.GetComponent<UI_PageItem>();
                                pageItem.SetParam(artistClass, 3, gridLayout.cellSize, imageListSceneManager, i, (int)find_Part.Daily_Pic, true,
                                    () => { Close(); });
                                dailyItems.Add(pageItem);
                            }
                        }
                    }
                }).Then(() => { LayoutRebuilder.ForceRebuildLayoutImmediate(subGridRT); FreshScroll(); })
                .Then(() =>
                {
                    // Restores a remembered position from this part as picIndex / (childCount - 1)
                    // of the content's children, e.g. 2 with 5 children gives 0.5. picIndex is
                    // then reset so the restore happens only once.
                    if (LockManager.find_PartIndex == (int)find_Part.Daily_Pic)
                    {
                        if (LockManager.picIndex != int.MaxValue)
                        {
                            scroll.verticalNormalizedPosition = (float)LockManager.picIndex / (scroll.content.childCount - 1);
                            LockManager.find_PartIndex = (int)find_Part.Daily_Pic;
                            LockManager.picIndex = int.MaxValue;
                        }
                    }
                });
        }

        /// <summary>
        /// Lays the page out by hand: countdown under the title and today's panel, and the grid
        /// under that. The countdown's height is counted only while it is active. Content height is
        /// grid + title + panel + countdown + 30 - oldWidth; e.g. 900 + 120 + 500 + 80 + 30 - 0 =
        /// 1630.
        /// </summary>
        private void FreshScroll()
        {
            // 副标题的 Grid
            ContentSizeFitter subGridFitter = subGrid.transform.GetComponent<ContentSizeFitter>();
            float dailyGridHeight =
                CJQUtil.HandleSelfFittingAlongAxis(subGrid.GetComponent<RectTransform>(), subGridFitter);

            // 计时器
            float countDownHeight = 0;
            if (countDown.gameObject.activeSelf)
            {
                countDownHeight = countDown.sizeDelta.y;
            }

            Vector2 oldSizeDelta = scroll.content.GetComponent<RectTransform>().sizeDelta;
            countDown.localPosition = new Vector3(countDown.transform.localPosition.x, -(title.sizeDelta.y + dailyGetPanel.sizeDelta.y), 0);
            detailGrid.transform.localPosition = new Vector3(0, -(title.sizeDelta.y + dailyGetPanel.sizeDelta.y + countDownHeight), 0);

            scroll.content.sizeDelta = new Vector2(oldSizeDelta.x,
                dailyGridHeight + title.sizeDelta.y + dailyGetPanel.sizeDelta.y + countDownHeight + 30f - oldWidth);
        }

        /// <summary>
        /// Lets the daily part refresh its own lock state when this page goes away.
        /// </summary>
        private void OnDestroy()
        {
            daliyPartCS.RefreshLock();
        }
    }
}
