/*
 * Runs a full-screen UI panel: Awake fits it to the screen's aspect ratio and hides it, Open fades
 * it in and then enables input, and Close fades it out and destroys the object. Open and Close
 * each raise their begin callback first and their end callback once the panel is fully shown or
 * hidden. LockTouch and UnlockTouch share a counter, so input stays off until every lock is
 * released. The aspect ratios are static, so the most recent Awake of any panel sets the values
 * that LoadParticle reads.
 */
using TORVILOR;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BaseFullScreenPanel : MonoBehaviour
{
    [NonSerialized]
    public Action OnBeginOpen;
    [NonSerialized]
    public Action OnEndOpen;
    [NonSerialized]
    public Action OnBeginClose;
    [NonSerialized]
    public Action OnEndClose;

    public Canvas         RootCanvas;
    public CanvasScaler   RootCanvasScaler;
    public CanvasGroup    ContainerCanvasGroup;
    public Transform BgImgNode;
    public Transform EntityNode;
    private int            _mLockCount;
    private AudioSource    _mAudioSource;
    private static float          _mCurResolutionRatio, _mReferenceResolutionRatio, _mFitRatio;

    protected virtual void Awake()
    {
        _mCurResolutionRatio       = (float) Screen.width / Screen.height;
        _mReferenceResolutionRatio = RootCanvasScaler.referenceResolution.x / RootCanvasScaler.referenceResolution.y;
        // Example: a 1080x1920 reference gives 0.5625 and a 1080x2400 screen gives 0.45, so the
        // fit ratio is 1.25 and the background is scaled up to cover the taller screen; a
        // 1440x1920 screen (0.75) gives a ratio of 0.75 and shrinks the entity node instead.
        _mFitRatio                 = _mReferenceResolutionRatio / _mCurResolutionRatio;
        if (_mCurResolutionRatio > _mReferenceResolutionRatio)
        {
            EntityNode.localScale = _mFitRatio * EntityNode.localScale;
        }
        else if (_mCurResolutionRatio < _mReferenceResolutionRatio)
        {
            BgImgNode.localScale = _mFitRatio * BgImgNode.localScale;
        }

        // The panel starts hidden and unclickable until Open is called.
        ContainerCanvasGroup.alpha        = 0;
        ContainerCanvasGroup.interactable = false;
        ContainerCanvasGroup.blocksRaycasts = false;
        _mAudioSource                     = transform.GetComponent<AudioSource>();
    }

    protected virtual void OnDestroy()
    {
        DOTween.Kill(ContainerCanvasGroup);
        DOTween.Kill(transform);
    }

    public virtual void Open(bool withAnime = true)
    {
        OnBeginOpen?.Invoke();
        if (withAnime)
        {
            PlaySound("popup");
            // Reset to transparent and non-interactive so the fade starts from zero even if the
            // panel was already visible.
            ContainerCanvasGroup.alpha        = 0;
            ContainerCanvasGroup.interactable = false;
            ContainerCanvasGroup.blocksRaycasts = false;
            ContainerCanvasGroup.DOFade(1, 0.5f).SetAutoKill(true).onComplete = () =>
            {
                ContainerCanvasGroup.interactable = true;
                ContainerCanvasGroup.blocksRaycasts = true;
                OnEndOpen?.Invoke();
            };
        }
        else
        {
            ContainerCanvasGroup.alpha        = 1;
            ContainerCanvasGroup.interactable = true;
            ContainerCanvasGroup.blocksRaycasts = true;
            OnEndOpen?.Invoke();
        }
    }

    public virtual void Close(bool withAnime = true)
    {
        OnBeginClose?.Invoke();
        if (withAnime)
        {
            PlaySound("close");
            // Input is cut at once so nothing can be clicked during the 0.5 s fade; the object is
            // destroyed only after the fade and OnEndClose.
            ContainerCanvasGroup.interactable = false;
            ContainerCanvasGroup.blocksRaycasts = false;
            ContainerCanvasGroup.DOFade(0, 0.5f).SetAutoKill(true).onComplete = () =>
            {
                OnEndClose?.Invoke();
                Destroy(gameObject);
            };
        }
        else
        {
            ContainerCanvasGroup.alpha        = 0;
            ContainerCanvasGroup.interactable = false;
            ContainerCanvasGroup.blocksRaycasts = false;
            OnEndClose?.Invoke();
            Destroy(gameObject);
        }
    }

    public void LockTouch()
    {
        _mLockCount ++;
        ContainerCanvasGroup.interactable   = false;
        ContainerCanvasGroup.blocksRaycasts = false;
    }

    public void UnlockTouch()
    {
        // Clamped at zero, so an unlock with no matching lock leaves no credit that would cancel a
        // later LockTouch.
        _mLockCount --;
        _mLockCount                         = _mLockCount < 0 ? 0 : _mLockCount;
        ContainerCanvasGroup.interactable   = _mLockCount == 0;
        ContainerCanvasGroup.blocksRaycasts = _mLockCount == 0;
    }

    protected void PlaySound(string clipPath)
    {
        if(_mAudioSource)
        {
            // Whatever clip is assigned to the source is unloaded before the named clip is loaded
            // from a Resources folder; PlayOneShot plays the new clip without assigning it.
            if(_mAudioSource.clip)
                Resources.UnloadAsset(_mAudioSource.clip);

            var clip = Resources.Load<AudioClip>(clipPath);
            _mAudioSource.PlayOneShot(clip);
        }
    }

    protected ParticleSystem LoadParticle(string particlePath,Transform parent)
    {
        var ps = Instantiate(Resources.Load<GameObject>(particlePath),parent).GetComponent<ParticleSystem>();
        if (_mCurResolutionRatio > _mReferenceResolutionRatio)
        {
            ps.transform.localScale = ps.transform.localScale * 1 / _mFitRatio * _mFitRatio;
        }
        else if (_mCurResolutionRatio < _mReferenceResolutionRatio)
        {
            // On a taller screen the particle is divided by the fit ratio, so a ratio of 1.25
            // gives a scale of 0.8.
            ps.transform.localScale = ps.transform.localScale * 1 / _mFitRatio;
        }

        return ps;
    }
}
