/*
 * Loads three prefabs in sequence: the artist item, the sub-theme item, and then the page itself.
 * It then gives the page scroller one callback that builds each page and another that reacts to
 * page turns, and starts it with one page per gallery entry. A reactive counter, raised by each
 * page when its build coroutine ends, moves the gallery page to its next state once it equals the
 * number of entries.
 */
using AssetBundleBrowser.AssetBundlePacker;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ColorMyWorld
{
	/// <summary>
	/// 主题页管理,分配触摸事件和滚动事件
	/// </summary>
	public class UI_ThemePageScroll : MonoBehaviour {
		public UI_ThemeScroll themeScroll;
		public PageScrollRect pageScrollRect;
		public RectTransform rectTransform;
		public ScrollRect scrollRect;
		public ImageListSceneManager imageListSceneManager;
		[HideInInspector]
		public GameObject pageItem;
		[HideInInspector]
		public GameObject pageItem_Theme;
		public UI_GalleryPage uiGalleryPage;
		public ReactiveProperty<int> createCount;
		private int currentPage = 0;
		
		public void CreatePage(List<ThemeClass> galleryDataList)
		{
			ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["PageItem"])
				.Then((o1) =>
				{
					pageItem = o1 as GameObject;
					ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["PageItem_Theme"])
						.Then((o2) =>
						{
							pageItem_Theme = o2 as GameObject;
							ResourcesManager.LoadByRelativePathPromise(
								PageRequire.PageDic["ThemePageItem"])
								.Then((itemPrefab) =>
								{
									pageScrollRect.itemPrefab = itemPrefab as GameObject;
									//生成时的回调，可设置数据，监听
									pageScrollRect.InstantiateCallBack = (index, item) =>
									{
										// The scroller's page index maps directly onto
										// galleryDataList.
										ThemeClass themeClass = galleryDataList[index];
										item.name = themeClass.key;
										UI_ThemePageItem itemScript = item.GetComponent<UI_ThemePageItem>();
										// The build coroutine runs on this component rather than
										// on the new page.
										StartCoroutine(
											itemScript.SetParam(themeClass, this, index)
										);
									};
									//翻页时的回调，记录当前页码
									pageScrollRect.TurnPageCallBack = (pageNum) =>
									{
										//跨页才调用
										if (currentPage == pageNum) return;
										// The menu is only updated when the turn lands on a
										// different page, so repeated callbacks for the same page
										// are ignored.
										currentPage = pageNum;
										//设置主题菜单按钮状态
										themeScroll.SetButtonStatus(currentPage);
									};
									
									// Created before InitData starts, so every page increment
									// lands on it. A UniRx ReactiveProperty emits its current
									// value on subscribe, so an empty gallery list advances the
									// state at once.
									createCount = new ReactiveProperty<int>();
									createCount.Value = 0;
									createCount.Subscribe((value =>
									{
										if (value == galleryDataList.Count)
										{
											Debug.Log("ThemePageReady");
											uiGalleryPage.stateValue.Value = (int)UI_GalleryPage.State.Create_Theme_Part;
										}
									}));
									StartCoroutine(pageScrollRect.InitData(galleryDataList.Count, 1));
								});
						});
				});
		}
	}
}
