/*
 * Shows a native ad panel. Create instantiates a prefab under a given parent or a root canvas and
 * attaches this component. Awake looks up child widgets by fixed paths and wires the buttons.
 * ShowNativeAd parses a pipe-separated info string, fills in the texts, starts an image download
 * and increments a per-day display count kept in PlayerPrefs. When a usable texture arrives,
 * UpdateRawImage scales it into the left half of the ad area and places the title, description and
 * install button beside it. Close and install clicks report through LBNative, and the static
 * Instance refers to the most recently awakened panel until one is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TORVILOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CommonUI
{
    public class NativeAdUI : MonoBehaviour
    {
        public static string NATIVE_AD_INFO = "";
        /// <summary>
        /// Starts at the time the class is first initialised and is reset on every ShowNativeAd
        /// call, whether or not the show is reported.
        /// </summary>
        public static DateTime Time_Last_InsertAds = DateTime.Now;


        /// <summary>
        /// Only a key prefix; the yyyy-MM-dd form of the current local date is appended, so each
        /// day gets its own counter.
        /// </summary>
        public static string OppoNativeAdDailyDisplayCount = "OppoNativeAdDailyDisplayCount";
        
        public static NativeAdUI Create(GameObject parent = null, bool isSmall = false)
        {
            // For example, isSmall true loads "Res/Prefab/NativeAd_small" and false loads
            // "Res/Prefab/NativeAd".
            return Create($"Res/Prefab/NativeAd{(isSmall ? "_small" : "")}", parent);
        }
        public static NativeAdUI Create(string prefabPath, GameObject parent = null)
        {
            // With no parent, the first canvas whose transform has no parent is used; if the scene
            // has no canvas, or none at the root, nothing is created and null is returned.
            if (!parent)
            {
                var canvases = UnityEngine.Object.FindObjectsOfType<Canvas>();
                if (canvases == null || canvases.Length == 0)
                {
                    Debug.LogError("No canvas in scene");
                    return null;
                }
                var mainCanvas = canvases.FirstOrDefault(t => t.transform.parent == null);
                if (mainCanvas != null)
                {
                    parent = mainCanvas.gameObject;
                }
                else
                {
                    Debug.LogError("NO CANVAS!");
                    return null;
                }
            }
            var go = UnityHelper.InstantiatePrefab(prefabPath);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // new parent instead of preserving world placement.
            go.transform.SetParent(parent.transform, false);
            // On an active object, AddComponent runs Awake at once, so the widget fields are set
            // before the caller can invoke ShowNativeAd.
            return go.AddComponent<NativeAdUI>();
        }

        private Transform _listRoot;
        private Button _btnClose;
        private Button _btnMore;

        private Button _btnNavigateToRandomGame;

        private RawImage _rawImage;

        private Text _textTitle;

        private Button _btnInstall;
        private Text _textInstallButton;
        private Text _textDesc;
        private string _nativeAdId;

        private Transform _bottom;

        private Button _btnLargeInstall;
        public static NativeAdUI Instance;
        
        public RectTransform adTransm;

        private void Awake()
        {
            // Each lookup below throws if the prefab lacks that child path, because Find returns
            // null and GetComponent is then called on it.
            Instance = this;
            _listRoot = transform.Find("Top/Scroll View/Viewport/Content");
            _btnClose = transform.Find("Top/BtnClose").GetComponent<Button>();
            _btnClose.onClick.AddListener(OnClickClose);
            _btnMore = transform.Find("Top/BtnMore").GetComponent<Button>();
            _btnMore.gameObject.SetActive(true);
            _btnMore.onClick.AddListener(OnClickMore);

            _btnNavigateToRandomGame = transform.Find("Top/BtnNavigateToRandomGame").GetComponent<Button>();
            _btnNavigateToRandomGame.gameObject.SetActive(false);

            _bottom = transform.Find("Bottom");
            // The ad area stays hidden until ShowNativeAd receives a non-empty info string.
            _bottom.gameObject.SetActive(false);

            _textTitle = transform.Find("Bottom/Ad/TextTitle").GetComponent<Text>();

            _btnInstall = transform.Find("Bottom/Ad/BtnInstall").GetComponent<Button>();
            _btnInstall.onClick.AddListener(OnClickInstall);

            _btnLargeInstall = transform.Find("Bottom/Ad/BtnLargeInstall").GetComponent<Button>();
            _btnLargeInstall.onClick.AddListener(OnClickLargeInstall);

            _textInstallButton = transform.Find("Bottom/Ad/BtnInstall/Text").GetComponent<Text>();
            _rawImage = transform.Find("Bottom/Ad/ImageAd").GetComponent<RawImage>();

            _textDesc = transform.Find("Bottom/Ad/TextDesc").GetComponent<Text>();

            adTransm = transform.Find("Bottom/Ad").GetComponent<RectTransform>();
            LBNative.Instance.HideBanner();
        }

        /// <summary>
        /// 显示原生广告
        /// </summary>
        /// <param name="info">Info.</param>
        public void ShowNativeAd(string info,bool isReport)
        {
            // Empty or null info returns before anything is shown or counted.
            if (string.IsNullOrEmpty(info)) return;
            _bottom.gameObject.SetActive(true);
            LBNative.Instance.HideBanner();
            // Expected layout is id|isInstall|desc|imgUrl|title; a string with fewer than five
            // fields throws when the missing index is read.
            var fields = info.Split('|');
            _nativeAdId = fields[0];
            var isInstall = fields[1];
            var desc = fields[2];
            var imgUrl = fields[3];
            var title = fields[4];
            _textTitle.text = title;
            _textDesc.text = desc;
            _textInstallButton.text = "查看广告";
            // The image loads asynchronously, and layout is adjusted only if a texture at least 64
            // pixels wide is received.
            StartCoroutine(SyncAdImage(imgUrl));
            AddOppoNativeAdDailyDisplayCount();
            Time_Last_InsertAds = DateTime.Now;
            // isReport only gates the show report and the action callback, whose payload is the
            // id, " - " and the image URL.
            if (isReport)
            {
                Debug.LogError("......ShowNativeAd........ReportNativeAdShow");

                LBNative.Instance.ReportNativeAdShow(_nativeAdId);
                
                LBNative.Instance.HandleActionCallback(0, $"{_nativeAdId}" + " - " + imgUrl, (int) MixedpvTypeId.NativephoneAdShow);
            }
        }
        public static void AddOppoNativeAdDailyDisplayCount()
        {
            // A read followed by a write: the count for the current date is read, incremented and
            // saved, so after midnight counting restarts from 0 under a new key.
            var count = GetOppoNativeAdDailyDisplayCount();
            count++;
            PlayerPrefs.SetInt(OppoNativeAdDailyDisplayCount + DateTime.Now.ToString("yyyy-MM-dd"), count);
            PlayerPrefs.Save();
        }
        public static int GetOppoNativeAdDailyDisplayCount()
        {
            return PlayerPrefs.GetInt(OppoNativeAdDailyDisplayCount + DateTime.Now.ToString("yyyy-MM-dd"), 0);
        }
        /// <summary>
        /// Hides the close button and shows it again after two seconds.
        /// </summary>
        public void DelayShow()
        {
            _btnClose.gameObject.SetActive(false);
            StartCoroutine(DelayShowCloseButton());
        }
        /// <summary>
        /// Makes at most four attempts: retry is 0 on the first call and each failure increments
        /// it, so the fourth failure gives 4 &gt; 3 and stops. A 404 ends at once, and a texture
        /// narrower than 64 pixels counts as a failure.
        /// </summary>
        IEnumerator SyncAdImage(string url, int retry = 0)
        {
            Debug.Log("获取图片 " + url);
            // A malformed or relative URL throws here and ends the coroutine.
            Uri uri = new Uri(url);
            using (UnityWebRequest web = UnityWebRequestTexture.GetTexture(uri))
            {
                web.SetRequestHeader("Accept-Encoding", "identity");

                // The timeout is in seconds.
                web.timeout = 5;
                yield return web.SendWebRequest();
                if (web.isHttpError || web.isNetworkError)
                {
                    Debug.LogError(url + "    Error: \n" + web.error);
                }
                if (web.responseCode == 404)
                {
                    Debug.LogError(url + "    Error: 404");
                    yield break;
                }

                // On an HTTP or network error the texture is null, which falls through to the
                // retry path.
                Texture2D texture = web.isHttpError || web.isNetworkError ? null : DownloadHandlerTexture.GetContent(web);

                if (texture && texture.width >= 64)
                {
                  
                    // Unity textures are not freed by garbage collection, so the previous one is
                    // destroyed before it is replaced.
                    if (_rawImage.texture != null)
                    {
                        Destroy(_rawImage.texture);
                    }
                    _rawImage.texture = texture;
                    UpdateRawImage(_rawImage, texture.width, texture.height);
                    yield break;
                }

                if (++retry > 3)
                {
                    yield break;
                }
                Debug.Log("SyncAdImage Retry: " + url + "    round:" + retry);

                // The retry runs as a nested coroutine inside the using block, so the current
                // request is disposed only after all later attempts finish.
                yield return SyncAdImage(url, retry);
            }

        }

        private void UpdateRawImage(RawImage rawImage, float width, float height)
        {
            if (adTransm)
            {
                Debug.LogError("updateRawImage...." + "width=" + width + ",height=" + height);
                // Worked case: a 600×200 ad area gives viewWidth 300 and viewHeight 200, and an
                // inner box of 280×180 after 10-unit borders. A 400×100 image gives widthRatio 0.7
                // and heightRatio 1.8.
                var viewWidth = adTransm.rect.width/2;
                var viewHeight = adTransm.rect.height;
                var boarderGap = 10f;
                var adViewWidth = viewWidth - 2 * boarderGap;
                var adViewHeight = viewHeight - 2 * boarderGap;
                var widthRatio = adViewWidth / width;
                var heightRatio = adViewHeight / height;

                rawImage.SetNativeSize();
                // Centres the image in the left half of the area, x = −width/4, at mid-height.
                rawImage.transform.localPosition = new Vector3(-adTransm.rect.width/4, viewHeight/2, 0);
                float ratio = 1f;
                // The smaller ratio is used so the image fits both dimensions; in the example 0.7
                // wins and the image ends up 70 units tall.
                if (widthRatio >= heightRatio)
                {
                    rawImage.transform.localScale = Vector3.one * heightRatio;
                    ratio = heightRatio;
                }
                else
                {
                    rawImage.transform.localScale = Vector3.one * widthRatio;
                    ratio = widthRatio;
                }
                float imgHeight = ratio * height;
                // The title sits at the image's top edge and the button a quarter of the image
                // height below centre; in the example titleY is 135 and btnY is 82.5.
                float titleY = viewHeight / 2f + imgHeight * 4 / 8;
                float btnY = viewHeight / 2f - imgHeight / 4;
                _btnInstall.transform.localPosition = new Vector3(adTransm.rect.width / 4, btnY, _btnInstall.transform.localPosition.z);
                // Taken as the button's x minus half its width, so the texts line up with the
                // button's left edge when the button is centre-pivoted.
                float textX = (_btnInstall.transform.localPosition.x - _btnInstall.GetComponent<RectTransform>().rect.width / 2);
                _textTitle.transform.localPosition = new Vector3(textX, titleY, _textTitle.transform.localPosition.z);
                // The description is placed one title height below the title.
                _textDesc.transform.localPosition = new Vector3(textX, _textTitle.transform.localPosition.y - _textTitle.GetComponent<RectTransform>().rect.height, _textDesc.transform.localPosition.z);
                float descBottom = _textDesc.transform.localPosition.y - _textDesc.GetComponent<RectTransform>().rect.height;
                //描述与按钮有交叉时，隐藏描述
                float btnTop = _btnInstall.transform.localPosition.y + _btnInstall.GetComponent<RectTransform>().rect.height/2;
                // Only hides the description; nothing in this method makes it visible again.
                if (descBottom < btnTop)
                {
                    _textDesc.gameObject.SetActive(false);
                }
            }
           
        }

        void OnDestroy()
        {
            // Frees the downloaded texture with the panel, since it is not released automatically.
            if (_rawImage && _rawImage.texture != null)
            {
                Destroy(_rawImage.texture);
            }
            LBNative.Instance.HideBanner();
            Instance = null;
        }

        void OnClickClose()
        {
            // Destroying the object triggers OnDestroy, which frees the texture and clears
            // Instance.
            LBNative.Instance.HandleActionCallback(0, _nativeAdId, (int) MixedpvTypeId.NativephoneAdCancel);
            Destroy(gameObject);
        }

        void OnClickMore()
        {
            // Works only once, because the More button hides itself and shows the random-game
            // button.
            _btnMore.gameObject.SetActive(false);
            _btnNavigateToRandomGame.gameObject.SetActive(true);
            if (_listRoot != null)
            {
                RectTransform rectTrans = _listRoot.GetComponent<RectTransform>();
                // Tweens the list content's anchored position to (0, 230) over 0.5 seconds at a
                // constant rate.
                DOTween.To(() => 
                {
                    return rectTrans.anchoredPosition;
                },
                value => 
                {
                    rectTrans.anchoredPosition = value;
                }, new Vector2(0, 230), 0.5f).SetEase(Ease.Linear);
            }
        }

        IEnumerator DelayShowCloseButton()
        {
            yield return new WaitForSeconds(2);
            _btnClose.gameObject.SetActive(true);
        }

        void OnClickInstall()
        {
            // Both install buttons send the same click callback and click report.
            LBNative.Instance.HandleActionCallback(0, _nativeAdId, (int) MixedpvTypeId.NativephoneAdClick);
            LBNative.Instance.ReportNativeAdClick(_nativeAdId);
        }

        void OnClickLargeInstall()
        {
            LBNative.Instance.HandleActionCallback(0, _nativeAdId, (int) MixedpvTypeId.NativephoneAdClick);
            LBNative.Instance.ReportNativeAdClick(_nativeAdId);
        }


    }


 


}
