/*
 * Runs the main menu scene. It switches between four tab pages and drives the floating purchase,
 * tip-store and collect buttons with Spine and DOTween animations. Awake registers the static
 * instance, applies channel settings and creates a reactive state whose GalleryReady value starts
 * ReadyCallBack. Start wires the tab and button callbacks, may add a rating prompt and loads the
 * tip-store button asynchronously. When gallery_ThemePageIndex is -1 it opens the purchase page,
 * then restores the last tab from LockManager.featureKey. Fragment unlocks pass through ShowPiece,
 * CreateFlyPiece and PieceAnim, which share isShowFragAnim with the icon-hiding methods. Update
 * keeps the bottom banner and the display area's bottom offset in step with ad removal.
 */
using Game;
using Game.ColoringMyWorld.CSScripts;
using Game.ColoringMyWorld.CSScripts.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TORVILOR;
using Spine;
using Spine.Unity;
using DownloadModule;
using ColorMyWorld;
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine.Events;
using MoreGame;
using Commons;
using UniRx;

namespace ColorMyWorld
{
    public class ImageListSceneManager : MonoBehaviour
    {
        public Canvas uiCanvas;
        public RectTransform displayArea;
        public Transform screenCenter;
        public Transform screenButtomL;
        public Transform allMask;
        public Transform ratePoint;
        /// <summary>
        /// Channel configuration that supplies RATE_URL to the rating prompt; Start falls back to
        /// the "OPPO" template when the lookup for the current channel returns null.
        /// </summary>
        private CommonTemplateByte.CommonTemplate commonTemplate;
        private string channel;
        /// <summary>
        /// Set to true by CloseLoading; BannerAd shows no banner until then.
        /// </summary>
        private bool isShow;

        /// <summary>
        /// True while PieceAnim runs; while it is set, the hide paths of ShowOrHideCollectAnim and
        /// ShowOrHideFloatingIcon leave the collect icon in place.
        /// </summary>
        private bool isShowFragAnim;

        #region 收藏节奏动画
        public SkeletonAnimation purchaseAnim;
        public ButtonBase purchaseBtn;
        public RectTransform purchaseRect;
        public ChangeTextByLanguage purchaseBtnText;
        public ButtonBase tipStoreBtn;
        public RectTransform tipStoreRect;
        public SkeletonAnimation tipStoreAnim;
        public ChangeTextByLanguage tipStoreText;
        public ButtonBase collectBtn;
        public RectTransform collectRect;
        public SkeletonAnimation collectAnim;

        [HideInInspector]
        public enum Features
        {
            gallery = 1,
            find = 2,
            reward = 3,
            myArt = 4
        }

        public FeatureComponent gallery = new FeatureComponent();
        public FeatureComponent find = new FeatureComponent();
        public FeatureComponent reward = new FeatureComponent();
        public FeatureComponent myArt = new FeatureComponent();

        [System.Serializable]
        public class FeatureComponent
        {
            public ToggleBase toggleBase;
            public GameObject unChoose;
            public GameObject bg;
            public GameObject choose;
            public ChangeTextByLanguage text;
            public GameObject page;
            public CanvasGroup canvasGroup;

            public UnityEvent OnPageShow;
            public UnityEvent OnPageHide;

            /// <summary>
            /// Selecting passes false to ButtonState, shows the chosen visuals and makes the page's
            /// canvas group visible and interactive before OnPageShow. Deselecting does the reverse
            /// and then calls OnPageHide. The page GameObject stays active; only the canvas group
            /// hides it.
            /// </summary>
            public void ButtonChoose(bool isChoose)
            {
                this.toggleBase.ButtonState(!isChoose);
                this.unChoose.SetActive(!isChoose);
                this.bg.SetActive(isChoose);
                this.choose.SetActive(isChoose);
                if (isChoose)
                {
                    canvasGroup.alpha = 1;
                    canvasGroup.blocksRaycasts = true;
                    canvasGroup.interactable = true;
                    OnPageShow?.Invoke();
                }
                else
                {
                    canvasGroup.alpha = 0;
                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;
                    OnPageHide?.Invoke();
                }
            }
        }
        #endregion

