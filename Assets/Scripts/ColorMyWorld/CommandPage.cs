/*
 * Builds a developer command panel whose controls depend on the active scene. In p000_Start it
 * shows the p000 group, whose buttons write PlayerPrefs flags and whose two fields edit the angle
 * limits of the NestedScrollRectForPage objects. In any other scene it shows p001, which triggers
 * auto drawing, adds Find props and edits TextureRoot tuning values. Each field starts with the
 * current value and applies its text when editing ends, and empty text is ignored.
 */
using Game.ColoringMyWorld.CSScripts.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class CommandPage : MonoBehaviour
    {
        public Button closeBtn;
        /// <summary>
        /// Group of controls that is shown only in the p000_Start scene.
        /// </summary>
        public GameObject p000;
        public Button removeAds;
        public Button unlockDaily;
        public Button unlockPurchase;
        public Button clear;
        public Button useLocalTime;
        public InputField angelMax;
        public InputField angelMin;

        /// <summary>
        /// Group of controls that is shown in every other scene.
        /// </summary>
        public GameObject p001;
        public Button autoPlay;
        public Button addFind;
        public InputField zoomDrawingInterval;
        public InputField canvasMinScale;
        public InputField canvasNormalSize;
        public InputField canvasMaxScale;
        public InputField clickRadius;
        public InputField moveThreshold;


        // Start is called before the first frame update
        void Start()
        {
            // Destroying the panel lets CommandInit's FindObjectOfType check pass again, so the
            // next Command.Init creates a fresh page.
            closeBtn.onClick.AddListener(() => { Destroy(this.gameObject); });
            // Listeners are added only for the visible group, so the hidden group's controls stay
            // unwired.
            if (SceneManager.GetActiveScene().name == "p000_Start")
            {
                p000.gameObject.SetActive(true);
                p001.gameObject.SetActive(false);

                removeAds.onClick.AddListener(() =>
                {
                    PlayerPrefs.SetInt("IsAdsRemoved", 1);
                    // Only objects tagged Lock that exist at the moment of the click are hidden;
                    // objects created later are not touched here.
                    var objs = GameObject.FindGameObjectsWithTag("Lock");
                    foreach (var o in objs) { o.gameObject.SetActive(false); }
                });

                unlockDaily.onClick.AddListener(() =>
                {
                    // dailygetted is emptied before the loop, so the stored list is rebuilt from
                    // the current daily artist keys only.
                    PlayerPrefs.SetInt("TodayGet", 99);
                    //每日图解锁的key缓存起来
                    PlayerPrefs.SetString("dailygetted", "");
                    foreach (var key in ParseJsonData.dailyData.artistKeyList)
                    {
                        LockManager.SetItemGetted(key, "dailygetted");
                    }
                });

                unlockPurchase.onClick.AddListener(() =>
                {
                    PlayerPrefs.SetInt("IsAllGet", 1);                   
                });

                useLocalTime.onClick.AddListener(() =>
                {
                    PlayerPrefs.SetInt("UseLocalTime", 1);
                });


                clear.onClick.AddListener(() =>
                {           //删除获取的缓存数据 ；模拟成第一次进入游戏                         
                    // Writes the opposite of each button above, except TodayGet, which goes to 2
                    // rather than 99.
                    PlayerPrefs.SetInt("IsAllGet", 0);
                    PlayerPrefs.SetInt("TodayGet", 2);
                    PlayerPrefs.SetInt("IsAdsRemoved", 0);
                    PlayerPrefs.SetString("dailygetted", "");
                    PlayerPrefs.SetInt("UseLocalTime", 0);
                });

                // The [0] read requires at least one NestedScrollRectForPage to exist. The field
                // shows the first one's values, but an edit is written to every scroll found at
                // Start; scrolls created later are not updated.
                NestedScrollRectForPage[] nestedScrolls = FindObjectsOfType<NestedScrollRectForPage>();
                angelMin.text = nestedScrolls[0].angelMin.ToString();
                angelMin.onEndEdit.AddListener((string str) =>
                {
                    // Only an empty string is skipped. float.Parse follows the current culture and
                    // throws on text it cannot parse, such as "abc".
                    if (str != "")
                    {
                        foreach (var scroll in nestedScrolls)
                        {
                            scroll.angelMin = float.Parse(str);
                        }
                    }
                });
                angelMax.text = nestedScrolls[0].angelMax.ToString();
                angelMax.onEndEdit.AddListener((string str) =>
                {
                    if (str != "")
                    {
                        foreach (var scroll in nestedScrolls)
                        {
                            scroll.angelMax = float.Parse(str);
                        }
                    }
                });
            }
            else
            {
                p000.gameObject.SetActive(false);
                p001.gameObject.SetActive(true);

                // tr is found once at Start, so every field below reads from and writes to that
                // same TextureRoot.
                TextureRoot tr = FindObjectOfType<TextureRoot>();

                autoPlay.onClick.AddListener(() =>
                {
                    // DoodleSceneManager is looked up on every click instead of being cached like
                    // tr.
                    FindObjectOfType<DoodleSceneManager>().BtnAutoDraw.drawCount = 100;
                    FindObjectOfType<DoodleSceneManager>().TexRoot.UseAutoDraw();
                });

                addFind.onClick.AddListener(() =>
                {
                    LocalStorage.ChangeToolNum(ePropsType.Find, 99);
                });

                zoomDrawingInterval.text = tr.zoomDrawingInterval.ToString();
                zoomDrawingInterval.onEndEdit.AddListener((string str) => {
                    if (str != "")
                    {
                        // This value is parsed as an int, so "1.5" throws here, while the float
                        // fields below would accept it.
                        tr.zoomDrawingInterval =int.Parse(str);
                    }
                });

                // Each of the three scale fields is written on its own, with no check against the
                // other two values.
                canvasMinScale.text = tr.canvasMinScale.ToString();
                canvasMinScale.onEndEdit.AddListener((string str) =>
                {
                    if (str != "")
                    {
                        tr.canvasMinScale = float.Parse(str);
                    }
                });

                canvasNormalSize.text = tr.canvasNormalSize.ToString();
                canvasNormalSize.onEndEdit.AddListener((string str) =>
                {
                    if (str != "")
                    {
                        tr.canvasNormalSize = float.Parse(str);
                    }
                });

                canvasMaxScale.text = tr.canvasMaxScale.ToString();
                canvasMaxScale.onEndEdit.AddListener((string str) =>
                {
                    if (str != "")
                    {
                        tr.canvasMaxScale = float.Parse(str);
                    }
                });

                clickRadius.text = tr.clickRadius.ToString();
                clickRadius.onEndEdit.AddListener((string str) =>
                {
                    if (str != "")
                    {
                        // The entered value goes straight into tr without a range check; entering
                        // 0 stores 0.
                        tr.clickRadius = float.Parse(str);
                    }
                });

                moveThreshold.text = tr.moveThreshold.ToString();
                moveThreshold.onEndEdit.AddListener((string str) =>
                {
                    if (str != "")
                    {
                        tr.moveThreshold = float.Parse(str);
                    }
                });                
            }

        }
    }
}
