/*
 * Tracks the day's task list and each task's progress in PlayerPrefs. TaskInfo rows come from
 * configuration, and InitData gives each one storage keys built from its taskType. It then zeroes
 * the stored values on a new server day, or reloads counts from them on the same day. Gameplay
 * code reports actions through DoOnceTask or DoOnceTaskOfDraw, which map each task's taskType
 * label to an eTaskType, find the match and raise and persist its count. InitData must run before
 * any other manager call, since every one of them walks todayTask.
 */
using System.Collections.Generic;
using UnityEngine;
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;

namespace ColorMyWorld
{
    /// <summary>
    /// One configured daily task plus its runtime progress; taskKey and rewardKey stay unset until
    /// DailyTaskManager.InitData fills them.
    /// </summary>
    [System.Serializable]
    public class TaskInfo
    {
        public int configVersion;
        public string taskType; //类型
        public int taskNum;     //任务完成次数
        public string rewardType; //奖励类型
        public int rewardNum;   //奖励数量
        public string descCh;   //任务描述
        public string descEn;
        public string rewardPath;
        public int id;
        /// <summary>
        /// 任务类型 PlayerPrefs的key
        /// </summary>
        public string taskKey;
        /// <summary>
        /// 奖励领取状态 PlayerPrefs的key
        /// </summary>
        public string rewardKey;

        /// <summary>
        /// Completed action count, loaded from PlayerPrefs by UpdateAllTask and raised by DoTask.
        /// </summary>
        public int completeNum;

        public bool IsComplete()
        {
            // Exact equality, so a task is complete only when the count equals taskNum; DoOnceTask
            // stops calling DoTask once this returns true.
            return taskNum == completeNum;
        }

        public void DoTask()
        {
            completeNum++;
            // Writes through to PlayerPrefs and saves at once, so progress survives a restart on
            // the same day.
            PlayerPrefs.SetInt(taskKey, completeNum);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Maps the configured Chinese label to an eTaskType value; an unknown label yields 0 and
        /// logs an error, so comparisons against real enum values find no match.
        /// </summary>
        public int TaskType()
        {
            int type;
            switch(taskType)
            {
                case "宝箱":
                    type = (int)eTaskType.CompleteClassy;
                    break;
                case "灯泡":
                    type = (int)eTaskType.EnterSeviceMode;
                    break;
                case "色彩炸弹":
                    type = (int)eTaskType.UseColorBomb;
                    break;
                case "魔法笔":
                    type = (int)eTaskType.UseFastColoring;
                    break;
                case "精品":
                    type = (int)eTaskType.DoTaskClassy;
                    break;
                case "普通":
                    type = (int)eTaskType.DoTaskNormal;
                    break;
                default:
                    type = 0;
                    break;
            }
            if(type == 0)
            {
                Debug.LogError("任务类型错误");
            }
            return type;
        }

        /// <summary>
        /// Same mapping for the reward label into ePropsType; 0 means the label was not recognised.
        /// </summary>
        public int RewardType()
        {
            int type;
            switch(rewardType)
            {
                case "色彩炸弹":
                    type = (int)ePropsType.ColorBomb;
                    break;
                case "魔法笔":
                    type = (int)ePropsType.FastColor;
                    break;
                case "灯泡提示":
                    type = (int)ePropsType.Hint;
                    break;
                default:
                    type = 0;
                    break;
            }
            if(type == 0)
            {
                Debug.LogError("奖励类型错误");
            }
            return type;
        }
    }

    public class DailyTaskManager : Singleton<DailyTaskManager>
    {
        /// <summary>
        /// Key prefixes: a task of type T is stored under DAILYTASKKEY+T and its reward flag under
        /// TASKREWARDKEY+DAILYTASKKEY+T, so two tasks with the same taskType share both keys.
        /// </summary>
        const string DAILYTASKKEY = "DAILYTASKKEY"; //每日任务记录KEY
        const string TASKREWARDKEY = "TASKREWARDKEY";
        List<TaskInfo> todayTask;

