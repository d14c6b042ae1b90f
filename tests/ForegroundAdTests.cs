using System;
using System.Linq;
using ColorMyWorld;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ForegroundAdTests : GameTest
    {
        static int Interstitials()
        {
            return StandIn.Phone.Requests.Count(r => r.Action == 31);
        }

        static void BackAfter(int seconds)
        {
            int now = Convert.ToInt32(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            LockManager.SetMTAdsSource(now - seconds, LockManager.InterstitialPlayTime);
            EngineLoop.ApplicationPause(false);
        }

        [Fact]
        public void AnInterstitialShowsWhenThePlayerComesBackAfterTwoMinutes()
        {
            new GameObject("SubApplicationScene").AddComponent<SubApplicationScene>();
            EngineLoop.Run(1);

            BackAfter(30);
            Assert.Equal(0, Interstitials());
            BackAfter(150);
            Assert.Equal(1, Interstitials());
        }

        [Fact]
        public void NoInterstitialOnceAdsAreRemoved()
        {
            new GameObject("SubApplicationScene").AddComponent<SubApplicationScene>();
            EngineLoop.Run(1);
            TORVILOR.LBNative.Instance.SetAdsRemoved(true);

            BackAfter(150);
            Assert.Equal(0, Interstitials());
        }
    }
}