        private static ImageListSceneManager m_Instance;
        /// <summary>
        /// Assigned in Awake; the setter is empty, so assigning through the property has no effect.
        /// </summary>
        public static ImageListSceneManager Instance
        {
            get { return m_Instance; }
            private set { }
        }

        /// <summary>
        /// 收藏按钮Icon
        /// </summary>
        public bool IsAutoHideCollectAnim { get; set; }

        /// <summary>
        /// Numbering starts at 1: GalleryReady 1, FindReady 2, MyArtReady 3, CollectReady 4. Ready
        /// and Normal are aliases for 1 and 2.
        /// </summary>
        public enum StateEnum
        {
            GalleryReady = 1,
            FindReady,
            MyArtReady,
            CollectReady,
            /// <summary>The gallery's name for GalleryReady.</summary>
            Ready = GalleryReady,
            /// <summary>The find page's name for FindReady.</summary>
            Normal = FindReady,
        }
        /// <summary>The collect page's name for CollectReady.</summary>
        public static class State
        {
            public const int Collection = (int)StateEnum.CollectReady;
        }
        /// <summary>Where a picture was opened from (LockManager.find_PartIndex): the find page's grid.</summary>
        public enum SceneType
        {
            Find = 1
        }
        public enum FindPartIndex
        {
            Find_Pair = SceneType.Find
        }
        /// <summary>
        /// 状态机
        /// </summary>
        public UniRx.ReactiveProperty<int> stateValue;

