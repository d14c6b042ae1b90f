/*
 * Runs one colouring level. Start turns off automatic GC, sets the game folder and music, and
 * starts GameStart, which reads the level keys from the Loading page, builds the scene and closes
 * Loading; once the colour bar has shown, it unmasks input and starts the game. Other components
 * get shared state through its properties, including SvgTexture and CurUsePropsType, which
 * ColorIcon reads. The level ends either through Finish, which saves, unlocks and opens the
 * completion page, or through the home button, which saves and loads the start scene; both track a
 * colorEnd event. The clickMask blocks input while these sequences run.
 */
using AssetBundleBrowser.AssetBundlePacker;
using DG.Tweening;
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using RSG;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static TORVILOR.BackKey.BackKeyController;

namespace ColorMyWorld
{
    public class DoodleSceneManager : MonoBehaviour
    {
        /// <summary>
        /// key is the name passed to the completion page as iconName, while rKey is the lookup key
        /// for artist data, themes, unlocking and saving. Both keys, and levelType, are overwritten
        /// from Loading when a Loading page exists.
        /// </summary>
        [SerializeField]
        private string key = "001";
        private string rKey = "";
        private string levelType = "";

        [SerializeField]
        private RectTransform displayArea;

        [SerializeField]
        private GameObject clickMask;

        [SerializeField]
        private GameObject canvas;

        [SerializeField]
        private RectTransform safeArea;

        public RectTransform GetSafeArea()
        {
            return safeArea;
        }

        [SerializeField]
        private TextureRoot textureRoot;

        [SerializeField]
        private ButtonBase btnHome;

        [SerializeField]
        private FindButton btnFind;
        private ButtonBase btnFindPurChase;
        private SkeletonAnimation tipStoreAnim;
        private Text tipStoreText;

        [SerializeField]
        private ColorBar colorBar;

        [SerializeField]
        private AutoDrawButton btnAutoDraw;

        [SerializeField]
        private DrawReward drawReward;

        [SerializeField]
        private ColorBombButton btnColorBomb;

        [SerializeField]
        public Transform btnsRect;

        public string Key { get { return key; } }
        public string RKey { get { return rKey; } }

        public string LevelType { get { return levelType; } }

        private CanvasController svgTexture;
        public CanvasController SvgTexture { set { svgTexture = value; } get { return svgTexture; } }

        private int levelTimeCount;
        private bool didColor = false;
        public bool DidColor
        {
            set
            {
                didColor = value;
            }
            get
            {
                return didColor;
            }
        }

        public GameObject Canvas { get { return canvas; } }
        public ColorBar Bar { get { return colorBar; } }
        public TextureRoot TexRoot { get { return textureRoot; } }

        public RectTransform DisplayArea { get { return displayArea; } }

        public AutoDrawButton BtnAutoDraw { get { return btnAutoDraw; } }
        public FindButton BtnFind { get { return btnFind; } }
        public ColorBombButton BtnColorBomb { get { return btnColorBomb; } }
        public DrawReward RewardDraw { get { return drawReward; } }
        /// <summary>
        /// The prop currently in use. ColorIcon.SetCompress reads it to choose no tween for a
        /// colour bomb or a short one for auto draw.
        /// </summary>
        public ePropsType CurUsePropsType { get; set; }

        public void Finish()
        {
            btnFind.StopTimeOut();
            // The find button's timeout is stopped first; GameFinished then masks all buttons
            // while it completes the level.
            StartCoroutine(GameFinished());
        }

        public void MaskBtns(bool mask)
        {
            clickMask.SetActive(mask);
        }

