/*
 * Shows one theme's entry with its icon, localized name and a progress bar of finished artworks.
 * Releasing the entry opens the purchase page for that theme.
 */
using DownloadModule;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
	public class UI_ThemePartItem : MonoBehaviour {
		public RawImage icon;
		public ChangeTextByLanguage name;
		public ButtonBase buttonBase;
		public Slider slider;
		public ChangeTextByLanguage sliderText;

		private void Start()
		{
			
		}

		public void SetParam(int index, ThemeClass themeData, ImageListSceneManager imageListSceneManager)
		{
			icon.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(themeData.sortIconPath + "|" + MonoSingleton<DownloadAssetBundleManager>.Instance.GetAssetName(AssetType.Sort, themeData.iconName));
			name.SetText(themeData.name);
			// Pressing shows the full-screen mask. Releasing creates the purchase page and hands
			// it the theme key and this entry's index.
			buttonBase.InitButton(delegate(UnityEngine.GameObject obj)
			{
				imageListSceneManager.allMask.gameObject.SetActive(true);
			}, delegate(GameObject obj)
			{
				UIBase<UI_PurchasePage>.Create(PageRequire.PageDic["UI_PurchasePage"], imageListSceneManager.screenCenter,
					(uiPurchasePage) =>
					{
						uiPurchasePage.imageListSceneManager = imageListSceneManager;
						uiPurchasePage.purchaseThemeKey = themeData.key;
						uiPurchasePage.index = index;
					});
			});
			
			// Counts artworks whose saved progress exceeds 0.99. Artworks with unknown keys or no
			// saved data count as unfinished.
			float count = 0;
			foreach (string key in themeData.artistKeyList)
			{
				if (ParseJsonData.artistDataDic.TryGetValue(key, out var artist))
				{
					TextureMsg msg = ParseJsonData.ParseTextureMsgFromJson(artist.key);
					if (msg != null)
					{
						if (msg.GetProcess() > 0.99f)
						{
							count++;
						}
					}
				}
			}
			int allCount = themeData.artistKeyList.Count;
			sliderText.SetText(count + "/" + allCount);
			// The count is a float, so the division is not truncated. For example, 3 of 4 finished
			// shows "3/4" and a value of 0.75.
			slider.value = count / allCount;
		}
	}
}