        private NativeAdUIAdapter.BannerShowCallback m_bannerShowCallback;
        private void Awake()
        {
            // The instance is set first so that objects created later in this scene can reach it.
            m_Instance = this;
            ResourcesManager.SetGameFolderName(SettingReader.ScriptableObject.GameName);
            MonoSingleton<CommandInit>.Instance.GetKing();
            if (LBNative.Instance.GetChannelName() == "GOOGLE_PLAY")
            {
                Utils.SetUseReplacementInterstitial(true);
            }
            LBNative.Instance.InitPromote();
            SoundUtil.PlayBackground("BGM:other");
            stateValue = new UniRx.ReactiveProperty<int>();
            // Only the GalleryReady value (1) starts ReadyCallBack; other values are ignored here.
            stateValue.Subscribe(value =>
            {
                if (value == (int)StateEnum.GalleryReady)
                {
                    StartCoroutine(ReadyCallBack());
                }
            });

        }
        public UI_FindPage findPageCS;
        /// <summary>
        /// Waits one frame between each step. ShowPiece and ShowCardNotice run here only when
        /// gallery_ThemePageIndex is not -1; in the -1 case Start runs them as the purchase page's
        /// callback instead.
        /// </summary>
        IEnumerator ReadyCallBack()
        {
            CloseLoading();
            yield return null;
            NativeAd();
            yield return null;
            FreshStoreShow();
            yield return null;
            if (LockManager.gallery_ThemePageIndex != -1)
            {
                ShowPiece();
                ShowCardNotice();
            }
        }
        IEnumerator Start()
        {
            MonoSingleton<DynamicAssetManager>.Instance.isAutoCallSystemGC = true;
            gallery.text.SetText("title:gallery");
            find.text.SetText("title:find");
            reward.text.SetText("title:reward");
            myArt.text.SetText("title:myArt");
            purchaseBtnText.SetText("TipStore:discount");
            // Each tab sends a tracking event with its own id and then calls PageChange. The find
            // tab also refreshes its cards. The reward tab sets GoCollectType to 2, while the
            // collect button sets 1, which records how the reward page was entered.
            gallery.toggleBase.InitButton(null, (obj) =>
            {
                MagicTavernHelper.Track("clickButton", 1);
                PageChange(Features.gallery);
            }, ButtonBase.EffectTypes.NONE, "Common:button");
            find.toggleBase.InitButton(null, (obj) =>
            {
                MagicTavernHelper.Track("clickButton", 2);
                PageChange(Features.find);
                findPageCS.FreshCardItems();
            }, ButtonBase.EffectTypes.NONE, "Common:button");
            reward.toggleBase.InitButton(null, (obj) =>
            {
                MagicTavernHelper.Track("bonusPage", 0, 2, "", "");
                MagicTavernHelper.Track("clickButton", 7);
                LocalStorage.GoCollectType = 2;
                PageChange(Features.reward);
            }, ButtonBase.EffectTypes.NONE, "Common:button");
            myArt.toggleBase.InitButton(null, (obj) =>
            {
                MagicTavernHelper.Track("clickButton", 3);
                PageChange(Features.myArt);
            }, ButtonBase.EffectTypes.NONE, "Common:button");

            channel = LBNative.Instance.GetChannelName();
            commonTemplate = CommonTemplateByte.Instance.Tem(channel);
            if (commonTemplate == null)
            {
                Debug.LogError("Null channelInfo");
                commonTemplate = CommonTemplateByte.Instance.Tem("OPPO");
            }
            // The rating prompt appears only until the player has rated (IsFiveRate is 1) and
            // never on the four listed channels.
            if (PlayerPrefs.GetInt("IsFiveRate", 0) == 0 && channel != "APP_STORE" && channel != "GOOGLE_PLAY" && channel != "XYX233" && channel != "TOUTIAO")
            {
                GameObject rate = Instantiate(ResourcesManager.LoadByRelativePath("Prefabs/P000_Start/5StarRate.prefab") as GameObject, ratePoint.transform);
                rate.transform.localPosition = Vector3.zero;
                FiveStarRateScript fiveStarRateScript = rate.GetComponent<FiveStarRateScript>();
                fiveStarRateScript.url = commonTemplate.RATE_URL;
                // After rating, the flag is saved and every object tagged FiveRate is hidden. The
                // FiveStarReward setting is read as "switch|picKey": for example, "1|abc" plays
                // the reward animation with key abc, and any other switch shows nothing.
                fiveStarRateScript.OnFinishRate = () =>
                {
                    PlayerPrefs.SetInt("IsFiveRate", 1);
                    foreach (var rates in GameObject.FindGameObjectsWithTag("FiveRate"))
                    {
                        rates.gameObject.SetActive(false);
                    }
                    var fiveStarReward = GlobeSetupByte.Instance.Tem("FiveStarReward");
                    string[] rewardValues = fiveStarReward.value.Split('|');
                    string rewardSwitch = rewardValues[0];
                    string rewardPicKey = rewardValues[1];
                    if (rewardSwitch == "1")
                    {
                        UI_5RateAnim.Create("Prefabs/Common/UI_5RateAnim.prefab", screenCenter, (ui_5RateAnim) =>
                         {
                            ui_5RateAnim.picKey = rewardPicKey;
                        });
                    }
                };
            }


            #region 收藏节奏按钮
            purchaseBtn.InitButton(null, (btn) =>
            {
                OpenPurchase();
            }, ButtonBase.EffectTypes.SCALE, "Common:button");
            collectBtn.InitButton(null, (btn) =>
            {
                MagicTavernHelper.Track("bonusPage", 0, 1, "", "");
                MagicTavernHelper.Track("clickButton", 8);
                LocalStorage.GoCollectType = 1;
                PageChange(Features.reward);
            }, ButtonBase.EffectTypes.SCALE, "Common:button");
            // When a one-shot animation such as aniShow completes, the button switches to the
            // looping aniIdle on track 0; the tip-store and collect animations do the same.
            purchaseAnim.AnimationState.Complete += (entry) =>
            {
                purchaseAnim.AnimationState.SetAnimation(0, "aniIdle", true);
            };
            // The tip-store button is loaded through a promise and placed under screenButtomL. Its
            // button, animation, rect and text fields are replaced with the components found on
            // the new instance, and it stays hidden until FreshStoreShow decides which button
            // shows.
            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["TipStoreButton"]).Then((tipStorePrefab) =>
            {
                GameObject tipStoreObj = Instantiate(tipStorePrefab as GameObject, screenButtomL);

                this.tipStoreBtn = tipStoreObj.GetComponent<ButtonBase>();
                this.tipStoreAnim = tipStoreObj.transform.Find("Spine GameObject (tipstore)").GetComponent<SkeletonAnimation>();
                this.tipStoreRect = tipStoreObj.GetComponent<RectTransform>();
                this.tipStoreText = tipStoreObj.transform.Find("Spine GameObject (tipstore)/SkeletonUtility-SkeletonRoot/root/all/zi/Text").GetComponent<ChangeTextByLanguage>();
                this.tipStoreText.SetText("TipStore:discount");

                tipStoreBtn.InitButton(null, (btn) =>
                {
                    // Records P000 as the purchase source before the store page opens;
                    // OpenPurchase does the same.
                    LockManager.SetMTAdsSource((int)LockManager.MTIAPSourceEnum.P000, LockManager.MTIAPSource);
                    UIBase<UI_StorePage>.Create(PageRequire.PageDic["UI_StorePage"], screenCenter, (page) =>
                    {
                        page.safeArea = screenCenter;
                    });
                }, ButtonBase.EffectTypes.SCALE, "Common:button");

                tipStoreAnim.AnimationState.Complete += (entry) =>
                {
                    tipStoreAnim.AnimationState.SetAnimation(0, "aniIdle", true);
                };

                this.tipStoreBtn.gameObject.SetActive(false);
            });
            collectAnim.AnimationState.Complete += (entry) =>
            {
                collectAnim.AnimationState.SetAnimation(0, "aniIdle", true);
            };
            // Both buttons start hidden; FreshStoreShow activates the right one once the scene is
            // ready.
            purchaseBtn.gameObject.SetActive(false);
            collectBtn.gameObject.SetActive(false);
            #endregion

