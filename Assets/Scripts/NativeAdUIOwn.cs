/*
 * Builds and runs a native ad panel. Create instantiates the prefab, ShowNativeAd fills it from a
 * '|' separated info string, SyncAdImage downloads the picture, and UpdateRawImage lays out image,
 * text and install button for the small or large prefab. Show, click and close are reported to the
 * native layer by action code, and each display is counted per day in PlayerPrefs. Instance points
 * at the most recently awakened panel and is set to null when any panel is destroyed.
 */
using System;
using System.Collections;
using ColorMyWorld;
using TORVILOR;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NativeAdUIOwn : MonoBehaviour
{
    public static NativeAdUIOwn Instance;
    private string url = "https://promo.example/getpromoinfo?appid=YOUR_APP_ID";
    
    
    public static string NATIVE_AD_INFO = "";
    /// <summary>
    /// Updated to the local time on every ShowNativeAd call, reported or not.
    /// </summary>
    public static System.DateTime Time_Last_InsertAds = System.DateTime.Now;
    public static string OppoNativeAdDailyDisplayCount = "OppoNativeAdDailyDisplayCount";


    public RectTransform adTransm;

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
    public bool _isSmall;

    /// <summary>
    /// Picks 'Prefabs/NativeAd' or 'Prefabs/NativeAd_small'.
    /// </summary>
    public static NativeAdUIOwn Create(bool isSmall = false)
    {
        return Create("Prefabs/NativeAd" + (isSmall == true ? "_small" : ""), isSmall);
    }


    public static NativeAdUIOwn Create(string prefabPath, bool isSmall = false)
    {
        // Awake runs inside AddComponent, before _isSmall is assigned, so only code that runs
        // later, such as UpdateRawImage, may rely on the flag.
        NativeAdUIOwn nativeAd = TORVILOR.UnityHelper.InstantiatePrefab(prefabPath).AddComponent<NativeAdUIOwn>();
        nativeAd._isSmall = isSmall;

        return nativeAd;
    }


    void Awake()
    {
        // Child lookups use fixed prefab paths; a renamed child makes Find return null and the
        // following GetComponent throw. The bottom area stays hidden until ShowNativeAd.
        Instance = this;
        _btnClose = transform.Find("Top/BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(OnClickClose);
        _bottom = transform.Find("Bottom");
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


    public void ShowNativeAd(string info, bool isReport)
    {
        // Empty info leaves the panel hidden. Otherwise at least five fields are needed (id,
        // title, description, image URL, button text), as in 'id|T|D|url|B'; fewer throws on
        // indexing.
        if(string.IsNullOrEmpty(info))
            return;
        _bottom.gameObject.SetActive(true);
        LBNative.Instance.HideBanner();
        var ads = info.Split('|');
        _nativeAdId = ads[0];
        string title = ads[1];
        string desc = ads[2];
        string imageAdUrl = ads[3];
        string installButtonText = ads[4];

        _textTitle.text = installButtonText;
        _textDesc.text = desc;
        // The install button label is fixed text, whatever the fifth field holds.
        _textInstallButton.text = "查看广告";
        StartCoroutine(SyncAdImage(imageAdUrl, 0));

        // The daily count and last-show time are updated even when isReport is false. Only the
        // native show report and action 3015, carrying 'id - url', are skipped.
        AddOppoNativeAdDailyDisplayCount(); //添加oppo 每日显示原声广告次数



        Time_Last_InsertAds = System.DateTime.Now;

        if(!isReport)
            return;

        Debug.LogError("......ShowNativeAd........ReportNativeAdShow");

        LBNative.Instance.ReportNativeAdShow(_nativeAdId);

        LBNative.Instance.HandleActionCallback(0, $"{_nativeAdId} - {imageAdUrl}", (int) MixedpvTypeId.NativephoneAdShow);
    }

    /// <summary>
    /// Counts are stored under the key name plus the local date in yyyy-MM-dd form, so each new day
    /// starts at 0, the PlayerPrefs default for a missing key. Save writes the count at once.
    /// </summary>
    public static void AddOppoNativeAdDailyDisplayCount()
    {
        var count = GetOppoNativeAdDailyDisplayCount();
        count++;
        PlayerPrefs.SetInt(OppoNativeAdDailyDisplayCount + DateTime.Now.ToString("yyyy-MM-dd"), count);
        PlayerPrefs.Save();
    }

    public static int GetOppoNativeAdDailyDisplayCount()
    {
        return PlayerPrefs.GetInt(OppoNativeAdDailyDisplayCount + DateTime.Now.ToString("yyyy-MM-dd"));
    }

    /// <summary>
    /// Hides the close button and shows it again two seconds later via DelayShowCloseButton.
    /// </summary>
    public void DelayShow()
    {
        _btnClose.gameObject.SetActive(false);

        StartCoroutine(DelayShowCloseButton());
    }

    IEnumerator SyncAdImage(string url, int retry = 0)
    {
        Debug.Log("获取图片 " + url);
        Uri uri = new Uri(url);
        using (UnityWebRequest web = UnityWebRequestTexture.GetTexture(uri))
        {
            // Identity encoding asks for an uncompressed response, and the request times out after
            // 5 seconds.
            web.SetRequestHeader("Accept-Encoding", "identity");
            web.timeout = 5;

            yield return web.SendWebRequest();

            // Errors are logged; unless the code is 404, a failed request then counts as a failed
            // image below.
            if (web.isHttpError || web.isNetworkError)
            {
                Debug.LogError(url + "    Error: \n" + web.error);
            }

            if (web.responseCode == 404)
            {
                Debug.LogError(url + "    Error: " + "404");
                yield break;
            }
            else
            {
                Texture2D texture = web.isHttpError || web.isNetworkError ? null : DownloadHandlerTexture.GetContent(web);


                // A texture narrower than 64 counts as failed. The layout then uses a 640x320
                // fallback and the call repeats with retry incremented before the test, so a first
                // call with 0 allows four attempts in all.
                if (texture && texture.width >= 64)
                {
                    _rawImage.texture = texture;
                    StartCoroutine(UpdateRawImage(_rawImage, texture.width, texture.height));
                    yield break;
                }
                else
                {
                    //默认尺寸
                    StartCoroutine(UpdateRawImage(_rawImage, 640, 320));
                    if (++retry > 3)
                    {
                        yield break;
                    }

                    Debug.Log("SyncAdImage Retry: " + url + "    round:" + retry);
                    yield return SyncAdImage(url, retry);
                }
            }
        }
    }

    /// <summary>
    /// Layout waits G.QuarterSeconds first, then fits the image by the smaller of its width and
    /// height scales so it overflows neither side.
    /// </summary>
    IEnumerator UpdateRawImage(RawImage rawImage, float width, float height)
    {
        yield return G.QuarterSeconds;

        if (adTransm)
        {
            // Small layout: the image fills the left half minus 10 margins. For an area of 600x200
            // and an image of 640x320, the room is 280x180 and the scales are 0.4375 and 0.5625,
            // so 0.4375 wins, giving a 280x140 image at x -150, y 100. The button goes to x 150, y
            // 100 - 140/4 = 65.
            if (_isSmall)
            {
                Debug.LogError("updateRawImage....width=" + width + ",height=" + height);
                float adTransmWidth = adTransm.rect.width / 2;
                float adTransmHeight = adTransm.rect.height;
                float margin = 10;

                float adWidth = adTransmWidth - 2 * margin;
                float adHeight = adTransmHeight - 2 * margin;
                float adWidthScale = adWidth / width;
                float adHeightScale = adHeight / height;
                rawImage.SetNativeSize();
                rawImage.transform.localPosition =
                    new Vector3(-adTransm.rect.width / 4, adTransmHeight / 2, 0);
                float adScale = 1;
                if (adWidthScale >= adHeightScale)
                {
                    rawImage.transform.localScale = Vector3.one * adHeightScale;
                    adScale = adHeightScale;
                }
                else
                {
                    rawImage.transform.localScale = Vector3.one * adWidthScale;
                    adScale = adWidthScale;
                }

                
                var realAdHeight = adScale * height;
                float installBtnCenterY = adTransmHeight / 2+ realAdHeight * 4 / 8;
                float installBtnBottomY = adTransmHeight / 2- realAdHeight / 4;
                _btnInstall.transform.localPosition = new Vector3(adTransm.rect.width / 4, installBtnBottomY,
                    _btnInstall.transform.localPosition.z);
                float installBtnLeft = _btnInstall.transform.localPosition.x - _btnInstall.GetComponent<RectTransform>().rect.width/2;
                _textTitle.transform.localPosition =
                    new Vector3(installBtnLeft-30, installBtnCenterY-30, _textTitle.transform.localPosition.z);


                _textDesc.transform.localPosition =
                    new Vector3(installBtnLeft, _textTitle.transform.localPosition.y- _textTitle.GetComponent<RectTransform>().rect.height, _textDesc.transform.localPosition.z);
                // The description is hidden if its bottom falls below the install button's top.
                float textDescBottom = _textDesc.transform.localPosition.y-_textDesc.GetComponent<RectTransform>().rect.height;
                float installBtnTop = _btnInstall.transform.localPosition.y+ _btnInstall.GetComponent<RectTransform>().rect.height/2;
                
                //隐藏文本简介
                if (textDescBottom<installBtnTop)
                {
                    _textDesc.gameObject.SetActive(false);
                }
                            
            }
            else
            {
                // Large layout: on tall screens, content is inset top and bottom by half of the
                // area height above NativeBigAdUIAdapter.normalHeight.
                float centerNormalPosition = 0;
                //刘海屏
                if (IsNotchScreen())
                {
                    centerNormalPosition = (adTransm.rect.height - NativeBigAdUIAdapter.normalHeight) / 2;
                }
                _btnInstall.transform.localPosition =
                    new Vector3(0, _btnInstall.GetComponent<RectTransform>().rect.height / 2+20+ centerNormalPosition, _btnInstall.transform.localPosition.z);


                _textTitle.transform.localPosition =
                   new Vector3(0, adTransm.rect.height- centerNormalPosition- _textTitle.GetComponent<RectTransform>().rect.height/2-20, _textTitle.transform.localPosition.z);

                
                // Image height is what remains after the insets, 60 of spacing, the button and the
                // title. With height 310, no inset, button 80 and title 40: 310 - 60 - 80 - 40 =
                // 130, centred at 0 + 30 + 80 + 65 = 175.
                float adMaxHeight = adTransm.rect.height- 2*centerNormalPosition - 2 * 20 - 20-_btnInstall.GetComponent<RectTransform>().rect.height - _textTitle.GetComponent<RectTransform>().rect.height;

                float adWidthScale = (adTransm.rect.width - 2 * 20) / width;
                float adHeightScale = adMaxHeight / height;

                               
                rawImage.SetNativeSize();

                if (adWidthScale >= adHeightScale)
                {
                    rawImage.transform.localScale = Vector3.one * adHeightScale;
                }
                else
                {
                    rawImage.transform.localScale = Vector3.one * adWidthScale;
                }

                
               
                float imageToBottom = centerNormalPosition+20+10+_btnInstall.GetComponent<RectTransform>().rect.height+ adMaxHeight/2;
                rawImage.transform.localPosition =
                    new Vector3(0,   imageToBottom, 0);
             
            }
        }

        yield return null;
    }

    public static bool IsNotchScreen()
    {
        return (Screen.height > Screen.width
            ? (Screen.height * 1f / Screen.width)
            : (Screen.width * 1f / Screen.height)) > (1.9f);
    }

    /// <summary>
    /// A texture created at runtime is not freed with the object, so it is destroyed here. Instance
    /// is then set to null unconditionally.
    /// </summary>
    void OnDestroy()
    {
        if (_rawImage && _rawImage.texture != null)
        {
            Destroy(_rawImage.texture);
        }

        LBNative.Instance.HideBanner();

        Instance = null;
    }

    void OnClickClose()
    {
        LBNative.Instance.HandleActionCallback(0, _nativeAdId, (int) MixedpvTypeId.NativephoneAdCancel);
        Destroy(this.gameObject);
    }


    IEnumerator DelayShowCloseButton()
    {
        yield return new WaitForSeconds(2f);

        _btnClose.gameObject.SetActive(true);
    }


    /// <summary>
    /// Both install buttons send action 3016 and report the click; the large one also sends an
    /// analytics event with the current ad network state.
    /// </summary>
    void OnClickInstall()
    {
        LBNative.Instance.HandleActionCallback(0, _nativeAdId , (int) MixedpvTypeId.NativephoneAdClick);
        LBNative.Instance.ReportNativeAdClick(_nativeAdId);
    }

    void OnClickLargeInstall()
    {
        MagicTavernHelper.Track("banner", 4 , "1",
            "" , LockManager.GetMTAdsNetState() );
        
        LBNative.Instance.HandleActionCallback(0, _nativeAdId, (int) MixedpvTypeId.NativephoneAdClick);
        LBNative.Instance.ReportNativeAdClick(_nativeAdId);
    }
}
