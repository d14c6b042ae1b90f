/*
 * Does Unity's part for the scenes, which are not written: per scene name, the root objects and
 * their manager components. Objects made with EngineLoop.Placeholder stand for scene art: what the
 * code finds below them, or the fields it reads, are blank placeholders.
 */
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The launch scene, the first the game loads.</summary>
        public const string Launch = "p008_0_Launch";
        /// <summary>The loading scene the launch hands on to; its Loading page loads the home scene.</summary>
        public const string Loading = "p008_1_Loading";
        /// <summary>The home scene.</summary>
        public const string Home = "p000_Start";
        /// <summary>The colouring scene a picture opens in, through the Loading page.</summary>
        public const string Coloring = "p001_Coloring";
        /// <summary>The additive scene LoadingSceneScript.Load shows between two scenes.</summary>
        public const string MainAppLoading = "MainApp_LoadingScene";

        public static void Register()
        {
            EngineLoop.RegisterScene(Launch, () =>
            {
                var root = new GameObject("GameLaunch");
                root.AddComponent<GameLaunchPrefab>();
                root.AddComponent<UnityGameLaunch>();

                var canvas = EngineLoop.Placeholder("LaunchCanvas");
                canvas.AddComponent<Canvas>();
                EngineLoop.Placeholder("sgZH", canvas.transform).SetActive(false);
                EngineLoop.Placeholder("sgEN", canvas.transform).SetActive(false);
                canvas.AddComponent<Launch>();
                canvas.AddComponent<LaunchSceneScript>();

                // Kept across scenes: the interstitial when the player comes back to the game.
                new GameObject("SubApplicationScene").AddComponent<ColorMyWorld.SubApplicationScene>();
            });

            EngineLoop.RegisterScene(Loading, () =>
            {
                EngineLoop.Placeholder("Loading").AddComponent<ColorMyWorld.Loading>();
            });

            EngineLoop.RegisterScene(Home, () =>
            {
                var canvas = EngineLoop.Placeholder("Canvas");
                canvas.AddComponent<Canvas>();
                var home = EngineLoop.Placeholder("ImageListSceneManager", canvas.transform).AddComponent<ColorMyWorld.ImageListSceneManager>();

                var gallery = Tab<ColorMyWorld.UI_GalleryPage>(home.gallery, home.transform, "GalleryPage");
                gallery.uiThemeScroll = EngineLoop.Placeholder("ThemeScroll", gallery.transform).AddComponent<ColorMyWorld.UI_ThemeScroll>();
                gallery.uiThemePageScroll = EngineLoop.Placeholder("ThemePageScroll", gallery.transform).AddComponent<ColorMyWorld.UI_ThemePageScroll>();
                gallery.uiThemeScroll.themePageScroll = gallery.uiThemePageScroll;
                gallery.uiThemePageScroll.themeScroll = gallery.uiThemeScroll;
                gallery.uiThemeScroll.pageScrollRect = gallery.uiThemePageScroll.pageScrollRect = gallery.uiThemePageScroll.gameObject.AddComponent<PageScrollRect>();

                home.findPageCS = Tab<ColorMyWorld.UI_FindPage>(home.find, home.transform, "FindPage");

                var reward = Tab<ColorMyWorld.UI_CollectPage>(home.reward, home.transform, "CollectPage");
                EngineLoop.Placeholder("taskPartRT", reward.transform).AddComponent<ColorMyWorld.UI_DailyTaskPart>();
                home.reward.OnPageShow.AddListener(reward.OnPageShow);
                home.reward.OnPageHide.AddListener(reward.OnPageHide);

                Tab<ColorMyWorld.UI_MyArtPage>(home.myArt, home.transform, "MyArtPage");
            });

            EngineLoop.RegisterScene(Coloring, () =>
            {
                new GameObject("Main Camera").AddComponent<Camera>().orthographic = true;
                var canvas = EngineLoop.Placeholder("Canvas");
                canvas.AddComponent<Canvas>();
                canvas.AddComponent<ColorMyWorld.DoodleSceneManager>();
                // The treasure box takes taps only once full.
                var box = EngineLoop.Placeholder("btnReward", EngineLoop.Placeholder("drawReward", canvas.transform).transform);
                box.AddComponent<UnityEngine.UI.Image>().raycastTarget = false;
            });

            EngineLoop.RegisterScene(MainAppLoading, () =>
            {
                EngineLoop.Placeholder("LoadingCanvas").AddComponent<LoadingSceneScript>();
            });

            Prefabs();
            StorePrefabs();
            AdPrefabs();
            DebugPrefabs();
        }

        // The prefabs of the store and locks, of the ads and of the debug page, laid out in their own files.
        static partial void StorePrefabs();
        static partial void AdPrefabs();
        static partial void DebugPrefabs();

        /// <summary>
        /// A home tab: its toggle in the home's one toggle group, and its page with the page's script,
        /// shown and hidden through the page's CanvasGroup.
        /// </summary>
        static T Tab<T>(ColorMyWorld.ImageListSceneManager.FeatureComponent tab, Transform home, string name) where T : Component
        {
            tab.toggleBase = EngineLoop.Placeholder(name + "Tab", home).AddComponent<ColorMyWorld.ToggleBase>();
            tab.toggleBase.gameObject.AddComponent<UnityEngine.UI.Toggle>().group = home.GetComponent<UnityEngine.UI.ToggleGroup>(); // added on first use
            tab.page = EngineLoop.Placeholder(name, home);
            tab.canvasGroup = tab.page.AddComponent<CanvasGroup>();
            tab.OnPageShow = new UnityEngine.Events.UnityEvent();
            tab.OnPageHide = new UnityEngine.Events.UnityEvent();
            return tab.page.AddComponent<T>();
        }

        /// <summary>
        /// The Resources prefabs the offered modules open, as a designer laid them out: what the
        /// code expects to find set (the day tiles, graphics, the video icon's state texture).
        /// </summary>
        static void Prefabs()
        {
            // My Art's detail pager: each page is a work's frame with its picture, the replay's place and the replay button.
            var detail = ((GameObject)AssetBundleBrowser.AssetBundlePacker.ResourcesManager.LoadByRelativePath(ColorMyWorld.PageRequire.PageDic["DetailPaintShow"])).GetComponent<ColorMyWorld.DetailPaintShow>();
            var work = detail.pageScrollRect.itemPrefab = detail.paintItem;
            detail.scrollRect = detail.pageScrollRect.GetComponent<UnityEngine.UI.ScrollRect>();
            EngineLoop.Placeholder("Picture", EngineLoop.Placeholder("Frame", work.transform).transform).AddComponent<UnityEngine.UI.RawImage>();
            EngineLoop.Placeholder("Replay", work.transform);
            EngineLoop.Placeholder("Play", work.transform).AddComponent<ColorMyWorld.ButtonBase>();

            // My Art's more-game slot: the promoted game's icon, its script, and the drag handed on to the list it is placed in.
            var moreGame = (GameObject)AssetBundleBrowser.AssetBundlePacker.ResourcesManager.LoadByRelativePath(ColorMyWorld.PageRequire.PageDic["MoreGameItem"]);
            EngineLoop.Placeholder("Icon", moreGame.transform).AddComponent<UnityEngine.UI.RawImage>();
            moreGame.AddComponent<MoreGame.EmbededMoreGameScript>();
            moreGame.AddComponent<DragScrollRect>().scrollRect = null;

            foreach (var path in new[] { "ClaimCoinL", "ClaimCoinP" })
            {
                var claim = Resources.Load<GameObject>(path).GetComponent<ClaimCoinScript>();
                claim.videoIcon.texture = Resources.Load<Texture2D>("ClaimCoin/ads_s");
            }

            foreach (var path in new[] { "DailyBonusPanel", "DailyBonusPanel_Portrait" })
            {
                var bonus = Resources.Load<GameObject>(path).GetComponent<TORVILOR.MODULE.DailyBonus.DailyBonusMainScript>();
                bonus.closeBtn = EngineLoop.Placeholder("closeBtn", bonus.transform).AddComponent<UnityEngine.UI.Image>();
                bonus.boxCloseBtn = EngineLoop.Placeholder("boxCloseBtn", bonus.boxPanel.transform).AddComponent<UnityEngine.UI.Image>();
                foreach (var box in new Component[] { bonus.boxAnim, bonus.boxGetMoreBtn, bonus.boxGiftRoot, bonus.boxThanksBtn, bonus.boxPanelTitle, bonus.boxCoinText, bonus.giftItem })
                    box.transform.SetParent(bonus.boxPanel.transform, false);
                bonus.boxPanel.SetActive(false);
                bonus.giftRoot.gameObject.AddComponent<UnityEngine.UI.Image>();
                bonus.boxGiftRoot.gameObject.AddComponent<UnityEngine.UI.Image>();
                bonus.videoIcon.texture = bonus.boxVideoIcon.texture = Resources.Load<Texture2D>("ClaimCoin/ads_s");
                var tiles = EngineLoop.Placeholder("Tiles", bonus.dayPanel.transform);
                tiles.AddComponent<Canvas>();
                bonus.days = new TORVILOR.MODULE.DailyBonus.BonusItemScript[5];
                for (var i = 0; i < bonus.days.Length; i++)
                {
                    var day = EngineLoop.Placeholder("Day" + (i + 1), tiles.transform);
                    day.AddComponent<UnityEngine.UI.Image>();
                    bonus.days[i] = day.AddComponent<TORVILOR.MODULE.DailyBonus.BonusItemScript>();
                }
            }
        }
    }
}
