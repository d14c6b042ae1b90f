/*
 * Tracks progress toward a reward box. Each coloured part flies a clone of rewardGo to the box
 * button and adds to a counter saved in PlayerPrefs, which fills progressBar. When the counter
 * reaches DEFRWDCOUNT, the button accepts clicks and the treasure animation idles. Opening the box
 * shows a reward page, credits the chosen prop to the matching manager button and resets the
 * counter to 0.
 */
using DG.Tweening;
using AssetBundleBrowser.AssetBundlePacker;
using Game.ColoringMyWorld.CSScripts.Common;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class DrawReward : MonoBehaviour
    {
        [SerializeField]
        private ButtonBase btnReward;
        [SerializeField]
        private Image progressBar;
        [SerializeField]
        private GameObject rewardGo;

        /// <summary>
        /// The counter's ceiling. Progress is colorNum / DEFRWDCOUNT, so 50 of 200 fills a quarter
        /// of the bar.
        /// </summary>
        [Header("充满需要次数")]
        private int DEFRWDCOUNT = 200;

        [Header("查找 概率")]
        public float findProp = 0;
        [Header("魔法笔 概率")]
        public float autoDrawProp = 0;
        [Header("色彩炸弹 概率")]
        public float colorBombProp = 0;

        private const string KEY = "RemainingTimesOfDrawReward";

        private DoodleSceneManager manager;
        private SkeletonGraphic treasureAnim;

        private int colorNum = 0;

        public void Init(DoodleSceneManager manager)
        {
            this.manager = manager;

            // The treasure prefab loads asynchronously, so its state is first applied in this
            // callback. Calls to UpdateTreasureStatus made before then return early.
            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["TreasureAinm"])
                    .Then(prefab =>
                    {
                        GameObject go = Instantiate(prefab as GameObject, transform.Find("TreasureAnimParent").transform);
                        treasureAnim = go.transform.Find("SkeletonGraphic (treasure)").GetComponent<SkeletonGraphic>();
                        UpdateTreasureStatus();
                    });
            // Progress carries across sessions through this PlayerPrefs key.
            colorNum = PlayerPrefs.GetInt(KEY, 0);
            UpdateProgress();
            btnReward.InitButton(btn =>
            {
                GetReward();
            });
        }

        private void GetReward()
        {
            MagicTavernHelper.Track("giftBox", new object[] { 1 });
            UIBase<UI_RewardPage>.Create(PageRequire.PageDic["UI_RewardPage"], manager.DisplayArea, page =>
            {
                page.curRewardType = LocalStorage.GetRewardTool();
                // The page gets the tool from LocalStorage.GetRewardTool with rewardNum 2. On
                // close, the prop type and value it reports are added to the matching button.
                page.rewardNum = 2;
                page.rewardSource = eRewardSource.Box;
                page.safeArea = manager.GetSafeArea();
                page.InitReward();
                page.closeCallBack = (type, value) =>
                {
                    switch (type)
                    {
                        case ePropsType.Find:
                            manager.BtnFind.AddNum(value);
                            break;
                        case ePropsType.AutoDraw:
                            manager.BtnAutoDraw.AddNum(value);
                            break;
                        case ePropsType.ColorBomb:
                            manager.BtnColorBomb.AddNum(value);
                            break;
                    }
                };
            }

                           );
            // The counter resets as soon as the page is created, not when it closes, and the
            // button stops taking raycasts until the bar fills again.
            colorNum = 0;
            PlayerPrefs.SetInt(KEY, colorNum);
            UpdateProgress();
            btnReward.GetComponent<Image>().raycastTarget = false;
            Singleton<DailyTaskManager>.Instance.DoOnceTask(eTaskType.OpenRewardBox);
        }

        public void DoDrawReward(Transform part, int partCount = 1)
        {
            Sequence seq = DOTween.Sequence();
            GameObject reward = Instantiate(rewardGo, rewardGo.transform.parent);
            reward.transform.position = part.transform.position;
            // A multi-part reward flies a token 2.5 times larger.
            reward.transform.localScale = partCount > 1 ? Vector3.one * 2.5f : Vector3.one;
            reward.gameObject.SetActive(true);
            seq.Append(reward.transform.DOMove(btnReward.transform.position, .35f).SetEase(Ease.InQuad));
            seq.AppendCallback(() =>
            {
                Destroy(reward.gameObject);
                // Counting happens when the token arrives after 0.35 s and stops once the counter
                // is full. Multi-part gains are capped: at 195 with partCount 10, 195+10 ≥ 200, so
                // only 5 is added and the counter lands on 200.
                if (colorNum < DEFRWDCOUNT)
                {
                    if (partCount > 1)
                    {
                        colorNum += colorNum + partCount >= DEFRWDCOUNT ? DEFRWDCOUNT - colorNum : partCount;
                    }
                    else
                    {
                        colorNum += partCount;
                    }
                    PlayerPrefs.SetInt(KEY, colorNum);
                    UpdateProgress();
                }
            });
            seq.Play();

        }

        private void UpdateProgress()
        {
            progressBar.fillAmount = (float)colorNum / DEFRWDCOUNT;
            // The button is enabled only on an exact match with DEFRWDCOUNT, which the capping
            // above lets the counter reach.
            if (colorNum == DEFRWDCOUNT)
            {
                MagicTavernHelper.Track("giftBox", new object[] { 0 });
                btnReward.GetComponent<Image>().raycastTarget = true;
            }
            UpdateTreasureStatus();
        }

        /// <summary>
        /// 更新宝箱动画状态
        /// </summary>
        private void UpdateTreasureStatus()
        {
            if (null == treasureAnim) return;
            // Full plays the looping idle, and empty clears the tracks and resets the bones. Any
            // value in between leaves the current animation unchanged.
            if (colorNum == DEFRWDCOUNT)
            {
                treasureAnim.AnimationState.SetAnimation(0, "aniIdle", true);
                treasureAnim.Skeleton.SetSlotsToSetupPose();
            }
            else if (colorNum == 0)
            {
                treasureAnim.AnimationState.ClearTracks();
                treasureAnim.Skeleton.SetBonesToSetupPose();
            }
        }
    }

}
