/*
 * Represents one entry in the theme tab bar. SetParam fills the icon and name from a ThemeClass
 * and binds a toggle in the shared ToggleGroup. When switched on, the toggle turns the pager to
 * this entry's index and stores it in LockManager.gallery_ThemeIndex. SwitchButtonState applies
 * the selected look (pink text, background, playing effect) or the idle look; the toggle callback
 * doesn't call it.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.ColoringMyWorld.CSScripts.Common;

namespace ColorMyWorld
{
    public class UI_ThemeItem : MonoBehaviour
    {
        public ToggleBase toggleBase;
        public Image chooseBG;
        public RawImage icon;
        public ParticleSystem effect;
        public ChangeTextByLanguage description;

        // Start is called before the first frame update
        void Start()
        {

        }

        public void SetParam(int index, ThemeClass themeData, PageScrollRect pageScrollRect, ToggleGroup toggleGroup)
        {
            // The texture key is sortIconPath, a '|', then the bundle asset name of the Sort type
            // for iconName.
            icon.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(themeData.sortIconPath + "|" + MonoSingleton<DownloadModule.DownloadAssetBundleManager>.Instance.GetAssetName(DownloadModule.AssetType.Sort, themeData.iconName), false, "", true);
            description.SetText(themeData.name);
            toggleBase.InitButton((obj, isOn) =>
            {
                // Only the switch-on is handled; switching off happens when another toggle in the
                // group turns on, and the click callback is empty.
                if (isOn)
                {
                    pageScrollRect.TurnToPage(index);
                    LockManager.gallery_ThemeIndex = index;
                }
            }, obj =>
            {
            }, ButtonBase.EffectTypes.SCALE, "Common:005", null, toggleGroup);
        }

        public void SwitchButtonState(bool isOn)
        {
            if (isOn)
            {
                // Selected colour (241, 113, 156)/255 is pink; the idle colour below is a
                // near-black (24, 24, 24)/255.
                description.text.color = new Color(241 / 255f, 113 / 255f, 156 / 255f);
                chooseBG.enabled = true;
                effect.Play();
                effect.gameObject.SetActive(true);
            }
            else
            {
                description.text.color = new Color(24f / 255, 24f / 255, 24f / 255);
                chooseBG.enabled = false;
                effect.gameObject.SetActive(false);
                effect.Stop();
            }

        }
    }
}
