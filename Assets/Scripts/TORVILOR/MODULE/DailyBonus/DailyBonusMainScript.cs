/*
 * Runs a one-shot daily bonus popup and destroys itself when done. Start picks a path: the box
 * panel when DailyBonusHelper.GotDayInx is 4 or more and coinNums has entries, an immediate close
 * when it is 4 or more but coinNums is empty, and otherwise the day panel, where the PreGot day is
 * claimed. After a claim, a get-more button plays a free reward video through LBNative, and
 * OnFreeRewardVideoClose either reclaims the next day or opens another box. Update polls video
 * readiness, restyles the get-more buttons and times out panelMask. Close, thanks and the last day
 * all end in DoPanelClose, which hands mTheGift to DoGiftToLoot and destroys the object.
 */
namespace TORVILOR.MODULE.DailyBonus
{
    using System;
    using System.Collections;
    using ContainerCoreMain;
    using DG.Tweening;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;

    public class DailyBonusMainScript : MonoBehaviour
    {
        public Sprite blockBg;
        public Sprite itemBg;
        public SkeletonGraphic boxAnim;
        public Graphic boxCloseBtn;
        public SortLayerHelperScript successParticle;
        public Image boxGetMoreBtn;
        public RawImage boxVideoIcon;
        public Text boxBtnText;
        public Text boxBtnText1;
        public Text boxBtnText2;
        public RectTransform boxGiftRoot;
        [Space(20)] [Header("Box Panel Objects")]
        public GameObject boxPanel;
        public Text boxPanelTitle;
        public Text boxThanksBtn;
        public Text boxCoinText;
        [Header("The character root")]
        public RectTransform charRoot;
        public Graphic closeBtn;

        [Header("Day Panel Objects")]
        public CanvasGroup dayPanel;
        /// <summary>
        /// One entry per day, indexed like DailyBonusHelper's day indices; DoDaysPanel reads
        /// itemIcons[i] for each entry, so itemIcons needs at least days.Length textures.
        /// </summary>
        public BonusItemScript[] days;
        [NonSerialized]
        public Action<Graphic> DoGiftToLoot;

        public FingerHintScript fingerHint;
        public Image getMoreBtn;
        public RawImage videoIcon;
        public Text btnText;
        public Text btnText1;
        public Text btnText2;
        public RawImage giftItem;

        [Space(20)] [Header("Gift Panel Objects")]
        public GameObject giftPanel;
        public RectTransform giftRoot;
        [NonSerialized]
        public Texture2D[] itemIcons;
        [NonSerialized]
        public Texture2D[] boxGiftIcons;

        [NonSerialized]
        public int[] coinNums;

        /// <summary>
        /// Shown while intro animations, claims or videos run; UpdateState hides it after 5 seconds
        /// of being active.
        /// </summary>
        public RectTransform panelMask;
        public Text panelTitle;

        public Text thanksBtn;
        [NonSerialized]
        public Action OnHideCharacter;
        [NonSerialized]
        public Action OnPanelOpen;
        [NonSerialized]
        public Action OnDailyPanelClose;
        [NonSerialized]
        public Action<int> OnStartPlayGetFreeRewardVideo;
        /// <summary>
        /// Called with a day or box index and a ClaimFrom value cast to int.
        /// </summary>
        [NonSerialized]
        public Action<int, int> OnSaveGiftClaimed;

        [Obsolete("已过时，请使用OnVideoPlayedCallback")]
        public Action<int> OnVideoPlayed;
        /// <summary>
        /// Arguments are the ClaimFrom source, the day index or box index, and whether the key was
        /// unlocked.
        /// </summary>
        public Action<int, int, bool> OnVideoPlayedCallback;

        private string _layerName;

        /// <summary>
        /// Each key goes to PlayGetFreeRewardVideo from its own button and is compared in
        /// OnFreeRewardVideoClose to tell the box and day flows apart.
        /// </summary>
        private const string mBoxGetFreeKey = "BoxGetGift";
        private const string mDayGetFreeKey = "DayGetGift";

        /// <summary>
        /// Seconds left before UpdateState force-hides panelMask.
        /// </summary>
        private float maskDuration = 5;

