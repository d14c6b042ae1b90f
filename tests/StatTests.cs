/*
 * Checks the LBStat analytics helpers through the events they hand to the analytics service. A
 * tracked event is held back and logged until initialisation finishes, then sent with the remote
 * config version. The colour helper reports device info at start and the session time when the app
 * pauses.
 */
using System.Linq;
using LIBIISTAT;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StatTests : GameTest
    {
        static System.Collections.Generic.IDictionary<string, object>[] Sent(string eventName)
        {
            // Keeps only events recorded for the LBStat service with the given name and returns
            // their parameter dictionaries, so each test can count sends of one event.
            return StandIn.Analytics.Events.Where(e => e.Service == "LBStat" && e.EventName == eventName).Select(e => e.Parameters).ToArray();
        }

        [Fact]
        public void EventsWaitUntilInitAndGoOutWithTheRemoteConfVersion()
        {
            var stats = LBStatHelper.CreateInstance<ALBEZAStatHelper>();
            stats.InitMT();
            stats.Track("colorStart", 1, "201");
            EngineLoop.Run(5);
            Assert.Empty(Sent("colorStart"));
            Assert.True(Logged("缓存事件"));

            stats.DoInit();
            EngineLoop.Run(5);
            var sent = Assert.Single(Sent("colorStart"));
            Assert.Equal("1030", sent["confVersion"]);
            Assert.Equal("1|201", sent["values"]);
        }

        [Fact]
        public void TheColourSenderReportsTheDeviceAndTheSessionTimesOnPause()
        {
            var stats = ColorLBStatHelper.Instance;
            stats.InitMT();
            Assert.Single(Sent("deviceinfo"));

            EngineLoop.Run(120);
            EngineLoop.ApplicationPause(true);
            var background = Assert.Single(Sent("background"));
            // The first pipe-separated field is the session time, parsed with the invariant
            // culture; after 120 frames it is expected to be about two seconds.
            float total = float.Parse(((string)background["values"]).Split('|')[0], System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(total, 1.9f, 2.1f);
        }
    }
}
