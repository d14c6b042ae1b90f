using System.Linq;
using ColorMyWorld;
using CommonUI;
using TORVILOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The banner and the native ad panel in the home scene, per the ad rules.</summary>
    public class AdTests : GameTest
    {
        /// <summary>
        /// Static fields keep their values from one test to the next, so the fetch flags and the
        /// close-again delay are reset here; otherwise a value fetched by an earlier test could
        /// stay in place and the 10 s versus 45 s check below would prove nothing.
        /// </summary>
        public AdTests()
        {
            GameLaunchPrefab.s_isGetAdsFreshTimesSucess = GameLaunchPrefab.s_isGetingAdsFreshTimes = false;
            GameLaunchPrefab.adsClosedAgainShowTime = 10;
        }

        static int Sent(int action) => StandIn.Phone.Requests.Count(r => r.Action == action);

        void ReturnHome()
        {
            SceneManager.LoadScene(Host.Scenes.Home);
            EngineLoop.Run(120);
        }

        [Fact]
        public void TheHomeShowsTheBannerAndTheNativePanelWhichComesBackAfterTheServersWait()
        {
            StartHome();
            Assert.True(LBNative.Instance.IsBannerReallyVisible());
            Assert.True(Sent(139) > 0); // the ad loop started with the game asks for the feed
            Assert.True(GameLaunchPrefab.s_isGetAdsFreshTimesSucess);
            Assert.Null(NativeAdUI.Instance); // no ad pulled yet: the home asked the phone for one

            ReturnHome();
            var panel = NativeAdUI.Instance;
            Assert.NotNull(panel);
            Assert.Equal("Canvas", panel.transform.root.name);
            Assert.Equal("Stand-in ad", panel.transform.Find("Bottom/Ad/TextTitle").GetComponent<Text>().text);
            Assert.True(EngineLoop.RunUntil(() => panel.transform.Find("Bottom/Ad/ImageAd").GetComponent<RawImage>().texture != null, 300));
            // The native ad info is a '|'-separated string whose first field is the ad id; that id
            // must reach the phone with action 3007, and with 3004 after the install button.
            var id = LBNative.Instance.GetNativeAdInfo().Split('|')[0];
            Assert.Contains((3007, id), StandIn.Phone.Requests);
            Assert.Equal(1, NativeAdUI.GetOppoNativeAdDailyDisplayCount());

            EventSystem.Click(panel.transform.Find("Bottom/Ad/BtnInstall").gameObject);
            Assert.Contains((3004, id), StandIn.Phone.Requests);

            // Closed, it comes back after the server's 45 s, not the default 10 s.
            EventSystem.Click(panel.transform.Find("Top/BtnClose").gameObject);
            EngineLoop.Run(2);
            Assert.Null(NativeAdUI.Instance);
            // Timeline from the close: 1200 frames (20 s) later the panel is still gone, past the
            // default 10 s; 1800 more bring it to about 50 s, beyond the server's 45 s, and the
            // panel is back with the daily count at 2.
            EngineLoop.Run(60 * 20);
            Assert.Null(NativeAdUI.Instance);
            EngineLoop.Run(60 * 30);
            Assert.NotNull(NativeAdUI.Instance);
            Assert.Equal(2, NativeAdUI.GetOppoNativeAdDailyDisplayCount());
        }

        [Fact]
        public void AnAdImageThatCannotBeFetchedIsTriedAgain()
        {
            StartHome();
            // Stopping the server once the home is up makes the next panel's image fetch fail; the
            // test then waits up to 300 frames for round:3 in the log.
            Server.Stop();
            ReturnHome();
            Assert.NotNull(NativeAdUI.Instance);
            Assert.True(EngineLoop.RunUntil(() => Logged("round:3"), 300));
        }

        [Fact]
        public void TheOwnNativePanelShowsItsCloseButtonLateAndTriesAFailedImageAgain()
        {
            // Port 1 makes the image fetch fail, so the retry log can be awaited; the ad string
            // has the same '|'-separated layout, with the id first.
            StandIn.Settings.ServerPort = 1; // nothing listens there
            var panel = NativeAdUIOwn.Create();
            panel.ShowNativeAd("own-ad|0|A native ad|http://status.example/native_ad/own-ad.png|Own ad", false);
            Assert.True(EngineLoop.RunUntil(() => Logged("round:3"), 300));

            var close = panel.transform.Find("Top/BtnClose").gameObject;
            panel.DelayShow();
            Assert.False(close.activeSelf);
            // 125 frames is just over two seconds; the close button must be active by then, and
            // one step after the click the panel is gone.
            EngineLoop.Run(60 * 2 + 5);
            Assert.True(close.activeSelf);
            EventSystem.Click(close);
            EngineLoop.Step();
            Assert.Null(NativeAdUIOwn.Instance);
        }

        [Fact]
        public void NumbersReachThePhoneWithAPointWhateverTheLocale()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            // With a comma as the decimal separator, formatting in the current culture would give
            // 0,50; the finally restores the culture so later tests are unaffected.
            System.Globalization.CultureInfo.CurrentCulture = comma;
            try
            {
                LBNative.Instance.ShowFloatAds(0.5f, 12.25f);
                LBNative.Instance.GameCenterSubmitAchievement(37.5f, "first_picture");
                LBNative.Instance.ShowFeedList();
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            // Each float goes out with two decimals and a point, e.g. 0.5 as 0.50 and 37.5 as
            // 37.50.
            Assert.Contains((7021, "0.50,12.25"), StandIn.Phone.Requests);
            Assert.Contains((62, "37.50,first_picture"), StandIn.Phone.Requests);
            Assert.Contains((139, "0.00|||0.00|||0.00|||0.00"), StandIn.Phone.Requests);
        }

        [Fact]
        public void NoBannerNorPanelOnceAdsAreRemovedByAPurchaseOrByTheGame()
        {
            StartHome();
            LBNative.Instance.TryGetNativeAdInfo();
            // Each pass clears both removal flags and then sets just one, so each way alone must
            // keep the banner and the panel away; the banner is hidden first to see whether the
            // home shows it again.
            foreach (var remove in new System.Action[] { () => LBNative.Instance.SetAdsRemoved(true), () => PlayerPrefs.SetInt("IsAdsRemoved", 1) })
            {
                LBNative.Instance.SetAdsRemoved(false);
                PlayerPrefs.SetInt("IsAdsRemoved", 0);
                remove();
                LBNative.Instance.HideBanner();
                ReturnHome();
                Assert.True(AdUtil.IsAdsRemoved());
                Assert.False(LBNative.Instance.IsBannerReallyVisible());
                Assert.Null(NativeAdUI.Instance);
            }
        }
    }
}