        /// <summary>
        /// Looping yoyo pulses built with SetAutoKill(false) so UpdateGetBtnState can Pause and
        /// Play them repeatedly without recreating them.
        /// </summary>
        private Tweener getBtnAnim;
        private Tweener boxGetBtnAnim;
        private BonusItemScript theDay;
        /// <summary>
        /// Gift graphic handed to DoGiftToLoot. It is the PreGot day's item, then the next day's
        /// item after a reclaim, then giftItem once a box opens.
        /// </summary>
        private Graphic mTheGift;
        /// <summary>
        /// Latched: UpdateState polls LBNative only while this is false, and a get-more click
        /// clears it before playing a video.
        /// </summary>
        private bool isGetFreeRewardVideoReady;
        /// <summary>
        /// Number of extra boxes opened through videos. It starts at 0 and is reported as the box
        /// index.
        /// </summary>
        private int mToOpenIndex;
        public bool isLandscape;

        public string LayerName
        {
            get { return _layerName; }
            // The setter pushes the layer to child canvases. GetComponentsInChildren without
            // includeInactive skips inactive ones, so DoDaysPanel sets the day panel's first child
            // canvas again after activating it.
            set
            {
                _layerName = value;
                foreach (var item in gameObject.GetComponentsInChildren<Canvas>())
                {
                    item.sortingLayerName = value;
                }
            }
        }

        private AudioSource mAudioSource
        {
            // Looked up on every access, not cached.
            get { return this.GetOrAddComponent<AudioSource>(); }
        }

        /// <summary>
        /// Runs as a coroutine. Example: GotDayInx 4 with three coinNums goes to DoBoxPanel;
        /// GotDayInx 2 goes to DoDaysPanel.
        /// </summary>
        private IEnumerator Start()
        {
            getMoreBtn.transform.localScale = Vector3.zero;

            // Blocks input during the intro; it is hidden again once the chosen panel coroutine
            // returns.
            panelMask.gameObject.SetActive(true);
            PlaySound(DailyBonusHelper.GetSoundName(DailyBonusHelper.AUDIO_COME_TOMORROW));
            if (DailyBonusHelper.GotDayInx >= 4)
            {
                if (coinNums.IsNotEmpty())
                {
                    yield return DoBoxPanel();
                }
                else
                {
                    yield return DoPanelClose();
                }
            }
            else
            {
                yield return DoDaysPanel();
            }

            panelMask.gameObject.SetActive(false);
            yield return null;
            // Subscribed only after the intro, and removed in OnDestroy so the native event does
            // not call back into a destroyed object.
            LBNative.Instance.OnGetFreeRewardVideoClose += OnFreeRewardVideoClose;

            if (OnPanelOpen != null)
                OnPanelOpen();
        }

        /// <summary>
        /// The box scales from 0 to 0.8 with OutBack over 0.3 s, then becomes clickable through
        /// OnClickGiftBox. The three buttons stay inactive here; DoBoxClaimGift activates them
        /// after the box is opened.
        /// </summary>
        private IEnumerator DoBoxPanel()
        {
            boxPanelTitle.text = DailyBonusHelper.PanelTitle;
            boxPanelTitle.font = DailyBonusHelper.GetFont();
            boxThanksBtn.text = DailyBonusHelper.BtnThanksText;
            boxThanksBtn.font = DailyBonusHelper.GetFont();

            fingerHint.HideFinger();
            boxGiftRoot.gameObject.SetActive(false);
            boxPanel.gameObject.SetActive(true);
            boxAnim.gameObject.SetActive(true);
            boxCloseBtn.gameObject.SetActive(false);
            boxThanksBtn.gameObject.SetActive(false);
            boxGetMoreBtn.gameObject.SetActive(false);

            boxAnim.transform.localScale = Vector3.zero;

            yield return boxAnim.transform.DOScale(Vector3.one * 0.8f, 0.3F).SetEase(Ease.OutBack).WaitForCompletion();

            var boxBtn = EventTriggerListener.Get(boxAnim.gameObject);
            // Clears earlier listeners so a repeated setup cannot make one tap claim twice.
            boxBtn.OnUnityClick.RemoveAllListeners();
            boxBtn.OnUnityClick.AddListener(OnClickGiftBox);

            boxAnim.AnimationState.SetAnimation(1, "aniIdle", true);

            fingerHint.SetFingerClickTarget(boxAnim.transform, Vector3.zero);
            yield return new WaitForSeconds(2.0f);

            // Wired after a 2 s pause; HideBoxPanelBtns is the close action, and the get-more
            // button uses the box key.
            SetPanelBtnActions(boxCloseBtn, boxThanksBtn, boxGetMoreBtn, HideBoxPanelBtns);
        }

