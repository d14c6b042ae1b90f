using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The native ad panels as a designer laid them out: the adapter that sizes the ad area and
        /// brings ads back after its close button.
        /// </summary>
        static partial void AdPrefabs()
        {
            foreach (var path in new[] { "Res/Prefab/NativeAd", "Res/Prefab/NativeAd_small" })
            {
                var panel = Resources.Load<GameObject>(path);
                var adapter = panel.GetComponent<NativeAdUIAdapter>();
                adapter.adArea = panel.transform.Find("Bottom/Ad").GetComponent<RectTransform>();
                adapter.closeBtn = panel.transform.Find("Top/BtnClose").GetComponent<UnityEngine.UI.Image>();
            }
        }
    }
}
