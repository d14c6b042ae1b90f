/*
 * Drives a claim-coin panel whose Get button plays a free reward video. Show fills in the coin
 * icon, the texts and the result callback, then starts the Open coroutine. Start wires the close
 * and Get listeners, builds a looping pulse tween and subscribes to the video-close event, which
 * OnDestroy removes again. Every frame, Update polls video readiness until it becomes true and
 * restyles the button, icon and pulse to match. When the video closes, OnVideoPlayed receives 1 if
 * the reported key is unlocked, otherwise 0.
 */
using System;
using System.Collections;
using DG.Tweening;
using TORVILOR;
using TORVILOR.MODULE;
using UnityEngine;
using UnityEngine.UI;

public class ClaimCoinScript : BasePanel
{
    /// <summary>
    /// Key passed to PlayGetFreeRewardVideo; the close handler instead checks whichever key the
    /// close event reports.
    /// </summary>
    private static readonly string mClaimCoinKey = "claimCoinKey";

    public Image getBtn;
    public Text btnText;
    public Text btnText1;
    public Text btnText2;
    public Text countText;
    public Text coinText;
    public Text closeTextBtn;

    public RawImage videoIcon;
    public RawImage coinIcon;

    /// <summary>
    /// 领取成功以后的回调, 如果看完免费的视频广告 value = 1, 如果是普通广告 value = 0
    /// </summary>
    [NonSerialized]
    public Action<int> OnVideoPlayed;

    /// <summary>
    /// 点击 Get 按钮时的回调, 用来处理需要需要的动画效果
    /// </summary>
    [NonSerialized]
    public Action OnStartPlayGetFreeRewardVideo;

    /// <summary>
    /// 点击 Get 成功, 但是免费视频未就绪的回调
    /// </summary>
    [NonSerialized]
    public Action OnRewardVideoNotReadyClick;

    private Tweener getBtnAnim;

    /// <summary>
    /// Latched true once readiness is seen; only OnClickGet resets it, after which Update polls
    /// again.
    /// </summary>
    private bool isGetFreeRewardVideoReady;

    public void Show(Texture2D coinTex, Action<int> onVideoPlayedCallback, int count, Transform origin = null)
    {
        mOrigin = origin;

        SetBtnText();

        coinIcon.texture = coinTex;
        coinIcon.SetNativeSize();

        OnVideoPlayed = onVideoPlayedCallback;

        coinText.text = I18N.Get("WANT_MORE_COINS");
        coinText.font = I18N.Font();
        countText.text = "+" + count;

        StartCoroutine(Open(origin));
    }

    /// <summary>
    /// With the default false the button shows the connecting label and greys it; with true that
    /// label is blanked and both free labels share one colour.
    /// </summary>
    void SetBtnText(bool isNetworkOK = false)
    {
        btnText.text = isNetworkOK ? "" : I18N.Get("CONNECTING");
        btnText.font = I18N.Font();

        btnText1.text = I18N.Get("GET_FREE1");
        btnText1.font = I18N.Font();

        btnText2.text = isNetworkOK ? I18N.Get("GET_FREE2") : "";
        btnText2.font = I18N.Font();

        if (isNetworkOK)
        {
            btnText1.color = new Color(171f / 255, 101 / 255f, 23 / 255f);
            btnText2.color = btnText1.color;
        }
        else
        {
            btnText.color = new Color(73 / 255f, 73 / 255f, 73 / 255f);
            btnText1.color = btnText.color;
        }
    }

    protected override IEnumerator Start()
    {
        // Stays hidden until the OnOpenReady override shows it again.
        getBtn.gameObject.SetActive(false);

        var closeEvent = EventTriggerListener.Get(closeTextBtn.gameObject).OnUnityClick;
        // Clearing first means only the handler added below stays attached to this trigger.
        closeEvent.RemoveAllListeners();

        closeTextBtn.text = I18N.Get("NO_THANKS");
        closeTextBtn.font = I18N.Font();

        closeEvent.AddListener(() =>
        {
            closeTextBtn.DOKill();
            closeTextBtn.rectTransform.DOShakeScale(0.3f, 1.1f, 2, 0f);
            Close();
        });
        closeTextBtn.transform.localScale = Vector3.zero;
        closeTextBtn.transform.DOScale(Vector3.one, 0).SetEase(Ease.OutBack);

        var getEvent = EventTriggerListener.Get(getBtn.gameObject).OnUnityClick;
        getEvent.RemoveAllListeners();
        getEvent.AddListener(OnClickGet);
        // SetAutoKill(false) keeps this yoyo tween alive, so UpdateGetBtnState can Play and Pause
        // the same instance every frame.
        getBtnAnim = getBtn.rectTransform.DOScale(1.2f, 0.3f).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Yoyo).SetAutoKill(false);

        // Removed in OnDestroy so the event no longer calls into a destroyed panel.
        LBNative.Instance.OnGetFreeRewardVideoClose += OnFreeRewardVideoClose;

        yield return base.Start();
    }

    protected override void OnOpenReady()
    {
        getBtn.gameObject.SetActive(true);
    }

    void Update()
    {
        if (!isGetFreeRewardVideoReady)
        {
            isGetFreeRewardVideoReady = LBNative.Instance.IsGetFreeRewardVideoReady();
        }
        // Runs every frame even after readiness, reloading the button sprite from Resources each
        // time.
        UpdateGetBtnState(isGetFreeRewardVideoReady);
    }

    void OnDestroy()
    {
        LBNative.Instance.OnGetFreeRewardVideoClose -= OnFreeRewardVideoClose;
    }

    void OnFreeRewardVideoClose(string getFreeLockKey, int rewarded)
    {
        bool isUnlocked = LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey);
        if (OnVideoPlayed != null)
        {
            if (isUnlocked)
            {
                OnVideoPlayed(1);
            }
            else
            {
                OnVideoPlayed(0);
            }
        }
    }

    void OnClickGet()
    {
        // The flag is cleared before playing, so a second click cannot request another video until
        // Update sees readiness again.
        if (isGetFreeRewardVideoReady)
        {
            isGetFreeRewardVideoReady = false;
            if (OnStartPlayGetFreeRewardVideo != null)
            {
                OnStartPlayGetFreeRewardVideo();
            }
            LBNative.Instance.PlayGetFreeRewardVideo(mClaimCoinKey, true);
            return;
        }

        // When the video is not ready, only the optional notify callback runs and no video is
        // requested.
        if (OnRewardVideoNotReadyClick != null)
        {
            OnRewardVideoNotReadyClick();
        }
    }

    void UpdateGetBtnState(bool isNetworkOK)
    {
        SetBtnText(isNetworkOK);

        // Texture names encode the variant: "_cn" marks the Chinese icon and "_s" the small one
        // used while not ready. A reload happens only when either part differs; for example,
        // "ads_s" while ready and not Chinese loads ClaimCoin/ads.
        bool isChineseIcon = videoIcon.texture.name.Contains("_cn");
        bool isFullSizeIcon = !videoIcon.texture.name.Contains("_s");
        if (isChineseIcon != I18N.isChinese || isFullSizeIcon != isNetworkOK)
        {
            videoIcon.texture = Resources.Load<Texture2D>("ClaimCoin/ads" + (isNetworkOK ? "" : "_s") + (I18N.isChinese ? "_cn" : ""));
        }

        if (isNetworkOK)
        {
            getBtnAnim.Play();
            getBtn.sprite = Resources.Load<Sprite>("ClaimCoin/f04");
        }
        else
        {
            getBtnAnim.Pause();
            getBtn.sprite = Resources.Load<Sprite>("ClaimCoin/f03");
        }
    }
}
