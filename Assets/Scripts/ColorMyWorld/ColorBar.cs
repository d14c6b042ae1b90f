/*
 * Builds and animates a horizontal bar of color icons, one for each color group whose progress is
 * below 1, ordered by ShowNum. Init parks the bar below its laid-out position and loads the icon
 * prefab asynchronously; Show later slides the bar back and selects the first icon. SetCompress
 * forwards fill progress to the icon with a given ShowNum, and a full icon is then removed.
 * PopItem animates the removal, queues overlapping requests in qFinish and clears the manager's
 * isColorBarReady flag. PopItemWithoutAction, used while the color bomb is the current prop,
 * removes the icon at once. One shared particle is lent to icons through BorrowOutParticle and
 * ReturnParticle.
 */
using UnityEngine;
using Game.ColoringMyWorld.CSScripts.Common;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using AssetBundleBrowser.AssetBundlePacker;
using System.Collections;

namespace ColorMyWorld
{
    public class ColorBar : MonoBehaviour
    {
        /// <summary>
        /// One entry per unfinished color group. ShowNum comes from the first sub-texture seen for
        /// the group, and icons are both sorted and found by it.
        /// </summary>
        private struct Group
        {
            public int ShowNum;
            public Color Color;
            public float Process;
        }

        /// <summary>
        /// A PopItem request held in qFinish until the pops ahead of it have finished.
        /// </summary>
        private struct IconCache
        {
            public ColorIcon Icon;
            public int Index;
            public Action Callback;
        }

        /// <summary>
        /// Anchored Y where InitBar parks the bar until Show slides it back to oriPosY.
        /// </summary>
        private const float ORI_OFFSET_Y = -400;
        /// <summary>
        /// Margin before the first icon and gap between neighbors. Each slot is one icon width plus
        /// this value.
        /// </summary>
        private const float CONTENT_OFFSET_X = 20f;

        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private ParticleSystem prafParticle;
        /// <summary>
        /// A single instance shared by all icons, so lending it to one icon takes it away from any
        /// other.
        /// </summary>
        private ParticleSystem particle;
        private List<ColorIcon> tbItems = new List<ColorIcon>();
        public List<ColorIcon> TbItems => tbItems;
        private RectTransform barRectT;

        private float oriPosY;

        private DoodleSceneManager manager;
        /// <summary>
        /// The head of the queue is the pop currently animating; later requests wait behind it.
        /// </summary>
        private Queue<IconCache> qFinish = new Queue<IconCache>();
        private List<Group> groups = new List<Group>();

        public void Init(DoodleSceneManager manager)
        {
            this.manager = manager;

            InitBar();
            InitItems();

            particle = Instantiate(prafParticle, transform);
            particle.gameObject.SetActive(false);
        }

        public void Show(Action callBack)
        {
            if (barRectT == null)
                barRectT = GetComponent<RectTransform>();
            // Icons are toggled only after the slide finishes. If the prefab has not loaded yet,
            // tbItems is empty and nothing is selected.
            barRectT.DOAnchorPosY(oriPosY, 0.5f).OnComplete(() =>
            {
                for (int i = 0; i < tbItems.Count; i++)
                    tbItems[i].SetToggle(i == 0, true);
                callBack?.Invoke();
            });
        }

        public void SetCompress(int showId, float compress, Action callback)
        {
            for (int i = 0; i < tbItems.Count; i++)
            {
                if (tbItems[i].ShowId == showId)
                {
                    // The loop breaks right after this call, so the captured i still holds the
                    // matching index when the callback runs later.
                    tbItems[i].SetCompress(compress, (icon) =>
                    {
                        // Any value above 0.999 counts as full, which absorbs float rounding. Only
                        // a full icon is removed, and the color bomb uses the instant path.
                        if (icon.GetCompress() > 0.999f)
                        {
                            if (manager.CurUsePropsType == ePropsType.ColorBomb)
                                PopItemWithoutAction(icon, i, callback);
                            else
                                PopItem(icon, i, callback);
                        }
                    });
                    break;
                }
            }
        }

        public void SetSelected(int showId)
        {
            // Turns on only the icon whose ShowId matches. The second SetToggle argument is false
            // while the color bomb is in use and true otherwise.
            foreach (var tbIcon in tbItems)
            {
                if (manager.CurUsePropsType == ePropsType.ColorBomb)
                    tbIcon.SetToggle(tbIcon.ShowId == showId, false);
                else
                    tbIcon.SetToggle(tbIcon.ShowId == showId, true);
            }
        }

        public void BorrowOutParticle(Transform icon)
        {
            var particleTr = particle.transform;
            particleTr.SetParent(icon);
            particleTr.localPosition = Vector3.zero;
            particleTr.gameObject.SetActive(true);
        }

        public void ReturnParticle(Transform icon)
        {
            // A return from an icon that no longer holds the particle is ignored, so it cannot
            // pull the particle away from the icon that borrowed it later.
            if (icon != particle.transform.parent)
                return;

            particle.gameObject.SetActive(false);

            particle.transform.SetParent(transform);
        }

