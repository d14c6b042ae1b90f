/*
 * Pops a dialog panel in and out with scale tweens. Subclasses start the Open coroutine, which
 * covers the panel with a mask to block input, grows the container from zero, runs DoBtnActions
 * and OnOpenReady, and then lifts the mask. Close, reached from the public method or from the
 * close button wired in Start, shrinks the container (moving it toward mOrigin when that is set),
 * calls OnClosed and destroys the object.
 */
using DG.Tweening;
using TORVILOR.MODULE;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BasePanel : MonoBehaviour
{
    public RectTransform container;
    public RectTransform maskLayer;
    public RectTransform maskLoadingLayer;
    public Graphic closeBtn;

    [NonSerialized]
    public Action OnOpened;
    [NonSerialized]
    public Action OnClosed;

    protected Transform mOrigin;
    /// <summary>
    /// Both properties call GetComponent on every access.
    /// </summary>
    private RectTransform mRectTransform { get { return GetComponent<RectTransform>(); } }
    private AudioSource mAudioSource { get { return GetComponent<AudioSource>(); } }

    protected virtual IEnumerator Start ()
    {
        if(closeBtn)
        {
            var onClick = EventTriggerListener.Get(closeBtn.gameObject).OnUnityClick;
            // Clears any listeners already on the button so only this close handler runs.
            onClick.RemoveAllListeners();
            onClick.AddListener(() => {
                PlaySound("close");
                closeBtn.DOKill();
                closeBtn.rectTransform.DOShakeScale(0.3f, 1.1f, 2, 0, true);
                StartCoroutine(Close(mOrigin));
            });
        }
        yield return null;
    }

    protected virtual void OnOpenReady()
    {}

    protected void ChangeMask(bool isOpen, bool isShowLoading = false)
    {
        maskLayer.gameObject.SetActive(isOpen);
        if (maskLoadingLayer)
            maskLoadingLayer.gameObject.SetActive(isShowLoading);
    }

    protected void PlaySound(string clipName)
    {
        // Skips the call while a sound is still playing; the loaded clip is assigned so the next
        // call can unload it.
        if(mAudioSource&& !mAudioSource.isPlaying)
        {
            if (mAudioSource.clip)
                Resources.UnloadAsset(mAudioSource.clip);
            var clip = Resources.Load<AudioClip>(clipName);
            mAudioSource.clip = clip;
            mAudioSource.PlayOneShot(clip);
        }
    }

    private IEnumerator Close(Transform target = null)
    {
        PlaySound("close");
        float time = 0.2f;
        if (time <= 0)
        {
            if (OnClosed != null) OnClosed();
            Destroy(gameObject);
            yield return null;
        }
        else
        { 
            // The mask stays on until the object is destroyed, blocking clicks during the 0.2 s
            // shrink.
            ChangeMask(true);
            if (target)
                container.DOMove(target.position, time);
            yield return container.DOScale(Vector3.zero, time).WaitForCompletion();
            if (OnClosed != null) OnClosed();
            Destroy(gameObject);
        }
    }

    protected IEnumerator Open(Transform target = null)
    {
        ChangeMask(true);
        container.localScale = Vector3.zero;
        if (target)
        {
            mRectTransform.position = target.position;
            // The panel starts at the target's position and slides to 20 units above its anchor
            // while the container grows.
            mRectTransform.DOAnchorPos(Vector2.zero + Vector2.up * 20, 0.5f);
        }
        // Waits one frame before raising OnOpened and starting the scale tween.
        yield return null;
        if (OnOpened != null) OnOpened();
        PlaySound("popup");
        yield return container.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return DoBtnActions();
        OnOpenReady();
        ChangeMask(false);
    }

    protected virtual IEnumerator DoBtnActions()
    {
        yield return null;
    }

    public void Close()
    {
        StartCoroutine(Close(mOrigin));
    }
}
