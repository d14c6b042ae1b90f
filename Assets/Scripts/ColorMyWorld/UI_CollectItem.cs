/*
 * Drives one card in a scrolling collection list. From saved progress and the collected fragment
 * count, it decides whether an artwork is locked, ready to paint, part painted or finished, then
 * shows either a grid of fragment tiles or the saved part-painted texture. InitData must run
 * first: it sets the state, builds the visuals, starts a download check and wires the buttons.
 * Every button path ends in OnClickAnimDown, which opens the completion page, the coloring scene's
 * Loading page or a no-network page. CheckReloadItem queues ReloadItem to fill the icon once
 * progress or the downloaded original exists, and culling releases those textures so a later
 * reload fetches them again.
 */
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DOTween = DG.Tweening.DOTween;
using Sequence = DG.Tweening.Sequence;
using System;
using DownloadModule;

namespace ColorMyWorld
{
    public class UI_CollectItem : MonoBehaviour
    {
        /// <summary>
        /// Invoked after PlayButtonClickAnim's three loops finish.
        /// </summary>
        public Action                PlayClickCallback;
        public RawImage              icon;
        public Transform             content;
        public ButtonBase            goCollectBtn;
        public ButtonBase            goPaintBtn;
        public ButtonBase            goReadBtn;
        /// <summary>
        /// Template tile: CreateOriginIcon sizes it, and BornItem clones it into content once per
        /// fragment.
        /// </summary>
        public GameObject            itemGo;
        /// <summary>
        /// Shown only in the NoPaint state and popped in by ShowPieceItemTip.
        /// </summary>
        public GameObject            tip;
        
        private ScrollRect          _collectScroll;
        
        /// <summary>
        /// Local file holding the part-painted texture, reloaded by ReloadItem when progress is
        /// above zero.
        /// </summary>
        private string              savePath    = "";
        /// <summary>
        /// Key in the form "iconPath|assetName" for DynamicAssetManager; a non-empty value is
        /// required before RemoveTexture is called.
        /// </summary>
        private string              originPath  = "";
        
        /// <summary>
        /// Collected count minus the fragCount passed to InitData, floored at 0; fragment tiles
        /// numbered up to this value show unlocked.
        /// </summary>
        private int                  _unlockCount;
        /// <summary>
        /// Side length of the square card in UI units, used for the tile grid, the mask and the
        /// download lock.
        /// </summary>
        private int                  _cellSize;
        private UI_DownloadLock      _uiDownloadLock;
        private ArtistClass          _artistData;
        private ImageListSceneManager _imageListSceneManager;
        /// <summary>
        /// Set to 8 by the collect button and 9 by the paint button, then handed to Loading; the
        /// read button and the icon leave it unchanged.
        /// </summary>
        private int                  _levelType;

        private eIconType            _iconType;
        /// <summary>
        /// Painting progress from the saved TextureMsg; above 0.999 counts as complete in
        /// OnClickAnimDown.
        /// </summary>
        private float               _process;
        /// <summary>
        /// Holds only the endless standby loop from PlayStandByAnim.
        /// </summary>
        private Sequence            _aniSeq;
        /// <summary>
        /// Non-null while the tip animation runs, which stops ShowPieceItemTip from restarting it.
        /// </summary>
        private Sequence            _tipSeq;
        
        // 下载的纹理 和 部分绘制的纹理
        private Texture2D           saveTex;
        private Texture2D           originTex;
        
        private TextureMsg          textureMsg;
        
        /// <summary>
        /// True once the original texture has been fetched; CheckReloadItem stops queuing reloads
        /// from then on.
        /// </summary>
        private bool                isDone => originTex != null;
        /// <summary>
        /// Set by DownloadFun when the asset is cached or on disk, or later by the download queue
        /// callback.
        /// </summary>
        private bool                isDownLoadComplete;


