/*
 * Checks that a return to the foreground plays an interstitial only after a long enough absence.
 * BackAfter stores a time `seconds` in the past as LockManager's last ad time, then reports a
 * resume through EngineLoop.ApplicationPause(false). The count of requests with action 31 is the
 * measure.
 */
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
            // The Unix time in seconds is converted to int, the type SetMTAdsSource takes here.
            int now = Convert.ToInt32(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            LockManager.SetMTAdsSource(now - seconds, LockManager.InterstitialPlayTime);
            EngineLoop.ApplicationPause(false);
            EngineLoop.Run(2);
        }

        [Fact]
        public void AnInterstitialShowsWhenThePlayerComesBackAfterTwoMinutesUnlessAdsAreRemoved()
        {
            // Without this object, nothing in the test handles the resume.
            new GameObject("SubApplicationScene").AddComponent<SubApplicationScene>(); // as the launch scene holds it
            StartHome();

            // A 30 second absence shows nothing, while 150 seconds shows one interstitial.
            BackAfter(30);
            Assert.Equal(0, Interstitials());
            BackAfter(150);
            Assert.Equal(1, Interstitials());
            // Its start and end reach the analytics through LockManager's handlers, with the foreground as source.
            foreach (var step in new[] { 1, 2 })
                Assert.Contains(StandIn.Analytics.Events, e => e.EventName == "interstitial" && (int)e.Parameters["p0"] == step
                    && (int)e.Parameters["p1"] == (int)LockManager.MTInterstitialSourceEnum.WillEnterForeground);

            // After ads are removed, a 150 second absence still leaves the count at one.
            TORVILOR.LBNative.Instance.SetAdsRemoved(true);
            BackAfter(150);
            Assert.Equal(1, Interstitials());
        }
    }
}
