/*
 * Fills the My Art scroll grid. Show keeps the arguments that were passed and copies the list,
 * renumbers each entry's index, and inserts promotion placeholders of paintType 3 at gaps from the
 * "MoreGameGap" setting. It creates items only when none exist yet. Hide destroys the items so
 * that the next Show rebuilds them.
 */
using AssetBundleBrowser.AssetBundlePacker;
using DownloadModule;
using Game.ColoringMyWorld.CSScripts;
using Game.ColoringMyWorld.CSScripts.Common;
using MoreGame;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class PaintAreaShow : MonoBehaviour
    {
        public ImageListSceneManager imageListSceneManager;
        public ScrollRect scrollRect_Paint;
        public GridLayoutGroup gridLayoutGroup;
        /// <summary>
        /// Working copy of paintSortTable with promotion placeholders inserted.
        /// </summary>
        private List<PaintClass> showSortTable;
        //创建的条目
        [HideInInspector]
        public List<GameObject> paintItems = new List<GameObject>();
        [HideInInspector]
        public List<PaintClass> paintSortTable;
        int levelTypeSelf;

        private UI_MyArtPage myArtPageCSSelf;
        /// <summary>
        /// Null or zero arguments keep the previously stored list, level type and page, so a
        /// refresh can call Show with no arguments.
        /// </summary>
        public void Show(List<PaintClass> paintList = null, int levelType = 0, UI_MyArtPage myArtPageCS = null)
        {
            if (paintList != null)
            {
                this.paintSortTable = paintList;
            }
            if (levelType != 0)
            {
                this.levelTypeSelf = levelType;
            }
            if (myArtPageCS != null)
            {
                this.myArtPageCSSelf = myArtPageCS;
            }
            // The copy holds the same PaintClass objects, so renumbering index also changes the
            // entries in paintSortTable.
            this.showSortTable = new List<PaintClass>(this.paintSortTable);
            //重置index,为了保存方便
            for (int i = 0; i < this.showSortTable.Count; i++)
            {
                this.showSortTable[i].index = i;
            }
            //处理推广图
            var gaps = GlobeSetupByte.Instance.Tem("MoreGameGap").value.Split('|');
            var insertIndex = 0;
            foreach (var gap in gaps)
            {
                insertIndex += Convert.ToInt32(gap) + 1;
                if (this.paintSortTable.Count > insertIndex)

                {
                    this.showSortTable.Insert(insertIndex, new PaintClass { paintType = 3 });
                }
            }

            // Items are created only when none exist; otherwise Show just rebuilds the tables.
            if (this.paintItems.Count == 0)
            {
                if (this.showSortTable.Count == 0)
                {
                    this.myArtPageCSSelf.emptyNotice.gameObject.SetActive(true);
                    return;
                }
                // Scrolling is switched off while the content sits at y -5000. It then tweens to 0
                // over 0.2 s, and scrolling comes back on when the tween completes.
                this.scrollRect_Paint.enabled = false;
                Vector3 p = this.scrollRect_Paint.content.transform.localPosition;
                this.scrollRect_Paint.content.transform.localPosition = new Vector3(p.x, -5000, p.z);
                for (int i = 0; i < this.showSortTable.Count; i++)
                {
                    var paint = this.showSortTable[i];
                    if (paint.paintType == 3)
                    {
                        // Placeholders are skipped when isMoreGameCanShow is false, so paintItems
                        // can be shorter than showSortTable.
                        if (PromoteUIManager.isMoreGameCanShow)
                        {
                            var item = Instantiate(this.myArtPageCSSelf.moreGameItemPrefab, this.scrollRect_Paint.content.transform);
                            item.GetComponent<RectTransform>().sizeDelta = this.gridLayoutGroup.cellSize;
                            item.transform.localPosition = Vector3.zero;
                            this.paintItems.Add(item);
                        }
                    }
                    else
                    {
                        var item = Instantiate(this.myArtPageCSSelf.paintItemPrefab, this.scrollRect_Paint.content.transform);
                        item.GetComponent<PaintItem>().SetItem(paint, this, this.levelTypeSelf);
                        this.paintItems.Add(item);
                    }
                }

                this.scrollRect_Paint.content.DOLocalMoveY(0f, 0.2f).OnComplete(() =>
                {
                    this.scrollRect_Paint.enabled = true;
                });
            }
        }
        public void Hide()
        {
            for (int i = 0; i < this.paintItems.Count; i++)
            {
                Destroy(this.paintItems[i].gameObject);
            }
            this.paintItems.Clear();
        }
    }
}