            yield return null;
            // When gallery_ThemePageIndex is -1, ShowPiece and ShowCardNotice are handed to the
            // purchase page as its showPiece callback, so they run after that page rather than in
            // ReadyCallBack.
            if (LockManager.gallery_ThemePageIndex == -1)
            {
                OpenPurchase(() =>
                {
                    ShowPiece();
                    ShowCardNotice();
                });
            }
            yield return null;
            // Restores the tab last stored by PageChange.
            FreshPage();
        }

        /// <summary>
        /// Opens the purchase page under screenCenter for the theme in ParseJsonData.purchaseKey
        /// with index -1. The optional callback is stored as the page's showPiece.
        /// </summary>
        private void OpenPurchase(System.Action callBack = null)
        {
            LockManager.SetMTAdsSource((int)LockManager.MTIAPSourceEnum.P000, LockManager.MTIAPSource);
            UIBase<UI_PurchasePage>.Create(PageRequire.PageDic["UI_PurchasePage"], screenCenter, (page) =>
            {
                page.imageListSceneManager = this;
                page.purchaseThemeKey = ParseJsonData.purchaseKey;
                page.index = -1;
                page.showPiece = callBack;
            });
        }
        /// <summary>
        /// Any featureKey other than find, reward or myArt, including 0, opens the gallery.
        /// </summary>
        private void FreshPage()
        {
            if (LockManager.featureKey == (int)Features.find)
            {
                PageChange(Features.find);
            }
            else if (LockManager.featureKey == (int)Features.reward)
            {
                PageChange(Features.reward);
            }
            else if (LockManager.featureKey == (int)Features.myArt)
            {
                PageChange(Features.myArt);
            }
            else
            {
                PageChange(Features.gallery);
            }
        }

