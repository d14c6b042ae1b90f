/*
 * Drives the color-bomb tool button: it shows the stored bomb count and, when the count is above
 * zero, spends one and starts the bomb through the scene manager; otherwise it offers a reward
 * video that grants RewardNum more. Init must run before any click, because it stores the
 * DoodleSceneManager that the handlers use. It also subscribes to IsColorBomb, so a true value
 * masks the scene buttons. AddNum credits the count at once, plays a fly-in of reward icons,
 * counts the label up and then re-enables the button.
 */
using DG.Tweening;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class ColorBombButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject adFlag;
        [SerializeField]
        private GameObject circleBg;
        [SerializeField]
        private ButtonBase btnColorBomb;
        [SerializeField]
        private Text txNum;
        [SerializeField]
        private Spine.Unity.SkeletonGraphic btnAutoDrawAni;
        [SerializeField]
        private GameObject rewordGo;
        /// <summary>
        /// Count granted for each reward video that is confirmed unlocked. AddNum also starts the
        /// label count-up this many below the new total.
        /// </summary>
        [SerializeField]
        private int RewardNum = 1;

        private List<RectTransform> listReward = new List<RectTransform>();

        [HideInInspector]
        public int drawCount = 15;

        private BoolReactiveProperty isColorBomb = new BoolReactiveProperty(false);
        public BoolReactiveProperty IsColorBomb
        {
            get
            {
                return isColorBomb;
            }
            set
            {
                isColorBomb = value;
            }
        }
        DoodleSceneManager manager;
        Coroutine m_timeCount;

        public void Init(DoodleSceneManager manager)
        {
            this.manager = manager;
            UpdateNum();
            // UniRx emits the current value on subscribe, so Init unmasks the scene buttons at
            // once. AddTo ends the subscription when this GameObject is destroyed.
            isColorBomb.Subscribe(b =>
            {
                if (b)
                {
                    manager.MaskBtns(true);
                }
                else
                {
                    manager.MaskBtns(false);
                }

            }).AddTo(this);
            btnColorBomb.InitButton((btn) =>
            {
                // Clicks are ignored while the color bar is not ready. ColorBar.PopItem clears
                // this flag during an animated removal.
                if ((!manager.isColorBarReady)) return;
                if (LocalStorage.GetToolNum(ePropsType.ColorBomb) > 0)
                {
                    // When stock is available, a click while IsColorBomb is true returns before
                    // anything is spent.
                    if (isColorBomb.Value)
                    {
                        return;
                    }

                    this.manager.TexRoot.UseColorBomb();

                    UseNum();
                    ParseJsonData.artistCorrespondThemeDic.TryGetValue(manager.RKey,out string theme);
                    MagicTavernHelper.Track("useHint", manager.RKey,theme, manager.SvgTexture.MTextureMsg.GetProcess(), 3);
                }
                else
                {
                    // With no stock and a network, this registers a handler that grants RewardNum
                    // only when the reward is reported unlocked, tags the ad source as the bomb,
                    // and then plays the video. With no network, it opens the no-network page.
                    if (LBNative.Instance.IsNetworkAvailable())
                    {
                        LockManager.AddGetFreeEvent((string getFreeLockKey, int rewarded) =>
                        {
                            if (LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
                            {
                                AddNum(RewardNum);
                            }
                        });
                        LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.Bomb, LockManager.MTGetFreeAdsAdsSource);
                        LBNative.Instance.PlayGetFreeRewardVideo("AddColorBombNum", true);
                    }
                    else
                    {
                        UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], manager.GetSafeArea());
                    }
                }

            });

        }
        private void UseNum()
        {
            // Takes one from the stored count, records the daily task, and then refreshes the
            // label and flags.
            LocalStorage.ChangeToolNum(ePropsType.ColorBomb, -1);
            Singleton<DailyTaskManager>.Instance.DoOnceTask(eTaskType.UseColorBomb);
            UpdateNum();
        }

        public void UpdateNum()
        {
            int num = LocalStorage.GetToolNum(ePropsType.ColorBomb);
            // Zero or negative counts show "0". Only a count of exactly zero swaps circleBg for
            // adFlag.
            if (num > 0)
            {
                txNum.text = num.ToString();
            }
            else
            {
                txNum.text = "0";
            }

            adFlag.gameObject.SetActive(num == 0);
            circleBg.gameObject.SetActive(num != 0);
        }

        public void AddNum(int n)
        {
            btnColorBomb.ButtonState(false);
            // The final count is computed before the stored change. For example, stored 0 and n =
            // 1 gives 1, so adFlag is hidden right away.
            int newNum = LocalStorage.GetToolNum(ePropsType.ColorBomb) + n;
            LocalStorage.ChangeToolNum(ePropsType.ColorBomb, n);
            adFlag.gameObject.SetActive(newNum == 0);
            circleBg.gameObject.SetActive(newNum != 0);
            // All scale and move tweens are joined at time zero. The icons pop in at random
            // offsets of up to 200 units over 0.2 s, then fly to the button over 1 s.
            Sequence seq = DOTween.Sequence();
            for (int i = 0; i < n; i++)
            {
                RectTransform reward = Instantiate(rewordGo, rewordGo.transform.parent).GetComponent<RectTransform>();
                listReward.Add(reward);
                reward.gameObject.SetActive(true);
                reward.localScale = Vector3.zero;
                reward.anchoredPosition = Vector3.right * Random.Range(-200f, 200f) + Vector3.up * Random.Range(-200f, 200f);
                reward.gameObject.SetActive(true);
                seq.Join(reward.DOScale(Vector3.one * 0.5f, 0.2f));
                seq.Join(reward.DOMove(btnColorBomb.transform.position, 1f).SetDelay(0.2f).OnComplete(() =>
                {
                    SoundUtil.PlaySoundEffect("Common:009");
                    manager.AddOnceParticle("Particles/P001/particle_tipsui.prefab", btnColorBomb.transform);
                }));
            }

            // Runs after the fly-in: it destroys every reward copy and clears the list for the
            // next grant.
            seq.AppendCallback(() =>
            {
                foreach (var p in listReward)
                    Destroy(p.gameObject);
                listReward.Clear();
            });
            // Counts the label from newNum − RewardNum up to newNum over 0.5 s. The button,
            // disabled at the start of AddNum, is re-enabled afterward.
            seq.Append(DOTween.To(() => { return newNum-RewardNum; }, (v) => { txNum.text = v.ToString(); }, newNum, 0.5f));
            seq.AppendCallback(() => btnColorBomb.ButtonState(true));
            seq.Play();
        }
    }
}
