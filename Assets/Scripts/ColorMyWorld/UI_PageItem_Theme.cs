/*
 * Shows one theme card with its name and an icon loaded from a ThemeGroup bundle asset through
 * DynamicAssetManager. Its button records the sub-theme ad source and opens the purchase page for
 * the theme's key. The icon texture is handed back under the same path string when the card is
 * destroyed.
 */
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class UI_PageItem_Theme : MonoBehaviour
    {
        public RawImage icon;
        public ChangeTextByLanguage nameText;
        public ButtonBase buttonBase;
        public ChangeTextByLanguage btnText;

        private Texture2D texture;
        private string fullPath;

        private void Start()
        {
            btnText.SetText("button:view");
        }

        public void SetParam(SubThemeClass themeData, ImageListSceneManager imageListSceneManager, int index)
        {
            nameText.SetText(themeData.name);

            //点加载更多界面的图标，跳转到Ads界面
            buttonBase.InitButton(null, (GameObject obj) => {
                // The source is recorded before the purchase page is created.
                LockManager.SetMTAdsSource((int)LockManager.MTIAPSourceEnum.SubTheme, LockManager.MTIAPSource);
                UIBase<UI_PurchasePage>.Create(PageRequire.PageDic["UI_PurchasePage"], imageListSceneManager.screenCenter, (UI_PurchasePage uiPurchasePage) => {
                    uiPurchasePage.imageListSceneManager = imageListSceneManager;
                    uiPurchasePage.purchaseThemeKey = themeData.key;
                    uiPurchasePage.index = index;
                });
            });

            // Same "bundle path|asset name" format used as the key for both GetTexture and
            // RemoveTexture.
            fullPath = themeData.iconPath + "|" + DownloadAssetBundleManager.Instance.GetAssetName(AssetType.ThemeGroup, themeData.iconName);
            texture = DynamicAssetManager.Instance.GetTexture(fullPath);
            icon.texture = texture;
        }

        /// <summary>
        /// The icon is cleared first, and RemoveTexture runs only when a texture was actually
        /// obtained under a non-empty path; the field is nulled in every case.
        /// </summary>
        private void DisposeTexture()
        {
            if (icon != null)
            {
                icon.texture = null;
            }

            if (texture && !string.IsNullOrEmpty(fullPath))
            {
                DynamicAssetManager.Instance.RemoveTexture(fullPath);
            }

            texture = null;
        }

        private void OnDestroy()
        {
            DisposeTexture();
        }
    }
}
