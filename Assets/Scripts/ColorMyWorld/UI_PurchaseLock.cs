/*
 * A lock overlay for a sub-theme tile that, when tapped, plays a bounce on its parent and then
 * either opens a purchase page or starts an in-app purchase directly, depending on
 * isPopupPurchase. Start sizes the overlay to its parent, loads its lock icon, looks up the
 * sub-theme's product ID and bulb reward, and wires the button. A shared full-screen mask and the
 * canTouch flag block further taps while the bounce sequence runs. Every second it checks purchase
 * state and hides itself once either the artist product or the sub-theme product is owned.
 */
namespace ColorMyWorld
{
	using AssetBundleBrowser.AssetBundlePacker;
	using DG.Tweening;
	using DownloadModule;
	using Game.ColoringMyWorld.CSScripts.Common;
	using TORVILOR;
	using System;
	using System.Globalization;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class UI_PurchaseLock : UIBase<UI_PurchaseLock>
	{
		public RectTransform getFreeIconRT;

		public Image getFreeIcon;

		public Button button;

		[HideInInspector]
		public ImageListSceneManager imageListSceneManager;

		[HideInInspector]
		public UI_PageItem uiPageItem;

		private GameObject allMask;

		[HideInInspector]
		public string artistProductID;

		[HideInInspector]
		public string subThemeKey;

		private string subThemeProductID;

		[HideInInspector]
		public bool isPopupPurchase;

		private int alreadyPlayed;

		private bool canTouch = true;

		public override void OpenShow()
		{
		}

		public override void CloseShow()
		{
		}

		private void Start()
		{
			SubThemeClass subThemeClass;

			// imageListSceneManager must be assigned before Start runs, since the shared mask is
			// taken from it.
			allMask = this.imageListSceneManager.allMask.gameObject;
			string relativePath = "Contents/General/P000/lock.png";
			ResourcesManager.LoadByRelativePathPromise(typeof(Sprite), relativePath, null).Then((UnityEngine.Object sprite) => {
				this.getFreeIcon.sprite = sprite as Sprite;
				this.getFreeIcon.SetNativeSize();
			});
			base.transform.localPosition = Vector3.zero;
			base.transform.GetComponent<RectTransform>().sizeDelta = base.transform.parent.GetComponent<RectTransform>().sizeDelta;
			// subThemeKey must exist in subThemeDataDic, because the next line reads productID
			// from the result without a check.
			ParseJsonData.subThemeDataDic.TryGetValue(this.subThemeKey, out subThemeClass);
			this.subThemeProductID = subThemeClass.productID;
			// Clearing earlier listeners means only the handler below runs on a tap.
			this.button.onClick.RemoveAllListeners();
			this.button.onClick.AddListener(delegate {
				// canTouch stays false until the sequence's last callback, so taps during the
				// bounce and the 0.1 s interval are ignored.
				if (this.canTouch) {
					this.canTouch = false;
					this.ShowOrHideMask(true);
					Sequence sequence = CJQUtil.PlayBounceAction(base.transform.parent, null);
					sequence.AppendCallback(delegate {
						if (this.isPopupPurchase) {
							LockManager.SetMTAdsSource(3, "MTIAPSource");
							UIBase<UI_PurchasePage>.Create(PageRequire.PageDic["UI_PurchasePage"], this.imageListSceneManager.screenCenter, delegate (UI_PurchasePage page) {
								page.purchaseThemeKey = this.subThemeKey;
								page.imageListSceneManager = this.imageListSceneManager;
							}, null);
						}
						else {
							MonoSingleton<ServerManager>.Instance.GetProducts(delegate () {
								ProductInfo productInfoByCode = MonoSingleton<ServerManager>.Instance.GetProductInfoByCode(this.subThemeProductID);
								MagicTavernHelper.Track("iap", new object[]
								{
									1,
									"",
									LockManager.GetMTAdsSource("MTIAPSource"),
									(productInfoByCode.product_name != null) ? productInfoByCode.product_name : ""
								});
								if (LBNative.Instance.IsNetworkAvailable()) {
									// The bulb reward is stored before buying so it can be granted
									// from PlayerPrefs later when no purchase page is open.
									PlayerPrefs.SetInt("BulbReward", subThemeClass.bulbNum);
									LBNative.Instance.InAppPurchase(-1, this.subThemeProductID, delegate (int callbackTag, string callbackValue) {
										// A tag of -1 is treated as a completed purchase;
										// callbackValue holds the bought product ID, which is
										// marked purchased both in PlayerPrefs and natively.
										if (callbackTag == -1) {
											PlayerPrefs.SetInt(callbackValue, 1);
											LBNative.Instance.SetInAppPurchased(callbackValue, true);
											MonoSingleton<ServerManager>.Instance.GetProducts(delegate () {
												ProductInfo productInfoByCode2 = MonoSingleton<ServerManager>.Instance.GetProductInfoByCode(callbackValue);
												MagicTavernHelper.Track("iap", new object[]
												{
													2,
													"",
													LockManager.GetMTAdsSource("MTIAPSource"),
													(productInfoByCode2 != null) ? productInfoByCode2.product_name : ""
												});
												// The price is divided by 100 and formatted with two
												// decimals in invariant culture, so 600 becomes
												// "6.00".
												MagicTavernHelper.TrackPayEvent(Convert.ToSingle(productInfoByCode2.price / 100f).ToString("F2", CultureInfo.InvariantCulture), "CNY", callbackValue, productInfoByCode2.product_name);
											});
											UI_PurchasePage componentInChild = UnityEngine.Object.FindObjectOfType<UI_PurchasePage>();
											if (componentInChild != null) {
												// An open purchase page receives the bulbs and
												// refreshes its locks; otherwise the stored reward
												// goes to the Find tool count and the key is reset
												// to 0.
												componentInChild.AddFindNum(subThemeClass.bulbNum);
												componentInChild.RefreshLockState();
											}
											else {
												LocalStorage.ChangeToolNum(ePropsType.Find, PlayerPrefs.GetInt("BulbReward", 0));
												PlayerPrefs.SetInt("BulbReward", 0);
											}
										}
									});
								}
								else {
									UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], this.imageListSceneManager.screenCenter, null, null);
								}
							});
						}
					});
					// The mask is hidden 0.1 s after the purchase step starts, not when the
					// purchase finishes.
					sequence.AppendInterval(0.1f);
					sequence.AppendCallback(delegate {
						this.ShowOrHideMask(false);
						this.canTouch = true;
					});
					sequence.Play();
				}
			});
			// Polling starts 1 s after Start and repeats every second.
			base.InvokeRepeating("RefreshLockStatus", 1f, 1f);
		}

		private void RefreshLockStatus()
		{
			// The this != null test uses Unity's comparison for destroyed objects; an empty or
			// null sub-theme product ID is skipped.
			if (this != null && (LBNative.Instance.IsInAppPurchased(this.artistProductID, null) || (!string.IsNullOrEmpty(this.subThemeProductID) && LBNative.Instance.IsInAppPurchased(this.subThemeProductID, null)))) {
				base.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Does nothing when no shared mask was found.
		/// </summary>
		private void ShowOrHideMask(bool isShow)
		{
			if (this.allMask != null) {
				this.allMask.gameObject.SetActive(isShow);
			}
		}
	}
}