        /// <summary>
        /// Consumes the IsCompleteUnlock flag, so each unlock is shown once, and disables the
        /// collect button until the animation finishes. With fragNum 4: count 1 opens the popup,
        /// and closing it flies page.pieceUnlock to the button; count 4 advances
        /// reward_currentIndex, opens the popup and re-enables the button on close; counts 2 or 3
        /// go to CreateFlyPiece. With fragNum 1 both branches match; the index advances and the
        /// close path flies the piece.
        /// </summary>
        private void ShowPiece()
        {
            if (LocalStorage.IsCompleteUnlock)
            {
                LocalStorage.IsCompleteUnlock = false;
                int unlockCount = LocalStorage.GetCurrentUnlockNum();
                ArtistClass artistClass = LocalStorage.GetCurrentUnlockArt();
                collectBtn.enabled = false;
                if (unlockCount == 1 || unlockCount == artistClass.fragNum)
                {
                    if (unlockCount == artistClass.fragNum)
                    {
                        LockManager.reward_currentIndex++;
                    }
                    UIBase<UI_UnlockCollectPopup>.Create(PageRequire.PageDic["UI_UnlockCollectPopup"], displayArea, (page) =>
                    {
                        page.imageListSceneManager = this;
                        page.levelType = 4;
                        page.doCloseCallBack = (popup) =>
                        {
                            if (unlockCount == 1)
                            {
                                page.fireAnim.gameObject.SetActive(false);
                                StartCoroutine(PieceAnim(page.pieceUnlock));
                            }
                            else
                                collectBtn.enabled = true;
                        };
                    });
                }
                else
                {
                    CreateFlyPiece();
                }

            }
        }

