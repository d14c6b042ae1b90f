/*
 * Popup shown after a puzzle piece of an artwork is unlocked. InitData reads the unlock count and
 * artwork from local storage and picks the full or single-piece title. It then calls SetParam,
 * either directly when the icon file exists or after a download completes. For a partial unlock,
 * SetParam cuts the artwork into a grid of pieces, fades the mask off the newly unlocked piece,
 * and closes on a mask tap or after three seconds. For a full unlock, it shows the whole picture
 * with close and paint buttons wired in Start. Close removes the mask listener, runs the close
 * callback and shows native ads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundleBrowser.AssetBundlePacker;
using ColorMyWorld;
using DG.Tweening;
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 拼图解锁玩法弹窗脚本
/// </summary>
public class UI_UnlockCollectPopup : UIBase<UI_UnlockCollectPopup>
{
    [HideInInspector]
    public GameObject collectItemPrefab;
    [HideInInspector]
    public ImageListSceneManager imageListSceneManager;
    public RectTransform titlePiece;
    public RectTransform titleAll;
    public RectTransform titlePieceText;
    public RectTransform titleAllText;
    public TextMeshProUGUI titlePieceTMP;
    public TextMeshProUGUI titleAllTMP;
    public TextMeshProUGUI titleAll2TMP;

    public RawImage icon;
    public Transform collectContent;
    public ButtonBase goPaintBtn;
    public ButtonBase pageCloseBtn;
    public GameObject itemGo;
    public Spine.Unity.SkeletonAnimation fireAnim;   // 上面的动画

    public RectTransform itemRT;
    public RectTransform lightRT;
    public RectTransform circleRT;

    [HideInInspector]
    public int levelType = 0;
    [HideInInspector]
    public GameObject pieceUnlock;          // 即将解锁的那项
    public Action<UI_UnlockCollectPopup> doCloseCallBack;

    private UI_DownloadLock _uiDownloadLock;
    private ArtistClass _artistClass;
    /// <summary>
    /// Width of the full picture. It serves as both width and height of the puzzle area.
    /// </summary>
    private float _cellSize;
    private int _unlockCount = 0;

    void Awake()
    {
        fireAnim.gameObject.SetActive(false);
        _cellSize = icon.GetComponent<RectTransform>().sizeDelta.x;
    }

    IEnumerator Start()
    {
        // Hidden while the popup is open and shown again in OnDestroy.
        imageListSceneManager.ShowOrHideFloatingIcon(false);

        InitData();
        yield return null;

        // One font asset is loaded and applied to all three titles.
        var titleFont = ResourcesManager.LoadMainAppResource("Font/SourceHanSansSC-Regular SDF.asset") as TMP_FontAsset;
        titlePieceTMP.font = titleFont;
        titleAllTMP.font = titleFont;
        titleAll2TMP.font = titleFont;

        // Close logs tracking event code 4 with the artwork key and its theme key, or empty text
        // when there is none.
        pageCloseBtn.InitButton(null, delegate (GameObject obj)
        {
            string themeKey = string.Empty;
            var hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(_artistClass.key, out themeKey);
            MagicTavernHelper.Track("bonusPage", new object[] { 4, LockManager.featureKey == (int)ImageListSceneManager.Features.reward ? "2" : "", _artistClass.key, hasTheme ? themeKey : "" });
            Close();
        });
        // Pressing shows the mask. Releasing logs event code 3, then opens the coloring scene or
        // the no-network popup.
        goPaintBtn.InitButton(delegate (GameObject obj)
        {
            imageListSceneManager.allMask.gameObject.SetActive(true);
        }, delegate (GameObject obj)
        {
            string themeKey = string.Empty;
            var hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(_artistClass.key, out themeKey);
            MagicTavernHelper.Track("bonusPage", new object[] { 3, LockManager.featureKey == (int)ImageListSceneManager.Features.reward ? "2" : "", _artistClass.key, hasTheme ? themeKey : "" });
            if (LBNative.Instance.IsNetworkAvailable())
            {
                LockManager.featureKey = 3;
                //取以前滚动列表的滚动位移，如果打开此弹框关闭了不会调第二次updatedata，所以先用滚动位移的位置。
                var grid = imageListSceneManager.reward.page.GetComponent<UI_CollectPage>().collectContent
                    .GetComponent<GridLayoutGroup>();
                // Stores the reward list's scroll offset for the return trip. For example, a 300
                // cell height, 20 spacing and index 4 give 320 * 4 = 1280.
                LockManager.reward_currentPos = (grid.cellSize.y + grid.spacing.y) * LockManager.reward_currentIndex;
                LockManager.reward_isPopup = true;
                UIBase<Loading>.Create(PageRequire.PageDic["Loading"],
                    null,
                    loading =>
                    {
                        loading.sceneName = "p001_Coloring";
                        loading.targetKey = _artistClass.key;
                        loading.targetName = _artistClass.iconName;
                        loading.levelType = levelType;
                    });
            }
            else
            {
                UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"],
                    imageListSceneManager.screenCenter,
                    null);
                // Removes the mask raised on press so the screen accepts input again.
                imageListSceneManager.allMask.gameObject.SetActive(false);
            }
        });

        // Looping or not, this effect is stopped in OnDestroy.
        SoundUtil.PlaySoundEffect("Common:light");
        yield return null;
    }

    void SetParam()
    {
        Debug.LogWarning("-------------- _unlockCount  " + _unlockCount);
        // Splits the pieces into a near-square grid. fragNum 9 gives 3 rows and 3 columns. fragNum
        // 6 gives sqrt 2.45, so 2 rows and 3 columns, and each piece is _cellSize/3 wide and
        // _cellSize/2 high.
        int itemRow = (int) Mathf.Sqrt(_artistClass.fragNum);
        int itemCol = _artistClass.fragNum / itemRow;
        float itemWidth = _cellSize / itemCol;
        float itemHeight = _cellSize / itemRow;
        var path = _artistClass.iconPath + "|" +
                                 MonoSingleton<DownloadAssetBundleManager>.Instance.GetAssetName(
                                     AssetType.PatternIcon, _artistClass.iconName);
        Texture2D texture2D = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(path);
        icon.texture = texture2D;
        // Hidden by default and shown again only when every piece is unlocked.
        icon.gameObject.SetActive(false);
        // Sizes the template that BornItem clones. The frame is 6 pixels larger, which leaves a
        // 3-pixel border on each side.
        itemGo.transform.Find("Icon").GetComponent<RawImage>().texture = texture2D;
        itemGo.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth, itemHeight);
        itemGo.transform.Find("Icon").GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth, itemHeight);
        itemGo.transform.Find("Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth + 6, itemHeight + 6);
        //刚好解锁
        if (_unlockCount == _artistClass.fragNum)
        {
            icon.gameObject.SetActive(true);
            string themeKey = string.Empty;
            var hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(_artistClass.key, out themeKey);
            MagicTavernHelper.Track("bonusPage", new object[] { 2, LockManager.featureKey == (int)ImageListSceneManager.Features.reward ? "2" : "", _artistClass.key, hasTheme ? themeKey : "" });
        }
        else
        {
            string themeKey = string.Empty;
            var hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(_artistClass.key, out themeKey);
            // Partial unlock: logs event code 1 and builds the piece grid.
            MagicTavernHelper.Track("bonusPage", new object[] { 1, LockManager.featureKey == (int)ImageListSceneManager.Features.reward ? "2" : "", _artistClass.key, hasTheme ? themeKey : "" });
            BornItem(itemRow, itemCol, itemWidth, itemHeight);

            var mask = transform.Find("Mask").gameObject;
            // The mask becomes a tap-to-close area. Close removes its listeners.
            mask.AddComponent<Button>();
            mask.GetComponent<Button>().onClick.AddListener(() =>
            {
                Close();
            });
            // Auto-closes after three seconds. CancelInvoke in Close stops it if the popup closes
            // sooner.
            Invoke("Close", 3f);
        }
        // Removes the download placeholder once the texture is in place.
        if (_uiDownloadLock != null)
        {
            _uiDownloadLock.Close();
            _uiDownloadLock = null;
        }
    }

    private void BornItem(int itemRow, int itemCol, float itemWidth, float itemHeight)
    {
        int count = 0;
        for (int i = 0; i < itemRow; i++)
        {
            for (int j = 0; j < itemCol; j++)
            {
                count ++;
                GameObject itemClone = Instantiate(itemGo, collectContent);
                itemClone.transform.localScale = Vector3.one;
                // Centers each piece inside the square. With _cellSize 600 and 3 columns of width
                // 200, column 0 sits at x = -300 + 100 = -200.
                float posX = -(_cellSize / 2) + itemWidth * (j + 0.5f);
                float posY = _cellSize / 2 - itemHeight * (i + 0.5f);
                itemClone.transform.localPosition = new Vector3(posX, posY, 0);
                // Pieces are numbered from 1 in reading order. The piece whose number equals the
                // unlock count is treated as the new one.
                itemClone.name = count.ToString();
                RawImage iconClone = itemClone.transform.Find("Icon").GetComponent<RawImage>();
                Vector2 uvSize = new Vector2((float) 1 / itemCol, (float) 1 / itemRow);
                // UV v runs from the bottom. With 2 rows, row 0 (the top row) starts at v = 1 -
                // 0.5 = 0.5 and covers the upper half of the texture.
                Vector2 uvPosition = new Vector2((float) 1 / itemCol * j, 1 - (float) 1 / itemRow * (i + 1));
                iconClone.uvRect = new Rect(uvPosition.x, uvPosition.y, uvSize.x, uvSize.y);
                if (count == _unlockCount)
                {
                    pieceUnlock = itemClone;
                    // Fades the cover on the new piece to transparent over 0.75 seconds, revealing
                    // it.
                    itemClone.transform.Find("IconMask").GetComponent<RawImage>().DOFade(0, 0.75f);
                }
            }
        }
    }

    void InitData()
    {
        _unlockCount = LocalStorage.GetCurrentUnlockNum();
        _artistClass = LocalStorage.GetCurrentUnlockArt();
        //解锁完刚好
        if (_unlockCount == _artistClass.fragNum)
        {
            titleAll.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
        }
        else
        {
            titlePiece.gameObject.SetActive(true);
            // In the partial case the buttons are hidden, and the popup closes through the mask or
            // the timer.
            pageCloseBtn.gameObject.SetActive(false);
            goPaintBtn.gameObject.SetActive(false);
        }
        if (LBNative.Instance.IsPathExist(_artistClass.iconPath))
        {
            SetParam();
        }
        else
        {
            // The placeholder is shown only while no texture is assigned yet.
            if (icon != null && icon.texture == null)
            {
                //显示小羊羔下载中
                _uiDownloadLock = UIBase<UI_DownloadLock>.Create(PageRequire.PageDic["UI_DownloadLock"],
                    transform, uiDownloadLock =>
                    {
                        uiDownloadLock.sizeDelta = new Vector2(itemRT.sizeDelta.x, itemRT.sizeDelta.y);
                    });

            }

            // The artwork key must be numeric, because int.Parse throws otherwise.
            MonoSingleton<DownloadManager>.Instance.AddDownloadQueue(new DownloadInfo(
                eDownloadType.ImgWebpType,
                int.Parse(_artistClass.key),
                -1,
                null,
                (isComplete) =>
                {
                    print("AddDownloadQueue End Call!!!： " + _artistClass.key + "  " + isComplete + "   " + System.IO.File.Exists(_artistClass.iconPath));
                    if (isComplete)
                    {
                        // Builds only if the popup's icon still exists and is active, since the
                        // popup may have closed during the download.
                        if (icon != null && icon.isActiveAndEnabled)
                        {
                            SetParam();
                        }
                    }
                    else if (this != null)
                    {
                        Close();
                    }
                }));
        }
    }

    public override void Close()
    {
        // Stops the pending three-second Close so it cannot run a second time.
        CancelInvoke();
        #region 解绑监听
        // The mask has a Button only after the partial-unlock path added one.
        if (transform.Find("Mask").GetComponent<Button>())
        {
            transform.Find("Mask").GetComponent<Button>().onClick.RemoveAllListeners();
        }
        #endregion
        doCloseCallBack?.Invoke(this);
        base.Close();
        // Restores the small native ad after the popup goes away.
        AdUtil.s_isSmall = true;
        AdUtil.ShowNativeAds();
    }

    void OnDestroy()
    {
        // Stops the sound started in Start and shows the floating icon hidden there again.
        WJSound2D.StopSoundEffect("Common:light");
        imageListSceneManager.ShowOrHideFloatingIcon(true);

        if (m_bannerShowCallback != null)
        {
            NativeBigAdUIAdapter.OnBannerShowEvents -= m_bannerShowCallback;
        }
    }

    private NativeBigAdUIAdapter.BigBannerShowCallback m_bannerShowCallback;
}
