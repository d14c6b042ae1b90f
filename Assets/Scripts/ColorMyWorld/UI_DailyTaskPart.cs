/*
 * Builds the daily task list once the item prefab has loaded. It creates one UI_DailyTaskItem per
 * task in DailyTaskManager's order and names the rows 1, 2, 3 and so on. It then reorders the rows
 * on screen by status.
 */
using System.Collections.Generic;
using UnityEngine;
using AssetBundleBrowser.AssetBundlePacker;
using DownloadModule;

namespace ColorMyWorld
{
    public class UI_DailyTaskPart : MonoBehaviour
    {
        public RectTransform taskContent;

        [HideInInspector]
        public GameObject taskItemPrefab;

        List<UI_DailyTaskItem> dailyTaskItems;
        void Start()
        {
            // The manager's own list object, read once at Start.
            var tasks = DailyTaskManager.Instance.GetTodayTask();
            dailyTaskItems = new List<UI_DailyTaskItem>();
            ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), PageRequire.PageDic["UI_DailyTaskItem"])
                .Then(t =>
                {
                    taskItemPrefab = t as GameObject;
                })
                .Then(() =>
                {
                    // Rows are created only after the prefab load resolves.
                    int count = 0;
                    foreach (var info in tasks)
                    {
                        count++;
                        var go = Instantiate(taskItemPrefab, taskContent);
                        var item = go.GetComponent<UI_DailyTaskItem>();
                        item.Init(info);
                        go.name = count.ToString();
                        dailyTaskItems.Add(item);
                    }
                    SortTask();
                });
        }

        /// <summary>
        /// 排序
        /// 完成未领奖 放在上面 
        /// 已完成 放在最底部
        /// </summary>
        void SortTask()
        {
            dailyTaskItems.Sort((a, b) =>
            {
                // Sorts by status in descending enum order: Completed (2), UnComplete (1),
                // Complete (0); List.Sort is unstable, so rows with equal status may reorder.
                return b.GetTaskItemStatus().CompareTo(a.GetTaskItemStatus());
            });

            foreach (var item in dailyTaskItems)
            {
                // Moving each item to the front in turn reverses the sorted order, so Complete
                // rows end up on top and Completed rows at the bottom.
                item.transform.SetAsFirstSibling();
            }
        }
    }
}