        private IEnumerator DoDaysPanel()
        {
            dayPanel.gameObject.SetActive(true);
            // Activating dayPanel does not trigger the LayerName setter, so the first child canvas
            // is given the layer explicitly.
            dayPanel.transform.GetChild(0).GetComponent<Canvas>().sortingLayerName = LayerName;

            panelTitle.text = DailyBonusHelper.PanelTitle;
            panelTitle.font = DailyBonusHelper.GetFont();
            thanksBtn.text = DailyBonusHelper.BtnThanksText;
            thanksBtn.font = DailyBonusHelper.GetFont();

            // Wired while the buttons are still hidden; OnDayGiftFinishMove shows them after the
            // claim animation.
            SetPanelBtnActions(closeBtn, thanksBtn, getMoreBtn, HideGiftPanelBtns);

            giftPanel.SetActive(false);
            closeBtn.gameObject.SetActive(false);
            thanksBtn.gameObject.SetActive(false);
            getMoreBtn.gameObject.SetActive(false);

            // Each day is shown in its own coroutine, staggered by DailyBonusHelper.QuarterSecond,
            // so days appear one after another.
            for (var i = 0; i < days.Length; i++)
            {
                var state = DailyBonusHelper.GetItemState(i);
                // The last day whose state is PreGot becomes the claimable day and finger target.
                if (state == ItemState.PreGot)
                    theDay = days[i];

                StartCoroutine(days[i].Show(LayerName, I18N.Font(true), DailyBonusHelper.GetNameOfDay(i), DailyBonusHelper.GetNameOfDayColor(i), itemIcons[i], state, blockBg,
                    itemBg, giftRoot, () =>
                    {
                        panelMask.gameObject.SetActive(true);
                        DailyBonusHelper.SetItemGot();
                        if (OnSaveGiftClaimed != null)
                            OnSaveGiftClaimed(DailyBonusHelper.GotDayInx, (int)ClaimFrom.Day);

                        for (var j = 0; j < days.Length; j++)
                        {
                            var tempState = DailyBonusHelper.GetItemState(j);
                            days[j].SetState(tempState);
                        }
                        giftPanel.SetActive(true);
                        PlaySound("bling1");
                        fingerHint.HideFinger();
                    }, OnDayGiftFinishMove, () =>
                    {
                    }));

                // Stagger between consecutive day cards.
                yield return DailyBonusHelper.QuarterSecond;
            }

            mTheGift = theDay.item;
            fingerHint.SetFingerClickTarget(theDay.item.transform, new Vector3(0.3F, -0.4F));

            yield return null;
        }

