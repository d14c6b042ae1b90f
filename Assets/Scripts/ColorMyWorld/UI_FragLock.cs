/*
 * Overlay for an artist entry whose pieces are not all unlocked. Start loads the lock texture,
 * fills the parent's rect, and wires the button. A click raises the shared mask to block input and
 * bounces the parent. The tween then records a tracking event, sets the collect type, runs
 * lockCallBack, stores the parent's name as the reward icon index and opens the reward page. After
 * a further 0.1 s it lowers the mask and allows touches again. Once a second, while drawn, it
 * hides itself when all of the artist's pieces are unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Core;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using AssetBundleBrowser.AssetBundlePacker;
using ColorMyWorld;

namespace ColorMyWorld
{
public class UI_FragLock : UIBase<UI_FragLock>
{
    /// <summary>
    /// Blocks repeated clicks until the tween's final callback resets it.
    /// </summary>
    private bool canTouch = true;
    public RectTransform getFreeIconRT;
    public RawImage getFreeIcon;
    public Button button;

    [HideInInspector]
    public ImageListSceneManager imageListSceneManager;
    [HideInInspector]
    public UI_PageItem uiPageItem;
    GameObject allMask;
    [HideInInspector]
    public ArtistClass artistClass;
    [HideInInspector]
    public Action lockCallBack;

    int alreadyPlayed;
    Image mImage;

    public override void OpenShow ()
    {
    }

    public override void CloseShow ()
    {
    }

    void Start()
    {
        mImage = GetComponent<Image>();
        allMask =  this.imageListSceneManager.allMask.gameObject;

        string fragLockPath = "Contents/General/P000/piece_lock.png";
        ResourcesManager.LoadByRelativePathPromise(typeof(Texture2D), fragLockPath).Then(
            texture => 
            {
                this.getFreeIcon.texture = texture as Texture2D;
                this.getFreeIcon.SetNativeSize();
            });

        transform.localPosition = Vector3.zero;
        // Sits at the parent's origin with the parent's size, covering the whole entry.
        this.transform.GetComponent<RectTransform>().sizeDelta = transform.parent.GetComponent<RectTransform>().sizeDelta;
        
        // Clears the button's listeners, so the handler below is the only one.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate ()
        {
            if(canTouch)
            {
                canTouch = false;

                ShowOrHideMask(true);
                Sequence tween = CJQUtil.PlayBounceAction(transform.parent, null);
                tween.AppendCallback(delegate () 
                {
                    string themeKey = string.Empty;
                    // themeKey stays empty when the artist has no theme, and the tracking call
                    // then sends "".
                    bool isTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(artistClass.key, out themeKey);
                    MagicTavernHelper.Track("bonusPage", 0, 3, artistClass.key, isTheme ? themeKey : "");

                    LocalStorage.GoCollectType = 3;
                    if(lockCallBack != null)
                    {
                        lockCallBack();
                    }

                    // The parent GameObject's name must parse as an integer, or int.Parse throws
                    // FormatException and the page change below is skipped.
                    LockManager.reward_iconIndex = int.Parse(transform.parent.name);
                    imageListSceneManager.PageChange(ImageListSceneManager.Features.reward);
                });

                tween.AppendInterval(0.1f); // 留10帧关闭事件系统
                tween.AppendCallback(delegate () 
                {
                    ShowOrHideMask(false);//响应和显示时间保持一致
                    canTouch = true;
                });
                tween.Play();

            }
        });

        // Polls once a second, starting after one second.
        InvokeRepeating("RefreshLockStatus", 1.0f, 1.0f);
    }

    private void RefreshLockStatus()
    {
        // this != null is Unity's destroyed check. The culled test limits the check to entries
        // actually being drawn.
        if (this != null && this.mImage && !this.mImage.canvasRenderer.cull) //已经完全显示 
        {
            if(LocalStorage.IsPieceAllUnlock(this.artistClass.key))
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
        }
    }

    private void ShowOrHideMask(bool isShow)
    {
        if(allMask != null)
        {
             allMask.gameObject.SetActive(isShow);
        }
    }
}
}
