/*
 * Opens picture 201 and checks the banner layout on phone and pad screens, the hidden debug page's
 * commands, and the analytics sent when a picture is downloaded, started, left or finished; a last
 * test shows that a failed download is reported while the home stays open.
 */
using System.Collections.Generic;
using System.Linq;
using ColorMyWorld;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>The colouring scene: its banner, the debug page's colouring commands, the session's analytics.</summary>
    public class ColoringSessionTests : ColoringTest
    {
        /// <summary>
        /// Hides the banner, lets two frames pass and reports whether it is visible again, so true
        /// means the current scene showed it once more.
        /// </summary>
        static bool BannerShownAgain()
        {
            LBNative.Instance.HideBanner();
            EngineLoop.Run(2);
            return LBNative.Instance.IsBannerReallyVisible();
        }

        /// <summary>
        /// LINQ's Last throws if no MagicTavern event with that name has been logged.
        /// </summary>
        static IDictionary<string, object> Event(string name) =>
            StandIn.Analytics.Events.Last(e => e.Service == "MagicTavern" && e.EventName == name).Parameters;

        [Fact]
        public void TheColouringSceneShowsTheBannerOnAPhoneAboveThePictureAndNoneOnAPadOrOnceAdsAreRemoved()
        {
            var scene = OpenPicture("201");
            Assert.True(BannerShownAgain());
            // The picture area's bottom edge is raised by 120, leaving room for the banner beneath
            // it.
            Assert.Equal(120f, scene.DisplayArea.offsetMin.y);

            // A height of 1440 counts as a pad, with no banner; the finally restores 1920 so the
            // next check runs as a phone again.
            Screen.height = 1440;
            try { Assert.False(BannerShownAgain()); }
            finally { Screen.height = 1920; }

            PlayerPrefs.SetInt("IsAdsRemoved", 1);
            Assert.False(BannerShownAgain());
        }

        [Fact]
        public void TheDebugPagesColouringCommandsAutoplayAddFindsAndTuneThePicture()
        {
            var scene = OpenPicture("201");
            // Five taps, each a press frame then a release frame, 10 pixels in from the top-left
            // corner (screen y counts up from the bottom), open the debug page.
            for (int i = 0; i < 5; i++)
            {
                Input.SetMouse(new Vector3(10, Screen.height - 10), true);
                EngineLoop.Run(1);
                Input.SetMouse(new Vector3(10, Screen.height - 10), false);
                EngineLoop.Run(1);
            }
            var page = Object.FindObjectOfType<CommandPage>();
            Assert.Equal("Canvas", page.transform.parent.name);
            Assert.False(page.p000.activeSelf);
            Assert.True(page.p001.activeSelf);
            Assert.Equal("1.5", page.canvasMaxScale.text);

            int finds = LocalStorage.GetToolNum(ePropsType.Find);
            EventSystem.Click(page.addFind.gameObject);
            Assert.Equal(finds + 99, LocalStorage.GetToolNum(ePropsType.Find));
            page.canvasMaxScale.onEndEdit.Invoke("3");
            page.clickRadius.onEndEdit.Invoke("0.4");
            Assert.Equal(3f, scene.TexRoot.canvasMaxScale);
            Assert.Equal(0.4f, scene.TexRoot.clickRadius);

            // Autoplay sets 100 draws; up to 3600 frames (a minute) are allowed for the complete
            // page, after which every part must be hidden.
            EventSystem.Click(page.autoPlay.gameObject);
            Assert.Equal(100, scene.BtnAutoDraw.drawCount);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<UI_CompletePage>() != null, 60 * 60));
            Assert.All(scene.SvgTexture.listParts, p => Assert.False(p.gameObject.activeSelf));
            Assert.Equal(1, Event("colorEnd")["p4"]); // finished, not left
        }

        [Fact]
        public void AColouringSessionsEventsReachTheAnalyticsLogWithTheirParameters()
        {
            var scene = OpenPicture("201");
            float counted = MagicTavernHelper.ColorPageTimeCount, opened = Time.time;
            var downloads = StandIn.Analytics.Events.Where(e => e.EventName == "downloadPicture").Select(e => e.Parameters).ToList();
            // Opening the picture sends downloadPicture twice for 201, with p0 first 0 and then 1.
            Assert.Equal(new object[] { 0, 1 }, downloads.Select(d => d["p0"]));
            Assert.All(downloads, d => Assert.Equal(201, d["p1"]));
            Assert.Equal(new object[] { "1", "201", "104,1,3," }, Event("colorStart").Values);

            EngineLoop.Run(600); // ten seconds in the picture
            TapArea(scene.SvgTexture.listParts.First(p => p.subTextureMsg.ShowNum == 1));
            float left = Time.time;
            EventSystem.Click(scene.transform.Find("btnHome").gameObject);
            Assert.True(RunUntilScene(Host.Scenes.Home));
            var end = Event("colorEnd");
            Assert.Equal(new object[] { "1", "201", "104,1,3," }, end.Values.Take(3));
            // p3 is the colour page's time count when leaving; its growth since opening must lie
            // between the time spent and half a second more.
            Assert.InRange((float)end["p3"] - counted, left - opened, left - opened + 0.5f); // and the home button's press
            Assert.Equal(0, end["p4"]); // left, not finished
            Assert.Equal(scene.SvgTexture.MTextureMsg.GetProcess(), end["p5"]);
            Assert.True(Logged("[MagicTavern] colorEnd p0=1, p1=201"));
        }

        [Fact]
        public void APictureThatFailsToDownloadIsReportedAndLeavesTheHomeOpen()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            Assert.True(RunUntilScene(Host.Scenes.Home));
            EngineLoop.Run(120);
            Server.Stop();
            var item = ImageListSceneManager.Instance.gallery.page.GetComponentsInChildren<UI_PageItem>(true).First(i => i.name == "201");
            EventSystem.Click(item.buttonBase.gameObject);
            // With the server stopped, the tap must lead within 600 frames to a downloadPicture
            // event with p0 of 2; after that no loading screen remains and the home is still the
            // active scene.
            Assert.True(EngineLoop.RunUntil(() => StandIn.Analytics.Events.Any(e => e.EventName == "downloadPicture" && 2.Equals(e.Parameters["p0"])), 600));
            EngineLoop.Run(60);
            Assert.Null(Loading.GetInstance());
            Assert.Equal(Host.Scenes.Home, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
