/*
 * Popup asking the player to rate the app, tied to the picture named by picKey. It shows that
 * picture's artist icon and keeps the close button hidden for a configured delay. The rating
 * widget is pointed at the rate URL of the current channel's template. When rating finishes, it
 * stores IsFiveRate = 1, hides every FiveRate-tagged object, opens UI_5RateAnim for the same
 * picture and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DownloadModule;
using TMPro;

namespace ColorMyWorld
{
    public class UI_5Rate : UIBase<UI_5Rate>
    {
        public RawImage icon;
        public FiveStarRateScript fiveStarRateScript;
        public ChangeTextByLanguage yesText;
        public ChangeTextByLanguage tidText;
        public GameObject close;
        public ButtonBase closeBtnBase;
        public ChangeTextByLanguage closeText;
        /// <summary>
        /// Set by the creator's callback before Start; a key missing from artistDataDic leaves the
        /// icon empty.
        /// </summary>
        public string picKey;
        public ImageListSceneManager imageListSceneManager;
        void Start()
        {
            yesText.SetText("fivestar:locktipsBtn");
            tidText.SetText("fivestar:locktipsTxt");
            closeText.SetText("tips:closeTxt");

            var artistDataDic = ParseJsonData.artistDataDic;
            ArtistClass artistClass;
            if (artistDataDic.TryGetValue(picKey, out artistClass))
            {
                string path = artistClass.iconPath + "|" + DownloadAssetBundleManager.Instance.GetAssetName(AssetType.PatternIcon, artistClass.iconName);
                icon.texture = DynamicAssetManager.Instance.GetTexture(path);
            }
            closeBtnBase.InitButton(null, (obj) =>
            {
                Close();
            }, ButtonBase.EffectTypes.SCALE);
            close.gameObject.SetActive(false);
            string delayTime = GlobeSetupByte.Instance.Tem("AvdTipsNoThanks").value;
            // Falls back to 3 seconds when the setting is null; a non-numeric value makes
            // float.Parse throw.
            float time = delayTime == null ? 3 : float.Parse(delayTime);
            Invoke("ShowClose", time);

            //获取渠道号
            string channelName = TORVILOR.LBNative.Instance.GetChannelName();
            CommonTemplateByte.CommonTemplate commonTemplate = CommonTemplateByte.Instance.Tem(channelName);

            fiveStarRateScript.url = commonTemplate.RATE_URL;
            fiveStarRateScript.OnFinishRate = () =>
            {
                // UI_5RateLock polls this flag and hides itself once it reads 1.
                PlayerPrefs.SetInt("IsFiveRate", 1);
                // Without a scene manager only the flag is saved and this popup stays open.
                if (imageListSceneManager != null)
                {
                    imageListSceneManager.ratePoint.gameObject.SetActive(false);
                    GameObject[] fiveRateObjects = GameObject.FindGameObjectsWithTag("FiveRate");
                    foreach (GameObject g in fiveRateObjects)
                    {
                        g.gameObject.SetActive(false);
                    }
                    UIBase<UI_5RateAnim>.Create(PageRequire.PageDic["UI_5RateAnim"], imageListSceneManager.screenCenter, ui_5RateAnim =>
                    {
                        ui_5RateAnim.picKey = picKey;
                    });
                    Close();
                }


            };
        }

        public void ShowClose()
        {
            close.gameObject.SetActive(true);
        }
    }
}
