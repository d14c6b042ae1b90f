/*
 * Provides one static table that maps short UI names to prefab asset paths, grouped by folder.
 * Shared popups sit under Prefabs/Common, start-screen items under Prefabs/P000_Start, and
 * coloring-screen pages under Prefabs/P001_Coloring/UI. A few animation and button prefabs sit
 * under Except. Lookups go through the key, so a prefab can move as long as its entry here is
 * updated and its key stays the same.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ColorMyWorld
{

    /// <summary>
    /// The collection initializer calls Add for each pair, so a duplicate key throws
    /// ArgumentException during static initialization and the first access to PageDic fails. Keys
    /// usually mirror the file name, but not always: "UI_PieceItem" points at PieceItem.prefab.
    /// Search this table by key rather than by file name when renaming a prefab.
    /// </summary>
    public class PageRequire
    {
        //页面
        public static Dictionary<string, string> PageDic = new Dictionary<string, string>()
        {
            {"Loading","Prefabs/p008_Loading/Loading.prefab"},
            {"UI_CommonTip","Prefabs/Common/UI_CommonTip.prefab"},
            {"UI_NoCoin","Prefabs/Common/UI_NoCoin.prefab"},
            {"UI_CoinReward","Prefabs/Common/UI_CoinReward.prefab"},
            {"UI_NoNet","Prefabs/Common/UI_NoNet.prefab"},
            {"UI_AniGuide","Prefabs/Common/UI_AniGuide.prefab"},
            {"UI_FingerGuide","Prefabs/Common/UI_FingerGuide.prefab"},
            {"UI_FingerGuideEx","Prefabs/Common/UI_FingerGuideEx.prefab"},
            {"UI_UpdateTip","Prefabs/Common/UI_UpdateTip.prefab"},
            {"UI_DownloadTip","Prefabs/Common/UI_DownloadTip.prefab"},
            {"UI_Download","Prefabs/Common/UI_Download.prefab"},
            {"UI_5Rate","Prefabs/Common/UI_5Rate.prefab"},
            {"UI_5RateLock","Prefabs/Common/UI_5RateLock.prefab"},
            {"UI_5RateAnim","Prefabs/Common/UI_5RateAnim.prefab"},
            {"UI_GetImmediately","Prefabs/Common/UI_GetImmediately.prefab"},
            {"DetailPaintShow","Prefabs/P000_Start/DetailPaintShow.prefab"},


            {"UI_CompletePage","Prefabs/P001_Coloring/UI/UI_CompletePage.prefab"},
            {"UI_StorePage","Prefabs/P001_Coloring/UI/UI_StorePage.prefab"},
            {"UI_DailyLock","Prefabs/Common/UI_DailyLock.prefab"},
            {"UI_DownloadLock","Prefabs/Common/UI_DownloadLock.prefab"},
            {"UI_DailyNotice","Prefabs/Common/UI_DailyNotice.prefab"},
            {"UI_DetailPopupPage","Prefabs/P000_Start/UI_DetailPopupPage.prefab"},
            {"UI_DetailDailyPage","Prefabs/P000_Start/UI_DetailDailyPage.prefab"},

            {"ThemePageItem","Prefabs/P000_Start/ThemePageItem.prefab"},
            {"ThemePartItem","Prefabs/P000_Start/ThemePartItem.prefab"},
            {"PageItem","Prefabs/P000_Start/PageItem.prefab"},
            {"PageItem_Theme","Prefabs/P000_Start/PageItem_Theme.prefab"},
            {"ThemeItem","Prefabs/P000_Start/ThemeItem.prefab"},

            {"UI_Lock","Prefabs/Common/UI_Lock.prefab"},
            {"UI_PurchaseLock","Prefabs/P000_Start/UI_PurchaseLock.prefab"},
            {"UI_FragLock","Prefabs/P000_Start/UI_FragLock.prefab"},
            { "UI_PurchasePage","Prefabs/P000_Start/UI_PurchasePage.prefab"},
            {"PaintItem","Prefabs/P000_Start/PaintItem.prefab"},
            {"MoreGameItem","Prefabs/P000_Start/MoreGameItem.prefab"},
            {"CollectItem","Prefabs/P000_Start/CollectItem.prefab"},
            {"UI_UnlockCollectPopup","Prefabs/P000_Start/UI_UnlockCollectPopup.prefab"},
            { "UI_PieceItem","Prefabs/P000_Start/PieceItem.prefab"},
            {"UI_RewardPage","Prefabs/P001_Coloring/UI/UI_RewardPage.prefab"},
            { "UI_DailyTaskItem","Prefabs/P000_Start/UI_DailyTaskItem.prefab"},

            {"TipStoreButton","Except/TipStoreButton.prefab"},
            {"BtnFindPurchase","Except/BtnFindPurchase.prefab"},
            {"AutoDrawAinm","Except/AutoDrawAinm.prefab" },
            {"TreasureAinm","Except/TreasureAinm.prefab" },
            {"BombAinm","Except/BombAinm.prefab" },
            {"UI_CardNotice","Prefabs/Common/UI_CardNotice.prefab" },
            { "UI_CardPage","Prefabs/P000_Start/UI_CardPage.prefab"},

        };
    }

}