        /// <summary>
        /// Runs after the claimed gift finishes moving. With 7 days, GotDayInx 6 meets days.Length
        /// - 1 and closes at once; any earlier day shows close, thanks and get-more.
        /// </summary>
        private IEnumerator OnDayGiftFinishMove()
        {
            PlaySound(DailyBonusHelper.GetSoundName(DailyBonusHelper.AUDIO_CHEERS_GIFT));

            if (DailyBonusHelper.GotDayInx >= days.Length - 1)
            {
                closeBtn.gameObject.SetActive(false);
                thanksBtn.gameObject.SetActive(false);
                getMoreBtn.gameObject.SetActive(false);
                yield return DoPanelClose();
            }
            else
            {
                closeBtn.gameObject.SetActive(true);
                thanksBtn.gameObject.SetActive(true);
                getMoreBtn.gameObject.SetActive(true);
                getMoreBtn.transform.localScale = Vector3.one;
                // Kills any running scale tween before the new pulse is created, so two tweens do
                // not fight over the scale.
                getMoreBtn.transform.DOKill();
                getBtnAnim = getMoreBtn.rectTransform.DOScale(1.2f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);

                closeBtn.transform.localScale = Vector3.zero;

                // Forced so the icon, text and sprite are set and the new getBtnAnim is played or
                // paused at once, even if the icon already looks current.
                UpdateState(true);

                // Thanks starts fully transparent and snaps visible after 2 s through a
                // zero-length fade; the close button grows in from scale 0.
                var color = thanksBtn.color;
                color.a = 0;
                thanksBtn.color = color;
                getMoreBtn.transform.localScale = Vector3.one;
                getMoreBtn.color = Color.white;

                var gotDayFingerPos = isLandscape ? new Vector3(2.4f, -0.2f) : new Vector3(1, -0.2f);
                // The last lambda reads isGetFreeRewardVideoReady when it is called, not when the
                // hint is set up.
                fingerHint.SetFingerClickTarget(getMoreBtn.transform, gotDayFingerPos, (isShow) => { }, () => isGetFreeRewardVideoReady);

                yield return new WaitForSeconds(2.0f);

                yield return thanksBtn.DOFade(1, 0).WaitForCompletion();
                yield return closeBtn.transform.DOScale(1f, 0.5F).SetEase(Ease.OutBack);
                panelMask.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            UpdateState(false);
        }

        /// <summary>
        /// Shared by Update and the claim coroutines; forceUpdate restyles the active get-more
        /// buttons even when the texture name already matches.
        /// </summary>
        private void UpdateState(bool forceUpdate)
        {
            if (!isGetFreeRewardVideoReady)
                isGetFreeRewardVideoReady = LBNative.Instance.IsGetFreeRewardVideoReady();

            // Only active buttons are restyled, so the day and box buttons can share this
            // per-frame path.
            if (getMoreBtn.gameObject.activeInHierarchy)
            {
                UpdateGetBtnState(getMoreBtn, videoIcon, btnText, btnText1, btnText2, getBtnAnim, isGetFreeRewardVideoReady, forceUpdate);
            }

            if (boxGetMoreBtn.gameObject.activeInHierarchy)
            {
                UpdateGetBtnState(boxGetMoreBtn, boxVideoIcon, boxBtnText, boxBtnText1, boxBtnText2, boxGetBtnAnim, isGetFreeRewardVideoReady, forceUpdate);
            }

            if (panelMask.gameObject.activeSelf)
            {
                // Re-arms a spent timer. The timer is reset only on expiry, so a mask hidden by
                // other code and shown again keeps its remaining time.
                if (maskDuration <= 0)
                    maskDuration = 5;

                maskDuration -= Time.deltaTime;

                // Example: the mask shown at 5 s and left up for about 5 s of frames reaches 0, is
                // hidden, and the timer rearms to 5.
                if (maskDuration <= 0)
                {
                    maskDuration = 5;
                    panelMask.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Not ready: btnText shows CONNECTING and btnText2 is empty, tinted grey. Ready: btnText
        /// is empty and btnText2 shows GET_FREE2, tinted brown. Alpha is kept from the current
        /// color so running fades are not undone.
        /// </summary>
        private void SetBtnText(Text btnText, Text btnText1, Text btnText2, bool isNetworkOK = false)
        {
            btnText.text = isNetworkOK ? "" : I18N.Get("CONNECTING");
            btnText.font = I18N.Font(true);
            btnText1.text = I18N.Get("GET_FREE1");
            btnText1.font = I18N.Font(true);
            btnText2.text = isNetworkOK ? I18N.Get("GET_FREE2") : "";
            btnText2.font = I18N.Font(true);

            if (isNetworkOK)
            {
                btnText1.color = new Color(0.67f, 0.396f, 0.09f, btnText1.color.a);
                btnText2.color = btnText1.color;
            }
            else
            {
                btnText.color = new Color(0.286f, 0.286f, 0.286f, btnText.color.a);
                btnText1.color = btnText.color;
            }
        }

        /// <summary>
        /// Reads the shown state back from the texture name: "_cn" for Chinese and "_s" for not
        /// ready. Example: texture "ads_s" while ready gives bNetworkOK false, a mismatch, so
        /// "ClaimCoin/ads" (plus "_cn" if Chinese) is loaded and the pulse plays.
        /// </summary>
        private void UpdateGetBtnState(Image getBtn, RawImage videoIcon, Text btnText, Text btnText1, Text btnText2, Tweener getBtnAnim, bool isNetworkOK, bool foreceUpdate = false)
        {
            var bChinese = videoIcon.texture.name.Contains("_cn");
            var bNetworkOK = !videoIcon.texture.name.Contains("_s");
            if ((bChinese != I18N.isChinese || bNetworkOK != isNetworkOK) || foreceUpdate)
            {
                videoIcon.texture = Resources.Load<Texture2D>("ClaimCoin/ads" + (!isNetworkOK ? "_s" : "") + (I18N.isChinese ? "_cn" : ""));
                SetBtnText(btnText, btnText1, btnText2, isNetworkOK);
                if (isNetworkOK)
                {
                    // This receives the field's value at call time, so it acts on the tween
                    // created just before the forced UpdateState.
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

        /// <summary>
        /// Replaces every listener, so each object has exactly one click action after this call.
        /// </summary>
        private void SetClickAction(GameObject go, Action action)
        {
            var evt = EventTriggerListener.Get(go);
            evt.OnUnityClick.RemoveAllListeners();
            evt.OnUnityClick.AddListener(() => { action(); });
        }

        /// <summary>
        /// Close and thanks drop their own listener on the first click, so repeated taps run
        /// hideAction only once, after a 0.2 s shake.
        /// </summary>
        private void SetPanelBtnActions(Graphic closeBtn, Graphic thanksBtn, Graphic getMoreBtn, Action hideAction)
        {
            SetClickAction(closeBtn.gameObject, () =>
            {
                EventTriggerListener.Get(closeBtn.gameObject).OnUnityClick.RemoveAllListeners();
                closeBtn.rectTransform.DOShakeScale(0.2f, 0.3f, 50).OnComplete(() => {
                    hideAction();
                });
            });
            SetClickAction(thanksBtn.gameObject, () =>
            {
                EventTriggerListener.Get(thanksBtn.gameObject).OnUnityClick.RemoveAllListeners();
                thanksBtn.rectTransform.DOShakeScale(0.2f, 0.3f, 50).OnComplete(() => {
                    hideAction();
                });
            });
            // A reference check against the day panel's button picks the flow: the day button
            // reports 0 and plays with the day key, while the box button reports 1 and uses the
            // box key.
            if (getMoreBtn == this.getMoreBtn)
                SetClickAction(getMoreBtn.gameObject, () =>
                {
                    fingerHint.HideFinger();
                    if (isGetFreeRewardVideoReady)
                    {
                        // Cleared before playing, so further taps are ignored until UpdateState
                        // polls readiness again.
                        isGetFreeRewardVideoReady = false;

                        panelMask.gameObject.SetActive(true);
                        if (OnStartPlayGetFreeRewardVideo != null)
                            OnStartPlayGetFreeRewardVideo(0);
                        LBNative.Instance.PlayGetFreeRewardVideo(mDayGetFreeKey);
                    }
                });
            else
                SetClickAction(getMoreBtn.gameObject, () =>
                {
                    fingerHint.HideFinger();
                    if (isGetFreeRewardVideoReady)
                    {
                        isGetFreeRewardVideoReady = false;

                        panelMask.gameObject.SetActive(true);
                        if (OnStartPlayGetFreeRewardVideo != null)
                            OnStartPlayGetFreeRewardVideo(1);
                        LBNative.Instance.PlayGetFreeRewardVideo(mBoxGetFreeKey);
                    }
                });
        }


        private void OnDestroy()
        {
            LBNative.Instance.OnGetFreeRewardVideoClose -= OnFreeRewardVideoClose;
        }

        /// <summary>
        /// Unlock status comes from LBNative.IsGetFreeUnlocked for the returned key, not from the
        /// rewarded argument.
        /// </summary>
        private void OnFreeRewardVideoClose(string getFreeLockKey, int rewarded)
        {
            var isUnlocked = LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey);

            if (OnVideoPlayed != null)
            {
                if (isUnlocked)
                    OnVideoPlayed(1);
                else
                    OnVideoPlayed(0);
            }

            if (OnVideoPlayedCallback != null)
            {
                if (getFreeLockKey == mDayGetFreeKey)
                    OnVideoPlayedCallback((int)ClaimFrom.DayMore, DailyBonusHelper.GotDayInx, isUnlocked);
                else
                    OnVideoPlayedCallback((int)ClaimFrom.BoxMore, mToOpenIndex, isUnlocked);
            }

            if (isUnlocked)
            {
                panelMask.gameObject.SetActive(true);
                fingerHint.HideFinger();
                var isDayGetFree = getFreeLockKey == mDayGetFreeKey;
                var isBoxGetFree = getFreeLockKey == mBoxGetFreeKey;
                // The day key reclaims the next day. The box key increments mToOpenIndex, reports
                // the new value and opens another box after a 0.6 s idle.
                if (isDayGetFree)
                    StartCoroutine(DoReclaimDayGift());
                else if (isBoxGetFree)
                {
                    mToOpenIndex++;
                    if (OnSaveGiftClaimed != null)
                        OnSaveGiftClaimed(mToOpenIndex, (int)ClaimFrom.BoxMore);
                    StartCoroutine(DoBoxClaimGift(0.6f));
                }
            }
            else
            {
                // Without an unlock the mask is lifted so the buttons can be used again.
                panelMask.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the last claimed item to its day background and resizes it to fit the
        /// orientation's ITEM_BOUND. It then claims GotDayInx + 1, which exists because
        /// OnDayGiftFinishMove shows the button only before the last day.
        /// </summary>
        private IEnumerator DoReclaimDayGift()
        {
            getMoreBtn.transform.localScale = Vector3.zero;
            yield return thanksBtn.DOFade(0, 0.2f).WaitForCompletion();
            yield return null;
            var theLastGotDay = days[DailyBonusHelper.GotDayInx];
            var theLastGotItem = theLastGotDay.item;
            theLastGotItem.transform.SetParent(theLastGotDay.itemBg.transform);
            // Without a texture the reclaim stops here and only the mask is lifted.
            if (theLastGotItem.texture == null)
            {
                panelMask.gameObject.SetActive(false);
                yield break;
            }
            theLastGotItem.transform.localPosition = Vector3.zero;
            theLastGotItem.rectTransform.sizeDelta = isLandscape ?
                theLastGotItem.texture.BestFit(DailyBonusHelper.ITEM_BOUND.x, DailyBonusHelper.ITEM_BOUND.y).size : theLastGotItem.texture.BestFit(DailyBonusHelper.ITEM_BOUND_PORTRAIT.x, DailyBonusHelper.ITEM_BOUND_PORTRAIT.y).size;
            var canvas = theLastGotItem.GetComponent<Canvas>();
            if (canvas)
                canvas.overrideSorting = false;

            var theNextGotDay = days[DailyBonusHelper.GotDayInx + 1];
            DailyBonusHelper.SetItemGot();
            if (OnSaveGiftClaimed != null)
                OnSaveGiftClaimed(DailyBonusHelper.GotDayInx, (int)ClaimFrom.DayMore);
            yield return theNextGotDay.DoGotEffect();
            mTheGift = theNextGotDay.item;
            // The helper's new progress is reapplied to every day, as after the first claim.
            for (var j = 0; j < days.Length; j++)
            {
                var tempState = DailyBonusHelper.GetItemState(j);
                days[j].SetState(tempState);
            }
            panelMask.gameObject.SetActive(false);
        }


        public void SetCamera(Camera camera)
        {
            GetComponent<Canvas>().worldCamera = camera;
        }

        /// <summary>
        /// Shows the particle on this panel's layer with an order value of 200.
        /// </summary>
        private void PlaySuccessParticle()
        {
            successParticle.gameObject.SetActive(true);
            successParticle.LayerName = LayerName;
            successParticle.LayerValue = 200;
        }

        /// <summary>
        /// Loads from Resources/Sounds, and skips the clip when the source is already playing.
        /// Overlapping cues are dropped, not queued.
        /// </summary>
        private void PlaySound(string clipName)
        {
            var clip = Resources.Load<AudioClip>("Sounds/" + clipName);
            if (clip && !mAudioSource.isPlaying)
                mAudioSource.PlayOneShot(clip);
        }

        /// <summary>
        /// Removes the listeners and starts 0.5 s fades that run alongside DoPanelClose, which
        /// waits at least that long.
        /// </summary>
        private void HideGiftPanelBtns()
        {
            fingerHint.HideFinger();
            EventTriggerListener.Remove(closeBtn);
            EventTriggerListener.Remove(thanksBtn);
            EventTriggerListener.Remove(getMoreBtn);
            closeBtn.DOFade(0, 0.5F);
            thanksBtn.DOFade(0, 0.5F);
            getMoreBtn.DOFade(0, 0.5F);
            videoIcon.DOFade(0, 0.5F);
            btnText.DOFade(0, 0.5F);
            btnText1.DOFade(0, 0.5F);
            btnText2.DOFade(0, 0.5F);
            var giftRoot = this.giftRoot.gameObject.GetComponent<Graphic>();
            giftRoot.DOKill();
            giftRoot.DOFade(0, 0.5F);
            StartCoroutine(DoPanelClose());
        }

        /// <summary>
        /// Box-panel version of HideGiftPanelBtns; it also fades the box title.
        /// </summary>
        private void HideBoxPanelBtns()
        {
            fingerHint.HideFinger();
            EventTriggerListener.Remove(boxCloseBtn);
            EventTriggerListener.Remove(boxThanksBtn);
            EventTriggerListener.Remove(boxGetMoreBtn);
            boxCloseBtn.DOFade(0, 0.5F);
            boxThanksBtn.DOFade(0, 0.5F);
            boxGetMoreBtn.DOFade(0, 0.5F);
            boxVideoIcon.DOFade(0, 0.5F);
            boxBtnText.DOFade(0, 0.5F);
            boxBtnText1.DOFade(0, 0.5F);
            boxBtnText2.DOFade(0, 0.5F);
            boxPanelTitle.DOFade(0, 0.5F);
            var giftRoot = boxGiftRoot.gameObject.GetComponent<Graphic>();
            giftRoot.DOKill();
            giftRoot.DOFade(0, 0.5F);
            StartCoroutine(DoPanelClose());
        }

        /// <summary>
        /// Fades dayPanel alpha over 0.5 s, even on the box path, then waits 2.2 s. Destroy takes
        /// effect at the end of the frame, so the finger is still hidden and OnDailyPanelClose
        /// still fires after DoGiftToLoot.
        /// </summary>
        private IEnumerator DoPanelClose()
        {
            PlaySound("bling2");
            PlaySuccessParticle();
            if (OnHideCharacter != null)
                OnHideCharacter();

            yield return DOTween.To(() => dayPanel.alpha, (t) => dayPanel.alpha = t, 0, 0.5F).WaitForCompletion();
            yield return new WaitForSeconds(2.2f);
            dayPanel.gameObject.SetActive(false);

            if (DoGiftToLoot != null)
            {
                DoGiftToLoot(mTheGift);
                Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            fingerHint.HideFinger();

            if (OnDailyPanelClose != null)
                OnDailyPanelClose();
        }

        private int BoxOpenIndex
        {
            get
            {
                // Wraps the count. Example: 3 icons with mToOpenIndex 4 gives index 1. With no
                // icons it returns 0.
                return boxGiftIcons.Length == 0 ? 0 : mToOpenIndex % boxGiftIcons.Length;
            }
        }

        /// <summary>
        /// Removes the box's listener so it can be opened once, reports index 0 with ClaimFrom.Box
        /// and saves the claim date. The first open has no idle delay.
        /// </summary>
        private void OnClickGiftBox()
        {
            EventTriggerListener.Get(boxAnim.gameObject).OnUnityClick.RemoveAllListeners();
            if (OnSaveGiftClaimed != null)
                OnSaveGiftClaimed(mToOpenIndex, (int)ClaimFrom.Box);

            PlaySound("Common_021");
            DailyBonusHelper.SaveClaimedDate();
            StartCoroutine(DoBoxClaimGift(mToOpenIndex == 0 ? 0 : 1.3F));
        }

        /// <summary>
        /// A nonzero t plays one idle cycle and waits t seconds before the open animation. The
        /// buttons start transparent and fade in only after the box drops away.
        /// </summary>
        private IEnumerator DoBoxClaimGift(float t = 0)
        {
            boxThanksBtn.gameObject.SetActive(true);
            boxCloseBtn.gameObject.SetActive(true);
            var color = boxThanksBtn.color;
            color.a = 0;
            boxThanksBtn.color = color;
            boxCloseBtn.color = color;
            boxGetMoreBtn.gameObject.SetActive(true);

            boxGetMoreBtn.transform.localScale = Vector3.one;
            boxGetMoreBtn.transform.DOKill();
            boxGetBtnAnim = boxGetMoreBtn.rectTransform.DOScale(1.2f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
            UpdateState(true);
            boxGiftRoot.transform.localScale = Vector3.zero;
            fingerHint.HideFinger();

            PlaySound("bling1");
            giftItem.gameObject.SetActive(true);
            // The icon and the coin amount come from the same wrapped index.
            giftItem.texture = boxGiftIcons[BoxOpenIndex];
            giftItem.SetNativeSize();
            giftItem.color = Color.white;
            giftItem.rectTransform.sizeDelta = isLandscape ?
                giftItem.texture.BestFit(DailyBonusHelper.ITEM_BOUND.x, DailyBonusHelper.ITEM_BOUND.y).size : giftItem.texture.BestFit(DailyBonusHelper.ITEM_BOUND_PORTRAIT.x, DailyBonusHelper.ITEM_BOUND_PORTRAIT.y).size;

            // Coin text is shown only for a positive amount.
            if (coinNums[BoxOpenIndex] > 0)
            {
                boxCoinText.gameObject.SetActive(true);
                boxCoinText.text = "+ " + coinNums[BoxOpenIndex];
                boxCoinText.font = DailyBonusHelper.GetFont();
            }
            else
            {
                boxCoinText.gameObject.SetActive(false);
            }

            boxGiftRoot.gameObject.SetActive(true);
            // Resets the box position, because a previous open slid it to y -2000.
            boxAnim.rectTransform.anchoredPosition = Vector2.zero;
            if (t != 0)
            {
                boxAnim.AnimationState.SetAnimation(1, "aniIdle", false);
                yield return new WaitForSeconds(t);
            }
            boxAnim.AnimationState.SetAnimation(1, "aniOpen", false);
            yield return boxGiftRoot.transform.DOScale(1, 0.83F).SetEase(Ease.OutBack).WaitForCompletion();
            panelMask.gameObject.SetActive(false);
            mTheGift = giftItem;
            // Endless breathing scale on the revealed gift; it is not killed before the object is
            // destroyed.
            giftItem.transform.DOScale(0.93f, 1.0f).SetEase(Ease.InOutSine).SetLoops(int.MaxValue, LoopType.Yoyo);
            // Waits 0.2 s, then slides the box off screen over 0.5 s before the cheer sound and
            // the button fades.
            yield return boxAnim.rectTransform.DOAnchorPosY(-2000, 0.5F).SetEase(Ease.InBack).SetDelay(0.2F).WaitForCompletion();
            PlaySound(DailyBonusHelper.GetSoundName(DailyBonusHelper.AUDIO_CHEERS_BOX));
            boxGetMoreBtn.transform.localScale = Vector3.one;
            boxGetMoreBtn.color = Color.white;
            boxCloseBtn.DOFade(1, 0.5F).SetDelay(0.4F);
            yield return boxThanksBtn.DOFade(1, 0.5F).SetDelay(0.4F).WaitForCompletion();

            var gotBoxFingerPos = isLandscape ? new Vector3(2.4f, -0.2f) : new Vector3(1, -0.2f);
            fingerHint.SetFingerClickTarget(boxGetMoreBtn.transform, gotBoxFingerPos, (isShow) => { }, () => isGetFreeRewardVideoReady);
        }
    }
}