        void InitBar()
        {
            if (barRectT == null)
                barRectT = GetComponent<RectTransform>();
            // Stores the laid-out Y as oriPosY before moving the bar to ORI_OFFSET_Y, so Show
            // knows where to return it.
            var pos = barRectT.anchoredPosition;
            oriPosY = pos.y;
            pos = new Vector2(pos.x, ORI_OFFSET_Y);
            barRectT.anchoredPosition = pos;
        }

        void InitItems()
        {
            List<SubTextureMsg> subs = manager.SvgTexture.MTextureMsg.SubTextures;
            List<int> groupIdRec = new List<int>();
            // Keeps one entry per GroupId, taken from the first sub-texture seen for it. Groups
            // whose progress is already 1 or more are skipped.
            foreach (var sub in subs)
            {
                bool canAdd = true;
                foreach (var gr in groupIdRec)
                {
                    if (gr == sub.GroupId)
                    {
                        canAdd = false;
                        break;
                    }
                }
                if (canAdd)
                {
                    groupIdRec.Add(sub.GroupId);
                    var process = manager.SvgTexture.MTextureMsg.GetProcessOfGroup(sub.GroupId);
                    if (process < 1)
                    {
                        Color color = ColorGroup.GetBaseColor(sub.GroupId);
                        groups.Add(new Group
                        {
                            Color = color,
                            Process = process,
                            ShowNum = sub.ShowNum
                        });
                    }
                }
            }

            // Bubble sort by ascending ShowNum. The strict comparison keeps groups with equal
            // ShowNum in the order they were first seen.
            for (int i = 0; i < groups.Count - 1; i++)
            {
                for (int j = 0; j < groups.Count - 1 - i; j++)
                {
                    if (groups[j].ShowNum > groups[j + 1].ShowNum)
                    {
                        var tempGr = groups[j + 1];
                        groups[j + 1] = groups[j];
                        groups[j] = tempGr;
                    }
                }
            }

            // Icons are created in the promise callback, so tbItems stays empty until the prefab
            // has loaded.
            ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), "Prefabs/P001_Coloring/UI/ColorIcon.prefab").Then((prefab) =>
            {
                var toggleGroup = content.GetComponent<ToggleGroup>();
                for (int i = 0; i < groups.Count; i++)
                {
                    var go = Instantiate(prefab, content) as GameObject;
                    var rect = go.GetComponent<RectTransform>();
                    // Left edge of slot i. With a 100-wide icon, the x values are 20, 140 and 260.
                    rect.anchoredPosition3D = new Vector3(CONTENT_OFFSET_X + i * (rect.sizeDelta.x + CONTENT_OFFSET_X), 0, 0);
                    rect.localScale = Vector3.one;
                    var icon = go.GetComponent<ColorIcon>();
                    icon.Init(manager, this, groups[i].ShowNum, groups[i].Color, groups[i].Process);
                    icon.btn.toggleSelf.group = toggleGroup;
                    tbItems.Add(icon);

                    if (i == groups.Count - 1)
                    {
                        // Content width is the last icon's right edge plus one margin. For three
                        // such icons that is 260 + 20 + 100 = 380.
                        content.sizeDelta = new Vector2(rect.anchoredPosition.x + CONTENT_OFFSET_X + rect.sizeDelta.x, content.sizeDelta.y);
                    }
                }
            });
        }

        void PopItem(ColorIcon icon, int index, Action callback)
        {
            // Only one pop animates at a time. If a different icon heads qFinish, this request
            // waits. When the head finishes, it calls PopItem for the next entry, which then
            // matches the head and proceeds.
            if (qFinish.Count > 0 && qFinish.Peek().Icon != icon)
            {
                qFinish.Enqueue(new IconCache
                {
                    Icon = icon,
                    Index = index,
                    Callback = callback
                });
                return;
            }
            if (qFinish.Count == 0)
                qFinish.Enqueue(new IconCache { Icon = icon, Index = index, Callback = callback });
            // The index is looked up again because earlier pops may have shifted the list since
            // this request was made.
            index = tbItems.IndexOf(icon);
            // Blocks the tool buttons, whose click handlers return while isColorBarReady is false.
            manager.isColorBarReady = false;
            icon.btn.toggleSelf.group = null;
            icon.btn.toggleSelf.enabled = false;
            RectTransform rectTransform = icon.GetComponent<RectTransform>();
            // Completes any running tween on the icon, so its position is final before the rise
            // starts.
            rectTransform.DOKill(true);
            // While auto-draw runs, the rise takes 0.15 s instead of 0.5 s, and the slides below
            // take 0.15 s instead of 0.3 s.
            rectTransform.DOAnchorPosY(100, manager.BtnAutoDraw.IsAutoDraw.Value ? 0.15f : 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                manager.AddOnceParticle("Particles/P001/click.prefab").Then(go =>
                {
                    go.transform.position = icon.transform.position;
                    if (tbItems.Count > 1)
                    {
                        bool isLastIndex = false;
                        // Slides every icon after the popped one left by one slot. The rest of
                        // this callback runs before these tweens end, so the popped icon is
                        // already out of tbItems when the last slide completes.
                        for (int i = index + 1; i < tbItems.Count; i++)
                        {
                            var iconRect = tbItems[i].GetComponent<RectTransform>();
                            var moveDelta = new Vector2(iconRect.sizeDelta.x + CONTENT_OFFSET_X, 0);
                            var tweener = iconRect.DOAnchorPosX(iconRect.anchoredPosition.x - moveDelta.x, manager.BtnAutoDraw.IsAutoDraw.Value ? 0.15f : 0.3f);
                            if (i == tbItems.Count - 1)
                            {
                                isLastIndex = true;
                                tweener.OnComplete(() =>
                                {
                                    // After the removal, index points at the icon that slid into
                                    // the popped slot. For example, popping B from A, B, C selects
                                    // C if no toggle is on, and the callback waits for that slide.
                                    if (tbItems[index] != null && !tbItems[index].btn.toggleSelf.group.AnyTogglesOn())
                                    {
                                        tbItems[index].SetToggle(true, true);
                                    }
                                    callback?.Invoke();
                                });

                            }

                        }

                        // If the popped icon was the last one, nothing slides. Auto-draw then
                        // scrolls back to the start and selects the first icon, while other modes
                        // select the icon just before the popped one. Either selection happens
                        // only if no toggle is on, and the callback runs at once.
                        if (manager.CurUsePropsType == ePropsType.AutoDraw)
                        {
                            if (!isLastIndex && tbItems[0] != null && !tbItems[0].btn.toggleSelf.group.AnyTogglesOn())
                            {
                                gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;

                                tbItems[0].SetToggle(true, true);
                            }
                        }
                        else
                        {
                            if (!isLastIndex && tbItems[index - 1] != null && !tbItems[index - 1].btn.toggleSelf.group.AnyTogglesOn())
                            {

                                tbItems[index - 1].SetToggle(true, true);
                            }
                        }

                        if (!isLastIndex)
                            callback?.Invoke();


                    }
                    else
                    {
                        callback?.Invoke();
                    }

                    // Shrinks the content by one slot, using the same width formula as InitItems.
                    content.sizeDelta -= new Vector2(rectTransform.sizeDelta.x + CONTENT_OFFSET_X, 0);

                    tbItems.Remove(icon);
                    ReturnParticle(icon.btn.toggleSelf.graphic.transform);
                    // The icon is already out of tbItems and out of the toggle group, so the 0.1 s
                    // delay on Destroy affects only when it disappears.
                    Destroy(icon.gameObject, 0.1f);
                    // Removes this pop from the head of the queue, then starts the next waiting
                    // request, if any.
                    qFinish.Dequeue();
                    if (qFinish.Count > 0)
                    {
                        var cache = qFinish.Peek();
                        PopItem(cache.Icon, cache.Index, cache.Callback);
                    }

                });
            });
        }

        /// <summary>
        /// Instant removal: there is no rise, no particle effect, no queueing and no change to
        /// isColorBarReady. The icon leaves tbItems first, so the icons to shift begin at index
        /// itself.
        /// </summary>
        void PopItemWithoutAction(ColorIcon icon, int index, Action callback)
        {
            icon.btn.toggleSelf.group = null;
            icon.btn.toggleSelf.enabled = false;
            RectTransform rectTransform = icon.GetComponent<RectTransform>();
            rectTransform.DOKill(true);
            content.sizeDelta -= new Vector2(rectTransform.sizeDelta.x + CONTENT_OFFSET_X, 0);
            tbItems.Remove(icon);
            ReturnParticle(icon.btn.toggleSelf.graphic.transform);
            Destroy(icon.gameObject);

            if (tbItems.Count > 0)
            {
                bool isLastIndex = false;
                for (int i = index; i < tbItems.Count; i++)
                {
                    var iconRect = tbItems[i].GetComponent<RectTransform>();
                    var moveDelta = new Vector2(iconRect.sizeDelta.x + CONTENT_OFFSET_X, 0);
                    var pos = iconRect.anchoredPosition;
                    pos = new Vector2(pos.x - moveDelta.x, pos.y);
                    iconRect.anchoredPosition = pos;

                    if (i == tbItems.Count - 1)
                    {
                        isLastIndex = true;
                        // The icon now at index is the one that followed the popped icon. It is
                        // selected if no toggle is on, and then the callback runs.
                        if (tbItems[index] != null && !tbItems[index].btn.toggleSelf.group.AnyTogglesOn())
                        {
                            tbItems[index].SetToggle(true, true);
                        }
                        callback?.Invoke();
                    }
                }

                // If the popped icon was the last one, the bar scrolls to the start and selects
                // the first icon, but only if no toggle is on.
                if (!isLastIndex && tbItems[0] != null && !tbItems[0].btn.toggleSelf.group.AnyTogglesOn())
                {
                    gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;

                    tbItems[0].SetToggle(true, true);
                }
                if (!isLastIndex)
                    callback?.Invoke();


            }
            else
            {
                callback?.Invoke();
            }
        }


    }
}
