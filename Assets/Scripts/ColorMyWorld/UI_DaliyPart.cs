/*
 * Drives the daily picture strip on the find page. ShowDaily orders the daily pictures by autoTime
 * and moves the PlayerPrefs index TodayGet on once a new day has begun after an unlock. It then
 * wires the featured picture (dailyGet) with its download, open and unlock buttons, and fills the
 * grid with earlier unlocked pictures from the '#'-separated "dailygetted" string. Update
 * refreshes a countdown to the next server midnight once a second, and reaching midnight makes
 * TimeFresh rebuild the strip. Unlock state is kept in PlayerPrefs (TodayGet, GetTime,
 * dailygetted) and LockManager, and the finished build sets the find page's state to DailyReady.
 */
using DownloadModule;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace ColorMyWorld
{
    public class UI_DaliyPart : MonoBehaviour
    {
        /*标题*/
        public ChangeTextByLanguage dailyTitle;
        /*滑动框*/
        public ScrollRect dailyScroll;
        /*滑动框内容*/
        public RectTransform dailyScrollContentRT;
        /*跳转图片*/
        public RawImage dailyGet;
        /*图片表格*/
        public RectTransform grid;
        /*图片表格布局*/
        public GridLayoutGroup gridLayout;
        /*图片表格长度控制*/
        public ContentSizeFitter gridFitter;
        /*锁图片池*/
        public GameObject lockObj;
        /*跳转按钮控制*/
        public ButtonBase dailyBtnBase;
        /// <summary>
        /// Unlock button over today's locked picture: pressing disables it, and releasing marks the
        /// picture unlocked and plays the opening animation.
        /// </summary>
        public ButtonBase lockBtnBase;
        /*当前日期*/
        public ChangeTextByLanguage todayText;
        /*锁标志*/
        public RectTransform lockIcon;
        /*锁动画*/
        public SkeletonGraphic lockAnim;
        /*刷新时间*/
        public ChangeTextByLanguage descriptionText;
        /*倒数时间*/
        public ChangeTextByLanguage timeText;
        /*锁文本*/
        public TextMeshProUGUI lockText;
        /*解锁成功特效节点*/
        public RectTransform dailyGetPanel;
        /*更多背景*/
        public RectTransform moreBG;
        /*更多文本*/
        public TextMeshProUGUI moreText;
        /*特殊表格*/
        public RectTransform specialGrid;
        /*特殊表格布局*/
        public GridLayoutGroup specialGridLayout;
        /*查看全部*/
        public ChangeTextByLanguage checkAll;
        /*查看全部重定向按钮控制*/
        public ButtonBase checkAllBtnBase;
        /*倒计时*/
        public RectTransform countDown;


        //主页小家表格
        private List<UI_PageItem> dailyItems = new List<UI_PageItem>();
        /*今天解锁个数*/
        [HideInInspector]
        public int todayGet = 3;
        //每日图集名称
        [HideInInspector] public List<string> dailyPicture;
        /*刷新标志*/
        private bool isFresh;
        /*相对路径*/
        private string savePath = "";
        /*绝对路径*/
        private string fullPath = "";
        //小家图片页详细界面
        private UI_DetailDailyPage uiDetailDailyPage;
        //时间计数器
        private float timer;
        //获取按钮获取小家页信息
        public UI_FindPage findPageCS;
        //下载锁界面
        private UI_DownloadLock uiDownloadLock;
        /// <summary>
        /// The player's own coloured image, loaded from savePath; the previous one is destroyed
        /// before each reload.
        /// </summary>
        private Texture2D saveTex;
        /// <summary>
        /// The picture's plain icon, taken from fullPath when the player has not started colouring
        /// it.
        /// </summary>
        private Texture2D originTex;
        private TextureMsg textureMsg;
        /// <summary>
        /// Size of dailyGet captured in ShowDaily; restored before each texture swap and whenever
        /// dailyGet is culled.
        /// </summary>
        private Vector2 originSize;
        /// <summary>
        /// Today's featured picture, looked up from dailyPicture[todayGet]; null when there is
        /// none, which makes ReloadSpecialItem do nothing.
        /// </summary>
        private ArtistClass todayArtistData;
        //图片集管理
        public ImageListSceneManager imageListSceneManager;
        /// <summary>
        /// When a template is missing, the text already set on the label stays; Regex.Unescape
        /// turns escape sequences such as \n in the more-patterns text into real characters.
        /// </summary>
        void Start()
        {
            dailyTitle.SetText("title:dailyUpdate");
            descriptionText.SetText("tips:nextUpdate");
            checkAll.SetText("button:viewAll");
            todayText.SetText("sign:today");
            timeText.SetText("");

            TMPro.TMP_FontAsset moreTextFont = AssetBundleBrowser.AssetBundlePacker.ResourcesManager.LoadMainAppResource("Font/SourceHanSansSC-Regular SDF.asset") as TMPro.TMP_FontAsset;
            moreText.font = moreTextFont;
            lockText.font = moreTextFont;
            StringsTemplateByte.StringsTemplate moreTextTemplate = StringsTemplateByte.Instance.Tem("tips:morePatterns");
            moreText.text = moreTextTemplate != null ? Regex.Unescape(moreTextTemplate.Text) : moreText.text;
            StringsTemplateByte.StringsTemplate lockTextTemplate = StringsTemplateByte.Instance.Tem("tips:getPic");
            lockText.text = lockTextTemplate != null ? lockTextTemplate.Text : lockText.text;
        }
        /// <summary>
        /// When the player came back from the daily detail page (find_PartIndex 3), the check-all
        /// button is triggered so that page opens again.
        /// </summary>
        public void CreateDaily()
        {
            ShowDaily();
            if (LockManager.find_PartIndex == (int)find_Part.Daily_Pic)
            {
                checkAllBtnBase.ButtonInvoke(false);
            }
        }
        /// <summary>
        /// Reloads only what is on screen: items that are destroyed, have no icon or are culled are
        /// skipped, and the featured picture is reloaded only when it is not culled.
        /// </summary>
        public void FreshCullIcon()
        {
            if (dailyItems != null)
            {
                foreach (var obj in dailyItems.Where((t) => { return t && t.icon && !t.icon.canvasRenderer.cull; }))
                {
                    obj.CheckReloadItem();
                }
            }
            if (dailyGet && !dailyGet.canvasRenderer.cull)
            {
                ReloadSpecialItem();
            }
        }

        /// <summary>
        /// The excess over one second is dropped: frames of 0.4 s reach 1.2, reset to 0, and
        /// TimeFresh runs once.
        /// </summary>
        void Update()
        {
            timer += Time.deltaTime;
            if (timer >= 1)
            {
                timer = 0f;
                TimeFresh();
            }
        }

        public void TimeFresh()
        {
            // GetTimeToNextDay also sets isFresh when midnight is reached, so it has to run before
            // the check below.
            timeText.text.text = GetTimeToNextDay();
            if (uiDetailDailyPage != null)
            {
                uiDetailDailyPage.TimeFresh(false);
            }
            // The rebuild runs once per midnight, because isFresh is cleared first; an open detail
            // page is told about the new day after the strip has been rebuilt.
            if (isFresh)
            {
                isFresh = false;
                ShowDaily();
                Vector3 pos = dailyScrollContentRT.localPosition;
                //防止时间投机
                dailyScrollContentRT.localPosition = new Vector3(200, pos.y, pos.z);
                // Rebuilds the layout at once so the reset scroll position and sizes are correct
                // in this frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(dailyScrollContentRT);
                if (uiDetailDailyPage != null)
                {
                    uiDetailDailyPage.TimeFresh(true);
                }
			}
        }
        /// <summary>
        /// Shows one of three states: today's picture already unlocked (countdown until the next
        /// one), still locked (lock with its idle animation), or no picture left because todayGet
        /// is past the end (the more-patterns background).
        /// </summary>
        public void RefreshLock()
        {
            if (todayGet < dailyPicture.Count && dailyPicture[todayGet] != null)
            {
                if (LockManager.IsItemGetted(dailyPicture[todayGet], "dailygetted"))
                {
                    countDown.gameObject.SetActive(true);
                    lockObj.gameObject.SetActive(false);
                    moreBG.gameObject.SetActive(false);
                }
                else
                {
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
            findPageCS.FreshScroll();
        }


        /// <summary>
        /// Safe to call again each day: it rebuilds dailyPicture and the grid from scratch, and it
        /// reattaches its listeners rather than adding to them.
        /// </summary>
        public void ShowDaily(Action EndCall = null)
        {
            dailyPicture = new List<string>();
            //修正Json数据的映射
            List<ArtistClass> dailyArtists = new List<ArtistClass>();
            var artistKeyList= ParseJsonData.dailyData.artistKeyList;
            // Keys with no entry in artistDataDic are dropped, so indexes count only the pictures
            // that are found.
            foreach (var artistKey in artistKeyList)
            {
                if (ParseJsonData.artistDataDic.TryGetValue(artistKey, out ArtistClass artist))
                {
                    dailyArtists.Add(artist);
                }
            }
			//Json的Map后，进行时间顺序排序
			dailyArtists.Sort(new Comparison<ArtistClass>((ArtistClass a1, ArtistClass a2) => { return a1.autoTime.CompareTo(a2.autoTime); }));
			foreach (var artist in dailyArtists)
            {
                //准备完成的每日图片数据
                dailyPicture.Add(artist.key);
            }

            for (int i = 0; i < dailyItems.Count; i++)
            {
                Destroy(dailyItems[i].gameObject);
            }

            dailyItems.Clear();
            //初始化stage动态列数
            float oldWidth = CJQUtil.HandleSelfFittingAlongAxis(grid, gridFitter, (int)RectTransform.Axis.Horizontal);
            //每次都要获取最新的
            todayGet = PlayerPrefs.GetInt("TodayGet", 2);
			// GetTime 0 means nothing has ever been unlocked, so the index is not moved on.
			if (PlayerPrefs.GetInt("GetTime", 0) != 0)
			{
                if (todayGet < dailyPicture.Count && dailyPicture[todayGet] != null)
                {
                    int nowTimeStamp = Convert.ToInt32(ServerManager.Instance.ServerTime.NowStamp);
                    int lastGetTimeStamp = PlayerPrefs.GetInt("GetTime", 0);
                    if (nowTimeStamp - lastGetTimeStamp > 0)
                    {
                        // The index moves on only once the calendar day differs from the last
                        // unlock and today's picture has been unlocked. Example: unlock at 23:00
                        // on day 5, now 08:00 on day 6: 6 ≠ 5, so TodayGet goes 3 → 4. A day with
                        // no unlock keeps the same picture.
                        if (GetDateTime(nowTimeStamp + 2).Day != GetDateTime(lastGetTimeStamp).Day && LockManager.IsItemGetted(dailyPicture[todayGet], "dailygetted"))
                        {
                            todayGet++;
                            PlayerPrefs.SetInt("TodayGet", todayGet);
                        }
                    }
                }
			}

            //判断是否超过数组
            if (todayGet < dailyPicture.Count && dailyPicture[todayGet] != null)
            {
                // When the key has no artist data, no buttons are wired, but RefreshLock below
                // still sets the lock state.
                if(ParseJsonData.artistDataDic.TryGetValue(dailyPicture[todayGet], out todayArtistData))
                {
                    // themeKeys is used only to tag the tracking events; it is empty when the
                    // picture has no theme.
                    bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(dailyPicture[todayGet], out string themeKeys);
                    originSize = dailyGet.rectTransform.sizeDelta;
                    savePath = CJQUtil.GetRuntimeSVGIconPath(todayArtistData.key);
                    fullPath = todayArtistData.iconPath + "|" +
               DownloadAssetBundleManager.Instance.GetAssetName(AssetType.PatternIcon, todayArtistData.iconName);
                    // The download-lock overlay is added only while dailyGet has no texture;
                    // ReloadSpecialItem closes it once a texture is shown.
                    if (dailyGet != null && dailyGet.texture == null)
                    {
                        uiDownloadLock = UI_DownloadLock.Create(PageRequire.PageDic["UI_DownloadLock"], dailyGetPanel.transform,
                            (uiDownloadLock) =>
                            {
                                uiDownloadLock.sizeDelta = originSize;
                            });
                        uiDownloadLock.transform.SetSiblingIndex(2);
                    }
                    // Queues the picture's image download and shows the picture in dailyGet once
                    // it completes.
                    DownloadManager.Instance.AddDownloadQueue(new DownloadInfo(eDownloadType.ImgWebpType, int.Parse(todayArtistData.key), -1, null, (isComplete) =>
                    {
                        if (isComplete)
                        {
                            ReloadSpecialItem();
                        }
                    }));
                    // ShowDaily runs again each day, so old listeners are removed first; without
                    // this they would pile up. When dailyGet is culled its texture is dropped, and
                    // FreshCullIcon loads it again once it is visible.
                    dailyGet.onCullStateChanged.RemoveAllListeners();
                    dailyGet.onCullStateChanged.AddListener((value) =>
                    {
                        if (value)
                        {
                            dailyGet.rectTransform.sizeDelta = originSize;
                            dailyGet.texture = null;
                        }
                    });
                    //跳转按钮
                    dailyBtnBase.InitButton(null, (obj) =>
                    {
                        // Value 2 marks the daily strip as the origin; when the strip is rebuilt,
                        // it uses this to scroll back to picIndex.
                        LockManager.find_PartIndex = 2;
                        // A finished picture opens the complete page with autoplay; any other
                        // picture goes through Loading to the colouring scene with level type 3.
                        if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(todayArtistData.key))
                        {
                            UI_CompletePage.Create(PageRequire.PageDic["UI_CompletePage"], imageListSceneManager.displayArea,
                                (page) =>
                                {
                                    page.iconKey = todayArtistData.key;
                                    page.iconName = todayArtistData.iconName;
                                    //当日特殊按钮打开时，自动播放Lottie
                                    page.isAutoPlay = true;
                                });
                        }
                        else
                        {
                            Loading.Create(PageRequire.PageDic["Loading"], null,
                                (loading) =>
                                {
                                    loading.sceneName = "p001_Coloring";
                                    loading.targetKey = todayArtistData.key;
                                    loading.targetName = todayArtistData.iconName;
                                    loading.levelType = 3;
                                });
                        }
                    }, ButtonBase.EffectTypes.SCALE, "Common:006");
                    //锁按钮
                    lockBtnBase.InitButton((obj) =>
                    {
                        //状态不可点击防止多次点击
                        lockBtnBase.ButtonState(false);
                    },
                    (obj) =>
                    {
                        MagicTavernHelper.Track("dailyPicture", 1, dailyPicture[todayGet], hasTheme ? themeKeys : "");
                        LockManager.SetItemGetted(dailyPicture[todayGet], "dailygetted");
                        // The handler waits for the Start event of the aniOpen animation; the
                        // unlock effects and UI changes run when that animation begins.
                        lockAnim.AnimationState.Start +=
                             (TrackEntry entry) =>
                             {
                                 if (entry.ToString() == "aniOpen")
                                 {
                                     //粒子特效播完
                                     AssetBundleBrowser.AssetBundlePacker.ResourcesManager.LoadByRelativePathPromise("Particles/P000/getdailypic.prefab",
                                    null).Then((UnityEngine.Object o) =>
                                    {
                                        // The unlock particle effect is placed at dailyGetPanel
                                        // and destroyed after its main duration.
                                        var go = UnityEngine.Object.Instantiate(o, dailyGetPanel) as UnityEngine.GameObject;
                                        go.transform.localScale = Vector3.one;
                                        go.transform.localPosition = Vector3.zero;
                                        var particle = go.GetComponent<ParticleSystem>();
                                        particle.Play();
                                        Destroy(go, particle.main.duration);
                                    });
                                     // Saving GetTime as the server time of the unlock is what
                                     // lets ShowDaily move TodayGet on once the day changes.
                                     lockObj.SetActive(false);
                                     //更改获取时间
                                     PlayerPrefs.SetInt("GetTime", Convert.ToInt32(ServerManager.Instance.ServerTime.NowStamp));
                                     //开启倒计时
                                     countDown.gameObject.SetActive(true);
                                     // Enables the button again; pressing it had disabled it so
                                     // one unlock can't be started twice.
                                     lockBtnBase.ButtonState(true);
                                     //找图界面刷新
                                     findPageCS.FreshScroll();
                                 }
                             };
                        // Plays once (loop false); its Start event triggers the handler above.
                        lockAnim.AnimationState.SetAnimation(0, "aniOpen", false);
                    }, ButtonBase.EffectTypes.SCALE, "Common:button");
                }
                // Runs after the buttons are wired, so the lock, countdown or more-patterns state
                // matches the current unlock state.
                RefreshLock();
            }
            else
            {
                // All daily pictures are used up: only the more-patterns background is shown.
                countDown.gameObject.SetActive(false);
                lockObj.gameObject.SetActive(false);
                moreBG.gameObject.SetActive(true);
                findPageCS.FreshScroll();
            }
            //获取之前解锁的图片
            string[] dailyGetted = PlayerPrefs.GetString("dailygetted").Split('#');
            // The grid is filled only after the PageItem prefab has loaded; the Then steps after
            // it run in order and finish by reporting DailyReady.
            AssetBundleBrowser.AssetBundlePacker.ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["PageItem"],
          null).Then((UnityEngine.Object pageItemPrefab) =>
          {
              // Walks the unlocked keys from the last to the first; keys with no artist data, such
              // as an empty piece of the split, are skipped.
              for (int i = dailyGetted.Length - 1; i >= 0; i--)
              {
                  // Today's picture is left out because dailyGet already shows it.
                  if (todayGet >= dailyPicture.Count || (todayGet < dailyPicture.Count && dailyPicture[todayGet] != dailyGetted[i]))
                  {
                      if(ParseJsonData.artistDataDic.TryGetValue(dailyGetted[i], out ArtistClass artist))
                      {
                          GameObject pageItemGo = Instantiate(pageItemPrefab as GameObject, grid);
                          pageItemGo.name = artist.key;
                          UI_PageItem item = pageItemGo.GetComponent<UI_PageItem>();
                          item.SetParam(artist, 3, gridLayout.cellSize, imageListSceneManager, i, 2);
                          dailyItems.Add(item);
                      }
                  }
              }
          }).Then(() =>
          {
              //获取和刷新动态列数
              LayoutRebuilder.ForceRebuildLayoutImmediate(grid);
              float nowWidth = CJQUtil.HandleSelfFittingAlongAxis(grid, gridFitter, (int)RectTransform.Axis.Horizontal);
              float addWidth = specialGridLayout.cellSize.x;
              Vector2 sizeDelta = dailyScrollContentRT.sizeDelta;
              // The content grows by the width the grid gained, plus the special cell and 60:
              // oldWidth 100, nowWidth 700 and cell 300 give 700 + 300 + 60 − 100 = 960.
              dailyScrollContentRT.sizeDelta = new Vector2(nowWidth + addWidth + 60 - oldWidth, sizeDelta.y);
              if (LockManager.find_PartIndex == 2)
              {
                  if (LockManager.picIndex != int.MaxValue)
                  {
                      // Scrolls back to the picture the player left from: picIndex 2 with 5
                      // children gives 2 / 4 = 0.5. picIndex is then reset to int.MaxValue so this
                      // happens only once.
                      dailyScroll.horizontalNormalizedPosition = (float)LockManager.picIndex / (dailyScroll.content.childCount - 1);
                      LockManager.find_PartIndex = 2;
                      LockManager.picIndex = int.MaxValue;
                  }
              }
          }).Then(() =>
          {
              //跳转详细按钮
              checkAllBtnBase.InitButton(null, (GameObject obj) =>
              {
                  // The tracking event is sent only while a daily picture is still available.
                  if (todayGet < dailyPicture.Count && dailyPicture[todayGet] != null)
                  {
                      bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(dailyPicture[todayGet], out string themeKeys);
                      MagicTavernHelper.Track("dailyPicture", 2, dailyPicture[todayGet], hasTheme ? themeKeys : "");
                  }
                  // The detail page gets this part so it can receive the TimeFresh calls each
                  // second and at midnight.
                  uiDetailDailyPage = UI_DetailDailyPage.Create(PageRequire.PageDic["UI_DetailDailyPage"], imageListSceneManager.screenCenter,
                      (page) =>
                      {
                          page.daliyPartCS = this;
                          page.imageListSceneManager = imageListSceneManager;
                      });
              }, ButtonBase.EffectTypes.SCALE, "Common:button");
          }).Then(() =>
          {
              findPageCS.stateValue.Value = (int)UI_FindPage.StateEnum.DailyReady;
          });
        }
        /// <summary>
        /// Time left until the next server midnight, as hh:mm:ss. Example: 22:15:30 gives 01:44:30.
        /// The components ignore whole days, so with under a second left, or exactly at midnight
        /// (24 h, Hours 0), all are 0 and isFresh is set.
        /// </summary>
        public string GetTimeToNextDay()
        {
            DateTime now = ServerManager.Instance.ServerTime.Now;
            DateTime target = now.AddDays(1d).Date;
            TimeSpan tNow = new TimeSpan(now.Ticks);
            TimeSpan tTarget = new TimeSpan(target.Ticks);
            TimeSpan dtLeft = tNow.Subtract(tTarget).Duration();
            if (dtLeft.Hours == 0 && dtLeft.Minutes == 0 && dtLeft.Seconds == 0)
            {
                isFresh = true;
            }
            // Each part is padded to two digits: 5 becomes "05".
            return string.Format("{0}:{1}:{2}", dtLeft.Hours >= 10 ? dtLeft.Hours.ToString() : "0" + dtLeft.Hours, dtLeft.Minutes >= 10 ? dtLeft.Minutes.ToString() : "0" + dtLeft.Minutes, dtLeft.Seconds >= 10 ? dtLeft.Seconds.ToString() : "0" + dtLeft.Seconds);
        }
        /// <summary>
        /// Turns a Unix time in seconds into a DateTime by adding seconds × 10,000,000 ticks to
        /// 1970-01-01 in the device's local zone; 86400 gives a time one day later.
        /// </summary>
        private DateTime GetDateTime(long timeStamp)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long lTime = timeStamp * 10000000;
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }
        /// <summary>
        /// A picture that is started or complete shows the player's saved image; any other picture
        /// shows its plain icon. Each texture is loaded only when dailyGet is not already showing
        /// it, and the download overlay is closed in both cases.
        /// </summary>
        void ReloadSpecialItem()
        {
            if (todayArtistData != null && dailyGet != null)
            {
                if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(todayArtistData.key) || ParseJsonData.incompleteArtClass.incompleteArtDic.ContainsKey(todayArtistData.key))
                {
                    dailyGet.rectTransform.sizeDelta = originSize;
                    if (saveTex == null || dailyGet.texture != saveTex)
                    {
                        //延期加载
                        if (saveTex != null) Destroy(saveTex);
                        saveTex = Texture2DIO.LoadTexture2DByIO(savePath);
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
                    if (originTex == null || dailyGet.texture != originTex)
                    {
                        // Leaves the current texture in place when the icon is not available yet.
                        originTex = DynamicAssetManager.Instance.GetTexture(fullPath, false, "", true);
                        if (originTex)
                        {
                            originTex.filterMode = FilterMode.Bilinear;
                            dailyGet.texture = originTex;
                        }
                    }

                    if (uiDownloadLock != null)
                    {
                        uiDownloadLock.Close();
                        uiDownloadLock = null;
                    }
                }
            }
        }
        private void OnDestroy()
        {
            CancelInvoke("TimeFresh");
        }
    }
}
