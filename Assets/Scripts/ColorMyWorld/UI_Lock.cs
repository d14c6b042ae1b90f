/*
 * Overlay on a locked entry that offers a free unlock through a rewarded video. Start loads the
 * Chinese or default icon sprite, fills the parent's rect, and wires the button. A click raises
 * the shared mask and bounces the parent. For Video locks it then registers an unlock callback and
 * plays the video, or shows the no-network page when offline. On success the callback marks the
 * item as obtained, plays a sound, hides the overlay, stops polling and triggers the page item's
 * button. 0.1 s after the bounce the mask is lowered and touches are allowed again. Polling hides
 * Video locks once ads are removed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.IO;
using DG.Tweening.Core;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using AssetBundleBrowser.AssetBundlePacker;
using ColorMyWorld;

namespace ColorMyWorld
{
public class UI_Lock : UIBase<UI_Lock>
{
    private bool canTouch = true;
    public RectTransform getFreeIconRT;
    public Image getFreeIcon;
    public Button button;

    [HideInInspector]
    public ImageListSceneManager imageListSceneManager;
    [HideInInspector]
    public UI_PageItem uiPageItem;
    GameObject allMask;
    [HideInInspector]
    public int lockType;
    [HideInInspector]
    public string lockKey;
    [HideInInspector]
    public string saveKey;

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

        string getFreeIconPath = "";
        if (CJQUtil.isChinese)
        {
            getFreeIconPath = "Contents/General/P000/AD_CN.png";
        }
        else
        {
            getFreeIconPath = "Contents/General/P000/AD.png";
        }

        ResourcesManager.LoadByRelativePathPromise(typeof(Sprite), getFreeIconPath).Then(
            sprite => 
            {
                this.getFreeIcon.sprite = sprite as Sprite;
                this.getFreeIcon.SetNativeSize();
            });

        transform.localPosition = Vector3.zero;
        this.transform.GetComponent<RectTransform>().sizeDelta = transform.parent.GetComponent<RectTransform>().sizeDelta;
        
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate ()
        {
            if(canTouch)
            {
                canTouch = false;

                if(allMask != null)
                {
                    allMask.gameObject.SetActive(true);
                }
                
                Sequence tween = CJQUtil.PlayBounceAction(transform.parent, null);
                tween.AppendCallback(delegate () 
                {
                    if(lockType == (int)LockManager.LockType.Video)
                    {
                        if(LBNative.Instance.IsNetworkAvailable())
                        {
                            LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.UnlockArtist, "MTGetFreeAdsAdsSource");
                            // The callback runs when the video result arrives, which can be after
                            // the tween has already lowered the mask. A successful unlock raises
                            // the mask again before continuing.
                            LockManager.AddGetFreeEvent((getFreeLockKey, rewarded)=>
                            {
                                //回调
                                if(LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
                                {                       
                                    // The overlay may have been destroyed while the video played,
                                    // so the mask is raised only if this component still exists.
                                    if(this != null && allMask != null)
                                    {
                                        allMask.gameObject.SetActive(true);
                                    }

                                    LockManager.SetItemGetted(this.lockKey, this.saveKey);
                                    
                                    SoundUtil.PlaySoundEffect("Common:011");
                                    this.gameObject.SetActive(false);
                                    // The entry is now unlocked, so the once-a-second check is no
                                    // longer needed.
                                    CancelInvoke("RefreshLockStatus");

                                    if(uiPageItem != null)
                                    {
                                        // Clears isPlayInterstitial before invoking the page
                                        // item's button with true.
                                        LockManager.isPlayInterstitial = false;
                                        uiPageItem.buttonBase.ButtonInvoke(true);
                                    }
                                }
                                else
                                {
                                    // Failed or skipped video: lowers the mask so the page takes
                                    // input again.
                                    this.CloseMask();
                                }
                            });
                            LBNative.Instance.PlayGetFreeRewardVideo("GetFree", true);
                        }
                        else //判断是否有网络
                        {
                            // With no network, no callback is registered and UI_NoNet opens at the
                            // screen center.
                            UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], imageListSceneManager.screenCenter, null, null);
                        }
                    }
                });

                tween.AppendInterval(0.1f); // 留10帧关闭事件系统
                tween.AppendCallback(delegate () 
                {
                    this.CloseMask();//响应和显示时间保持一致
                    this.canTouch = true;
                });
                tween.Play();
            }
        });

        // Polls once a second, starting after one second.
        InvokeRepeating("RefreshLockStatus", 1.0f, 1.0f);
    }

    private void RefreshLockStatus()
    {
        // this != null is Unity's destroyed check. Hiding applies only while the overlay is drawn
        // and not culled.
        if (this != null && this.mImage && !this.mImage.canvasRenderer.cull) //已经完全显示 
        {
            //去广告
            if( this.lockType == (int)LockManager.LockType.Video && 
                AdUtil.IsAdsRemoved() == true )
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    private void CloseMask()
    {
        if(allMask != null)
        {
             allMask.gameObject.SetActive(false);
        }
    }
}
}