        /// <summary>
        /// Resolves with the playing particle once the prefab loads, and rejects if loading fails.
        /// The object is destroyed after main.duration seconds, so the resolved reference is only
        /// valid until then.
        /// </summary>
        public IPromise<ParticleSystem> AddOnceParticle(string path, Transform parent = null)
        {
            return new Promise<ParticleSystem>((resolve, reject) =>
            {
                ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), path)
                .Then((prefab) =>
                {
                    GameObject go = Instantiate(prefab, parent) as GameObject;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    ParticleSystem particle = go.GetComponent<ParticleSystem>();
                    particle.Play();
                    Destroy(go, particle.main.duration);
                    resolve(particle);
                }, reject);
            });
        }

        /// <summary>
        /// Set only at the end of GameStart; Update shows no ads before then.
        /// </summary>
        private bool ready;
        private Coroutine gcCoroutine;
        private void Start()
        {
            ready = false;
            DynamicAssetManager.Instance.isAutoCallSystemGC = false; ;
            ResourcesManager.SetGameFolderName(SettingReader.ScriptableObject.GameName);
            GameObject.Find("Main Camera").tag = "MainCamera";
            SoundUtil.PlayBackground("BGM:p001");
            StartCoroutine(GameStart());
        }

        NativeAdUIAdapter.BannerShowCallback m_bannerShowCallback;

        public bool isColorBarReady = false;

        private void Update()
        {
            // Time on the colouring page accumulates every frame, even before ready, and is sent
            // with each colorEnd event.
            MagicTavernHelper.ColorPageTimeCount += Time.deltaTime;
            if (ready)
            {
                if (!AdUtil.IsAdsRemoved() && Commons.Utils.GetScreenType() != Commons.Utils.eScreenType.PAD)
                {
                    // Reserves room for the bottom banner. An offset of 0 becomes (0,120), which
                    // also sets the left offset to 0, and the texture root recalculates its area.
                    // Once the offset is 120 the check fails, so this adjustment happens once.
                    if (displayArea.offsetMin.y < 100f)
                    {
                        displayArea.offsetMin = Vector2.up * 120;
                        textureRoot.UpdateArea();
                    }
                    AdUtil.ShowAds(AdUtil.AdsPosition.Bottom);
                }
            }
        }

        private void InitScene()
        {
            ArtistClass artistVo;
            // If there is no artist entry for rKey, nothing is built: svgTexture stays null and
            // only the home and purchase buttons are set up.
            if (ParseJsonData.artistDataDic.TryGetValue(rKey, out artistVo))
            {
                // 与取色笔一对一绑定，保证顺序不会乱
                GameObject svgRoot = Instantiate(DownloadModule.DownloadAssetBundleManager.Instance.LoadAllAssets<GameObject>(artistVo.svgPath)[0], textureRoot.transform);
                svgRoot.transform.localScale = Vector3.one;
                svgRoot.transform.localPosition = Vector3.zero;
                svgTexture = svgRoot.GetComponent<CanvasController>();
                svgTexture.Init(rKey);

                // These run after svgTexture is assigned and initialised, so each component
                // initialised here can reach the canvas through SvgTexture.
                textureRoot.Init(this);
                colorBar.Init(this);
                btnFind.Init(this);
                btnAutoDraw.Init(this);
                drawReward.Init(this);
                btnColorBomb.Init(this);
            }

            // Home masks input and stops the find timeout before OnClickHomeBtn saves, so the mask
            // blocks further taps during the save.
            btnHome.InitButton((go) =>
            {
                MaskBtns(true);
                btnFind.StopTimeOut();
                StartCoroutine(OnClickHomeBtn());

            }, null, ButtonBase.EffectTypes.SCALE, "Common:button");

            // The purchase button loads asynchronously under btnsRect, so btnFindPurChase and the
            // tip animation stay null until the prefab arrives.
            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["BtnFindPurchase"])
                    .Then((prefab) =>
                    {
                        GameObject go = Instantiate(prefab as GameObject, btnsRect);
                        btnFindPurChase = go.GetComponent<ButtonBase>();
                        tipStoreAnim = go.transform.Find("Spine GameObject (tipstore)").GetComponent<SkeletonAnimation>();
                        tipStoreText = go.transform.Find("Spine GameObject (tipstore)/SkeletonUtility-SkeletonRoot/root/all/zi/Text").GetComponent<Text>();
                        tipStoreText.font = CJQUtil.GetFont();
                        tipStoreText.text = StringsTemplateByte.Instance.Tem("TipStore:discount")?.Text;

                        // aniShow plays once; its Complete event then switches track 0 to the
                        // looping aniIdle.
                        tipStoreAnim.AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate((Spine.TrackEntry entry) =>
                        {
                            tipStoreAnim.AnimationState.SetAnimation(0, "aniIdle", true);
                        });
                        tipStoreAnim.AnimationState.SetAnimation(0, "aniShow", false);
                        tipStoreAnim.Skeleton.SetSlotsToSetupPose();
                        btnFindPurChase.InitButton(null, delegate (GameObject obj)
                        {
                            LockManager.SetMTAdsSource((int)LockManager.MTIAPSourceEnum.Tips, LockManager.MTIAPSource);
                            UIBase<UI_StorePage>.Create(PageRequire.PageDic["UI_StorePage"], displayArea, delegate (UI_StorePage page)
                            {
                                page.safeArea = safeArea;
                                // A successful purchase refreshes the find button's count.
                                page.successCallBack = delegate (int value)
                                {
                                    btnFind.UpdateNum();
                                };
                            }, null);
                        });
                    });
        }

        IEnumerator GameStart()
        {
            Loading loading = Loading.GetInstance();
            if (loading != null)
            {
                // The keys come from the Loading page that opened this scene. Without one, the
                // serialized key and the empty rKey and levelType are kept.
                key = loading.targetName;
                rKey = loading.targetKey;
                levelType = loading.levelType.ToString();
            }
            InitScene();
            // Waits one frame after building the scene before tracking the start event and closing
            // the Loading page.
            yield return null;

            string theme;
            bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(rKey, out theme);
            MagicTavernHelper.Track("colorStart", new object[] { levelType, rKey, hasTheme ? theme : "" });

            yield return new WaitForEndOfFrame();
            if (Loading.GetInstance())
            {
                Loading.GetInstance().Close();
            }
            // 在切换过程中会在canvas目录下添加一个相同的电机显示区域，需要等过渡层添加的电机区域销毁后，再添加自己的电击显示区域。
            yield return new WaitForEndOfFrame();

            // Unmasking input, starting the game and setting isColorBarReady happen only in the
            // colour bar's Show callback.
            ready = true;
            colorBar.Show(() =>
            {
                MaskBtns(false);
                textureRoot.StartGame();
                isColorBarReady = true;
            });

            yield return null;
        }

        IEnumerator GameFinished()
        {
            MaskBtns(true);
            // Only a page that was coloured is saved here, whereas the home path saves
            // unconditionally.
            if (didColor)
            {
                svgTexture.SaveState();
            }

            LocalStorage.CompleteUnLock(rKey);
            Singleton<DailyTaskManager>.Instance.DoOnceTaskOfDraw(rKey);

            // CompleteDraw(true) runs to the end before the finish particle and sound play. The
            // colorEnd event that follows records 1 here, against 0 on the home path, plus the
            // canvas progress.
            yield return textureRoot.CompleteDraw(true);
            yield return null;

            AddOnceParticle("Particles/P001/finish.prefab", displayArea.transform);
            SoundUtil.PlaySoundEffect("Common:004");
            yield return new WaitForEndOfFrame();
            string theme;
            bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(rKey, out theme);
            MagicTavernHelper.Track("colorEnd", new object[] { levelType, rKey, hasTheme ? theme : "", MagicTavernHelper.ColorPageTimeCount, 1, svgTexture.MTextureMsg.GetProcess() });
            // The completion page opens three seconds after the effect, and input is unmasked only
            // once that page is created.
            yield return new WaitForSeconds(3f);
            UIBase<UI_CompletePage>.Create(PageRequire.PageDic["UI_CompletePage"], displayArea, (page) =>
            {
                MaskBtns(false);
                page.iconName = key;
                page.iconKey = rKey;
            });
        }

        IEnumerator OnClickHomeBtn()
        {
            yield return textureRoot.CompleteDraw(false);
            yield return null;
            svgTexture.SaveState();
            yield return null;
            string theme;
            bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(rKey, out theme);
            MagicTavernHelper.Track("colorEnd", new object[] { levelType, rKey, hasTheme ? theme : "", MagicTavernHelper.ColorPageTimeCount, 0, svgTexture.MTextureMsg.GetProcess() });
            yield return null;
            UIBase<Loading>.Create(PageRequire.PageDic["Loading"], null, (loading) =>
            {
                MaskBtns(false);
                // Loading is sent back to the p000_Start scene, with rKey as its target key.
                loading.sceneName = "p000_Start";
                loading.targetKey = rKey;
            }, null);
        }

        private void OnDestroy()
        {
            if (m_bannerShowCallback != null)
            {
                NativeAdUIAdapter.OnBannerShowEvents -= m_bannerShowCallback;
            }
        }
    }

}
