/*
 * Walks the home scene's tabs from the data start: the gallery, find, reward and My Art tabs. It
 * checks the built items, loaded icons, tab switching, freed thumbnail textures, task rewards, the
 * more-game slot, redeem codes in the settings, and where tapping a picture leads. Tests that need
 * saved works write files under DataFolder or into ParseJsonData's dictionaries, then reload the
 * home scene so its pages are built from that data.
 */
using System.IO;
using System.Linq;
using ColorMyWorld;
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using MoreGame;
using TORVILOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The home scene p000_Start and its four tabs, from the data start.</summary>
    public class HomeTests : GameTest
    {
        /// <summary>
        /// Passing true also returns components on inactive objects.
        /// </summary>
        static T[] Below<T>(GameObject page) where T : Component => page.GetComponentsInChildren<T>(true);

        /// <summary>
        /// A texture counts as loaded when it exists, its name contains the picture's icon name,
        /// and it is more than 4 pixels wide.
        /// </summary>
        static bool Loaded(RawImage icon, string picture) => icon.texture != null && icon.texture.name.Contains(picture) && icon.texture.width > 4;

        static void Tap(Component target)
        {
            EventSystem.Click(target.gameObject);
            EngineLoop.Run(30);
        }

        [Fact]
        public void GalleryShowsAButtonAndAPagePerThemeWithTheServedPictures()
        {
            var home = StartHome();
            Assert.Null(Loading.GetInstance());
            Assert.Equal(1f, home.gallery.canvasGroup.alpha);
            Assert.Equal("Sale", home.purchaseBtnText.text.text);

            var themes = Below<UI_ThemeItem>(home.gallery.page);
            // Themes and their pages both come in the order "1", "2", "11". The first page holds
            // 201, 202 and 205, each with an icon named like "p201_icon".
            Assert.Equal(new[] { "1", "2", "11" }, themes.Select(t => t.name));
            Assert.Equal("Animals", themes[0].GetComponentsInChildren<Text>().First(t => t.gameObject.activeSelf && t.text != "").text);
            var pages = Below<UI_ThemePageItem>(home.gallery.page);
            Assert.Equal(new[] { "1", "2", "11" }, pages.Select(p => p.name));
            var animals = Below<UI_PageItem>(pages[0].gameObject);
            Assert.Equal(new[] { "201", "202", "205" }, animals.Select(p => p.name));
            Assert.All(animals, item => Assert.True(Loaded(item.icon, "p" + item.name + "_icon")));
            Assert.Equal(new[] { "1101", "1102" }, Below<UI_PageItem_Theme>(pages[2].gameObject).Select(p => p.name));

            // GameTest resets gallery_ThemeIndex to 0, so a value of 2 shows that the third toggle
            // set it.
            Tap(themes[2].GetComponentInChildren<ToggleBase>());
            Assert.Equal(2, LockManager.gallery_ThemeIndex);
        }

        [Fact]
        public void FindShowsTheServerDaysPictureTheThemeCardsAndEveryPicture()
        {
            var home = StartHome();
            Tap(home.find.toggleBase);
            Assert.Equal(1f, home.find.canvasGroup.alpha);
            Assert.Equal(0f, home.gallery.canvasGroup.alpha);
            Assert.Equal(2, LockManager.featureKey);

            // Integer division floors the server time to a multiple of 86400; for example, 100000
            // becomes 86400. Single requires exactly one daily key whose autoTime is that
            // midnight.
            long midnight = ServerManager.Instance.ServerTime.NowStamp / 86400 * 86400;
            var today = ParseJsonData.dailyData.artistKeyList.Single(k => ParseJsonData.artistDataDic[k].autoTime == midnight);
            var find = home.findPageCS;
            Assert.True(Loaded(find.uiDaliyPart.dailyGet, "p" + today + "_icon"));
            // Exactly one theme card must exist, named "3" and showing "Discover".
            var card = Below<UI_ThemePartItem>(find.gameObject).Single();
            Assert.Equal("3", card.gameObject.name);
            Assert.Contains(card.GetComponentsInChildren<Text>(), text => text.text == "Discover");
            var grid = Below<UI_PageItem>(find.grid.gameObject);
            Assert.Equal(ParseJsonData.artistDataList.Count, grid.Length);
            Assert.All(grid, item => Assert.True(Loaded(item.icon, "p" + item.name + "_icon")));

            // The tabs' toggles are in one group: one tap a tab.
            Tap(home.gallery.toggleBase);
            // Alpha 1 on one tab and 0 on the other shows that the two toggles switch each other
            // off.
            Assert.Equal(1f, home.gallery.canvasGroup.alpha);
            Tap(home.find.toggleBase);
            Assert.Equal(1f, home.find.canvasGroup.alpha);
            Assert.Equal(0f, home.gallery.canvasGroup.alpha);
        }

        [Fact]
        public void TodaysWorkScrolledOutAndBackIsReadAgainInTheStripAndItsPage()
        {
            var home = StartHome();
            // Today's key is the daily picture at index todayGet.
            string today = home.findPageCS.uiDaliyPart.dailyPicture[home.findPageCS.uiDaliyPart.todayGet];
            string thumbnail = CJQUtil.GetRuntimeSVGIconPath(today);
            Directory.CreateDirectory(Path.GetDirectoryName(thumbnail));
            // An 8 by 8 PNG is written as the thumbnail and the key is marked as in progress, so a
            // width of 8 shows the thumbnail was read.
            File.WriteAllBytes(thumbnail, new Texture2D(8, 8).EncodeToPNG());
            ParseJsonData.incompleteArtClass.incompleteArtDic[today] = 1700000000;
            SceneManager.LoadScene(Host.Scenes.Home);
            EngineLoop.Run(120);
            home = ImageListSceneManager.Instance;
            Tap(home.find.toggleBase);
            var strip = home.findPageCS.uiDaliyPart;
            Tap(strip.checkAllBtnBase);
            var page = Object.FindObjectOfType<UI_DetailDailyPage>();
            EngineLoop.Run(20);
            // A cull state change must load a fresh texture into both the strip and the page.
            // Unity's == treats the destroyed earlier copy as null.
            foreach (var image in new[] { strip.dailyGet, page.dailyGet })
            {
                var first = image.texture;
                Assert.Equal(8, first.width);
                image.onCullStateChanged.Invoke(true);
                EngineLoop.Run(20);
                Assert.NotNull(image.texture);
                Assert.True(first == null); // the copy read before is freed
            }
        }

        [Fact]
        public void WithEveryDailyPictureHandedOutTheDailyPageShowsMorePatterns()
        {
            // TodayGet is stored as 99 before the game starts, so the daily state is read with
            // that value.
            PlayerPrefs.SetInt("TodayGet", 99);
            var home = StartHome();
            Tap(home.find.toggleBase);
            Tap(home.findPageCS.uiDaliyPart.checkAllBtnBase);
            int logged = Log.Count;
            EngineLoop.Run(60);
            Assert.True(Object.FindObjectOfType<UI_DetailDailyPage>().moreBG.gameObject.activeSelf);
            // No line logged during the 60 frames after opening the page may contain "Exception".
            Assert.DoesNotContain(Log.Skip(logged), line => line.Contains("Exception"));
        }

        [Fact]
        public void ACollectItemsThumbnailIsFreedWithTheHome()
        {
            StartHome();
            string thumbnail = CJQUtil.GetRuntimeSVGIconPath("205");
            Directory.CreateDirectory(Path.GetDirectoryName(thumbnail));
            // An 8 by 8 thumbnail marks "205" as in progress, so its collect item shows a texture
            // 8 pixels wide.
            File.WriteAllBytes(thumbnail, new Texture2D(8, 8).EncodeToPNG());
            ParseJsonData.incompleteArtClass.incompleteArtDic["205"] = 1700000000;
            SceneManager.LoadScene(Host.Scenes.Home);
            EngineLoop.Run(120);
            var texture = Below<UI_CollectItem>(ImageListSceneManager.Instance.reward.page).Single(c => c.name == "205").icon.texture;
            Assert.Equal(8, texture.width);
            SceneManager.LoadScene(Host.Scenes.Home);
            EngineLoop.Run(60);
            // After another home scene load, the earlier texture must be destroyed.
            Assert.True(texture == null);
        }

        [Fact]
        public void ADoneTasksRewardAddsToItsProp()
        {
            var home = StartHome();
            // The collect items follow fragData's keys in order, and at start no task's get button
            // is shown.
            Assert.Equal(ParseJsonData.fragData.artistKeyList, Below<UI_CollectItem>(home.reward.page).Select(c => c.name));
            Assert.DoesNotContain(Below<UI_DailyTaskItem>(home.reward.page), t => t.btnGet.gameObject.activeSelf);

            // Two colour bombs used in a picture; back home the task can be claimed.
            DailyTaskManager.Instance.DoOnceTask(eTaskType.UseColorBomb);
            // Two uses of the colour bomb complete a task; the home scene is reloaded so the
            // reward page shows it.
            DailyTaskManager.Instance.DoOnceTask(eTaskType.UseColorBomb);
            SceneManager.LoadScene(Host.Scenes.Home);
            EngineLoop.Run(60);
            home = ImageListSceneManager.Instance;
            Tap(home.reward.toggleBase);
            Assert.Equal(1f, home.reward.canvasGroup.alpha);

            int bombs = LocalStorage.GetToolNum(ePropsType.ColorBomb);
            var task = Below<UI_DailyTaskItem>(home.reward.page).Single(t => t.btnGet.gameObject.activeSelf);
            Tap(task.btnGet);
            var reward = Object.FindObjectOfType<UI_RewardPage>();
            Tap(reward.transform.Find("btnClose"));
            // Claiming the task and closing the reward page adds one colour bomb and shows the
            // task's complete button.
            Assert.Equal(bombs + 1, LocalStorage.GetToolNum(ePropsType.ColorBomb));
            Assert.True(task.btnComplete.gameObject.activeSelf);
        }

        /// <summary>My Art with five works in progress and one done, after the promotion server's answer.</summary>
        UI_MyArtPage OpenMyArt(bool moreGames)
        {
            // Each key becomes a pair such as "201":1700000201, and the pairs are joined with
            // commas into Incomplete.json before the game starts; Complete.json holds only 203.
            var drawing = string.Join(",", new[] { 201, 202, 204, 205, 206 }.Select(k => "\"" + k + "\":" + (1700000000 + k)));
            Directory.CreateDirectory(DataFolder + "/PatternConfigData");
            File.WriteAllText(DataFolder + "/PatternConfigData/Incomplete.json", "{\"incompleteArtDic\":{" + drawing + "}}");
            File.WriteAllText(DataFolder + "/PatternConfigData/Complete.json", "{\"completeArtDic\":{\"203\":1700000300}}");
            StartServer().MoreGameEnabled = moreGames;
            StartGameBehindLicenceCheck();
            bool answered = false;
            // The handler is added before the wait, so the answer cannot arrive before anything
            // listens for it.
            PromoteManager.Instance.OnMoreGameEntryDataFinished += _ => answered = true;
            Assert.True(RunUntilScene(Host.Scenes.Home));
            Assert.True(EngineLoop.RunUntil(() => answered, 900));
            // The more-game slot picks its icon when the home scene builds My Art, a default one until the served
            // icons are fetched: once every icon it may pick is there, the home scene is opened again.
            if (moreGames)
            {
                // All 20 random picks must be the served 128 pixel icons.
                Assert.True(EngineLoop.RunUntil(() => Enumerable.Range(0, 20).All(_ => PromoteManager.Instance.GetRandomIcon().icon.width == 128), 900));
                SceneManager.LoadScene(Host.Scenes.Home);
            }
            EngineLoop.Run(120);
            var home = ImageListSceneManager.Instance;
            Tap(home.myArt.toggleBase);
            return home.myArt.page.GetComponent<UI_MyArtPage>();
        }

        [Fact]
        public void MyArtListsTheSavedWorksWithTheMoreGameSlotAndOpensTheSettings()
        {
            var myArt = OpenMyArt(true);
            // MoreGameGap 3|7: a more-game slot after the fourth work.
            var items = myArt.drawingPageCS.paintItems;
            // Five works and the slot make six items, with the slot at index 4.
            Assert.Equal(6, items.Count);
            Assert.StartsWith("MoreGameItem", items[4].name);

            // The slot shows a promoted game's icon; a drag scrolls the list and opens nothing, a tap opens the game once.
            var slot = items[4];
            Assert.Equal(128, slot.GetComponentInChildren<RawImage>().texture.width); // a served low icon, not blank art
            var content = myArt.drawingPageCS.scrollRect_Paint.content;
            content.sizeDelta = new Vector2(600, 1500); // as the list's content size fitter, not run by the stand-in, sizes it
            var before = content.anchoredPosition;
            // A 200 pixel drag in four steps must move the content without sending an action 1
            // request; the tap after it must send exactly one.
            EventSystem.Drag(slot, Vector2.zero, new Vector2(0, 200), 4);
            Assert.NotEqual(before, content.anchoredPosition);
            Assert.DoesNotContain(StandIn.Phone.Requests, r => r.Action == 1);
            Tap(slot.transform);
            Assert.StartsWith("market://details?id=com.example.", StandIn.Phone.Requests.Single(r => r.Action == 1).Param);

            Tap(myArt.doneButton);
            // The done tab lists only the one finished work, 203.
            Assert.Single(myArt.donePageCS.paintItems);

            // Settings: a typed redeem code is refused by the service; one it accepted with 0 removes the ads.
            Tap(myArt.setting);
            var settings = Object.FindObjectOfType<GameSettingPanelScript>();
            settings.redeemInput.text = "FREE-ADS";
            Tap(settings.redeemBtn);
            Assert.False(AdUtil.IsAdsRemoved());
            // The locks are collected while still active, because FindGameObjectsWithTag finds
            // only active objects; after the redeem they must all be inactive.
            var locks = GameObject.FindGameObjectsWithTag("Lock");
            // Calling onRedeemUsed(0) directly must remove the ads and hide the banner.
            settings.onRedeemUsed(0);
            Assert.True(AdUtil.IsAdsRemoved());
            Assert.False(LBNative.Instance.IsBannerReallyVisible());
            Assert.NotEmpty(locks);
            Assert.All(locks, l => Assert.False(l.activeSelf));
        }

        [Fact]
        public void MyArtHasNoMoreGameSlotWhenThePromotionServerTurnsItOff()
        {
            var items = OpenMyArt(false).drawingPageCS.paintItems;
            // Without the more-game slot, the five works are the only items.
            Assert.Equal(5, items.Count);
            Assert.DoesNotContain(items, i => i.name.StartsWith("MoreGameItem"));
        }

        [Fact]
        public void TappingAPictureLoadsTheColouringSceneWithItsKey()
        {
            var home = StartHome();
            var item = Below<UI_PageItem>(home.gallery.page).First(i => i.name == "201");
            Application.internetReachability = NetworkReachability.NotReachable;
            // While offline, a tap shows the no-network page and starts no loading.
            Tap(item.buttonBase);
            Assert.NotNull(Object.FindObjectOfType<UI_NoNet>());
            Assert.Null(Loading.GetInstance());

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // A picture already marked complete opens its complete page instead of loading.
            ParseJsonData.completeArtClass.completeArtDic["201"] = 1700000000;
            Tap(item.buttonBase);
            Assert.Equal("201", Object.FindObjectOfType<UI_CompletePage>().iconKey);
            Assert.Null(Loading.GetInstance());

            // Once the completion mark is removed, the tap loads p001_Coloring with key 201 and
            // level type 1.
            ParseJsonData.completeArtClass.completeArtDic.Remove("201");
            Tap(item.buttonBase);
            var loading = Loading.GetInstance();
            Assert.Equal("p001_Coloring", loading.sceneName);
            Assert.Equal("201", loading.targetKey);
            Assert.Equal(1, loading.levelType);
        }
    }
}