        /// <summary>
        /// The texture is fetched from "iconPath|assetName", so the piece is cut from the full
        /// image. The item appears at the centre of displayArea. After 0.1 s its Content scales to
        /// 1.5 over 0.5 s, holds for 1.35 s, and then PieceAnim flies it, about 1.95 s after the
        /// item appears.
        /// </summary>
        private void CreateFlyPiece()
        {
            int unlockNum = LocalStorage.GetCurrentUnlockNum();
            ArtistClass artistClass = LocalStorage.GetCurrentUnlockArt();
            //碎片图切割使用的是完整图片作为模板路径
            string imageTemplatePath = artistClass.iconPath + "|" + MonoSingleton<DownloadAssetBundleManager>.Instance.GetAssetName(AssetType.PatternIcon, artistClass.iconName);
            Texture2D originTex = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(imageTemplatePath, false, "", true);

            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["UI_PieceItem"]).Then((prefab) =>
            {
                GameObject flyGo = Instantiate(prefab as GameObject, displayArea.transform);
                flyGo.transform.localPosition = Vector3.zero;
                flyGo.transform.localScale = Vector3.one;
                flyGo.GetComponent<UI_CollectPieceItem>().SetParam(unlockNum, artistClass, originTex, 574f);
                CJQUtil.SetCanvas(flyGo, true, "GameUI", 16, true);
                Sequence sequence = DOTween.Sequence();
                sequence.AppendInterval(0.1f);
                sequence.Append(flyGo.transform.Find("Content").DOScale(1.5f, 0.5f).SetEase(Ease.OutBack));
                sequence.AppendInterval(1.35f);
                sequence.AppendCallback(() =>
                {
                    StartCoroutine(PieceAnim(flyGo));
                });
            });
            
        }

        /// <summary>
        /// Slides the collect icon in, sets isShowFragAnim and shows the floating icons. After 0.21
        /// s the piece shrinks to zero while moving onto the collect button over 0.75 s, and is
        /// then destroyed with a particle and a sound. After 1.25 s more the flag clears, the icon
        /// slides out if IsAutoHideCollectAnim is set, and the button is re-enabled.
        /// </summary>
        IEnumerator PieceAnim(GameObject flyGo)
        {
            ShowOrHideCollectAnim();
            isShowFragAnim = true;
            yield return new WaitForEndOfFrame();
            ShowOrHideFloatingIcon(true);
            yield return new WaitForSeconds(0.21f);
            // Moves the piece under displayArea; pieces coming from the unlock popup start under
            // that popup.
            flyGo.transform.SetParent(displayArea.transform);
            CJQUtil.SetCanvas(flyGo, true, "GameUI", 16, true);
            flyGo.transform.localScale = Vector3.one;
            flyGo.transform.SetAsLastSibling();
            flyGo.transform.DOScale(0.0f, 0.75f);
            flyGo.GetComponent<RectTransform>().DOMove(collectBtn.transform.position, 0.75f);
            yield return new WaitForSeconds(0.75f);
            Destroy(flyGo.gameObject);
            CJQUtil.AddOnceParticle("Particles/P001/particle_tipsui.prefab", collectBtn.transform);
            SoundUtil.PlaySoundEffect("Common:009");
            yield return new WaitForSeconds(1.25f);
            isShowFragAnim = false;
            if (IsAutoHideCollectAnim)
            {
                ShowOrHideCollectAnim(false);
                yield return new WaitForSeconds(0.25f);
            }
            collectBtn.enabled = true;
        }

        /// <summary>
        /// "CradShow" is a one-shot flag that is cleared here. The server date is saved as year,
        /// month and day joined without zero padding, so month 3 and day 5 append "35".
        /// </summary>
        private void ShowCardNotice()
        {
            if (PlayerPrefs.GetInt("CradShow", 0) == 1)
            {
                PlayerPrefs.SetInt("CradShow", 0);
                System.DateTime dateTime = MonoSingleton<ServerManager>.Instance.ServerTime.Now;
                string time = dateTime.Year.ToString() + dateTime.Month.ToString() + dateTime.Day.ToString();
                PlayerPrefs.SetString("CradTime", time);
                UIBase<UI_CardNotice>.Create(PageRequire.PageDic["UI_CardNotice"], displayArea.transform, (uiCardNotice) =>
                {
                    uiCardNotice.imageListSceneManager = this;
                });
            }
        }
        /// <summary>
        /// 收藏Icon位置变动动画
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowOrHideCollectAnim(bool isShow = true)
        {
            if (isShow)
            {
                collectAnim.transform.DOKill();
                collectAnim.transform.DOLocalMoveX(-10, 0.2f);
            }
            else
            {
                if (isShowFragAnim)
                {
                    return;
                }
                collectAnim.transform.DOKill();
                collectAnim.transform.DOLocalMoveX(175, 0.2f);
            }
        }
        /// <summary>
        /// 商品购买按钮刷新
        /// </summary>
        public void FreshStoreShow()
        {
            // Uses Unity's overloaded equality, which is true once this component has been
            // destroyed, so late callbacks return here.
            if (this == null)
            {
                return;
            }
            // When CollectCountByVersion equals CollectCount, either the purchase button or the
            // tip-store button shows; otherwise the collect button shows. The purchase button
            // shows only if the purchaseKey theme is found and not yet bought. A missing key or an
            // unknown theme falls through to the tip-store button.
            bool isMaxCollectCount = LocalStorage.CollectCountByVersion == LocalStorage.CollectCount;
            bool purchaseAnimShow = false;
            if (string.IsNullOrEmpty(ParseJsonData.purchaseKey))
            {
                Debug.LogError("商店Key不存在~~~");
                purchaseAnimShow = false;
            }
            else
            {
                if (ParseJsonData.subThemeDataDic.TryGetValue(ParseJsonData.purchaseKey, out SubThemeClass subThemeClass))
                {
                    if (PurchaseManager.IsPurchased(subThemeClass.productID))
                    {
                        purchaseAnimShow = false;
                    }
                    else
                    {
                        purchaseAnimShow = true;
                    }
                }
            }
            if (isMaxCollectCount)
            {
                purchaseBtn.gameObject.SetActive(purchaseAnimShow);
                tipStoreBtn.gameObject.SetActive(!purchaseAnimShow);
                if (purchaseAnimShow)
                {
                    purchaseAnim.AnimationState.SetAnimation(0, "aniShow", false);
                    // Resets slots to the setup pose so the show animation starts from the
                    // skeleton's default attachments.
                    purchaseAnim.Skeleton.SetSlotsToSetupPose();
                }
                else
                {
                    tipStoreAnim.AnimationState.SetAnimation(0, "aniShow", false);
                    tipStoreAnim.Skeleton.SetSlotsToSetupPose();
                }
            }
            else
            {
                collectBtn.gameObject.SetActive(true);
                collectAnim.AnimationState.SetAnimation(0, "aniShow", false);
                collectAnim.Skeleton.SetSlotsToSetupPose();
            }
        }
        /// <summary>
        /// 按钮Icon动画
        /// </summary>
        /// <param name="isShow">快速显示</param>
        public void ShowOrHideFloatingIcon(bool isShow = true)
        {
            // Showing slides the rects left to x -81 (purchase) or -70, and only moves rects that
            // are at or right of the target. Hiding moves them right to half their height, or full
            // height for collect; a purchase rect 160 tall goes to x 80. The collect rect stays
            // put during a fragment animation.
            if (isShow)
            {
                ShowIconAnim(purchaseRect, -81f, 0.2f);
                ShowIconAnim(tipStoreRect, -70f);
                ShowIconAnim(collectRect, -70f);
            }
            else
            {
                HideIconAnim(purchaseRect, purchaseRect.sizeDelta.y / 2f);
                HideIconAnim(tipStoreRect, tipStoreRect.sizeDelta.y / 2f);
                if (!isShowFragAnim)
                {
                    HideIconAnim(collectRect, collectRect.sizeDelta.y);
                }
            }
        }
        private void ShowIconAnim(RectTransform rectTransform, float posX = 0f, float duration = 0.2f)
        {
            if (rectTransform.anchoredPosition.x >= posX)
            {
                rectTransform.DOAnchorPosX(posX, duration);
            }
        }
        private void HideIconAnim(RectTransform rectTransform, float posX = 0f, float duration = 0.2f)
        {
            if (rectTransform.anchoredPosition.x <= posX)
            {
                rectTransform.DOAnchorPosX(posX, duration);
            }
        }
        private void CloseLoading()
        {
            // Closes the launch and loading screens if they exist; the Unity bool conversion also
            // treats destroyed instances as absent.
            Launch launch = Launch.GetInstance();
            if (launch)
            {
                launch.Close();
            }
            Loading loading = Loading.GetInstance();
            if (loading)
            {
                loading.Close();
            }
            this.isShow = true;
        }

        /// <summary>
        /// 翻页
        /// </summary>
        /// <param name="feature"></param>
        public void PageChange(Features feature)
        {
            bool isGallery = false;
            bool isFind = false;
            bool isReward = false;
            bool isMyArt = false;
            if (feature == Features.gallery)
            {
                isGallery = true;
            }
            else if (feature == Features.find)
            {
                isFind = true;
            }
            else if (feature == Features.reward)
            {
                isReward = true;
            }
            else if (feature == Features.myArt)
            {
                isMyArt = true;
            }
            gallery.page.GetComponent<UI_GalleryPage>().uiThemeScroll.EnableThemeItemEffect(isGallery); //解决返回该页时动画卡顿 
            this.gallery.ButtonChoose(isGallery);
            this.find.ButtonChoose(isFind);
            this.reward.ButtonChoose(isReward);
            this.myArt.ButtonChoose(isMyArt);
            LockManager.featureKey = (int)feature;
            ShowOrHideCollectAnim(feature != Features.reward);
        }
        private void Update()
        {
            // Accumulates time spent on this scene every frame.
            MagicTavernHelper.MainPageTimeCount += Time.deltaTime;
            BannerAd();
        }

        /// <summary>
        /// Runs every frame. With ads removed, it clears a bottom offset larger than 100 and
        /// returns. Otherwise, once loading has closed and the screen type is known, it raises the
        /// display area by the banner height when the offset is below 100 and requests the bottom
        /// banner.
        /// </summary>
        private void BannerAd()
        {
            if (AdUtil.IsAdsRemoved())
            {
                if (displayArea.offsetMin.y > 100f)
                {
                    displayArea.offsetMin = Vector2.zero;
                }
                return;
            }
            if (isShow && Utils.GetScreenType() != Utils.eScreenType.Unknow)
            {
                if (displayArea.offsetMin.y < 100f)
                {
                    displayArea.offsetMin = new Vector2(0, LBNative.Instance.GetBannerRealSize('5').y);
                }
                AdUtil.ShowAds(AdUtil.AdsPosition.Bottom);
            }
        }
        private void NativeAd()
        {
            AdUtil.ShowNativeAds();
        }
        void OnDestroy()
        {
            // Removes the handler from the static banner event so the event no longer points at
            // this destroyed manager.
            if (this.m_bannerShowCallback != null)
            {
                NativeAdUIAdapter.OnBannerShowEvents -= this.m_bannerShowCallback;
            }
        }
    }
}
