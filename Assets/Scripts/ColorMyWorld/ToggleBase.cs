/*
 * Makes a ButtonBase drive a Unity Toggle. InitButton stores the click handler, passes the shared
 * settings to InitParam and attaches TgClick to the Toggle's value-changed event. TgClick forwards
 * every change to the handler and, when the toggle turns on, may play the click sound and starts
 * the click animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ColorMyWorld
{
    /// <summary>
    /// toggle基类
    /// </summary>
    public class ToggleBase : ButtonBase
    {
        [HideInInspector]
        public Toggle toggleSelf;

        private Action<GameObject, bool> onPointClickSelf;

        /// <summary>
        /// Does nothing, not even resetting isPlaySound, while canTouch is false. The sound is
        /// skipped while a Loading or Launch instance exists and when voiceKeySelf is empty.
        /// </summary>
        private void TgClick(bool isOn)
        {
            if (!canTouch)
                return;

            if (onPointClickSelf != null)
            {
                onPointClickSelf(this.gameObject, isOn);
            }
            if (isOn)
            {
                if (isPlaySound && voiceKeySelf != "" && Loading.GetInstance() == null && Launch.GetInstance() == null)
                {
                    SoundUtil.PlaySoundEffect(voiceKeySelf);
                }
                canTouch = false;// 防止在动画时频繁点击
                PlayButtonClickAni();
            }
            // Sound suppression set by ButtonInvoke lasts for one change only.
            isPlaySound = true;
        }

        private void InitComponent(ToggleGroup toggleGroup)
        {
            toggleSelf = this.GetComponent<Toggle>();
            if (toggleSelf == null)
            {
                toggleSelf = this.gameObject.AddComponent<Toggle>();
            }
            if (toggleGroup != null)
            {
                toggleSelf.group = toggleGroup;
            }
            // Clearing listeners first keeps repeated InitButton calls from stacking TgClick.
            toggleSelf.onValueChanged.RemoveAllListeners();
            toggleSelf.onValueChanged.AddListener(TgClick);
        }



        public void InitButton(Action<GameObject, bool> onPointClick, Action<GameObject> onTouchAnimDone = null, EffectTypes effectType = EffectTypes.SCALE, string voiceKey = "Common:button", ParticleSystem clickParticle = null, ToggleGroup toggleGroup = null)
        {
            this.onPointClickSelf = onPointClick;
            this.InitParam(onTouchAnimDone, effectType, voiceKey, clickParticle);
            this.InitComponent(toggleGroup);
        }

        public override void ButtonState(bool isEnabled)
        {
            if (toggleSelf != null)
                toggleSelf.interactable = isEnabled;
        }

        /// <summary>
        /// Setting isOn raises onValueChanged only if the value changes. With the same value
        /// TgClick does not run, and isPlaySound keeps the value set here until the next change.
        /// </summary>
        public void ButtonInvoke(bool isOn = true, bool isPlay = false)
        {
            this.isPlaySound = isPlay;

            if (toggleSelf != null)
                toggleSelf.isOn = isOn;
        }
    }
}
