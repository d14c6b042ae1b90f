/*
 * Runs one day tile of the daily bonus through three states: Normal, PreGot and Got. Awake shrinks
 * the tile to zero so that the Show coroutine can scale it in, fill in its text and icon, pick its
 * sprites and end with the state's look before calling onShowFinished. Tapping a PreGot tile calls
 * clickCallback and plays DoGotEffect, which moves the icon under giftRoot and ends by waiting on
 * onGiftFinishMove. SetState changes the look later, using the sprites that Show stored.
 */
using ContainerCoreMain;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TORVILOR.MODULE.DailyBonus
{
	public class BonusItemScript : MonoBehaviour
	{
		public Image blockBg;
		public Image blockBgGlow;
		public RawImage item;
		public Image itemBg;
		public RawImage lightBg;
		public Image mask;
		public Text nameOfDay;
		public Image rightMark;

		public SortLayerHelperScript giftFly;
		public SortLayerHelperScript giftDay;

		/// <summary>
		/// These hold the sprites the prefab's block and item backgrounds had when Show ran, and
		/// they give the Normal and Got looks. The h fields hold the highlighted pair passed to
		/// Show for PreGot.
		/// </summary>
		private Sprite blockBgSprite;
		private Sprite itemBgSprite;
		private Sprite hBlockBgSprite;

		private Sprite hItemBgSprite;

		private string layerName;

		private Action mOnClickRightGift;
		private Func<IEnumerator> mOnGiftFinishMove;
		private ItemState mState;
		private RectTransform mTargetRoot;

		private void Awake()
		{
			transform.localScale = Vector3.zero;
			rightMark.transform.localScale = Vector3.zero;
			if (lightBg)
			{
				lightBg.gameObject.SetActive(false);
			}

			mask.gameObject.SetActive(false);
			item.gameObject.SetActive(true);
			blockBgGlow.gameObject.SetActive(false);
			item.transform.localScale = Vector3.zero;
		}

		public IEnumerator Show(
			string layerName,
			Font font,
			string nameOfDay,
			Color nameOfDayColor,
			Texture2D itemIcon,
			ItemState state,
			Sprite blockBgSprite,
			Sprite itemBgSprite,
			RectTransform giftRoot,
			Action clickCallback,
			Func<IEnumerator> onGiftFinishMove,
			Action onShowFinished
		)
		{
			this.layerName = layerName;
			this.nameOfDay.font = font;
			this.nameOfDay.text = nameOfDay;
			this.nameOfDay.color = nameOfDayColor;
			item.texture = itemIcon;
			var rect = itemIcon.BestFit(itemBg.rectTransform.rect.width, itemBg.rectTransform.rect.height, 0.95f, false);
			item.rectTransform.sizeDelta = rect.size;
			mTargetRoot = giftRoot;
			mState = state;
			mOnClickRightGift = clickCallback;
			mOnGiftFinishMove = onGiftFinishMove;

			// Clearing first stops a second Show on the same tile from adding OnClick twice.
			EventTriggerListener.Get(this.gameObject).OnUnityClick.RemoveAllListeners();
			EventTriggerListener.Get(this.gameObject).OnUnityClick.AddListener(OnClick);

			// This must run before the PreGot branch swaps the sprites, or the prefab's own
			// sprites would be lost. SetGotState and SetState read these fields, so Show has to
			// come first.
			this.blockBgSprite = this.blockBg.sprite;
			this.itemBgSprite = this.itemBg.sprite;

			this.hBlockBgSprite = blockBgSprite;
			this.hItemBgSprite = itemBgSprite;

			if (state == ItemState.PreGot)
			{
				blockBgGlow.gameObject.SetActive(true);
				this.blockBg.sprite = blockBgSprite;
				this.itemBg.sprite = itemBgSprite;
				
				giftDay.gameObject.SetActive(true);
				giftDay.LayerName = layerName;
				giftDay.LayerValue = 50;
			}


			// The tile's scale-in runs at the same time, but only the icon's 0.25 s pop-in is
			// waited for. After that the icon breathes between 1 and 0.93 in a yoyo loop.
			transform.DOScale(1, 0.35f).SetEase(Ease.OutBack);
			yield return item.transform.DOScale(1, 0.25f).SetEase(Ease.OutCubic).WaitForCompletion();
			item.transform.DOScale(0.93f, 1f).SetEase(Ease.InOutSine).SetLoops(int.MaxValue, LoopType.Yoyo);
			switch (state)
			{
				case ItemState.Got:
					yield return this.SetGotState();
					break;
				case ItemState.PreGot:
					if (lightBg)
					{
						lightBg.gameObject.SetActive(true);
						lightBg.transform.DOLocalRotate(Vector3.forward * 360, 2, RotateMode.FastBeyond360).SetEase(Ease.Linear)
							.SetLoops(-1, LoopType.Restart);
					}

					break;
				case ItemState.Normal:
					break;
			}

			onShowFinished?.Invoke();
		}

		public IEnumerator SetGotState()
		{
			this.itemBg.sprite = this.itemBgSprite;
			this.blockBg.sprite = this.blockBgSprite;
			mask.gameObject.SetActive(true);
			yield return this.rightMark.transform.DOScale(1, 0.25f).SetEase(Ease.OutBounce).WaitForCompletion();
		}

		/// <summary>
		/// A PreGot tap leaves mState unchanged. A Got tap only hides giftDay. A Normal tap shakes
		/// the icon and turns the tile's raycasts off until the shake completes, so taps during the
		/// shake are ignored.
		/// </summary>
		private void OnClick()
		{
			switch (mState)
			{
				case ItemState.Got:
					giftDay.gameObject.SetActive(false);
					break;
				case ItemState.PreGot:
					mOnClickRightGift?.Invoke();

					if (lightBg)
					{
						lightBg.transform.DOKill();
						lightBg.gameObject.SetActive(false);
					}

					StartCoroutine(this.DoGotEffect());
					giftDay.gameObject.SetActive(false);
					break;
				case ItemState.Normal:
					GetComponent<Graphic>().raycastTarget = false;
					item.rectTransform.DOShakeScale(0.3f, 0.3f, 50, 0f).SetEase(Ease.InOutBack)
						.OnComplete(() => { GetComponent<Graphic>().raycastTarget = true; });
					break;
			}
		}

		/// <summary>
		/// Reparents the icon under mTargetRoot and gives it an overriding Canvas at order 5 on the
		/// tile's layer, with giftFly at order 4 just below it. Over 0.7 s the icon resizes to
		/// BestFit of ITEM_BOUND and moves its anchored position to (0, 35). Then the root's
		/// graphic fades from clear to white and pulses down to 0.7 of white, alpha included.
		/// </summary>
		public IEnumerator DoGotEffect()
		{
			var blueLight = mTargetRoot.GetComponent<Graphic>();
			blueLight.color = Color.clear;
			item.rectTransform.SetParent(mTargetRoot);
			var canvas = item.gameObject.GetComponent<Canvas>();
			if (!canvas)
			{
				canvas = item.gameObject.AddComponent<Canvas>();
			}

			canvas.overrideSorting = true;
			canvas.sortingLayerName = layerName;
			canvas.sortingOrder = 5;
			giftFly.gameObject.SetActive(true);
			giftFly.LayerName = canvas.sortingLayerName;
			giftFly.LayerValue = 4;

			var rect = (item.texture as Texture2D).BestFit(DailyBonusHelper.ITEM_BOUND.x, DailyBonusHelper.ITEM_BOUND.y, 1f, false);
			float itemAnimTime = 0.7f;
			item.rectTransform.DOSizeDelta(rect.size, itemAnimTime).SetEase(Ease.Linear);
			yield return item.rectTransform.DOAnchorPos(Vector2.up * 35f, itemAnimTime).SetEase(Ease.OutExpo)
				.WaitForCompletion();
			// Kills the scale loop started in Show before restarting it from full size.
			item.transform.DOKill();
			item.transform.localScale = Vector3.one;
			item.transform.DOScale(0.93f, 1f).SetEase(Ease.InOutSine).SetLoops(int.MaxValue, LoopType.Yoyo);
			giftFly.gameObject.SetActive(false);
			yield return blueLight.DOColor(Color.white, 0.3f).WaitForCompletion();
			blueLight.DOColor(Color.white * 0.7f, 1f).SetEase(Ease.InOutSine).SetLoops(int.MaxValue, LoopType.Yoyo);
			if (mOnGiftFinishMove != null)
				yield return mOnGiftFinishMove();
		}

		/// <summary>
		/// Got hides the gift effect and plays SetGotState. PreGot restores the highlighted
		/// sprites, hides the mask and right mark and shows the gift effect. Normal changes nothing
		/// on screen, and any other value throws.
		/// </summary>
		public void SetState(ItemState state)
		{
			this.mState = state;
			switch (state)
			{
				case ItemState.Got:
					giftDay.gameObject.SetActive(false);
					StartCoroutine(this.SetGotState());
					break;
				case ItemState.PreGot:
					this.itemBg.sprite = this.hItemBgSprite;
					this.blockBg.sprite = this.hBlockBgSprite;
					this.mask.gameObject.SetActive(false);
					this.rightMark.transform.localScale = Vector3.zero;
					giftDay.gameObject.SetActive(true);
					giftDay.LayerName = layerName;
					giftDay.LayerValue = 50;
					break;
				case ItemState.Normal:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(state), state, null);
			}
		}
	}
}
