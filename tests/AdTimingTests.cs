/*
 * Checks how the ad timing fetched from the server replaces the static defaults, and that with no
 * server three retries are logged and the defaults stay.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AdTimingTests : GameTest
    {
        /// <summary>
        /// Known defaults are set before each test because static fields keep values from earlier
        /// tests.
        /// </summary>
        public AdTimingTests()
        {
            GameLaunchPrefab.s_isGetAdsFreshTimesSucess = false;
            GameLaunchPrefab.s_isGetingAdsFreshTimes = false;
            GameLaunchPrefab.adsFreshTime = 90;
            GameLaunchPrefab.adsClosedAgainShowTime = 10;
            GameLaunchPrefab.adsClosedValideClickRegin = 100;
        }

        [Fact]
        public void TheServersAdTimingReplacesTheDefaultsOnce()
        {
            StartServer();
            GameLaunchPrefab.FethAdsFreshTimes();
            Assert.True(EngineLoop.RunUntil(() => GameLaunchPrefab.s_isGetAdsFreshTimesSucess, 120));

            Assert.Equal(45, GameLaunchPrefab.adsClosedAgainShowTime);
            Assert.Equal(90, GameLaunchPrefab.adsFreshTime);
            Assert.Equal(10, GameLaunchPrefab.adsClosedValideClickRegin);
            Assert.False(GameLaunchPrefab.s_isGetingAdsFreshTimes);
        }

        [Fact]
        public void WithoutTheServerItRetriesThreeTimesAndKeepsTheDefaults()
        {
            StandIn.Settings.ServerPort = 1;
            GameLaunchPrefab.FethAdsFreshTimes();
            Assert.True(EngineLoop.RunUntil(() => !GameLaunchPrefab.s_isGetingAdsFreshTimes, 120));

            // Nothing listens on port 1, so every attempt fails; exactly three againTimes log
            // lines must appear before the fetching flag clears.
            Assert.Equal(3, Log.FindAll(l => l.Contains("againTimes=")).Count);
            Assert.False(GameLaunchPrefab.s_isGetAdsFreshTimesSucess);
            Assert.Equal(10, GameLaunchPrefab.adsClosedAgainShowTime);
        }
    }
}
