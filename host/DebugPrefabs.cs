using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The debug command page CommandInit opens: its script on the prefab, its buttons and fields
        /// below it; and the locks over the pictures, tagged "Lock" as the page and the back key find them.
        /// </summary>
        static partial void DebugPrefabs()
        {
            Resources.Load<GameObject>("CommandPage").GetComponent<ColorMyWorld.CommandPage>();
            foreach (var name in new[] { "UI_Lock", "UI_DailyLock", "UI_PurchaseLock", "UI_FragLock", "UI_5RateLock", "UI_DownloadLock" })
                Resources.Load<GameObject>(System.IO.Path.ChangeExtension(ColorMyWorld.PageRequire.PageDic[name], null)).tag = "Lock";
        }
    }
}
