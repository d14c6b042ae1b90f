/*
 * Builds the collection page: one card per artist listed in the fragment data, stacked in a nested
 * scroll view below a task section, a daily-card button and a title. InitList runs a promise chain
 * that loads the card prefab, instantiates and registers the cards, rebuilds layout and sizes the
 * outer scroll content. It then restores the scroll position from LockManager's reward fields. The
 * outer scroll stays disabled from Awake until that restore finishes. While the reward canvas is
 * visible, Update asks the visible cards to check whether they need reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssetBundleBrowser.AssetBundlePacker;
using DownloadModule;
using DG.Tweening;
using TORVILOR;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
	public class UI_CollectPage : MonoBehaviour
	{
		public ScrollRect collectScroll;
		public RectTransform collectContent;
		public ContentSizeFitter collectFitter;
		public ScrollRect collectPageScroll;
		public RectTransform scrollContentRT;
		public RectTransform taskPartRT;
		public RectTransform dailyCardRT;
		public RectTransform collectTitleRT;
		public ButtonBase dailyCardBtn;
		[HideInInspector]
		public GameObject collectItemPrefab;
		[HideInInspector]
		public ImageListSceneManager imageListSceneManager;
		/// <summary>
		/// Artists in the order of fragData.artistKeyList; keys with no entry in artistDataDic are
		/// skipped.
		/// </summary>
		private List<ArtistClass> _artistClassList;
		/// <summary>
		/// Set only at the end of the InitList chain, so OnPageShow never tries to position cards
		/// that do not exist yet.
		/// </summary>
		private bool _isInitContent;
		public void OnPageShow()
		{
			if (this._isInitContent && LockManager.reward_iconIndex != -1)
			{
				this.SetScrollContentPosFromFragLock();
			}
			this.imageListSceneManager.IsAutoHideCollectAnim = true;
		}
		public void OnPageHide()
		{
			this.imageListSceneManager.IsAutoHideCollectAnim = false;
		}
		private void Awake()
		{
			this._isInitContent = false;
			this.collectPageScroll.enabled = false;
			this.imageListSceneManager = ImageListSceneManager.Instance;
		    ImageListSceneManager.Instance.stateValue.Value = ImageListSceneManager.State.Collection;
        }
		private void Start()
		{
			this.InitList();
		}
		private void InitList()
		{
			this._artistClassList = new List<ArtistClass>();
			foreach (string artistKey in ParseJsonData.fragData.artistKeyList)
			{
				ArtistClass artistClass;
				if (ParseJsonData.artistDataDic.TryGetValue(artistKey, out artistClass))
				{
					this._artistClassList.Add(artistClass);
				}
			}
			this.dailyCardBtn.InitButton(null, delegate(GameObject obj)
			{
				MagicTavernHelper.Track("flipCard", new object[]
				{
					3,
					"",
					""
				});
				UIBase<UI_CardPage>.Create(PageRequire.PageDic["UI_CardPage"], this.imageListSceneManager.screenCenter.transform, delegate(UI_CardPage uiCardPage)
				{
					uiCardPage.imageListSceneManager = this.imageListSceneManager;
				}, null);
			}, ButtonBase.EffectTypes.SCALE, "Common:button", null);
			ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), PageRequire.PageDic["CollectItem"], null).Then(delegate(UnityEngine.Object o)
			{
				this.collectItemPrefab = (o as GameObject);
			}).Then(delegate
			{
				// Running start index of each artist's fragments: with fragNum 4 then 9, the first
				// two cards get 0 and 4.
				int fragCount = 0;
				foreach (ArtistClass artistClass in this._artistClassList)
				{
					UI_CollectItem collectItem = UnityEngine.Object.Instantiate<GameObject>(this.collectItemPrefab, this.collectContent).GetComponent<UI_CollectItem>();
					collectItem.InitData(this.collectScroll, fragCount, artistClass, this.imageListSceneManager);
					collectItem.name = artistClass.key;
					collectItem.PlayClickCallback = new Action(this.PlayClickCallback);
					fragCount += artistClass.fragNum;
					this.RegisterPageItem(collectItem);
				}
			}).Then(delegate
			{
				// Layouts are rebuilt before FreshScroll runs so that the content size it reads is
				// current.
				LayoutRebuilder.ForceRebuildLayoutImmediate(this.collectPageScroll.content);
				LayoutRebuilder.ForceRebuildLayoutImmediate(this.collectContent);
			}).Then(delegate
			{
				this.FreshScroll();
			})
			.Then(delegate
			{
				this.PlayClickCallback();
				this._isInitContent = true;
				// A pending reward_iconIndex takes priority. Otherwise a
				// reward_verticalNormalizedPos of -1 tweens the inner content to the top before
				// scrolling is enabled, and any other value is applied directly; both of these
				// branches reset it to 1.
				if (LockManager.reward_iconIndex != -1)
				{
					this.collectPageScroll.enabled = true;
					this.SetScrollContentPosFromFragLock();
				}
				else if (LockManager.reward_verticalNormalizedPos == -1f)
				{
					this.collectScroll.content.DOLocalMoveY(0f, 0.2f, false).OnComplete(delegate
					{
						this.collectPageScroll.enabled = true;
						LockManager.reward_verticalNormalizedPos = 1f;
					});
				}
				else
				{
					this.collectPageScroll.enabled = true;
					this.collectPageScroll.verticalNormalizedPosition = LockManager.reward_verticalNormalizedPos;
					LockManager.reward_verticalNormalizedPos = 1f;
				}
			}).Then(delegate
			{
				// Runs after positioning, so a saved reward_currentPos overrides the inner
				// content's y. reward_isPopupCard triggers the daily-card button.
				if (LockManager.reward_isPopup)
				{
					this.collectScroll.content.localPosition = new Vector2(this.collectScroll.content.localPosition.x, LockManager.reward_currentPos);
					LockManager.reward_isPopup = false;
				}
				if (LockManager.reward_isPopupCard)
				{
					this.dailyCardBtn.ButtonInvoke(false);
				}
			});
		}
		private void PlayClickCallback()
		{
			for (int i = 0; i < this.collectContent.transform.childCount; i++)
			{
				this.collectContent.transform.GetChild(i).GetComponent<UI_CollectItem>().PlayStandByAnim(true);
			}
		}
		/// <summary>
		/// Parses each card's name as an integer and compares it with reward_iconIndex. The
		/// matching card plays its click animation and the others their standby animation. The last
		/// match sets y: index 2 gives 720*2 + 75*1 + 32.5 + 1175 = 2722.5, and with no match y
		/// stays 0. The index is reset to -1 so it is used only once.
		/// </summary>
		private void SetScrollContentPosFromFragLock()
		{
			float y = 0f;
			for (int i = 0; i < this.collectContent.transform.childCount; i++)
			{
				if (LockManager.reward_iconIndex == int.Parse(this.collectContent.transform.GetChild(i).name))
				{
					y = 720 * i + 75 * (i - 1) + 32.5f + 1175f;
					this.collectContent.transform.GetChild(i).GetComponent<UI_CollectItem>().PlayButtonClickAnim();
				}
				else
				{
					this.collectContent.transform.GetChild(i).GetComponent<UI_CollectItem>().PlayStandByAnim(false);
				}
			}
			this.collectPageScroll.content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, y);
			LockManager.reward_iconIndex = -1;
		}
		private void FreshScroll()
		{
			// The outer content height is the fixed sections plus the fitted height of the card
			// list.
			float contentHeight = CJQUtil.HandleSelfFittingAlongAxis(this.collectContent, this.collectFitter, (int)RectTransform.Axis.Vertical);
			Vector2 sizeDelta = this.collectContent.GetComponent<RectTransform>().sizeDelta;
			float y = this.taskPartRT.sizeDelta.y + this.dailyCardRT.sizeDelta.y + contentHeight + this.collectTitleRT.sizeDelta.y;
			this.scrollContentRT.sizeDelta = new Vector2(0f, y);
		}
		private void Update()
		{
			// Work runs only while the reward canvas group is visible, and then only on every
			// tenth frame.
			if (this.imageListSceneManager.reward.canvasGroup.alpha > 0f)
			{
				if (Time.frameCount % 10 != 0)
				{
					return;
				}
				if (this.allPageItems != null)
				{
					// Destroyed cards and cards whose icon is culled by the canvas are skipped.
					IEnumerable<UI_CollectItem> visibleItems = from t in this.allPageItems
					where t && t.icon && !t.icon.canvasRenderer.cull
					select t;
					foreach (UI_CollectItem item in visibleItems)
					{
						item.CheckReloadItem();
					}
				}
			}
		}
		private void OnDestroy()
		{
			if (this.allPageItems != null)
			{
				this.allPageItems.Clear();
			}
		}
		private List<UI_CollectItem> allPageItems;
		/// <summary>
		/// Creates the list lazily, so allPageItems stays null until the first card is registered.
		/// </summary>
		private void RegisterPageItem(UI_CollectItem item)
		{
			if (this.allPageItems == null)
			{
				this.allPageItems = new List<UI_CollectItem>();
			}
			this.allPageItems.Add(item);
		}
	}
}
