/*
 * Drives the auto-draw tool button: it shows the stored tool count and, when the count is above
 * zero, starts an auto-draw through the scene manager; otherwise it offers a reward video that
 * grants RewardNum more. Init must run before any click, because it stores the DoodleSceneManager
 * every handler uses. It also subscribes to IsAutoDraw, so a true value masks the scene buttons
 * and shows a progress bar reset to zero, which SetProgress then fills. AddNum credits the stored
 * count at once, plays a fly-in of reward icons, counts the label up and only then re-enables the
 * button.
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
    public class AutoDrawButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject adFlag;
        [SerializeField]
        private GameObject circleBg;
        [SerializeField]
        private ButtonBase btnAutoDraw;
        [SerializeField]
        private Text txNum;
        [SerializeField]
        private Spine.Unity.SkeletonGraphic btnAutoDrawAni;
        [SerializeField]
        private GameObject rewordGo;
        [SerializeField]
        private GameObject progress;
        [SerializeField]
        private Image progressBar;
        /// <summary>
        /// Count granted for each reward video that is confirmed unlocked. AddNum also starts the
        /// label count-up this many below the new total.
        /// </summary>
        [SerializeField]
        private int RewardNum = 1;
        [Header("魔术笔步骤数")]
        public int drawCount = 30;

        private List<RectTransform> listReward = new List<RectTransform>();

        /// <summary>
        /// The Init subscription reacts to each change of this property's Value.
        /// </summary>
        private BoolReactiveProperty isAutoDraw = new BoolReactiveProperty(false);
        public BoolReactiveProperty IsAutoDraw
        {
            get
            {
                return isAutoDraw;
            }
            set
            {
                isAutoDraw = value;
            }
        }
        DoodleSceneManager manager;
        Coroutine m_timeCount;

        public void Init(DoodleSceneManager manager)
        {
            this.manager = manager;
            UpdateNum();
            // UniRx emits the current value on subscribe, so Init itself unmasks the scene buttons
            // and hides the progress bar. AddTo ends the subscription when this GameObject is
            // destroyed.
            IsAutoDraw.Subscribe(b =>
            {
                if (b)
                {
                    manager.MaskBtns(true);
                    progress.gameObject.SetActive(true);
                    progressBar.fillAmount = 0;
                }
                else
                {
                    manager.MaskBtns(false);
                    progress.gameObject.SetActive(false);
                }

            }).AddTo(this);

            btnAutoDraw.InitButton((btn) =>
            {
                // Clicks are ignored while the color bar is not ready. ColorBar.PopItem clears
                // this flag while it animates an icon's removal.
                if ((!manager.isColorBarReady)) return;
                if (LocalStorage.GetToolNum(ePropsType.AutoDraw) > 0)
                {
                    // When stock is available, a click while IsAutoDraw is true returns before
                    // anything is spent.
                    if (IsAutoDraw.Value)
                    {
                        return;
                    }
                    this.manager.TexRoot.UseAutoDraw();
                    UseNum();
                    ParseJsonData.artistCorrespondThemeDic.TryGetValue(manager.RKey,out string theme);
                    MagicTavernHelper.Track("useHint", manager.RKey,theme,manager.SvgTexture.MTextureMsg.GetProcess() , 2);


                }
                else
                {
                    // With no stock and a network, this registers a handler that grants RewardNum
                    // only when the reward is reported unlocked, tags the ad source, and then
                    // plays the video. With no network, it opens the no-network page over the safe
                    // area.
                    if (LBNative.Instance.IsNetworkAvailable())
                    {
                        LockManager.AddGetFreeEvent((string getFreeLockKey, int rewarded) =>
                        {
                            if (LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
                            {
                                AddNum(RewardNum);
                            }
                        });

                        LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.AutoDraw, LockManager.MTGetFreeAdsAdsSource);
                        LBNative.Instance.PlayGetFreeRewardVideo("AddAutoDrawNum", true);

                    }
                    else
                    {
                        UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], manager.GetSafeArea());
                    }
                }
            });

        }
        public void UpdateNum()
        {
            int num = LocalStorage.GetToolNum(ePropsType.AutoDraw);
            // A count of zero or below shows "0". The flags test equality with zero, so adFlag
            // replaces circleBg only when the count is exactly zero.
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
        public void SetProgress(float p)
        {
            progressBar.fillAmount = p;
        }

        public void AddNum(int n)
        {
            btnAutoDraw.ButtonState(false);
            // The final count is computed before the stored change, so the flags use it at once.
            // For example, stored 2 and n = 1 gives newNum 3.
            int newNum = LocalStorage.GetToolNum(ePropsType.AutoDraw) + n;
            LocalStorage.ChangeToolNum(ePropsType.AutoDraw, n);
            adFlag.gameObject.SetActive(newNum == 0);
            circleBg.gameObject.SetActive(newNum != 0);
            // Join places every scale and move tween at the start of the sequence. The icons pop
            // in at random offsets of up to 200 units over 0.2 s, then fly to the button over 1 s.
            // The appended steps run only after the longest of these tweens.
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
                seq.Join(reward.DOMove(btnAutoDraw.transform.position, 1f).SetDelay(0.2f).OnComplete(() =>
                {
                    SoundUtil.PlaySoundEffect("Common:009");
                    manager.AddOnceParticle("Particles/P001/particle_tipsui.prefab", btnAutoDraw.transform);
                }));
            }

            seq.AppendCallback(() =>
            {
                foreach (var p in listReward)
                    Destroy(p.gameObject);
                listReward.Clear();
            });
            // Counts the label from newNum − RewardNum up to newNum over 0.5 s. With stored 2 and
            // RewardNum 1, the text goes from 2 to 3.
            seq.Append(DOTween.To(() => { return newNum - RewardNum; }, (v) => { txNum.text = v.ToString(); }, newNum, 0.5f));
            // The button stays disabled from the start of AddNum until this final step.
            seq.AppendCallback(() => btnAutoDraw.ButtonState(true));
            seq.Play();

        }

        private void UseNum()
        {
            // Records the daily task, takes one from the stored count, and then refreshes the
            // label and flags.
            Singleton<DailyTaskManager>.Instance.DoOnceTask(eTaskType.UesAutoDraw);
            LocalStorage.ChangeToolNum(ePropsType.AutoDraw, -1);
            UpdateNum();
        }
    }
}
