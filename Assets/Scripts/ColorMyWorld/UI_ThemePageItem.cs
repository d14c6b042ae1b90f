/*
 * Fills one theme page with either artist items in a two-column grid or sub-theme rows in a
 * one-column grid. The page scroller starts the SetParam coroutine for each page, and the
 * coroutine builds the items across several frames. Artist items are registered in a list. While
 * the gallery canvas group is visible, Update walks that list every tenth frame and asks each item
 * with an unculled icon to reload. After building, the page whose index matches the stored gallery
 * theme index scrolls to a remembered sub-theme or picture, and each finished page bumps the
 * scroller's shared creation counter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundleBrowser.AssetBundlePacker;
using ContainerCoreMain;
using DownloadModule;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ColorMyWorld
{
	/// <summary>
	/// 页面管理主脚本
	/// </summary>
	public class UI_ThemePageItem : MonoBehaviour {
		public ScrollRect themePageItemScroll;
		public GridLayoutGroup gridLayoutGroup;
		public NestedScrollRectForPage nestedScrollRect;
        /// <summary>
        /// Artist layout: 330-pixel square cells with 20-pixel gaps in two columns.
        /// </summary>
        private Vector2 cellSize_Item = new Vector2(330, 330);
        private Vector2 spacing_Item = new Vector2(20, 20);
        private int constraintCount_Item = 2;
        /// <summary>
        /// Sub-theme layout: 680x330 cells with a 40-pixel vertical gap in a single column.
        /// </summary>
        private Vector2 cellSize_Theme = new Vector2(680, 330);
		private Vector2 spacing_Theme = new Vector2(0, 40);
		private int constraintCount_Theme = 1;
		private Vector3 contentPosition;
		/// <summary>
		/// Only artist items are registered, so Update never asks sub-theme rows to reload.
		/// </summary>
		private List<UI_PageItem>  allPageItems;
		private bool isInit;

		void Awake()
		{
			contentPosition = themePageItemScroll.content.transform.localPosition;
		}
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (ImageListSceneManager.Instance != null && ImageListSceneManager.Instance.gallery.canvasGroup.alpha > 0)
			{
				// Throttles the reload pass. At frame 25 the remainder is 5 and the method
				// returns, while at frame 30 it runs.
				if (Time.frameCount % 10 != 0)
				{
					return;
				}
				if (isInit && allPageItems != null)
				{
					var nodes = allPageItems.Where((t =>
					            {
						            // The Unity truth test drops destroyed items. Icons whose
						            // renderer is culled are skipped, so only icons being drawn
						            // reload.
						            return t  && t.icon && !t.icon.canvasRenderer.cull;
					            }));
					foreach (var node in nodes)
					{
						node.CheckReloadItem();
					}
				}
			}
		}

		void OnDestroy()
		{
			if (allPageItems != null)
			{
				allPageItems.Clear();
			}
		}

		void RegisterPageItem(UI_PageItem item)
		{
			if (allPageItems == null)
			{
				allPageItems = new List<UI_PageItem>();
			}
			allPageItems.Add(item);
		}
		
		public IEnumerator SetParam(ThemeClass themeClass, UI_ThemePageScroll themePageScroll, int index)
		{
			// Anchors the inner scroll view to stretch vertically along the left edge and zeroes
			// its top and bottom offsets so it fills the page height. The horizontal offsets stay
			// as they were.
			RectTransform pageItemRT = themePageItemScroll.GetComponent<RectTransform>();
			pageItemRT.anchorMin = Vector2.zero;
			pageItemRT.anchorMax = Vector2.up;
			pageItemRT.offsetMax = new Vector2(pageItemRT.offsetMax.x, 0);
			pageItemRT.offsetMin = new Vector2(pageItemRT.offsetMin.x, 0);
			yield return null;
			// Runs one frame after the rect change and links the inner scroll view to the outer
			// horizontal page scroller.
			nestedScrollRect.Init(themePageScroll.pageScrollRect);
			var artistDataDic = ParseJsonData.artistDataDic;
			var subThemeDataDic = ParseJsonData.subThemeDataDic;
			// Artist keys take precedence, and sub-theme keys are used only when there are none.
			// If both lists are empty, no items are made, but the page still counts as created.
			if (themeClass.artistKeyList.IsNotEmpty())
			{
				gridLayoutGroup.cellSize = cellSize_Item;
				gridLayoutGroup.spacing = spacing_Item;
				gridLayoutGroup.constraintCount = constraintCount_Item;
				for (int i = 0; i < themeClass.artistKeyList.Count; i++)
				{
					// Keys missing from the dictionary are skipped, yet i is still passed on, so
					// item indices can have gaps.
					if (artistDataDic.TryGetValue(themeClass.artistKeyList[i], out var artist))
					{
						GameObject item = Instantiate(themePageScroll.pageItem, themePageItemScroll.content);
						item.gameObject.name = artist.key;
						UI_PageItem pageItem = item.GetComponent<UI_PageItem>();
						pageItem.SetParam(artist, 1,  gridLayoutGroup.cellSize, themePageScroll.imageListSceneManager, i, 0,true);
						RegisterPageItem(pageItem);
						// The artist branch yields only after an item is actually created, while
						// the sub-theme branch yields once per key.
						yield return null;
					}
				}
			}
			else if (themeClass.themeKeyList.IsNotEmpty())
			{
				gridLayoutGroup.cellSize = cellSize_Theme;
				gridLayoutGroup.spacing = spacing_Theme;
				gridLayoutGroup.constraintCount = constraintCount_Theme;
				for (int i = 0; i < themeClass.themeKeyList.Count; i++)
				{
					if (subThemeDataDic.TryGetValue(themeClass.themeKeyList[i], out var subTheme))
					{
						GameObject item = Instantiate(themePageScroll.pageItem_Theme, themePageItemScroll.content);
						item.gameObject.name = subTheme.key;
						UI_PageItem_Theme pageItem = item.GetComponent<UI_PageItem_Theme>();
						pageItem.SetParam(subTheme, themePageScroll.imageListSceneManager, i);
					}
					yield return null;
				}
			}

			isInit = true;
			if (index == LockManager.gallery_ThemeIndex)
			{
				//进入首页时默认滑动到对应主题
				if (LockManager.gallery_ThemePageIndex != int.MaxValue && LockManager.gallery_ThemePageIndex != -1)
				{
					// Presses the remembered sub-theme row and scrolls it into view. With 5 rows
					// and index 2, the position is 1 - 2/4 = 0.5.
					themePageItemScroll.content.GetChild(LockManager.gallery_ThemePageIndex).GetComponent<UI_PageItem_Theme>().buttonBase.ButtonInvoke();
					themePageItemScroll.verticalNormalizedPosition = 1.0f - (float) LockManager.gallery_ThemePageIndex /
					                                                 (themePageItemScroll.content.childCount - 1);
				}
				//进入首页时下滑到对应壁纸项
				else
				{
					if (LockManager.picIndex != int.MaxValue)
					{
						//计算出目标项在内容中的位置
						//计算出I这一项对应的滑动值 公式：1-int(index/2) / (childCount / 2)
						float count = Mathf.Floor(themePageItemScroll.content.childCount / 2f);
						// Two items share a row. With 9 children, count = floor(4.5) = 4, and
						// picIndex 5 gives 1 - floor(2.5)/4 = 0.5.
						themePageItemScroll.verticalNormalizedPosition = 1.0f - Mathf.Floor(LockManager.picIndex / 2f) / count;
						// Clears the remembered picture so later page builds do not scroll again.
						LockManager.picIndex = int.MaxValue;
					}
				}
				LockManager.gallery_ThemeIndex = index;
			}
			// Reported after the page is fully built. The scroller compares the total against its
			// entry count.
			themePageScroll.createCount.Value++;
		}
	}
}
