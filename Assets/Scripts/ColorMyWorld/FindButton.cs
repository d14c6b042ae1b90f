/*
 * Drives a hint button for a coloring scene. It shows the stored count of the Find tool and spends
 * one on a tap when the scene's texture root reports a successful find; with none left, a tap
 * plays a rewarded video to earn one. A second add button appears on a repeating timer coroutine
 * and grants two hints through the same reward-video path. Init must run first, since it stores
 * the manager, wires both buttons and starts the timer. AddNum animates reward sprites flying to
 * the button and counts the label up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ColorMyWorld
{
    public class FindButton : MonoBehaviour
    {
        /// <summary>
        /// Shown only when the count is zero; circleBg is shown in the opposite case.
        /// </summary>
        [SerializeField] private GameObject adFlag;

        [SerializeField] private GameObject circleBg;

        [SerializeField] private ButtonBase btnFind;

        [SerializeField] private ButtonBase btnAdd;

        [SerializeField] private Text txNum;

        [SerializeField] private SkeletonGraphic btnFindAni;

        /// <summary>
        /// Template cloned once per granted hint in AddNum; the template itself is never destroyed.
        /// </summary>
        [SerializeField] private GameObject rewordGo;

        [SerializeField] private int RewardNum = 2;
        
        /// <summary>
        /// Holds the clones made by AddNum so the sequence's cleanup callback can destroy them.
        /// </summary>
        private List<RectTransform> lstReward = new List<RectTransform>();

        private DoodleSceneManager manager;
        /// <summary>
        /// Handle to the running TimeCount coroutine; null means no timer is running, which
        /// StartTimeOut checks before starting one.
        /// </summary>
        private Coroutine m_timeCount;
        public void Init(DoodleSceneManager manager)
        {
            this.manager = manager;

            UpdateNum();

            btnFind.InitButton((btn) =>
            {
                if (LocalStorage.GetToolNum(ePropsType.Find) > 0)
                {
                    // The count drops only when Find returns true, so a tap that finds nothing
                    // costs no hint.
                    if (this.manager.TexRoot.Find())
                    {
                        UseNum();
                        ParseJsonData.artistCorrespondThemeDic.TryGetValue(manager.RKey, out string theme);
                        MagicTavernHelper.Track("useHint", manager.RKey,theme,manager.SvgTexture.MTextureMsg.GetProcess(), 1);
                    }
                }
                else
                {
                    if (TORVILOR.LBNative.Instance.IsNetworkAvailable())
                    {
                        // The listener is registered before the video plays and credits one hint
                        // only if the native side reports the unlock key as granted.
                        LockManager.AddGetFreeEvent((getFreeLockKey, rewarded) =>
                        {
                            if (TORVILOR.LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
                            {
                                AddNum(1);
                            }
                        });
                       LockManager.SetMTAdsSource(2,LockManager.MTGetFreeAdsAdsSource);
                        TORVILOR.LBNative.Instance.PlayGetFreeRewardVideo("AddFindNum");
                    }
                    else
                    {
                        UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], manager.GetSafeArea());
                    }
                }

            }, null, ButtonBase.EffectTypes.SCALE);

            btnAdd.InitButton((btn) =>
            {
                if(!manager.isColorBarReady)
                    return;
                // Tweens and the timer are stopped before the video, and nothing here restarts the
                // timer; it stays stopped until StartTimeOut is called again.
                btnAdd.transform.DOKill();
                if (m_timeCount != null)
                {
                    StopCoroutine(m_timeCount);
                    m_timeCount = null;
                }
                if (TORVILOR.LBNative.Instance.IsNetworkAvailable())
                {
                    LockManager.AddGetFreeEvent((getFreeLockKey, rewarded) =>
                    {
                        if (TORVILOR.LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
                        {
                            AddNum(2);
                            btnAdd.gameObject.SetActive(false);
                        }
                    });
                    LockManager.SetMTAdsSource(3,LockManager.MTGetFreeAdsAdsSource);
                    TORVILOR.LBNative.Instance.PlayGetFreeRewardVideo("AddFindNum");
                }
            }, null, ButtonBase.EffectTypes.SCALE);

            // Hidden at start; the timer reveals it after 45 seconds.
            btnAdd.gameObject.SetActive(false);
            StartTimeOut();
        }

        public void UpdateNum()
        {
            int num = LocalStorage.GetToolNum(ePropsType.Find);
            if (num > 0)
            {
                txNum.text = num.ToString();
            }
            else
            {
                txNum.text = "0";
            }

            adFlag.gameObject.SetActive(num == 0);
            circleBg.gameObject.SetActive(!(num==0));
        }

        public void AddNum(int n)
        {
            //播放动画逻辑
            btnFind.ButtonState(false);
            // The target is computed before the stored count changes, so the label can count up
            // from the old value: with 3 stored and n = 2, nowNum is 5 and the label tweens from 3
            // to 5.
            int nowNum = LocalStorage.GetToolNum(ePropsType.Find) +n;
            LocalStorage.ChangeToolNum(ePropsType.Find,n);
            adFlag.gameObject.SetActive(nowNum == 0);
            circleBg.gameObject.SetActive(!(nowNum==0));
            // All scale and move tweens are joined, so they run together: scale for 0.2s, then
            // move for 1s after a 0.2s delay. Cleanup runs at about 1.2s, followed by the 0.5s
            // label count.
            Sequence seq = DOTween.Sequence();
            for (int i = 0; i < n; i++)
            {
                RectTransform rectTransform = Instantiate(rewordGo,rewordGo.transform.parent).GetComponent<RectTransform>();
                lstReward.Add(rectTransform);
                rectTransform.gameObject.SetActive(true);
                rectTransform.localScale = Vector3.zero;
                // Each clone starts at a random offset within 200 units of the parent's anchor on
                // both axes.
                rectTransform.anchoredPosition = new Vector3(Random.Range(-200f, 200f), Random.Range(-200f, 200f));
                rectTransform.gameObject.SetActive(true);
                seq.Join(rectTransform.DOScale(Vector3.one, 0.2f));
                seq.Join(rectTransform.DOMove(
                    btnFind.transform.position, 1).SetDelay(0.2f).OnComplete(() =>
                    {
                        SoundUtil.PlaySoundEffect("Common:009");
                        manager.AddOnceParticle(path:"Particles/P001/particle_tipsui.prefab",parent:btnFind.transform);
                    }));
            }

            seq.AppendCallback(() =>
            {
                for (int i = 0; i < lstReward.Count; i++)
                {
                    Destroy(lstReward[i].gameObject);
                }
                lstReward.Clear();
            });
            seq.Append(DOTween.To(() => nowNum-n, x => { txNum.text = x.ToString(); }, nowNum, 0.5f));
            seq.AppendCallback(() => { btnFind.ButtonState(true); });
            seq.Play();

        }
        
        private void UseNum()
        {
            // The daily task is recorded before the hint is deducted.
            Singleton<DailyTaskManager>.Instance.DoOnceTask(eTaskType.UseFind);
            LocalStorage.ChangeToolNum(ePropsType.Find,-1);
            
            UpdateNum();
        }

        /// <summary>
        /// One cycle: 45s hidden, scale in, play the Spine animation once, 15s visible, scale out
        /// and hide. It then starts a fresh instance and stores its handle so StopTimeOut can stop
        /// the current one.
        /// </summary>
        private IEnumerator TimeCount()
        {
            yield return new WaitForSeconds(45);
            btnAdd.gameObject.SetActive(true);
            btnAdd.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InBack);
            yield return new WaitForSeconds(0.3f);
            btnFindAni.AnimationState.SetAnimation(0, "animation", false);
            yield return new WaitForSeconds(15);
            btnAdd.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.3f);
            btnAdd.gameObject.SetActive(false);
            m_timeCount = StartCoroutine(TimeCount());
        }

        public void StopTimeOut()
        {
            // Kills any running scale tween before hiding, so a tween cannot act on the button
            // after it is hidden.
            btnAdd.transform.DOKill();
            btnAdd.gameObject.SetActive(false);
            if (m_timeCount != null)
            {
                StopCoroutine(m_timeCount);
                m_timeCount = null;
            }
        }

        public void StartTimeOut()
        {
            // The null check keeps two timer loops from running at once.
            if(m_timeCount==null)
                m_timeCount = StartCoroutine(TimeCount());
        }

        private void OnDestroy()
        {
            // Stops the timer and tweens so they do not run on a destroyed button.
            StopTimeOut();
        }
    }
}
