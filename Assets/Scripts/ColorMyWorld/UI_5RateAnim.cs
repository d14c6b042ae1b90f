/*
 * Plays the reward animation after rating. It shows the picture from picKey with a short shake,
 * then closes after 5 seconds or on a tap, shrinking and fading the picture before calling Close.
 * If picKey has no artist entry, nothing is shown and neither the timer nor the tap listener is
 * set up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Game.ColoringMyWorld.CSScripts.Common;
using DownloadModule;
using AssetBundleBrowser.AssetBundlePacker;

namespace ColorMyWorld
{
    public class UI_5RateAnim : UIBase<UI_5RateAnim>
    {
        public Image picBG;
        public RawImage picImage;
        public Image rateMask;
        public Transform ring;
        public string picKey;
        /// <summary>
        /// Guards PlayCloseAnim so the timer and a tap cannot both start the close animation.
        /// </summary>
        bool canTouch = true;

        void Start()
        {
            var artistDataDic = ParseJsonData.artistDataDic;
            ArtistClass artistClass;
            if (artistDataDic.TryGetValue(picKey, out artistClass))
            {
                var _tex = ResourcesManager.LoadMainAppResource(artistClass.iconPath) as Texture2D;
                picImage.texture = _tex;
                picBG.gameObject.SetActive(true);
                picBG.transform.DOShakeScale(0.2f, 0.3f, 5, 0, true);

                ring.gameObject.SetActive(true);
                Button button = rateMask.gameObject.GetComponent<Button>();
                Invoke("PlayCloseAnim", 5);
                button.onClick.AddListener(() =>
                {
                    PlayCloseAnim();
                });
            }
        }

        void PlayCloseAnim()
        {
            if (canTouch)
            {
                canTouch = false;
                ring.gameObject.SetActive(false);
                rateMask.color = Color.clear;
                // Shrinks to half scale over one second, then fades both images over half a
                // second; Close runs when the picture image's fade ends.
                picBG.transform.DOScale(0.5f, 1f).OnComplete(() => {
                    picBG.DOFade(0f, 0.5f);
                    picImage.DOFade(0f, 0.5f).OnComplete(() => {
                        Close();
                    });
                });
            }

        }
    }
}
