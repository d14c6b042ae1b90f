/*
 * Runs the game from the licence check into the home and checks that launch and home-page events
 * reach the analytics log with their parameters.
 */
using ColorMyWorld;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>The game's analytics wrapper, from the launch to the home page's taps and timer.</summary>
    public class AnalyticsTests : GameTest
    {
        [Fact]
        public void TheHomeSessionsEventsReachTheAnalyticsLogWithTheirParameters()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            Assert.True(RunUntilScene(Host.Scenes.Home));
            EngineLoop.Run(120);
            Assert.True(Logged("[MagicTavern] appStart"));
            Assert.True(Logged("[AppsFlyer] init appId="));

            float before = MagicTavernHelper.MainPageTimeCount;
            EventSystem.Click(ImageListSceneManager.Instance.reward.toggleBase.gameObject);
            EngineLoop.Run(60);
            Assert.True(Logged("[MagicTavern] bonusPage p0=0, p1=2, p2=, p3="));
            Assert.True(Logged("[MagicTavern] clickButton p0=7"));
            // 60 frames must add about one second to the home page's time count, within 0.05 s
            // either way.
            Assert.InRange(MagicTavernHelper.MainPageTimeCount - before, 0.95f, 1.05f);
        }
    }
}