        public override void Dispose()
        {
        }

        public void InitData(List<TaskInfo> taskInfo)
        {
            // The list is kept by reference, so changes to completeNum are seen by the caller and
            // by GetTodayTask users.
            todayTask = taskInfo;
            foreach (var item in todayTask)
            {
                item.taskKey = DAILYTASKKEY + item.taskType;
                item.rewardKey = TASKREWARDKEY + item.taskKey;
            }


            // A reset is chosen when the server time is not on the same day as the stored one.
            bool isReset = !ServerManager.Instance.ServerTime.IsSameDay();
            InitTask(isReset);
        }

        /// <summary>
        /// 初始化任务 每天初始化一次
        /// </summary>
        void InitTask(bool reset)
        {
            if (reset)
            {
                // Only the reset path saves the login time and passes true to InitGameTime.
                ServerManager.Instance.ServerTime.SaveLoginTime();
                ServerManager.Instance.ServerTime.InitGameTime(true);

                //重置任务
                ResetAllTask();
            }
            else
            {
                ServerManager.Instance.ServerTime.InitGameTime();
                UpdateAllTask();
            }
            LogAllTask();
        }

        public void DoOnceTask(eTaskType type)
        {
            // Picks the first task whose mapped type equals the requested one; tasks with unknown
            // labels map to 0 and never match.
            var info = todayTask.Find(task =>
            {
                return task.TaskType() == (int)type;
            });
            if (info == null)
            {
                Debug.Log(string.Format("[TaskManager] 没有该任务类型  {0}", type));
            }
            else if (!info.IsComplete())
            {
                info.DoTask();
                // Checked again after the increment so tracking fires only on the action that
                // reaches taskNum, e.g. with taskNum 3 only the third call tracks.
                if (info.IsComplete())
                {
                    MagicTavernHelper.Track("dailyTask", 1, info.id);
                    Debug.Log(string.Format("[TaskManager]  完成任务   {0}", type));
                }
            }

            LogAllTask();
        }

        /// <summary>
        /// rkey must be a numeric string; the image's membership in the category with id 11 selects
        /// CompleteClassy, otherwise CompleteNormal.
        /// </summary>
        public void DoOnceTaskOfDraw(string rkey)
        {
            if (IsClassyTexture(rkey))
            {
                DoOnceTask(eTaskType.CompleteClassy);
                return;
            }

            DoOnceTask(eTaskType.CompleteNormal);
        }

        public List<TaskInfo> GetTodayTask()
        {
            return todayTask;
        }

        void UpdateAllTask()
        {
            Debug.Log("[TaskManager]  历史任务数据");
            foreach (var item in todayTask)
            {
                // A missing key reads as 0.
                item.completeNum = PlayerPrefs.GetInt(item.taskKey, 0);
            }
        }

        void ResetAllTask()
        {
            Debug.Log("[TaskManager]  重置任务");
            foreach (var item in todayTask)
            {
                PlayerPrefs.SetInt(item.taskKey, 0);
                PlayerPrefs.SetInt(item.rewardKey, 0);
            }
        }

        bool IsClassyTexture(string rkey)
        {
            bool result = false;
            // int.Parse throws on a non-numeric rkey, and if no category has id 11 Find returns
            // null and reading children throws.
            int key = int.Parse(rkey);
            var childInfos = DownloadManager.Instance.ResConfigData.category.Find(c => c.categoryId == 11).children;
            foreach (var item in childInfos)
            {
                // Stops at the first child whose imgIds contains the parsed id.
                result = item.imgIds.Exists(c => c == key);
                if (result)
                    break;
            }
            return result;
        }

        void LogAllTask()
        {
            // Builds one debug line listing every task's type and count.
            var log = string.Empty;
            foreach (var item in todayTask)
            {
                log += string.Format("{0}   {1}  ", (eTaskType)item.TaskType(), item.completeNum);
            }
            Debug.Log("[TaskManager]   " + log);
        }
    }
}
