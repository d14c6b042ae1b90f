using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ColorMyWorld
{
    /// <summary>
    /// The game's button: a press calls onPointDown at once; a click plays the button's sound,
    /// its click effect (a scale bounce, or none) and particle, and calls onTouchAnimDone when the
    /// effect is done. A button that is off (ButtonState(false)) or in its effect takes no new touch;
    /// a touch it took before it was turned off still clicks.
    /// A derived toggle sets itself up through InitParam and takes its clicks through its Toggle.
    /// </summary>
    public class ButtonBase : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        public enum EffectTypes
        {
            NONE,
            SCALE
        }

        private const float SCALE_TIME = 0.1f;

        protected bool canTouch = true;
        [HideInInspector]
        public bool isPlaySound = true;
        [HideInInspector]
        public string voiceKeySelf = "Common:button";

        private bool isEnabled = true;
        private bool isButton;
        private bool pressEnabled;
        private Action<GameObject> onPointDownSelf;
        private Action<GameObject> onTouchAnimDoneSelf;
        private EffectTypes effectTypeSelf = EffectTypes.SCALE;
        private ParticleSystem clickParticleSelf;

        public void InitButton(Action<GameObject> onPointDown, Action<GameObject> onTouchAnimDone = null, EffectTypes effectType = EffectTypes.SCALE, string voiceKey = "Common:button", ParticleSystem clickParticle = null)
        {
            onPointDownSelf = onPointDown;
            isButton = true;
            InitParam(onTouchAnimDone, effectType, voiceKey, clickParticle);
        }

        protected void InitParam(Action<GameObject> onTouchAnimDone, EffectTypes effectType, string voiceKey, ParticleSystem clickParticle)
        {
            onTouchAnimDoneSelf = onTouchAnimDone;
            effectTypeSelf = effectType;
            voiceKeySelf = voiceKey;
            clickParticleSelf = clickParticle;
            canTouch = true;
        }

        public virtual void ButtonState(bool isEnabled)
        {
            this.isEnabled = isEnabled;
        }

        /// <summary>Acts as a click on the button.</summary>
        public void ButtonInvoke(bool isPlay = true)
        {
            isPlaySound = isPlay;
            Clicked();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A press that began enabled ends in a click, even when its own press callback turns the button off.
            pressEnabled = isEnabled;
            if (isEnabled && canTouch && onPointDownSelf != null)
                onPointDownSelf(gameObject);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isButton && pressEnabled)
                Clicked();
        }

        private void Clicked()
        {
            if (!canTouch)
                return;
            if (isPlaySound && !string.IsNullOrEmpty(voiceKeySelf))
                SoundUtil.PlaySoundEffect(voiceKeySelf);
            isPlaySound = true;
            canTouch = false;
            PlayButtonClickAni();
        }

        /// <summary>Plays the click effect, then calls onTouchAnimDone and takes touches again.</summary>
        protected void PlayButtonClickAni()
        {
            if (clickParticleSelf != null)
                clickParticleSelf.Play();
            if (effectTypeSelf == EffectTypes.SCALE && gameObject.activeInHierarchy)
            {
                var sequence = DOTween.Sequence();
                sequence.Append(transform.DOScale(0.9f, SCALE_TIME));
                sequence.Append(transform.DOScale(1f, SCALE_TIME));
                sequence.OnComplete(AnimDone);
            }
            else
            {
                AnimDone();
            }
        }

        private void AnimDone()
        {
            canTouch = true;
            if (onTouchAnimDoneSelf != null)
                onTouchAnimDoneSelf(gameObject);
        }
    }
}