        /// <summary>
        /// A tip animation cut off by disabling never reaches its OnComplete, so it is killed here
        /// and the tip hidden at zero scale; otherwise ShowPieceItemTip would never start again.
        /// </summary>
        void OnEnable()
        {
            if (_tipSeq != null)
            {
                _tipSeq.Kill();
                _tipSeq = null;
                tip.transform.localScale = Vector3.zero;
            }
        }
        
        void Awake()
        {
            _process    = 0f;
            _unlockCount = 0;
            _cellSize = 576;
        }

        /// <summary>
        /// Detaches textures from the icon and every tile before releasing them. The original goes
        /// back to DynamicAssetManager by key rather than being destroyed, while saveTex was loaded
        /// from file here and so is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (icon != null)
            {
                icon.texture = null;
                for (int i = 0; i < content.childCount; i++)
                {
                    content.GetChild(i).transform.Find("Icon").GetComponent<RawImage>().texture = null;
                }
            }

            if (originTex != null && originPath.Length > 0)
            {
                DynamicAssetManager.Instance.RemoveTexture( originPath );
                originTex = null;
            }

            if (saveTex != null)
            {
                Destroy( saveTex );
                saveTex = null;
            }
        }
        
        /// <summary>
        /// Precondition: artistData.key must parse as an int, because DownloadFun calls int.Parse
        /// on it.
        /// </summary>
        public void InitData(ScrollRect scrollview,int fragCount, ArtistClass artistData, ImageListSceneManager imageListSceneManager)
        {
            _artistData = artistData;
            _collectScroll = scrollview;
            _imageListSceneManager = imageListSceneManager;
            var collectCount = LocalStorage.CollectCount;
            // E.g. CollectCount 10 and fragCount 4 give 6; CollectCount 3 and fragCount 4 give 0.
            _unlockCount = collectCount - fragCount >= 0 ? collectCount - fragCount : 0;
            
            Debug.LogWarning($"-------------- _unlockCount  {_unlockCount}");

            originPath      = $"{_artistData.iconPath}|{DownloadAssetBundleManager.Instance.GetAssetName(AssetType.PatternIcon, _artistData.iconName)}";
            
            savePath        = CJQUtil.GetRuntimeSVGIconPath(artistData.key);
            
            // A null result means nothing was saved, so progress is 0.
            textureMsg = ParseJsonData.ParseTextureMsgFromJson(artistData.key);
            if (textureMsg != null)
            {
                _process = textureMsg.GetProcess();
            }else
            {
                _process = 0;
            }
            // The incomplete dictionary is checked first, so a key present in both is treated as
            // Painting.
            if (ParseJsonData.incompleteArtClass.incompleteArtDic.ContainsKey(artistData.key))
            {
                _iconType = eIconType.Painting;
                SetParam(artistData);
            }
            else if(ParseJsonData.completeArtClass.completeArtDic.ContainsKey(artistData.key))
            {
                _iconType = eIconType.Painted;
                SetParam(artistData);
            }
            else
            {
                // If fragNum exceeds _unlockCount (e.g. 9 fragments, 6 unlocked), _iconType keeps
                // its prior value rather than becoming Paint.
                if (_artistData.fragNum <= _unlockCount)
                {
                    _iconType = eIconType.Paint;
                }
                
                SetParam(artistData);
            }
            
            // Runs after SetParam so that Painting and Painted cards, whose icon already holds
            // saveTex, skip the download lock overlay.
            DownloadFun(artistData);

            // A value of true means the icon has been culled, e.g. scrolled out of the mask. Its
            // textures are freed and originTex is cleared, which makes isDone false again so the
            // next CheckReloadItem reloads them.
            icon.onCullStateChanged.AddListener((value) =>
            {
                if (value)
                {
                    CoroutineManager.Instance.ImmediateAction(() =>
                    {
                        if (icon != null)
                        {
                            icon.texture = null;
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
            
            // Each button turns this mask on at press to block further input; the completion and
            // no-network paths turn it off again.
            GameObject allMask = _imageListSceneManager.allMask.gameObject;
            goCollectBtn.InitButton((obj) =>
            {
                allMask.gameObject.SetActive(true);
            }, (obj) =>
                {
                    bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(_artistData.key, out string themeName);
                    MagicTavernHelper.Track("bonusPage", 6,LocalStorage.GoCollectType, _artistData.key, hasTheme ? themeName : "");
                    _levelType = 8;
                    OnClickAnimDown();
                }, ButtonBase.EffectTypes.SCALE);
            
            goPaintBtn.InitButton((o) =>
                {
                    allMask.gameObject.SetActive(true);
                }, (o) =>
                {
                    bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(_artistData.key, out string themeName);
                    MagicTavernHelper.Track("bonusPage", 5,LocalStorage.GoCollectType, _artistData.key, hasTheme ? themeName : "");
                    _levelType = 9;
                    OnClickAnimDown();
                },ButtonBase.EffectTypes.SCALE);
            
            goReadBtn.InitButton((o) =>
                {
                    allMask.gameObject.SetActive(true);
                }, (o) =>
                {
                    OnClickAnimDown();
                }, ButtonBase.EffectTypes.SCALE);
            // Only unlocked cards get a clickable icon; a locked card responds through the collect
            // button and its fragment tiles.
            if (_iconType != eIconType.NoPaint)
            {
                icon.gameObject.AddComponent<Button>();
                icon.GetComponent<Button>().transition = Selectable.Transition.None;
                icon.GetComponent<Button>().onClick.AddListener(() =>
                {
                    allMask.gameObject.SetActive(true);
                    OnClickAnimDown();
                });
            }

            // Exactly one action button matches each state: collect for NoPaint, paint for Paint
            // or Painting, read for Painted.
            tip.gameObject.SetActive(_iconType == eIconType.NoPaint);
            goCollectBtn.gameObject.SetActive(_iconType == eIconType.NoPaint);
            goPaintBtn.gameObject.SetActive(eIconType.Paint == _iconType || eIconType.Painting == _iconType);
            goReadBtn.gameObject.SetActive(eIconType.Painted == _iconType);

        }
        private void OnClickAnimDown()
        {
            // A finished artwork opens the completion page in auto-play instead of loading the
            // coloring scene.
            if (_process > 0.999f)
            {
                 UIBase<UI_CompletePage>.Create(PageRequire.PageDic[nameof(UI_CompletePage)],_imageListSceneManager.displayArea, (page)=>
                {
                    page.iconKey = _artistData.key;
                    page.iconName = _artistData.iconName;
                    page.isAutoPlay = true;
                    _imageListSceneManager.allMask.gameObject.gameObject.SetActive(false);
                });
            }else
            {
                if (LBNative.Instance.IsNetworkAvailable())
                {
                    // Stores the scroll position in LockManager before leaving, so the list can be
                    // restored.
                    LockManager.reward_verticalNormalizedPos = _collectScroll.verticalNormalizedPosition;
                    UIBase<Loading>.Create(PageRequire.PageDic[nameof(Loading)], null,  (Loading loading) =>
                    {
                        ArtistClass targetArtist;
                        // If every piece of this artwork is unlocked, it is opened; otherwise a
                        // random incomplete artwork is loaded instead. The Loading page is
                        // configured inside its creation callback.
                        if (LocalStorage.IsPieceAllUnlock(_artistData.key))
                        {
                            targetArtist = _artistData;
                        }else
                        {
                            targetArtist = LocalStorage.GetRandomUnCompleteArt();
                        }
                        loading.sceneName = "p001_Coloring";
                        loading.targetKey = targetArtist.key;
                        loading.targetName = targetArtist.iconName;
                        loading.levelType = _levelType; 
                    }, null);
                }else
                {
                    UIBase<UI_NoNet>.Create(PageRequire.PageDic[nameof(UI_NoNet)], _imageListSceneManager.screenCenter, null, null);
                    _imageListSceneManager.allMask.gameObject.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Lays out a near-square grid: row = floor(sqrt(fragNum)) and col = fragNum / row. E.g. 6
        /// fragments give 2 rows and 3 columns with tiles of 192 x 288; 9 give 3 x 3 tiles of 192.
        /// fragNum must be at least 1, since row is a divisor.
        /// </summary>
        private void SetParam(ArtistClass artistData)
        {
            int row = Mathf.FloorToInt(Mathf.Sqrt(artistData.fragNum));
            int col = artistData.fragNum / row;
            float itemWidth = _cellSize / ((float)col);
            float itemHeight = _cellSize / ((float)row);
            switch (_iconType)
            {
                case eIconType.NoPaint:
                    CreateOriginIcon(itemWidth, itemHeight);
                    BornItem(row, col, itemWidth, itemHeight);
                    break;
                case eIconType.Paint:
                    CreateOriginIcon(itemWidth, itemHeight);
                    break;
                case eIconType.Painting:
                case eIconType.Painted:
                    // Stored in saveTex so that OnDestroy and the cull handler destroy it later.
                    var localTexture = saveTex = Texture2DIO.LoadTexture2DByIO(CJQUtil.GetRuntimeSVGIconPath(artistData.key));
                    icon.texture = localTexture;
                    CJQUtil.SetItemSize(icon.GetComponent<RectTransform>(), localTexture);
                    SetMaskFrame();
                    break;
            }
        }

        /// <summary>
        /// Swaps the plain frame for the completed frame, sizes the mask to the cell and scales the
        /// icon up 4% to fill the frame.
        /// </summary>
        private void SetMaskFrame()
        {
            var mask = transform.Find("Mask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(_cellSize,_cellSize);
            mask.transform.Find("Frame").gameObject.SetActive(false);
            mask.transform.Find("FrameComplete").gameObject.SetActive(true);
            icon.transform.localScale = Vector3.one * 1.04f;
        }
        
        private void CreateOriginIcon(float itemWidth, float itemHeight)
        {
            itemGo.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth, itemHeight);
            itemGo.transform.Find("Icon").GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth, itemHeight);
            // The frame is 6 units larger, leaving a 3-unit border on each side.
            itemGo.transform.Find("Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth + 6, itemHeight + 6);
        }

        /// <summary>
        /// Re-reads progress on every call, because painting may have happened since InitData.
        /// </summary>
        private void ReloadItem()
        {
            textureMsg = ParseJsonData.ParseTextureMsgFromJson(_artistData.key);
            float process = 0f;
            if (textureMsg != null)
            {
                process = textureMsg.GetProcess();
            }

            // Runs only while the icon is active and enabled, so a hidden card waits for a later
            // call.
            if (icon != null && icon.isActiveAndEnabled)
            {
                if (process > 0f)
                {
                    // Unity's bool conversion makes saveTex == false true when it is null or
                    // destroyed; the file is reloaded only if missing or no longer displayed.
                    if ((saveTex == false) || (icon.texture != saveTex))
                    {
                        saveTex = Texture2DIO.LoadTexture2DByIO(savePath);
                        icon.texture = saveTex;
                    }

                    if (_uiDownloadLock != null)
                    {
                        _uiDownloadLock.Close();
                        _uiDownloadLock = null;
                    }
                }else
                {
                    
                    // Until the download finishes, the lock overlay stays and a later call
                    // retries.
                    if (isDownLoadComplete)
                    {
                        if ((originTex == false) || (icon.texture != originTex))
                        {
                            // GetTexture may return null, in which case originTex stays unset and
                            // isDone remains false for a retry.
                            originTex = DynamicAssetManager.Instance.GetTexture(originPath);
                            if (originTex)
                            {
                                originTex.filterMode = FilterMode.Bilinear;
                                icon.texture = originTex;
                                itemGo.transform.Find("Icon").GetComponent<RawImage>().texture = originTex;
                                // Every tile shares the whole texture; the uvRect set in BornItem
                                // crops each one to its piece.
                                for (int j = 0; j < content.childCount; j++)
                                {
                                    content.GetChild(j).transform.Find("Icon").GetComponent<RawImage>().texture =
                                        originTex;
                                }
                            }
                        }

                        if (_uiDownloadLock != null)
                        {
                            _uiDownloadLock.Close();
                            _uiDownloadLock = null;
                        }
                    }
                }
            }
        }

        // 查看资源有没有 ，没有的话 去下载
        private void DownloadFun(ArtistClass artistData)
        {

            // Shows the download lock only while the icon is empty, 60 units above centre and
            // sized to the cell.
            if (icon != null && icon.texture == null)
            {
                _uiDownloadLock = UIBase<UI_DownloadLock>.Create(PageRequire.PageDic[nameof(UI_DownloadLock)], transform, 
                    uiDownloadLock =>
                {
                    uiDownloadLock.sizeDelta = new Vector2(_cellSize,_cellSize);
                });
                _uiDownloadLock.transform.localPosition = new Vector3(0, 60, 0);
            }
            
            var assetName = DownloadManager.Instance.GetDownloadFilePath(eDownloadType.ImgWebpType,int.Parse(artistData.key));

            // A hit in the LRU cache counts as downloaded, with no disk check.
            if ( LBLibraryLRUCache.LRUManager.Instance.HasKey(assetName) )
            {
                isDownLoadComplete = true;
                return;
            }
            
            isDownLoadComplete = DownloadAssetBundleManager.Instance.IsExist(assetName);

            if (!isDownLoadComplete)
            {
                // Only sets the flag; the icon itself is filled by the next ReloadItem.
                void callBackAddQueue(bool isComplete)
                {
                    if (isComplete)
                    {
                        isDownLoadComplete = true;
                    }

                    print("AddDownloadQueue End Call!!!： " + artistData.key + "  " + isComplete.ToString() + "   " +
                          LBNative.Instance.IsPathExist(artistData.iconPath));
                }

                DownloadManager.Instance.AddDownloadQueue(new DownloadInfo(
                    eDownloadType.ImgWebpType,
                    int.Parse(artistData.key),
                    -1,
                    null,
                    callBackAddQueue
                ));
            }
        }

        /// <summary>
        /// scroll的回调
        /// </summary>
        public void CheckReloadItem()
        {
            // Skips reloading once the original texture is in place.
            if (!isDone)
            {
                // Deferred through CoroutineManager's "CollectPageItem" queue instead of running
                // immediately.
                CoroutineManager.Instance.QueueAction("CollectPageItem", ReloadItem);
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so old tiles still exist during this frame.
        /// The card icon is made transparent so only the tiles show.
        /// </summary>
        private void BornItem(int itemRow, int itemCol, float itemWidth, float itemHeight)
        {
            for (int i = 0; i < content.childCount; i++)
            {
                Destroy(content.GetChild(i).gameObject);
            }

            icon.color = Color.clear;

            int pieceNumber = 0;

            for (int row = 0; row < itemRow; row++)
            {
                for (int col = 0; col < itemCol; col++)
                {
                    // Pieces are numbered from 1, row-major from the top-left.
                    pieceNumber += 1;
                    GameObject pieceItem = Instantiate(itemGo, content);
                    pieceItem.transform.localScale = Vector3.one;
                    // E.g. with a cell of 576 and tiles of 192 x 288, piece (row 0, col 0) sits at
                    // x = -288 + 96 = -192 and y = 288 - 144 = 144.
                    float x = -(_cellSize / 2) + (itemWidth * (col + 0.5f));
                    float y =  (_cellSize / 2) - (itemHeight * (row + 0.5f));
                    pieceItem.transform.localPosition = new Vector3(x, y, 0);
                    pieceItem.name = (pieceNumber).ToString();

                    RawImage itemImg = pieceItem.transform.Find("Icon").GetComponent<RawImage>();

                    // 解决滑块移动时，会变成黑白的bug.
                     Vector2 itemUV = new Vector2(1f / itemCol, 1f / itemRow);
                     // UV origin is bottom-left, so the top row starts at v = 1 - 1/rows; with 2
                     // rows, row 0 covers v 0.5 to 1.
                     Vector2 startUV = new Vector2(1f / itemCol * col, 1f - 1f / itemRow * (row + 1));
                     itemImg.uvRect = new Rect(startUV.x, startUV.y, itemUV.x, itemUV.y);
                    
                    // The first _unlockCount pieces lose their IconMask overlay.
                    if (pieceNumber <= _unlockCount)
                    {
                        pieceItem.transform.Find("IconMask").gameObject.SetActive(false);
                    }
                    
                    // Every tile, locked or not, pops the tip on click.
                    pieceItem.gameObject.AddComponent<Button>();
                    pieceItem.GetComponent<Button>().transition = Selectable.Transition.None;
                    pieceItem.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        ShowPieceItemTip();
                    });
                }
            }
        }

        /// <summary>
        /// Resets the button scale, then plays a 0.5 s wait plus four pulses (1.07 s per loop).
        /// Three loops take about 3.21 s before PlayClickCallback fires. This sequence is not
        /// stored in _aniSeq.
        /// </summary>
        public void PlayButtonClickAnim()
        {
            if (_aniSeq != null)
            {
                _aniSeq.Kill();
                _aniSeq = null;
            }
            goCollectBtn.transform.localScale = Vector3.one;
            var v = goCollectBtn.transform.localScale;
            Sequence s = DOTween.Sequence();
            float x = v.x;
            float y = v.y;
            s.AppendInterval(0.5f);
            s.Append(goCollectBtn.transform.DOScale(new Vector3(x * 1.05f, y* 1.05f, 1f), 0.25f).SetEase(Ease.Linear));
            s.Append(goCollectBtn.transform.DOScale(new Vector3(x * 0.95f, y * 0.95f, 1f), 0.1f).SetEase(Ease.Linear));
            s.Append(goCollectBtn.transform.DOScale(new Vector3(x * 1.05f, y* 1.05f, 1f), 0.12f).SetEase(Ease.Linear));
            s.Append(goCollectBtn.transform.DOScale(v, 0.10f).SetEase(Ease.Linear));
            s.SetEase(Ease.Linear).Play().SetLoops(3, LoopType.Restart).OnComplete(() =>
            {
                PlayClickCallback?.Invoke();
            });
        }

        /// <summary>
        /// Passing false stops a running loop and restores scale one. Passing true starts a 0.6 s
        /// pulse around the current scale, repeating forever, only if none is running.
        /// </summary>
        public void PlayStandByAnim(bool isPlay = true)
        {
            if (!isPlay && _aniSeq != null)
            {
                _aniSeq.Kill();
                _aniSeq = null;
                goCollectBtn.transform.localScale = Vector3.one;
                return;
            }
            if (_aniSeq != null)
            {
                return;
            }
            var v = goCollectBtn.transform.localScale;
            
            _aniSeq = DOTween.Sequence();
            float x = v.x;
            float y = v.y; 
            _aniSeq.Append(goCollectBtn.transform.DOScale(new Vector3(x * 1.05f, y * 1.05f, 1f), 0.15f).SetEase(Ease.Linear));
            _aniSeq.Append(goCollectBtn.transform.DOScale(new Vector3(x * 0.95f, y * 0.95f, 1f), 0.3f).SetEase(Ease.Linear));
            _aniSeq.Append(goCollectBtn.transform.DOScale(v, 0.15f).SetEase(Ease.Linear));
            _aniSeq.SetEase(Ease.Linear).Play().SetLoops(-1, LoopType.Restart);
        }

        /// <summary>
        /// Runs a 0.25 s pop-in, a 2 s hold and a 0.5 s shrink (2.75 s in all). Clicks during that
        /// time are ignored until OnComplete clears _tipSeq.
        /// </summary>
        private void ShowPieceItemTip()
        {
            if (_tipSeq == null)
            {
                _tipSeq = DOTween.Sequence();
                _tipSeq.Append(tip.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack));
                _tipSeq.AppendInterval(2f);
                _tipSeq.Append(tip.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack));
                _tipSeq.Play().OnComplete(() =>
                {
                    _tipSeq = null;
                });
            }
        }
    }
}
