/*
 * Exercises modules that can be called without the game's own flow. These are the daily bonus
 * panel and its box, the coin popup, BaseFullScreenPanel's fades and touch locking,
 * IconTextButton, and DynamicAsset with DynamicAssetManager's shared textures and their release.
 * The last test covers LoadingSceneScript's scene swap. The constructor starts LBNative with the
 * channel's package name and the settings' signature, and adds an object named Canvas with a
 * Canvas component. Time moves only by running frames, with Seconds converting at 60 frames per
 * second. A video play shows up as a recorded phone request with action 51 and the video's key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORVILOR;
using TORVILOR.MODULE.DailyBonus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The modules offered to callers: daily bonus, coin popup, panels, dynamic assets, scene switch.</summary>
    public class ModuleTests : GameTest
    {
        public ModuleTests()
        {
            var channel = LBNative.Instance.GetChannelName();
            LBNative.Instance.Start(CommonTemplateByte.Instance.Tem(channel).PACKAGE_NAME, SettingReader.ScriptableObject.signature, false);
            EngineLoop.Placeholder("Canvas").AddComponent<Canvas>();
        }

        /// <summary>
        /// Builds the date the same way the stored claim date is checked: year, month and day with
        /// no zero padding, so a single-digit month or day stays one digit.
        /// </summary>
        static string Today => string.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        /// <summary>
        /// Returns n textures of 200 by 100 named gift0 up to gift(n-1), so assertions can tell
        /// which icon a panel shows.
        /// </summary>
        static Texture2D[] Icons(int n) => Enumerable.Range(0, n).Select(i => new Texture2D(200, 100) { name = "gift" + i }).ToArray();

        /// <summary>
        /// Converts seconds to frames at 60 per second, truncating: 0.25 s runs 15 frames and 0.1 s
        /// runs 6.
        /// </summary>
        static void Seconds(float s) => EngineLoop.Run((int)(s * 60));

        static bool VideoPlayed(string key) => StandIn.Phone.Requests.Any(r => r.Action == 51 && r.Param == key);

        /// <summary>A rewarded video that closes with no reward (the phone's close alone).</summary>
        static void VideoClosedWithoutReward() =>
            GameObject.Find("LBNativeReceiver").SendMessage("Native_Callback", "0#$##$#55");

        [Fact]
        public void DailyBonusDayModeClaimsTheDayAndOneMoreByVideo()
        {
            var claims = new List<(int, int)>();
            bool closed = false;
            // Five day icons, two box icons and the box coin amounts 10 and 20 are passed in;
            // claims records each callback's two ints in order.
            var panel = DailyBonusManager.Show(Icons(5), Icons(2), new[] { 10, 20 }, "UI", null,
                (day, from) => claims.Add((day, from)), true, () => closed = true);
            Seconds(3);
            // Before any claim, day 0 is in the PreGot state.
            Assert.Equal(ItemState.PreGot, DailyBonusHelper.GetItemState(0));

            // Claiming day 0 saves bonus_key 0 and today's date; the saved date is what makes the
            // bonus not due again today.
            EventSystem.Click(panel.days[0].gameObject);
            Assert.Equal(0, PlayerPrefs.GetInt("bonus_key", -1));
            Assert.Equal(Today, PlayerPrefs.GetString("bonus_claim_date", ""));
            Seconds(4);
            Assert.True(panel.getMoreBtn.gameObject.activeInHierarchy);
            Assert.Equal("to get it free", panel.btnText2.text);

            EventSystem.Click(panel.getMoreBtn.gameObject);
            // The video for one more claim is requested with key DayGetGift. Its reward moves
            // bonus_key to 1 and records (1, 1), whose second value sets it apart from the plain
            // claim (0, 0).
            Assert.True(VideoPlayed("DayGetGift"));
            Seconds(3);
            Assert.Equal(1, PlayerPrefs.GetInt("bonus_key", -1));
            Assert.Equal(new[] { (0, 0), (1, 1) }, claims);
            Assert.Equal(ItemState.Got, DailyBonusHelper.GetItemState(1));
            Assert.Equal(ItemState.Normal, DailyBonusHelper.GetItemState(2));

            EventSystem.Click(panel.thanksBtn.gameObject);
            Seconds(4);
            Assert.True(closed);
            // panel == null uses Unity's overloaded equality, which is true once the panel's
            // object is destroyed.
            Assert.True(panel == null);
            // A second Show on the same day returns null, since today's claim is already saved.
            Assert.Null(DailyBonusManager.Show(Icons(5), Icons(2), new[] { 10 }, "UI", null, null));
        }

        [Fact]
        public void DailyBonusOpensABoxAfterDayFiveAndAnotherByVideo()
        {
            // bonus_key counts from 0, so 4 marks the last of the five days as claimed and the
            // panel opens the box.
            PlayerPrefs.SetInt("bonus_key", 4);
            var claims = new List<(int, int)>();
            var panel = DailyBonusManager.Show(Icons(5), Icons(2), new[] { 10, 20 }, "UI", null,
                (idx, from) => claims.Add((idx, from)), false);
            Seconds(3);
            Assert.True(panel.boxPanel.activeInHierarchy);

            EventSystem.Click(panel.boxAnim.gameObject);
            Seconds(3);
            Assert.Equal(Today, PlayerPrefs.GetString("bonus_claim_date", ""));
            // The first box gives the first coin amount, 10, and the first gift icon, and records
            // (0, 2).
            Assert.Equal("+ 10", panel.boxCoinText.text);
            Assert.Equal("gift0", panel.giftItem.texture.name);

            EventSystem.Click(panel.boxGetMoreBtn.gameObject);
            Assert.True(VideoPlayed("BoxGetGift"));
            Seconds(3);
            // The second box, reached through the BoxGetGift video, gives the second amount, 20,
            // and records (1, 3). bonus_key stays at 4.
            Assert.Equal(new[] { (0, 2), (1, 3) }, claims);
            Assert.Equal("+ 20", panel.boxCoinText.text);
            Assert.Equal(4, PlayerPrefs.GetInt("bonus_key", -1));
        }

        [Fact]
        public void DailyBonusIsDueOncePerDayAndAfterDayFiveOnlyWithCoins()
        {
            // With no claim saved the bonus is due. After day five it is due only when coin
            // amounts are given, and Show returns null for an empty amount list.
            Assert.True(DailyBonusHelper.IsShouldClaimed(null));
            PlayerPrefs.SetInt("bonus_key", 4);
            Assert.False(DailyBonusHelper.IsShouldClaimed(null));
            Assert.Null(DailyBonusManager.Show(Icons(5), Icons(2), new int[0], "UI", null, null));
            Assert.True(DailyBonusHelper.IsShouldClaimed(new[] { 5 }));
            PlayerPrefs.SetInt("bonus_key", 1);
            // Saving today's date makes the bonus not due even with coins; with bonus_key 1, day 2
            // is still Normal.
            DailyBonusHelper.SaveClaimedDate();
            Assert.False(DailyBonusHelper.IsShouldClaimed(new[] { 5 }));
            Assert.Equal(ItemState.Normal, DailyBonusHelper.GetItemState(2));
        }

        [Fact]
        public void CoinPopupPlaysTheVideoAndReportsTheRewardThenCloses()
        {
            var results = new List<int>();
            bool closed = false;
            // With true, the popup offers the video at once with the ads icon and the free text;
            // results receives 1 for a rewarded video.
            var popup = ClaimCoinManager.Show(true, new Texture2D(64, 64), 50, results.Add);
            popup.OnClosed = () => closed = true;
            Seconds(1);
            Assert.Equal("+50", popup.countText.text);
            Assert.Equal("Want more coins?", popup.coinText.text);
            Assert.True(popup.getBtn.gameObject.activeSelf);
            Assert.Equal("ads", popup.videoIcon.texture.name);
            Assert.Equal("to get it free", popup.btnText2.text);

            EventSystem.Click(popup.getBtn.gameObject);
            Assert.True(VideoPlayed("claimCoinKey"));
            Seconds(0.2f);
            // The rewarded video's 1 reaches the callback within 0.2 s, which is 12 frames.
            Assert.Equal(new[] { 1 }, results);

            EventSystem.Click(popup.closeTextBtn.gameObject);
            Seconds(0.5f);
            Assert.True(closed);
            // closeTextBtn calls OnClosed and destroys the popup within 0.5 s.
            Assert.True(popup == null);
        }

        [Fact]
        public void CoinPopupWaitsWhileNoVideoIsReadyAndReportsZeroForAnUnrewardedClose()
        {
            LBNative.Instance.SetBannerRemoved(true);
            var results = new List<int>();
            int notReady = 0;
            var popup = ClaimCoinManager.Show(false, new Texture2D(64, 64), 50, results.Add);
            popup.OnRewardVideoNotReadyClick = () => notReady++;
            Seconds(1);
            // With false, the button reads Connecting... with the ads_s icon. A tap then only
            // calls OnRewardVideoNotReadyClick and plays no video.
            Assert.Equal("Connecting...", popup.btnText.text);
            Assert.Equal("ads_s", popup.videoIcon.texture.name);
            EventSystem.Click(popup.getBtn.gameObject);
            Assert.Equal(1, notReady);
            Assert.False(VideoPlayed("claimCoinKey"));

            // A close with no reward still reaches the callback, with the value 0.
            VideoClosedWithoutReward();
            Seconds(0.1f);
            Assert.Equal(new[] { 0 }, results);
        }

        [Fact]
        public void FullScreenPanelFadesOpenLocksTouchAndFadesClosed()
        {
            var events = new List<string>();
            var go = EngineLoop.Placeholder("Panel");
            go.GetComponent<CanvasScaler>();
            var panel = go.AddComponent<BaseFullScreenPanel>();
            panel.OnEndOpen = () => events.Add("opened");
            panel.OnEndClose = () => events.Add("closed");
            // The panel starts fully transparent.
            Assert.Equal(0, panel.ContainerCanvasGroup.alpha);

            panel.Open();
            Seconds(0.25f);
            // About 15 frames into the open, alpha is between 0.1 and 0.9 and touch is off. After
            // 45 frames in all, the panel is fully shown and blocks raycasts.
            Assert.InRange(panel.ContainerCanvasGroup.alpha, 0.1f, 0.9f);
            Assert.False(panel.ContainerCanvasGroup.interactable);
            Seconds(0.5f);
            Assert.Equal(1, panel.ContainerCanvasGroup.alpha);
            Assert.True(panel.ContainerCanvasGroup.blocksRaycasts);

            // Touch locks count: two LockTouch calls need two UnlockTouch calls. An extra
            // UnlockTouch is not held against the next LockTouch, which still locks at once.
            panel.LockTouch();
            panel.LockTouch();
            panel.UnlockTouch();
            Assert.False(panel.ContainerCanvasGroup.interactable);
            panel.UnlockTouch();
            panel.UnlockTouch();
            Assert.True(panel.ContainerCanvasGroup.interactable);
            panel.LockTouch();
            Assert.False(panel.ContainerCanvasGroup.blocksRaycasts);

            panel.Close();
            Seconds(0.6f);
            // Close fades out, fires OnEndClose after OnEndOpen and destroys the panel's object
            // within 0.6 s.
            Assert.Equal(new[] { "opened", "closed" }, events);
            Assert.True(go == null);
        }

        [Fact]
        public void IconTextButtonShowsItsTextAndIconAndCallsTheLastClickGiven()
        {
            var button = EngineLoop.Placeholder("Button").AddComponent<IconTextButton>();
            var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            var clicks = new List<string>();
            // The second Set, with nulls, keeps the first call's sprite, text and font size but
            // replaces the click handler, so only the second handler runs. The text is given as
            // the key LOADING and shows as Loading....
            button.Set(sprite, "LOADING", () => clicks.Add("first"), 30);
            button.Set(null, null, () => clicks.Add("second"));
            EventSystem.Click(button.gameObject);
            Assert.Equal("Loading...", button.btnName.text);
            Assert.Equal(30, button.btnName.fontSize);
            Assert.Same(sprite, button.icon.sprite);
            Assert.Equal(new[] { "second" }, clicks);
        }

        [Fact]
        public void DynamicAssetShowsTheTextureAndTheManagerFreesItOnceNoneHoldsIt()
        {
            var loads = new List<string>();
            // The delegate takes over texture loading, so every load is counted in loads.
            DynamicAssetManager.LoadTextureDelegate = (path, readOnly, alpha) => { loads.Add(path); return new Texture2D(64, 64); };
            var first = new GameObject("First", typeof(RawImage)).AddComponent<DynamicAsset>();
            first.targetPath = "Textures/cover";
            var atlas = ScriptableObject.CreateInstance<DynamicAssetData>();
            atlas.path = "Textures/cover";
            atlas.sprites = new List<SpriteInfo> { new SpriteInfo { rect = new Rect(0, 0, 32, 16) } };
            var second = new GameObject("Second", typeof(Image)).AddComponent<DynamicAsset>();
            second.assetData = atlas;
            EngineLoop.Run(2);

            var texture = first.GetComponent<RawImage>().texture;
            Assert.NotNull(texture);
            Assert.Same(texture, second.GetComponent<Image>().sprite.texture);
            Assert.Equal(new Rect(0, 0, 32, 16), second.GetComponent<Image>().sprite.rect);
            // The RawImage set by path and the Image set by atlas data share one texture, loaded
            // once, and the sprite takes the atlas's first rect.
            Assert.Equal(new[] { "Textures/cover" }, loads);

            UnityEngine.Object.Destroy(first.gameObject);
            // Five seconds after the first holder is destroyed the texture still exists, because
            // the second holder still uses it; once the second is gone too, the manager destroys
            // it.
            Seconds(5);
            Assert.True(texture != null);
            UnityEngine.Object.Destroy(second.gameObject);
            Seconds(5);
            Assert.True(texture == null);
        }

        [Fact]
        public void DynamicAssetShowsTheNamedSpriteOfItsAtlasAndLogsAnImageThatHasNone()
        {
            DynamicAssetManager.LoadTextureDelegate = (path, readOnly, alpha) => new Texture2D(64, 64);
            var atlas = ScriptableObject.CreateInstance<DynamicAssetData>();
            atlas.path = "Textures/icons";
            // The named DynamicAsset picks the star entry by name. byPath has an Image but no
            // atlas data, so no sprite is set and an error line is logged instead of a
            // NullReferenceException.
            atlas.sprites = new List<SpriteInfo> { new SpriteInfo { name = "star", rect = new Rect(0, 0, 32, 16) }, new SpriteInfo() };
            var named = new GameObject("Named", typeof(Image)).AddComponent<DynamicAsset>();
            named.assetData = atlas;
            named.spriteName = "star";
            var byPath = new GameObject("ByPath", typeof(Image)).AddComponent<DynamicAsset>();
            byPath.targetPath = "Textures/cover";
            EngineLoop.Run(2);

            Assert.Equal(new Rect(0, 0, 32, 16), named.GetComponent<Image>().sprite.rect);
            Assert.Null(byPath.GetComponent<Image>().sprite);
            Assert.Contains("ERROR: Not sprite info set for this with name:", Log);
            Assert.DoesNotContain(Log, line => line.Contains("NullReferenceException"));
        }

        [Fact]
        public void DynamicAssetManagerGivesAFreshSpriteForAReloadedTextureAndNoneForBytesItCannotRead()
        {
            DynamicAssetManager.LoadTextureDelegate = (path, readOnly, alpha) => new Texture2D(64, 64);
            var atlas = ScriptableObject.CreateInstance<DynamicAssetData>();
            atlas.sprites = new List<SpriteInfo> { new SpriteInfo { name = "star", rect = new Rect(0, 0, 32, 16) } };
            var manager = DynamicAssetManager.Instance;
            // GetTexture and RemoveTexture take the same path, flag and holder name. After removal
            // the texture is destroyed within five seconds, and a later GetTexture loads a new one
            // that GetSprite must use in place of the destroyed first.
            var first = manager.GetTexture("Textures/icons", false, "Holder");
            Assert.Same(first, atlas.GetSprite("star", first).texture);
            manager.RemoveTexture("Textures/icons", false, "Holder");
            Seconds(5);
            Assert.True(first == null);
            var second = manager.GetTexture("Textures/icons", false, "Holder");
            Assert.Same(second, atlas.GetSprite("star", second).texture);

            // With no texture delegate, bytes that are not an image give null and a "load failed"
            // log line; the finally block restores both delegates for later tests.
            var loader = DynamicAssetManager.LoadTextureDelegate;
            DynamicAssetManager.LoadTextureDelegate = null;
            DynamicAssetManager.LoadTextureBytesDelegate = path => new byte[] { 1, 2, 3 };
            try
            {
                Assert.Null(manager.GetTexture("Textures/broken"));
                Assert.Contains("load failed: Textures/broken", Log);
            }
            finally
            {
                DynamicAssetManager.LoadTextureDelegate = loader;
                DynamicAssetManager.LoadTextureBytesDelegate = null;
            }
        }

        [Fact]
        public void LoadingSceneFadesInSwapsTheScenesAndFadesOut()
        {
            // Registers a scene that creates a Target object, so the swap can be seen by looking
            // that object up.
            EngineLoop.RegisterScene("LoadingTarget", () => new GameObject("Target"));
            SceneManager.LoadScene(Host.Scenes.Home);
            EngineLoop.Run(1);

            LoadingSceneScript.Load("LoadingTarget");
            // A second Load naming the loading scene itself must not disturb the first request,
            // nor log an invalid unload.
            LoadingSceneScript.Load(Host.Scenes.Loading);
            EngineLoop.Run(2);
            var loading = UnityEngine.Object.FindObjectOfType<LoadingSceneScript>();
            Seconds(0.3f);
            // At 0.3 s the loading cover is opaque and Home is unloaded, but Target is not there
            // yet. After 1.5 s more the target is the active scene, and after another 0.5 s the
            // loading object has removed itself.
            Assert.Equal(1, loading.GetComponent<CanvasGroup>().alpha);
            Assert.False(SceneManager.GetSceneByName(Host.Scenes.Home).isLoaded);
            Assert.Null(GameObject.Find("Target"));

            Seconds(1.5f);
            Assert.Equal("LoadingTarget", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("Target"));
            Seconds(0.5f);
            Assert.True(loading == null);
            Assert.DoesNotContain("Scene to unload is invalid", Log);
        }
    }
}
