/*
 * Builds the horizontal theme menu with one item per gallery entry and keeps its selection in step
 * with the page scroller. SetButtonStatus, called when a turn reaches another page, selects the
 * matching item and shows its highlight only while effects are enabled. It also scrolls the menu
 * to that item. EnableThemeItemEffect switches that highlight for the current item. Both methods
 * rely on the item list that Create fills once its prefab load completes.
 */
using AssetBundleBrowser.AssetBundlePacker;
using ContainerCoreMain;
using System.Collections.Generic;
using DownloadModule;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ColorMyWorld
{
	/// <summary>
	/// 横向滑动的主题菜单，可点击，或者滑动
	/// </summary>
	public class UI_ThemeScroll : MonoBehaviour {
		public PageScrollRect pageScrollRect;
		public ScrollRect themeScrollRect;
		public UI_ThemePageScroll themePageScroll;
		public ToggleGroup toggleGroup;
		private List<UI_ThemeItem> themeItems;
		public List<ThemeClass> galleryDataList;
		public UI_GalleryPage uiGalleryPage;
		private int _curIndex = 0;
		private bool _isShow = false;
		
		public void Create()
		{
			// Takes a copy so later changes to the parsed list do not shift menu indices.
			galleryDataList = new List<ThemeClass>(ParseJsonData.galleryDataList);
			themeItems = new List<UI_ThemeItem>();

			ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["ThemeItem"])
				.Then((themeItem) =>
				{
					for (int i = 0; i < galleryDataList.Count; i++)
					{
						GameObject themeItemGo = Instantiate(themeItem as GameObject, themeScrollRect.content);
						themeItemGo.name = galleryDataList[i].key;
						UI_ThemeItem themeItemScript = themeItemGo.GetComponent<UI_ThemeItem>();
						themeItems.Add(themeItemScript);
						themeItemScript.SetParam(i, galleryDataList[i], pageScrollRect, toggleGroup);
					}
					// Advances the gallery state only after every menu item exists.
					uiGalleryPage.stateValue.Value = (int)UI_GalleryPage.State.Create_Theme_Icon;
				});
		}

		//主题、列表同时设置
		public void SetButtonStatus(int index)
		{
			for (int i = 0; i < themeItems.Count; i++)
			{
				if (index == i)
				{
					// Remembered so EnableThemeItemEffect knows which item to highlight.
					_curIndex = index;
					themeItems[i].toggleBase.ButtonInvoke(true, false);
					//此处来播放动画
					themeItems[i].SwitchButtonState(_isShow);
				}
				else
				{
					themeItems[i].SwitchButtonState(false);
				}
			}
			// Scrolls the menu so the selected item is in view. With 5 items and index 3, the
			// position is 3/4 = 0.75.
			themeScrollRect.horizontalNormalizedPosition = (float)index / (themeItems.Count - 1);
		}

		public void EnableThemeItemEffect(bool isShow)
		{
			_isShow = isShow;
			if (isShow)
			{
				// Only the current item is switched on, and other items keep their state.
				themeItems[_curIndex].SwitchButtonState(true);
			}
			else
			{
				for (int i = 0; i < themeItems.Count; i++)
				{
					themeItems[i].SwitchButtonState(false);
				}
			}
		}
	}
}
