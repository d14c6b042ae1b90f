/*
 * Shows the player's own artworks as two lists, one in progress and one finished, each in its own
 * scroll view filled by a PaintAreaShow. OnEnable rebuilds both lists from the saved incomplete
 * and complete dictionaries, sorted by descending lastWriteTime, and invokes the drawing toggle.
 * Start loads two prefabs one after the other. Only once both loads resolve does it wire the two
 * toggles, choose the opening tab and report MyArtReady to the scene manager. The toggles are
 * exclusive: each one's state callback flips both buttons, scroll views and highlight images.
 * OnDisable hides both lists and turns both toggles off.
 */
using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;
using DG.Tweening;
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ColorMyWorld {
    public class UI_MyArtPage : MonoBehaviour
    {
        public ChangeTextByLanguage title;
        public ButtonBase setting;
        public ToggleBase drawingButton;
        public UnityEngine.UI.Image drawingImage;
        public ChangeTextByLanguage drawingText;
        public ToggleBase doneButton;
        public UnityEngine.UI.Image doneImage;
        public ChangeTextByLanguage doneText;
        public RectTransform emptyNotice;
        public ChangeTextByLanguage noticeText1;
        public ChangeTextByLanguage noticeText2;
        public ButtonBase noticeButton;
        public ChangeTextByLanguage noticeButtonText;

        /// <summary>
        /// Supplies the UI canvas for the settings panel and handles page switches back to the
        /// gallery.
        /// </summary>
        public ImageListSceneManager imageListSceneManager;

        /// <summary>
        /// Only one of the two scroll views is active at a time; the toggle state callbacks set
        /// them to opposite values.
        /// </summary>
        public ScrollRect drawingPage;
        public ScrollRect donePage;
        public PaintAreaShow drawingPageCS;
        public PaintAreaShow donePageCS;

        [HideInInspector]
        public GameObject paintItemPrefab;
        [HideInInspector]
        public GameObject moreGameItemPrefab;

        /// <summary>
        /// Rebuilt from scratch on every OnEnable, so items removed from the saved dictionaries
        /// elsewhere disappear the next time the page opens.
        /// </summary>
        [HideInInspector]
        public List<PaintClass> sortTable_Drawing;

        [HideInInspector]
        public List<PaintClass> sortTable_Done;

        /// <summary>
        /// Separate list instances copied from the sort tables, in the same order; these copies are
        /// what the Show calls receive.
        /// </summary>
        [HideInInspector]
        public List<PaintClass> paintSortTable_Drawing;

        [HideInInspector]
        public List<PaintClass> paintSortTable_Done;

        private void OnEnable()
        {
            sortTable_Drawing = new List<PaintClass>();
            sortTable_Done = new List<PaintClass>();

            // The dictionary value is stored as lastWriteTime, and the key doubles as the file
            // name and the input for the saved icon path.
            foreach (KeyValuePair<string, long> kvp in ParseJsonData.completeArtClass.completeArtDic)
            {
                sortTable_Done.Add(new PaintClass { key = kvp.Key, fileName = kvp.Key, filePath = CJQUtil.GetRuntimeSVGIconPath(kvp.Key), lastWriteTime = kvp.Value });
            }

            foreach (KeyValuePair<string, long> kvp in ParseJsonData.incompleteArtClass.incompleteArtDic)
            {
                sortTable_Drawing.Add(new PaintClass { key = kvp.Key, fileName = kvp.Key, filePath = CJQUtil.GetRuntimeSVGIconPath(kvp.Key), lastWriteTime = kvp.Value });
            }

            // The comparison is b against a, so the order is descending: times 100, 300 and 200
            // come out as 300, 200, 100.
            sortTable_Drawing.Sort((PaintClass aValue, PaintClass bValue) => { return bValue.lastWriteTime.CompareTo(aValue.lastWriteTime); });
            sortTable_Done.Sort((PaintClass aValue, PaintClass bValue) => { return bValue.lastWriteTime.CompareTo(aValue.lastWriteTime); });

            paintSortTable_Drawing = new List<PaintClass>(sortTable_Drawing);
            paintSortTable_Done = new List<PaintClass>(sortTable_Done);

            // On the first enable, OnEnable runs before Start, so this call happens before
            // InitButton has wired the toggle in Start.
            drawingButton.ButtonInvoke(true);
        }

        void Start()
        {
            title.SetText("title:myArt");
            doneText.SetText("button:done");
            drawingText.SetText("button:drawing");
            noticeText1.SetText("tips:noArt1");
            noticeText2.SetText("tips:noArt2");
            noticeButtonText.SetText("tips:goGallery");

            // The second load starts only inside the first load's continuation, and the toggle
            // setup sits in the second load's Done, so nothing below runs until both prefabs have
            // loaded.
            ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), PageRequire.PageDic["PaintItem"])
            .Then(o1 =>
            {
                paintItemPrefab = o1 as GameObject;
            })
            .Then(() =>
            {
                ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), PageRequire.PageDic["MoreGameItem"])
                .Then(o2 =>
                {
                    moreGameItemPrefab = o2 as GameObject;
                })
                .Done(() =>
                {
                    // When isOn is true, the drawing scroll view and image are enabled and the
                    // done ones disabled. The ButtonState calls pass !isOn to this button and isOn
                    // to the other.
                    drawingButton.InitButton((GameObject obj, bool isOn) => {
                        drawingButton.ButtonState(!isOn);
                        doneButton.ButtonState(isOn);

                        drawingPage.gameObject.SetActive(isOn);
                        donePage.gameObject.SetActive(!isOn);

                        drawingImage.enabled = isOn;
                        doneImage.enabled = !isOn;
                    }, (GameObject obj) => {
                        // An empty list shows the empty notice instead of calling Show, so the
                        // scroll view stays unfilled.
                        if (paintSortTable_Drawing.Count > 0)
                        {
                            emptyNotice.gameObject.SetActive(false);
                            drawingPageCS.Show(paintSortTable_Drawing, 6, this);
                        }
                        else
                        {
                            emptyNotice.gameObject.SetActive(true);
                        }
                    }, ButtonBase.EffectTypes.NONE, "Common:button");

                    doneButton.InitButton((GameObject obj, bool isOn) => {
                        doneButton.ButtonState(!isOn);
                        drawingButton.ButtonState(isOn);
                        donePage.gameObject.SetActive(isOn);
                        drawingPage.gameObject.SetActive(!isOn);

                        doneImage.enabled = isOn;
                        drawingImage.enabled = !isOn;
                    }, (GameObject obj) => {
                        if (paintSortTable_Done.Count > 0)
                        {
                            emptyNotice.gameObject.SetActive(false);
                            donePageCS.Show(paintSortTable_Done, 7, this);
                        }
                        else
                        {
                            emptyNotice.gameObject.SetActive(true);
                        }
                    }, ButtonBase.EffectTypes.NONE, "Common:button");

                    // Opens on the done tab only when arriving from the reward feature and the
                    // picture's progress is at least 0.9999. For example, 1.0 opens done, while
                    // 0.95 or a null message opens drawing.
                    TextureMsg textureMsg = ParseJsonData.ParseTextureMsgFromJson(LockManager.myArt_picKey);
                    if (LockManager.featureKey == (int)ImageListSceneManager.Features.reward && textureMsg != null && textureMsg.GetProcess() >= 0.9999f)
                    {
                        doneButton.ButtonInvoke(true);
                    }
                    else
                    {
                        drawingButton.ButtonInvoke(true);
                    }
                    // Cleared after use so a later visit does not reuse this key to pick the tab.
                    LockManager.myArt_picKey = "";

                    // Set last, after the toggles are wired and a tab has been invoked.
                    ImageListSceneManager.Instance.stateValue.Value = (int)ImageListSceneManager.StateEnum.MyArtReady;
                });
            });

            // Channel-specific settings read once here and captured by the settings button closure
            // below.
            CommonTemplateByte.CommonTemplate _cGameSetting = CommonTemplateByte.Instance.Tem(LBNative.Instance.GetChannelName());
            bool isLandscape = false;
            string privacyUrl = _cGameSetting.URL_PRIVACY_POLICY;
            string userTermsUrl = _cGameSetting.URL_TERMS_OF_USE;
            string forparentsUrl = _cGameSetting.URL_FOR_PARENTS;
            System.Action onClickStore = null;
            // Only value 0 has an effect; any other value is ignored.
            System.Action<int> onRedeemUsed = (int value) => {
                if (value == 0)
                {
                    //兑奖码使用了去广告码
                    LBNative.Instance.HideBanner();
                    PlayerPrefs.SetInt("IsAdsRemoved", 1);
                    // FindGameObjectsWithTag returns only active objects, so lock overlays that
                    // are inactive at this moment are not touched.
                    foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Lock"))
                    {
                        obj.gameObject.SetActive(false);
                    }
                }
            };
            // Captured by the gallery callback below and assigned only after Show returns, so the
            // callback closes the panel opened by the latest click.
            GameSettingPanelScript gameSettingPanelScript = null;
            Canvas renderCanvas = imageListSceneManager.uiCanvas;

            string appId = null;
            string rateUrl = _cGameSetting.RATE_URL;
            string followUrl = _cGameSetting.URL_LIKE_US;
            string contactUrl = _cGameSetting.EMAIL_FEEDBACK + LBNative.Instance.GetThisAppVerName();

            setting.InitButton(null, (GameObject obj) => {
                MagicTavernHelper.Track("clickButton", 4);
                GameSettingPanelScript script = GameSettingManager.Show(
                isLandscape,
                privacyUrl,
                userTermsUrl,
                forparentsUrl,
                onClickStore,
                () => {
                    if (gameSettingPanelScript != null) gameSettingPanelScript.Close();
                    imageListSceneManager.PageChange(ImageListSceneManager.Features.gallery);
                },
                onRedeemUsed,
                false,
                renderCanvas,
                appId, rateUrl, followUrl, contactUrl);
                gameSettingPanelScript = script;
                // The TOUTIAO channel hides the rate-us button on each newly opened panel.
                if (LBNative.Instance.GetChannelName() == "TOUTIAO")
                {
                    gameSettingPanelScript.rateUsBtn.gameObject.SetActive(false);
                }

                CJQUtil.SetCanvas(script.gameObject, true, "GameUI", 20);
            });

            // Empty-state button: tracks the click and switches to the gallery page.
            noticeButton.InitButton(null, (GameObject obj) => {
                MagicTavernHelper.Track("clickButton", 6);
                imageListSceneManager.PageChange(ImageListSceneManager.Features.gallery);
            });
        }

        void OnDisable()
        {
            // The PaintAreaShow references are null-checked, but the toggles are used directly and
            // must be assigned.
            if (drawingPageCS != null) drawingPageCS.Hide();
            if (donePageCS != null) donePageCS.Hide();

            drawingButton.ButtonInvoke(false);
            doneButton.ButtonInvoke(false);
        }
    }
}
