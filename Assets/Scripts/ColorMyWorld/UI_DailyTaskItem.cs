/*
 * One row in the daily task list, showing a TaskInfo's description, reward icon, progress and the
 * button for its current state. The state combines the reward-claimed flag stored under rewardKey
 * with the task's own completion check. Go switches to the gallery and selects a theme tab. Get
 * opens the reward page, whose close callback sets the claimed flag, credits the tools and
 * refreshes the row. Init must come before the other methods, since they all read taskInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DownloadModule;
using DG.Tweening;
using Game.ColoringMyWorld.CSScripts.Common;

namespace ColorMyWorld
{
    public class UI_DailyTaskItem : MonoBehaviour
    {
        /// <summary>
        /// Complete means done but not claimed, UnComplete means in progress and Completed means
        /// claimed; UI_DailyTaskPart sorts on these values, so their order matters.
        /// </summary>
        public enum ETaskItemStatus
        {
            Complete,
            UnComplete,
            Completed,
        }
        public Image icon;

        public TextMeshProUGUI describe;

        public GameObject completeMask;

        public Button btnContent;

        /// <summary>
        /// 去完成按钮
        /// </summary>
        public ButtonBase btnGo;
        /// <summary>
        /// 去领取按钮
        /// </summary>
        public ButtonBase btnGet;
        /// <summary>
        /// 已完成按钮
        /// </summary>
        public ButtonBase btnComplete;

        public RectTransform progressRT;

        public TextMeshProUGUI step;

        public Image progressbar;

        TaskInfo taskInfo;
        bool isPlaying = false;
        public void Init(TaskInfo info)
        {
            btnGo.InitButton(null, (o) =>
            {
                ImageListSceneManager.Instance.PageChange(ImageListSceneManager.Features.gallery);

                // Classy-task rows open theme tab 1, all others tab 0.
                if (info.TaskType() == (int)eTaskType.DoTaskClassy)
                {
                    ImageListSceneManager.Instance.gallery.page.GetComponent<UI_GalleryPage>().uiThemeScroll.SetButtonStatus(1);
                }
                else
                {
                    ImageListSceneManager.Instance.gallery.page.GetComponent<UI_GalleryPage>().uiThemeScroll.SetButtonStatus(0);
                }
            }, ButtonBase.EffectTypes.SCALE);


            btnGet.InitButton(null, (o) =>
            {
                GetReward();
            }, ButtonBase.EffectTypes.SCALE);


            // Tapping the row body shakes the active button, and for a finished task it also opens
            // the reward page.
            btnContent.onClick.AddListener(() =>
            {
                PlayButtonAnimation();
            });

            taskInfo = info;

            // Chinese text shows the description plus the reward; other languages show only
            // descEn, without the reward.
            describe.text = string.Format("{0}\n获得<color=#ED4B4D>{1}x{2}</color>", taskInfo.descCh, taskInfo.rewardType, taskInfo.rewardNum);
            if (!I18N.isChinese)
            {
                describe.text = taskInfo.descEn;
            }
            LoadIcon();
            UpdateItemStatus();

        }

        void LoadIcon()
        {
            var loadInfo = new ImageDownloadInfo("LRU_Image/TaskIcon", taskInfo.rewardPath,
            tex =>
            {
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width / 2, tex.height / 2));
                icon.sprite = sprite;
                // Native size is then doubled, e.g. a 64x64 texture shows at 128x128 units.
                icon.SetNativeSize();
                icon.transform.localScale = Vector3.one * 2f;
            });
            // The download is queued, so the icon appears later through the callback.
            DownloadManager.Instance.AddImgDownloadQueue(loadInfo);
        }

        public void UpdateItemStatus()
        {
            ETaskItemStatus itemStatus = GetTaskItemStatus();
            switch (itemStatus)
            {
                case ETaskItemStatus.UnComplete:
                    btnGo.gameObject.SetActive(true);
                    btnGet.gameObject.SetActive(false);
                    btnComplete.gameObject.SetActive(false);
                    break;
                case ETaskItemStatus.Complete:
                    btnGo.gameObject.SetActive(false);
                    btnGet.gameObject.SetActive(true);
                    btnComplete.gameObject.SetActive(false);
                    break;
                case ETaskItemStatus.Completed:
                    btnGo.gameObject.SetActive(false);
                    btnGet.gameObject.SetActive(false);
                    btnComplete.gameObject.SetActive(true);
                    // The mask marks a row whose reward was claimed.
                    completeMask.gameObject.SetActive(true);
                    break;
            }
            // Unclaimed rows show progress, e.g. completeNum 2 and taskNum 5 give "2/5" and a fill
            // of 0.4; a taskNum of 0 makes the division NaN or infinity.
            if (itemStatus != ETaskItemStatus.Completed)
            {
                step.text = string.Format("{0}/{1}", taskInfo.completeNum, taskInfo.taskNum);
                progressbar.fillAmount = (float)taskInfo.completeNum / taskInfo.taskNum;
            }
            else
            {
                progressRT.gameObject.SetActive(false);
            }
        }

        public ETaskItemStatus GetTaskItemStatus()
        {
            // The claimed flag is checked first, so a claimed task shows Completed whatever its
            // count.
            ETaskItemStatus status = ETaskItemStatus.UnComplete;
            if (!IsTodayRewardExist())
            {
                status = ETaskItemStatus.Completed;
            }
            else if (taskInfo.IsComplete())
            {
                status = ETaskItemStatus.Complete;
            }
            return status;
        }

        void GetReward()
        {
            MagicTavernHelper.Track("dailyTask", 2, taskInfo.id);
            ImageListSceneManager manager = ImageListSceneManager.Instance;

            UIBase<UI_RewardPage>.Create(PageRequire.PageDic["UI_RewardPage"], manager.displayArea,
                page =>
                {
                    page.curRewardType = (ePropsType)taskInfo.RewardType();
                    page.rewardNum = taskInfo.rewardNum;
                    page.rewardSource = eRewardSource.Task;
                    page.safeArea = manager.screenCenter;
                    page.InitReward();
                    // The claimed flag is written only inside this callback, so until the page
                    // invokes it the row still offers Get.
                    page.closeCallBack = (type, value) =>
                    {
                        // Set before UpdateItemStatus so the refresh sees Completed, then the row
                        // moves to the last sibling slot.
                        PlayerPrefs.SetInt(taskInfo.rewardKey, 1);

                        UpdateItemStatus();
                        transform.SetAsLastSibling();
                        LocalStorage.ChangeToolNum(type, value);
                        PlayerPrefs.Save();
                    };
                });
        }

        /// <summary>
        /// 当前任务的奖励是否可以领取
        /// </summary>
        bool IsTodayRewardExist()
        {
            // A missing key reads as 0, meaning the reward is not yet claimed.
            int hasReward = PlayerPrefs.GetInt(taskInfo.rewardKey, 0);
            return hasReward == 0;
        }

        void PlayButtonAnimation()
        {
            ETaskItemStatus taskItemStatus = GetTaskItemStatus();
            // isPlaying blocks overlapping shakes until the current tween completes; claimed rows
            // never shake.
            if (isPlaying == false && taskItemStatus != ETaskItemStatus.Completed)
            {
                isPlaying = true;
                if (taskItemStatus == ETaskItemStatus.UnComplete)
                {
                    btnGo.transform.DOShakeScale(0.5f, 0.2f, 10, 5, false).OnComplete(() =>
                    {
                        isPlaying = false;
                    });
                }
                else if (taskItemStatus == ETaskItemStatus.Complete)
                {
                    btnGet.transform.DOShakeScale(0.5f, 0.2f, 10, 5, false).OnComplete(() =>
                    {
                        isPlaying = false;
                    });
                    // The reward page opens at once, alongside the shake.
                    GetReward();
                }
            }
        }
    }
}
