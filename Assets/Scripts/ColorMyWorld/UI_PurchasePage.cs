/*
 * Shows a locked theme pack with its title, icon and a two-column grid of artwork items, plus a
 * paid purchase button and a watch-ads-to-unlock button. Progress for the ad route is kept in
 * PlayerPrefs under the product ID plus "GetFree". Start looks the theme up by purchaseThemeKey
 * and uses imageListSceneManager and index, so the opener must set them before Start runs. Either
 * unlock route sets the product flag, calls RefreshLockState to hide the buying controls, and
 * calls AddFindNum to grant bulbNum Find props with a fly-to-counter animation. Dragging the grid
 * drives a header zoom and a frosted-glass fade. While the page is open the feature page
 * underneath is hidden, and OnDestroy shows it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.ColoringMyWorld.CSScripts.Common;

namespace ColorMyWorld
{
    public class UI_PurchasePage : UIBase<UI_PurchasePage>
    {
        public ScrollRect scrollRect;//顶部ScrollRect
        public RectTransform contentRect;
        public ButtonBase closeBtn;//关闭按钮
        public ChangeTextByLanguage titleText;//主题名称
        public RawImage icon;//标志
        public GridLayoutGroup gridLayoutGroup;
        public ContentSizeFitter contentSizeFitter;
        public GameObject panel;
        public ChangeTextByLanguage_TMP tipText;
        public ButtonBase purchaseBtn;//购买按钮
        public GameObject purchasePanel;
        public ChangeTextByLanguage purchaseBtnText;//购买按钮文字
        public ChangeTextByLanguage purchasePriceText;//购买按钮文字

        public ButtonBase getFreeBtn;//免费领取按钮
        public GameObject getFreePanel;
        public ChangeTextByLanguage getFreeBtnText;
        public ChangeTextByLanguage getFreePriceText;
        public ChangeTextByLanguage getFreeGettedText;
        public Image getFreeIcon;
        public ChangeTextByLanguage getFreeText;//免费领取提示文本

        public NestedScrollRectForMove nestedScrollRectForMove;
        public RawImage frostedGlass;

        private float discount = 1.0f;
        public RectTransform findIcon;
        public GameObject rewordGo;
        public Transform point;
        public ChangeTextByLanguage txNum;
        /// <summary>
        /// Holds the reward copies spawned by AddFindNum until the sequence callback destroys them
        /// and clears the list.
        /// </summary>
        private List<RectTransform> lstReward = new List<RectTransform>();
        [HideInInspector]
        public ImageListSceneManager imageListSceneManager;

        [HideInInspector]
        public string purchaseThemeKey;
        /// <summary>
        /// Copied from the theme; when it is empty the theme has nothing to buy, and
        /// RefreshLockState hides the whole panel.
        /// </summary>
        private string purchaseProductID;
        [HideInInspector]
        public int index;

        List<ArtistClass> purchaseArtistList;

        SubThemeClass purchaseTheme;

        /// <summary>
        /// Null until RegisterPageItem adds the first loaded item, which is why Update checks for
        /// null.
        /// </summary>
        private List<UI_PageItem> allPageItems;
        /// <summary>
        /// Makes the scroll rect exactly as large as this page's own rect.
        /// </summary>
        void Awake()
        {
            var rectSize = transform.GetComponent<RectTransform>().rect.size;
            scrollRect.GetComponent<RectTransform>().sizeDelta = rectSize;
        }
        /// <summary>
        /// Sets the alpha of the canvas group for whichever feature page LockManager.featureKey
        /// names. The default of 0 hides it while this page is on top, and OnDestroy passes 1 to
        /// show it again. Any other key changes nothing.
        /// </summary>
        void ShowLowLevelPage(int alphaValue = 0)
        {
            switch (LockManager.featureKey)
            {
                case (int)ImageListSceneManager.Features.gallery:
                    imageListSceneManager.gallery.canvasGroup.alpha = alphaValue;
                    break;
                case (int)ImageListSceneManager.Features.find:
                    imageListSceneManager.find.canvasGroup.alpha = alphaValue;
                    break;
                case (int)ImageListSceneManager.Features.reward:
                    imageListSceneManager.reward.canvasGroup.alpha = alphaValue;
                    break;
                case (int)ImageListSceneManager.Features.myArt:
                    imageListSceneManager.myArt.canvasGroup.alpha = alphaValue;
                    break;
            }
        }
        void Start()
        {
            if (imageListSceneManager)
            {
                imageListSceneManager.IsAutoHideCollectAnim = true;
                imageListSceneManager.ShowOrHideCollectAnim(false);
                ShowLowLevelPage();
            }

            getFreeGettedText.gameObject.SetActive(false);
            // Placeholder that the GetProducts callback replaces. The purchase lambdas capture
            // this variable rather than its value, so they see the fetched info once it has
            // arrived.
            var productInfo = new DownloadModule.ProductInfo();
            findIcon.gameObject.SetActive(false);
            txNum.SetText(LocalStorage.GetToolNum(Game.ColoringMyWorld.CSScripts.Common.ePropsType.Find).ToString());
            closeBtn.InitButton(null, (btn) =>
            {
                // int.MaxValue marks "no stored page", so closing through this button stops the
                // next open from restoring a scroll position.
                LockManager.gallery_ThemePageIndex = int.MaxValue;
                Close();
            }, ButtonBase.EffectTypes.SCALE, "Common:button");
            var allMask = imageListSceneManager.allMask.gameObject;
            if (ParseJsonData.subThemeDataDic.TryGetValue(purchaseThemeKey, out purchaseTheme))
            {
                purchaseProductID = purchaseTheme.productID;
                // With no product ID, neither buying button is wired and the page only lists the
                // artwork.
                if (!string.IsNullOrEmpty(purchaseProductID))
                {
                    MonoSingleton<DownloadModule.ServerManager>.Instance.GetProducts(() =>
                    {
                        productInfo = MonoSingleton<DownloadModule.ServerManager>.Instance.GetProductInfoByCode(purchaseProductID);
                        // The price is divided by 100 and formatted with InvariantCulture so the
                        // separator is always a dot. For example, a price of 600 shows as "￥6.00".
                        purchasePriceText.SetText("￥" + System.Convert.ToSingle(productInfo.price / 100f).ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
                        if (!PurchaseManager.IsPurchased(purchaseProductID))
                        {
                            // The first tracked argument marks the step: 0 when the price is shown
                            // to a buyer who doesn't own the pack, 1 on tapping buy, and 2 after
                            // the payment callback.
                            MagicTavernHelper.Track("iap", new object[] { 0, "", LockManager.GetMTAdsSource("MTIAPSource"), productInfo.product_name == null ? "" : productInfo.product_name });
                        }
                    });
                    purchaseBtnText.SetText("PicBag:buy");
                    getFreeBtnText.SetText("PicBag:getfreeBtn");
                    // Shows ad progress as watched/required, for example "2/5" after two of five
                    // videos.
                    getFreePriceText.SetText(PlayerPrefs.GetInt(purchaseProductID + "GetFree", 0) + "/" + purchaseTheme.videoNum);
                    getFreeText.SetText("PicBag:adBtn");
                    var bulb = StringsTemplateByte.Instance.Tem("PicBag:unlock");
                    if (bulb != null && !string.IsNullOrEmpty(bulb.Text))
                    {
                        var t = bulb.Text;
                        // Replaces the %i placeholder with the theme's bulbNum in pink at size 36,
                        // then appends sprite 0 as the bulb icon.
                        t = t.Replace("%i", "<size=36><color=#FF3EB0>" + purchaseTheme.bulbNum + "</color></size>");
                        tipText.SetText(t + "   <size=65><sprite=0></size>");
                    }
                    purchaseBtn.InitButton(null, (btn) =>
                    {
                        MagicTavernHelper.Track("iap", new object[] { 1, "", LockManager.GetMTAdsSource("MTIAPSource"), productInfo.product_name == null ? "" : productInfo.product_name });
                        if (TORVILOR.LBNative.Instance.IsNetworkAvailable())
                        {
                            // Stores the reward before the native purchase starts, so it can still
                            // be granted from PlayerPrefs if the page is gone when the callback
                            // arrives.
                            PlayerPrefs.SetInt("BulbReward", purchaseTheme.bulbNum);//获得灵感
                            TORVILOR.LBNative.Instance.InAppPurchase(-1, purchaseProductID, new System.Action<int, string>((callbackTag, callbackValue) =>
                            {
                                // Only tag -1 is handled. Its value is treated as the bought
                                // product ID and stored under that key, the same key the ad-claim
                                // path sets to 1.
                                if (callbackTag == -1)//支付回调
                                {
                                    PlayerPrefs.SetInt(callbackValue, 1);
                                    TORVILOR.LBNative.Instance.SetInAppPurchased(callbackValue, true);
                                    MonoSingleton<DownloadModule.ServerManager>.Instance.GetProducts(() =>
                                    {
                                        DownloadModule.ProductInfo boughtInfo = MonoSingleton<DownloadModule.ServerManager>.Instance.GetProductInfoByCode(callbackValue);
                                        MagicTavernHelper.Track("iap", new object[] { 2, "", LockManager.GetMTAdsSource("MTIAPSource"), boughtInfo == null ? "" : boughtInfo.product_name });
                                        // The pay event takes its price and name from the page's
                                        // earlier lookup, not from boughtInfo.
                                        MagicTavernHelper.TrackPayEvent(Convert.ToSingle(productInfo.price / 100f).ToString("F2", System.Globalization.CultureInfo.InvariantCulture), "CNY", callbackValue, productInfo.product_name);
                                    });

                                    MagicTavernHelper.Track("unlockPackage", new object[] { 0, ParseJsonData.purchaseKey });
                                    // Unity's destroyed-object check: if the page closed during
                                    // payment, the stored reward is added straight to the Find
                                    // count without animation and then zeroed.
                                    if (this == null) //不在当前页面
                                    {
                                        LocalStorage.ChangeToolNum(ePropsType.Find, PlayerPrefs.GetInt("BulbReward", 0));
                                        PlayerPrefs.SetInt("BulbReward", 0);
                                    }
                                    else
                                    {
                                        RefreshLockState();
                                        AddFindNum(purchaseTheme.bulbNum);
                                    }
                                }
                            }));
                        }
                        else
                        {
                            UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], imageListSceneManager.screenCenter);
                        }
                    }, ButtonBase.EffectTypes.SCALE, "Common:button");
                    // The first callback shows the full-screen mask; the second handles the tap
                    // itself.
                    getFreeBtn.InitButton(btn =>
                    {
                        allMask.SetActive(true);
                    }, (btn) =>
                    {
                        if (TORVILOR.LBNative.Instance.IsNetworkAvailable())
                        {
                            LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.Purchase, LockManager.MTGetFreeAdsAdsSource);
                            LockManager.AddGetFreeEvent((getFreeLockKey, rewarded) =>
                            {
                                // The count only grows when the native side reports the get-free
                                // key as unlocked after the ad, so an ad that doesn't finish adds
                                // nothing.
                                if (TORVILOR.LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))//看完广告
                                {
                                    int times = PlayerPrefs.GetInt(purchaseProductID + "GetFree", 0);
                                    times += 1;
                                    PlayerPrefs.SetInt(purchaseProductID + "GetFree", times);
                                    MagicTavernHelper.Track("unlockPackage", new object[] { 1, purchaseThemeKey, PlayerPrefs.GetInt(purchaseProductID + "GetFree", 0) });
                                    // Reaching videoNum doesn't unlock anything yet. It rebinds
                                    // the button to a claim handler, and a further tap sets the
                                    // product flag, refreshes the panels and grants the props.
                                    if (times >= purchaseTheme.videoNum)//次数达到
                                    {
                                        getFreePanel.SetActive(false);
                                        getFreeGettedText.gameObject.SetActive(true);
                                        getFreeBtn.InitButton(null, btn1 =>
                                        {
                                            MagicTavernHelper.Track("unlockPackage", new object[] { 2, purchaseThemeKey });
                                            PlayerPrefs.SetInt(purchaseProductID, 1);
                                            TORVILOR.LBNative.Instance.SetInAppPurchased(purchaseProductID, true);
                                            RefreshLockState();
                                            AddFindNum(purchaseTheme.bulbNum);
                                        }, ButtonBase.EffectTypes.SCALE, "Common:button");
                                    }
                                    getFreePriceText.SetText(times + "/" + purchaseTheme.videoNum);
                                }
                            });
                            LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.Purchase, LockManager.MTGetFreeAdsAdsSource);
                            TORVILOR.LBNative.Instance.PlayGetFreeRewardVideo("GetFree", true);
                        }
                        else
                        {
                            UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], imageListSceneManager.screenCenter);
                        }

                        // The mask is hidden as soon as the ad has been requested, not when it
                        // ends.
                        allMask.SetActive(false);
                    }, ButtonBase.EffectTypes.SCALE, "Common:button");
                }

                titleText.SetText(purchaseTheme.name);
                // The icon key is the theme's icon path, a '|', then the bundle asset name for
                // iconName plus "_s".
                string iconPath = purchaseTheme.iconPath + "|" + MonoSingleton<DownloadModule.DownloadAssetBundleManager>.Instance.GetAssetName(DownloadModule.AssetType.ThemeGroup, purchaseTheme.iconName + "_s");
                icon.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(iconPath, false, "", true);
                purchaseArtistList = new List<ArtistClass>();
                // Artist keys missing from artistDataDic are skipped, so the grid can hold fewer
                // items than the theme lists.
                foreach (var key in purchaseTheme.artistkeyList)
                {
                    ArtistClass artistClass;
                    if (ParseJsonData.artistDataDic.TryGetValue(key, out artistClass))
                    {
                        purchaseArtistList.Add(artistClass);
                    }
                }
                // The promise chain runs in order: load the item prefab and create one item per
                // artist, append two placeholders, then set up scrolling.
                AssetBundleBrowser.AssetBundlePacker.ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["PageItem"]).Then(obj =>
                {
                    for (int i = 0; i < purchaseArtistList.Count; i++)
                    {
                        var artistClass = purchaseArtistList[i];
                        var art = GameObject.Instantiate(obj as GameObject, scrollRect.content.transform);
                        art.gameObject.name = artistClass.key;
                        UI_PageItem lockItem = art.GetComponent<UI_PageItem>();
                        // i is passed as the item's position, and the item's callback closes this
                        // page.
                        lockItem.SetParam(artistClass, 2, gridLayoutGroup.cellSize, imageListSceneManager, i, 0, false, () =>
                        {
                            Close();
                        });
                        RegisterPageItem(lockItem);
                    }
                }).Then(() =>
                {
                    // These two empty children count in content.childCount. That keeps childCount
                    // at 2 or more, so totalRow below is never zero.
                    for (int k = 0; k < 2; k++)
                    {
                        var t = new GameObject("Place" + k);
                        t.AddComponent<RectTransform>();
                        t.transform.localScale = Vector3.one;
                        t.transform.localPosition = Vector3.zero;
                        t.transform.SetParent(scrollRect.content.transform);
                    }
                }).Then(() =>
                {
                    // A normalized position of (1,1) puts the list at its top.
                    scrollRect.normalizedPosition = Vector2.one;
                    frostedGlass.color = Color.clear;
                    frostedGlass.gameObject.SetActive(true);

                    var scrollRectTransform = scrollRect.GetComponent<RectTransform>();
                    // The scroll rect's anchored y moves between -330 and -180, a span of 150 that
                    // the move callback maps to a 0..1 percent.
                    var offsetMax = -180;
                    var offsetMin = -330;
                    var offset = offsetMax - offsetMin;

                    nestedScrollRectForMove.moveCallBack = () =>
                    {
                        var anchoredPosition = scrollRectTransform.anchoredPosition;
                        // Worked example: at y = -255, percent = (-180 + 255) / 150 = 0.5, so the
                        // icon and glass scale to 1.15 and the glass colour is white at half
                        // alpha. At -180 the scale is 1.3 and the glass is opaque white; at -330
                        // the scale is 1.0 and the glass is clear. Outside this range nothing is
                        // updated.
                        if (offsetMin <= anchoredPosition.y && anchoredPosition.y <= offsetMax)
                        {
                            var percent = (offsetMax - anchoredPosition.y) / offset;
                            percent = percent > 1 ? 1 : percent;
                            percent = percent < 0 ? 0 : percent;

                            icon.transform.localScale = (1.3f - 0.3f * percent) * Vector3.one;
                            frostedGlass.color = Color.white * (1 - percent);
                            frostedGlass.transform.localScale = (1.3f - 0.3f * percent) * Vector3.one;
                        }
                    };

                    var viewportRt = scrollRect.viewport.GetComponent<RectTransform>();
                    // Preview runs only when the PreviewPurchase flag is 1 and the pack isn't
                    // owned. The flag is reset to 0 straight away, so it plays once.
                    if (PlayerPrefs.GetInt("PreviewPurchase", 0) == 1 && !string.IsNullOrEmpty(purchaseProductID) && !(PurchaseManager.IsPurchased(purchaseProductID)))
                    {
                        PlayerPrefs.SetInt("PreviewPurchase", 0);
                        imageListSceneManager.allMask.gameObject.SetActive(true);
                        scrollRectTransform.anchoredPosition = new Vector2(0, offsetMax);
                        // With 20 children, row = 12 and totalRow = 10, so the list starts at 1 -
                        // 6/10 = 0.4. It then tweens back to the top after a 1 s delay.
                        float row = scrollRect.content.childCount >= 12 ? 12 : scrollRect.content.childCount;
                        float totalRow = Mathf.Floor(scrollRect.content.childCount / 2f);
                        scrollRect.verticalNormalizedPosition = 1 - Mathf.Floor((float)row / 2) / (float)totalRow;
                        // With the rect raised to -180, this sets the viewport's bottom offset to
                        // -330 - (-180) = -150. The later tween brings that offset back to 0 as
                        // the rect slides down to -330.
                        viewportRt.offsetMin = new Vector2(0, offsetMin - scrollRectTransform.anchoredPosition.y);

                        DOTween.To(() => scrollRect.verticalNormalizedPosition, v =>
                        {
                            scrollRect.verticalNormalizedPosition = v;
                        }, 1, 1f).SetDelay(1f).OnComplete(() =>
                        {
                            DOTween.To(() => viewportRt.offsetMin.y, v =>
                            {
                                viewportRt.offsetMin = new Vector2(0, v);
                            }, 0f, 0.5f);
                            scrollRectTransform.DOAnchorPosY(offsetMin, 0.5f).OnComplete(() =>
                            {
                                imageListSceneManager.allMask.gameObject.SetActive(false);
                            });
                        });
                    }
                    else if (LockManager.gallery_ThemePageIndex != int.MaxValue && LockManager.picIndex != int.MaxValue)
                    {
                        scrollRectTransform.anchoredPosition = new Vector2(0, offsetMax);
                        float totalRow = Mathf.Floor(scrollRect.content.childCount / 2f);
                        float row = Mathf.Floor(LockManager.picIndex / 2f);
                        nPos = 1 - row / totalRow;
                        scrollRect.verticalNormalizedPosition = nPos;
                        viewportRt.offsetMin = new Vector2(0, offsetMin - scrollRectTransform.anchoredPosition.y);
                        LockManager.picIndex = int.MaxValue;
                    }
                    LockManager.gallery_ThemePageIndex = index;
                });

                // Runs inside Start, before the asynchronously loaded items exist.
                if (showPiece != null)
                {
                    showPiece();
                }

                // Runs at once with the locally stored purchase state, without waiting for the
                // product fetch.
                RefreshLockState();
            }
        }

        /// <summary>
        /// Last restored normalized position; Int32.MaxValue stands for "not set", and OnDestroy
        /// resets it to that.
        /// </summary>
        private float nPos = Int32.MaxValue;

        private NativeAdUIAdapter.BannerShowCallback m_bannerShowCallback;

        /// <summary>
        /// Every tenth frame, asks each live item whose icon isn't culled to check whether it needs
        /// to reload its image.
        /// </summary>
        void Update()
        {
            if (Time.frameCount % 10 != 0)
            {
                return;
            }
            if (allPageItems != null)
            {
                foreach (var t in allPageItems.Where(t => t && t.icon && !t.icon.canvasRenderer.cull))
                    t.CheckReloadItem();
            }
        }

        /// <summary>
        /// Creates the list on first use.
        /// </summary>
        void RegisterPageItem(UI_PageItem item)
        {
            if (allPageItems == null)
            {
                allPageItems = new List<UI_PageItem>();
            }

            allPageItems.Add(item);
        }


        //增加道具
        public void AddFindNum(int buldNum)
        {
            // num is the old count plus buldNum, read before the change is stored, so the counter
            // tween runs from the old count to num. For example, holding 5 and granting 3 shows 5
            // to 8.
            int num = LocalStorage.GetToolNum(ePropsType.Find) + buldNum;
            LocalStorage.ChangeToolNum(ePropsType.Find, buldNum);
            findIcon.gameObject.SetActive(true);
            CJQUtil.AddOnceParticle("Particles/P001/finish.prefab", transform);
            Sequence seq = DOTween.Sequence();
            // One copy of rewordGo per bulb, placed at a random offset within ±200. Each scales in
            // over 0.2 s, then flies to point over 1 s and plays a sound on arrival. Join makes
            // all copies run in parallel.
            for (int i = 0; i < buldNum; i++)
            {
                RectTransform centerReward = GameObject.Instantiate(rewordGo, rewordGo.transform.parent).GetComponent<RectTransform>();
                lstReward.Add(centerReward);
                centerReward.gameObject.SetActive(true);
                centerReward.localScale = Vector3.zero;
                centerReward.anchoredPosition = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f));
                centerReward.gameObject.SetActive(true);
                seq.Join(centerReward.DOScale(Vector3.one * 1f, 0.2f));
                seq.Join(centerReward.DOMove(point.position, 1f).SetDelay(0.2f).OnComplete(() =>
                {
                    SoundUtil.PlaySoundEffect("Common:009");
                }));
            }

            // Runs after all copies have arrived; the counter tween then takes 0.5 s and hides
            // findIcon when it ends. With buldNum 0 only the callback and a num-to-num tween run.
            seq.AppendCallback(() =>
            {
                //删除奖励组
                foreach (RectTransform reward in lstReward)
                {
                    GameObject.Destroy(reward.gameObject);
                }
                lstReward.Clear();
            });
            //更新数量
            seq.Append(DOTween.To(() => num - buldNum, v =>
            {
                txNum.text.text = v.ToString();
            }, num, 0.5f).OnComplete(() =>
            {
                findIcon.gameObject.SetActive(false);
            }));

            seq.Play();
        }

        /// <summary>
        /// Shows or hides the buying controls from the stored purchase state. If the ad count
        /// already reached videoNum, it restores the claim state that the ad callback sets up, so
        /// reopening the page still lets the user claim.
        /// </summary>
        public void RefreshLockState()
        {
            if (!string.IsNullOrEmpty(purchaseProductID))
            {
                var isPurchase = PurchaseManager.IsPurchased(purchaseProductID);
                purchasePanel.SetActive(!isPurchase);
                getFreePanel.SetActive(!isPurchase);
                getFreeGettedText.gameObject.SetActive(isPurchase);
                purchaseBtn.ButtonState(!isPurchase);
                getFreeBtn.ButtonState(!isPurchase);
                if (isPurchase)
                {
                    panel.gameObject.SetActive(false);
                }
                else
                {
                    // Sets the claim label text in advance; it only becomes visible once the ad
                    // count is reached.
                    getFreeGettedText.SetText(StringsTemplateByte.Instance.Tem("PicBag:get")?.Text);

                    if (PlayerPrefs.GetInt(purchaseProductID + "GetFree", 0) >= purchaseTheme.videoNum)
                    {
                        getFreePanel.SetActive(false);
                        getFreeGettedText.gameObject.SetActive(true);
                        getFreeBtn.InitButton(null, btn2 =>
                        {
                            MagicTavernHelper.Track("unlockPackage", new object[] { 2, purchaseThemeKey });
                            PlayerPrefs.SetInt(purchaseProductID, 1);
                            TORVILOR.LBNative.Instance.SetInAppPurchased(purchaseProductID, true);
                            RefreshLockState();
                            AddFindNum(purchaseTheme.bulbNum);
                        }, ButtonBase.EffectTypes.SCALE, "Common:button");
                    }
                }
            }
            else
            {
                panel.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// The Unity truthiness check on this guards restoring the lower page's alpha, the collect
        /// animation and the store display.
        /// </summary>
        private void OnDestroy()
        {
            if (this)
            {
                if (imageListSceneManager)
                {
                    ShowLowLevelPage(1);
                    imageListSceneManager.IsAutoHideCollectAnim = false;
                    imageListSceneManager.ShowOrHideCollectAnim(true);
                    imageListSceneManager.FreshStoreShow();
                }
            }
            if (m_bannerShowCallback != null)
            {
                NativeAdUIAdapter.OnBannerShowEvents -= m_bannerShowCallback;
            }
            nPos = Int32.MaxValue;
        }

        /// <summary>
        /// Optional hook set by the opener; Start calls it once when the theme key is found.
        /// </summary>
        public System.Action showPiece;
    }
}
