/*
 * Shows the finished paintings one per page in a PageScrollRect, with arrows and per-painting
 * play, delete, redraw, save and share buttons. Start copies paintAreaShow.paintSortTable into
 * paintData and wires three PageScrollRect callbacks. The instantiate callback records each page
 * and queues its texture load. The page-turn callback rebinds every per-page button to the page
 * now shown. The delete callback lowers the input mask. paintData, items, textures and
 * paintAreaShow.paintSortTable are kept index-aligned with page numbers, and deletion removes the
 * same index from each. Close cancels queued loads and shows the list page again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class DetailPaintShow : UIBase<DetailPaintShow>
    {
        //父级节点
        public GameObject paintItem;
        public RectTransform paintShowRT;
        //翻页按钮
        public ButtonBase btn_Next;
        public ButtonBase btn_Front;
        //删除按钮
        public ButtonBase btn_Delete;
        public ChangeTextByLanguage deleteText;
        //重绘按钮
        public ButtonBase btn_Redraw;
        public ChangeTextByLanguage redrawText;
        //分享按钮
        public ButtonBase btn_Share;
        public ChangeTextByLanguage shareText;
        //保存按钮
        public ButtonBase btn_Save;
        public ChangeTextByLanguage saveText;
        public ChangeTextByLanguage noticeText;
        //返回按钮
        public ButtonBase btn_Back;
        //各种本型变量
        public RectTransform panel;
        public ScrollRect scrollRect;
        public PageScrollRect pageScrollRect;
        public GameObject loadingObj;
        //子级容器
        private List<GameObject> items;  
        private List<Texture2D> textures;
        //公用模板对象
        private CommonTemplateByte.CommonTemplate commonTemplate;
        [HideInInspector]
        public PaintAreaShow paintAreaShow;
        [HideInInspector]
        public int levelType;
        [HideInInspector]
        public int currentIndex;
        private GameObject animGo;
        private List<PartController> partList;
        //禁止射线管理
        private GameObject allMask;
        [HideInInspector]
        public string currentKey;

        #region 声明周期
        void Awake()
        {
            commonTemplate = CommonTemplateByte.Instance.Tem(TORVILOR.LBNative.Instance.GetChannelName());
        }

        /// <summary>
        /// This runs as a coroutine, and each yield return null lets a frame pass between setup
        /// stages. paintAreaShow, currentKey, currentIndex and levelType must already be set when
        /// it begins, because it reads them straight away.
        /// </summary>
        IEnumerator Start()
        {
            allMask = paintAreaShow.imageListSceneManager.allMask.gameObject;
            //文案初始化
            noticeText.SetText("result:share");
            redrawText.SetText("button:redraw");
            deleteText.SetText("button:delete");
            saveText.SetText("button:save");
            shareText.SetText("button:share");
            //http统计
            string nowThemeData;
            // Sends the painting's theme to tracking when the artist key has one, else an empty
            // string.
            bool isContain = ParseJsonData.artistCorrespondThemeDic.TryGetValue(currentKey, out nowThemeData); 
            MagicTavernHelper.Track("picturePage", 0, currentKey, isContain ? nowThemeData : "");
            //初始化本地数据结构
            var paintData = new List<PaintClass>(paintAreaShow.paintSortTable);
            // paintData is a separate copy of paintAreaShow.paintSortTable, so the delete button
            // removes from both.
            items = new List<GameObject>();
            textures = new List<Texture2D>();
            btn_Share.gameObject.SetActive(true);
            btn_Save.gameObject.SetActive(true);
            yield return null;
            // PageScrollRect calls this for each page it builds. The image stays hidden, and its
            // texture load is queued under "DetailPaintItemLoad" so Close or redraw can cancel
            // pending loads. The frame gets 50 units more than the fitted image on each axis, so a
            // 600x400 image gives a 650x450 frame.
            pageScrollRect.InstantiateCallBack = delegate (int index, GameObject item)
            {
                item.transform.name = index.ToString();
                items.Add(item);
                // The image stays off until the last loop of Start turns it on.
                item.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                Singleton<CoroutineManager>.Instance.QueueAction("DetailPaintItemLoad", delegate
                {
                    var texture = Texture2DIO.LoadTexture2DByIO(paintData[index].filePath);
                    var rawImage = item.transform.GetChild(0).GetChild(0).GetComponent<RawImage>();
                    var imgSize = CJQUtil.SetItemSize(rawImage.rectTransform, texture);
                    item.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(imgSize.x + 50, imgSize.y + 50);
                    rawImage.texture = texture;
                    textures.Add(texture);
                });
            };
            // After a page is removed, this lowers the mask the delete button raised to block
            // input.
            pageScrollRect.DeleteCallBack = delegate(int i)
            {
                allMask.gameObject.SetActive(false);
            };
            // Called with the page now shown. It rebinds each per-page button so its handler
            // captures this pageNum.
            pageScrollRect.TurnPageCallBack = delegate(int pageNum)
            {
                // Playback from the previous page is stopped and its instance destroyed, so only
                // one animation instance exists at a time.
                if (animGo != null)
                {
                    StopCoroutine("AnimEffect");
                    Destroy(animGo);
                    animGo = null;
                    partList.Clear();
                }
                // With one painting both arrows hide. Page 0 shows only Next, and the last page
                // shows only Front; with 3 paintings, page 2 shows Front alone.
                if (paintData.Count == 1)
                {
                    btn_Front.gameObject.SetActive(false);
                    btn_Next.gameObject.SetActive(false);
                }
                else
                {
                    if (pageNum == 0)
                    {
                        btn_Front.gameObject.SetActive(false);
                        btn_Next.gameObject.SetActive(true);
                    }
                    else if(pageNum == paintData.Count - 1)
                    {
                        btn_Front.gameObject.SetActive(true);
                        btn_Next.gameObject.SetActive(false);
                    }
                    else
                    {
                        btn_Front.gameObject.SetActive(true);
                        btn_Next.gameObject.SetActive(true);
                    }
                }
                
                // The play button is bound only when this page's item is already in items.
                if (pageNum < items.Count)
                {
                    // A page's child 2 is its play button, child 1 holds the animation, and child
                    // 0 is the frame holding the image.
                    var btn_Play = items[pageNum].transform.GetChild(2);
                    ArtistClass ac;
                    if (ParseJsonData.artistDataDic.TryGetValue(paintData[pageNum].fileName, out ac))
                    {
                        // The first tap loads the painting's prefab from its bundle into the
                        // holder, scales it to the shown image and sorts its parts by FinishIndex.
                        // Later taps only replay the animation.
                        btn_Play.GetComponent<ButtonBase>().InitButton(null, delegate(GameObject obj)
                        {
                            if (this.animGo == null)
                            {
                                GameObject[] prefabs = MonoSingleton<DownloadModule.DownloadAssetBundleManager>.Instance.LoadAllAssets<GameObject>(ac.svgPath);
                                this.animGo = Instantiate(prefabs[0], items[pageNum].transform.GetChild(1));
                                var animRect = animGo.GetComponent<RectTransform>().rect;
                                var sizeDelta = items[pageNum].transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta;
                                // Scale is image size over prefab rect on each axis. A 500x500
                                // image over a 1000x1000 prefab gives 0.5 on both.
                                animGo.transform.localScale = new Vector3(sizeDelta.x / animRect.width, sizeDelta.y / animRect.height, 1);
                                animGo.transform.localPosition = Vector3.zero;
                                var controller = animGo.GetComponent<CanvasController>();
                                controller.InitFromDetail(paintData[pageNum].fileName);
                                partList = new List<PartController>(controller.listParts);
                                partList.Sort(delegate (PartController aPart, PartController bPart)
                                {
                                    return aPart.subTextureMsg.FinishIndex.CompareTo(bPart.subTextureMsg.FinishIndex);
                                });
                                PlayAnimEffect();
                            }
                            else
                            {
                                PlayAnimEffect();
                            }
                        },  ButtonBase.EffectTypes.SCALE, "Common:button");
                        // The play button shows only once the bundle path exists. Otherwise the
                        // bundle is downloaded first and the callback reveals the button. That
                        // callback checks btn_Play because the page may be destroyed by then.
                        btn_Play.gameObject.SetActive(false);
                        if (TORVILOR.LBNative.Instance.IsPathExist(ac.svgPath))
                        {
                            btn_Play.gameObject.SetActive(true);
                        }
                        else
                        {
                            DownloadP001Res(int.Parse(ac.key), delegate ()
                            {
                                if (btn_Play != null)
                                {
                                    btn_Play.gameObject.SetActive(true);
                                }
                            });
                        }
                    }
                }
                // The key and theme are captured per page for the tracking calls of the buttons
                // below.
                var nowKey = paintData[pageNum].key;
                if(!ParseJsonData.artistCorrespondThemeDic.TryGetValue(nowKey, out var artistThemeData))
                {
                    artistThemeData = "";
                }
                // Clears the painting's completion entry, saved progress file and thumbnail. It
                // then removes this index from paintData, paintSortTable, items and textures
                // together so they stay aligned. With nothing left, the page scales to zero and
                // closes; otherwise PageScrollRect removes the page and DeleteCallBack lowers the
                // mask. The completion record is saved in both cases.
                btn_Delete.InitButton(null, delegate(GameObject go)
                {
                    StopCoroutine("AnimEffect");
                    MagicTavernHelper.Track("picturePage", 4, nowKey, artistThemeData);
                    // The mask blocks input until the removal finishes.
                    allMask.SetActive(true);
                    if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(paintData[pageNum].fileName))
                    {
                        ParseJsonData.completeArtClass.completeArtDic.Remove(paintData[pageNum].fileName);
                    }
                    Texture2DIO.DeleteFile(CanvasController.GetRuntimeJsonPath(paintData[pageNum].fileName));
                    Texture2DIO.DeleteFile(CJQUtil.GetRuntimeSVGIconPath(paintData[pageNum].fileName));
                    paintData.RemoveAt(pageNum);
                    paintAreaShow.paintSortTable.RemoveAt(pageNum);
                    items.RemoveAt(pageNum);
                    Destroy(textures[pageNum]);
                    textures.RemoveAt(pageNum);
                    if (paintData.Count == 0)
                    {
                        scrollRect.content.GetChild(0).GetChild(0).transform.DOScale(Vector3.zero, 0.5f).OnComplete(delegate 
                        {
                            Close();
                            allMask.gameObject.SetActive(false);
                        });

                    }
                    else
                    {
                        pageScrollRect.DeletePage();
                    }
                    JsonTool.SaveJson(ParseJsonData.completePath, ParseJsonData.completeArtClass);
                }, ButtonBase.EffectTypes.SCALE, "Common:button");
                btn_Save.InitButton(null, delegate(GameObject go)
                {
                    MagicTavernHelper.Track("picturePage", 2, nowKey, artistThemeData);
                    // Saves the texture loaded for this page index.
                    TORVILOR.LBNative.Instance.SaveTextureToSystemAlbum(textures[pageNum]);
                }, ButtonBase.EffectTypes.SCALE, "Common:button");
                btn_Share.InitButton(null, delegate (GameObject go)
                {
                    MagicTavernHelper.Track("picturePage", 3, nowKey, artistThemeData);
                    // Sharing goes through a file: the texture is written to Temp/SharePhoto.png
                    // under the writable folder, replacing any earlier one. That path is passed to
                    // the native share with the channel's Facebook app id.
                    string tempPath = CJQUtil.GetWritableFolderPath(Application.productName) + "/Temp/SharePhoto.png";
                    Texture2DIO.SaveTexture(textures[pageNum], tempPath);
                    TORVILOR.LBNative.Instance.SharePhoto(tempPath, "", CommonTemplateByte.Instance.Tem(TORVILOR.LBNative.Instance.GetChannelName()).FACEBOOK_APPID);
                }, ButtonBase.EffectTypes.SCALE, "Common:button");         
                // The press raises the mask and cancels queued image loads before the scene
                // change. The click then clears the painting's completion entry and saved files,
                // and opens Loading for the colouring scene with this painting and levelType.
                btn_Redraw.InitButton(delegate(GameObject go) 
                {
                    allMask.gameObject.SetActive(true);
                    Singleton<CoroutineManager>.Instance.ClearQueue("DetailPaintItemLoad");
                }, delegate (GameObject go)
                {
                    LockManager.myArt_picKey = paintData[pageNum].fileName;
                    MagicTavernHelper.Track("picturePage", 1, nowKey, artistThemeData);
                    if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(paintData[pageNum].fileName))
                    {
                        ParseJsonData.completeArtClass.completeArtDic.Remove(paintData[pageNum].fileName);
                    }                   
                    JsonTool.SaveJson(ParseJsonData.completePath, ParseJsonData.completeArtClass);
                    Texture2DIO.DeleteFile(CanvasController.GetRuntimeJsonPath(paintData[pageNum].fileName));
                    Texture2DIO.DeleteFile(CJQUtil.GetRuntimeSVGIconPath(paintData[pageNum].fileName));
                    UIBase<Loading>.Create(PageRequire.PageDic["Loading"], null, delegate(Loading loading)
                    {
                        loading.sceneName = "p001_Coloring";
                        loading.targetKey = paintData[pageNum].key;
                        loading.targetName = paintData[pageNum].fileName;
                        loading.levelType = levelType;
                    });
                }, ButtonBase.EffectTypes.SCALE, "Common:button");
            };
            // The arrows only move the page. TurnPageCallBack then updates the buttons.
            btn_Next.InitButton(null, delegate(GameObject go)
            {
                pageScrollRect.NextPage();
            }, ButtonBase.EffectTypes.SCALE, "Common:button");
            btn_Front.InitButton(null, delegate (GameObject go)
            {
                pageScrollRect.FrontPage();
            }, ButtonBase.EffectTypes.SCALE, "Common:button");
            // Back turns itself off when pressed, so no second press is taken. The press already
            // in progress still ends in a click, which closes the page.
            btn_Back.InitButton(delegate(GameObject go)
            {
                btn_Back.ButtonState(false);
            }, delegate(GameObject go)
            {
                Close();
            }, ButtonBase.EffectTypes.SCALE, "Common:button");
            //禁止射线开关
            allMask.gameObject.SetActive(false);
            //初始化Content位置
            yield return null;          
            // InitData gets the painting count and the starting page. Start yields on its result,
            // so the list page's items are destroyed only after it finishes.
            var wait = pageScrollRect.InitData(paintData.Count, currentIndex);
            yield return wait;
            //释放容器        
            yield return null;
            // The list page's items are destroyed, and their list is cleared a frame later.
            // paintAreaShow itself stays, and Close shows it again.
            for (int i = 0;i < paintAreaShow.paintItems.Count; ++i)
            {
                Destroy(paintAreaShow.paintItems[i].gameObject);
            }
            yield return null;
            paintAreaShow.paintItems.Clear();
            //加载子级
            yield return null;         
            // Images hidden in InstantiateCallBack come on only now. Their textures may still be
            // loading from the queue.
            foreach(var item in items)
            {
                item.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            }
            loadingObj.gameObject.SetActive(false);
        }

        /// <summary>
        /// The progress callback does nothing. On failure a download tip opens: its yesExCallBack
        /// closes this page, and the second callback given to Create calls this method again with
        /// the same id and endCall. endCall runs only on success while this page still exists.
        /// </summary>
        public void DownloadP001Res(int id, Action endCall)
        {
            MonoSingleton<DownloadModule.DownloadManager>.Instance.StartDownLoadP001(id, delegate (float value)
            {

            }, delegate (bool isComplete)
            {
                if (isComplete)
                {
                    // This uses Unity's object check, so endCall is skipped if this page was
                    // destroyed during the download.
                    if (this != null)
                    {
                        endCall?.Invoke();
                    }
                }
                else
                {
                    UIBase<UI_DownloadTip>.Create(PageRequire.PageDic["UI_DownloadTip"], transform.parent, page =>
                    {
                        page.yesExCallBack = delegate ()
                        {
                            Close();
                        };
                    }, page =>
                    {
                        DownloadP001Res(id, endCall);
                    });
                }
            });
        }

        /// <summary>
        /// Shows every part, then starts hiding them. The coroutine is started by name so
        /// StopCoroutine("AnimEffect") elsewhere can stop it.
        /// </summary>
        private void PlayAnimEffect()
        {
            StopCoroutine("AnimEffect");
            foreach (PartController item in partList)
                item.gameObject.SetActive(true);
            StartCoroutine("AnimEffect");
        }
        /// <summary>
        /// Hides the parts one at a time in FinishIndex order, 0.3 s apart; 10 parts are all hidden
        /// after 3 s.
        /// </summary>
        IEnumerator AnimEffect()
        {
            if(partList.Count > 0)
            {
                var wait = new WaitForSeconds(0.3f);
                foreach (PartController partValue in partList)
                {
                    yield return wait;
                    partValue.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// The loaded textures are destroyed one by one because they are not part of the page
        /// hierarchy. The page items tracked in items are destroyed too.
        /// </summary>
        private void OnDestroy()
        {
            StopCoroutine("AnimEffect");
            for (int i = 0;i < textures.Count;i++)
            {
                Destroy(textures[i]);
            }
            textures.Clear();
            for (int i = 0;i < items.Count;i++)
            {
                Destroy(items[i]);
            }
            items.Clear();
        }

        /// <summary>
        /// Cancels queued texture loads first so no queued action runs against this page after it
        /// closes. It then shows the list page again before the base close.
        /// </summary>
        public override void Close()
        {
            Singleton<CoroutineManager>.Instance.ClearQueue("DetailPaintItemLoad");
            paintAreaShow.Show(null);
            base.Close();
        }
        #endregion
    }
}
