using System.IO;
using System.Linq;
using MoreGame;
using TORVILOR;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PromotionTests : GameTest
    {
        /// <summary>
        /// Reads the singleton on every use, so after NextRun it is the new run's manager and not
        /// one held from the run before.
        /// </summary>
        static PromoteManager Promote => PromoteManager.Instance;

        string VideoFolder => Path.Combine(DataFolder, "more_game", "video");

        /// <summary>
        /// Any file in the folder counts, so the video is taken as cached as soon as one file
        /// exists there.
        /// </summary>
        bool InterstitialVideoCached() => Directory.Exists(VideoFolder) && Directory.GetFiles(VideoFolder).Length > 0;

        /// <summary>
        /// Counts only the .png files directly inside more_game, not those in the video subfolder.
        /// It gives 0 before the folder exists, so a wait can poll it before the first download.
        /// </summary>
        int IconFiles() => Directory.Exists(Path.Combine(DataFolder, "more_game")) ? Directory.GetFiles(Path.Combine(DataFolder, "more_game"), "*.png").Length : 0;

        /// <summary>Quits the run as the phone would (the worker saves its state) and starts the next one on the same data.</summary>
        void NextRun()
        {
            EngineLoop.Reset();
            StandIn.Phone.Reset();
            LBNative._native = null;
            Host.Scenes.Register();
            StartGameBehindLicenceCheck();
        }

        [Fact]
        public void WorkerFetchesIconsAndInterstitialsCachesThemAndReusesThemNextRun()
        {
            // The server can log from its own threads, so its request lines are collected in a
            // concurrent queue.
            var server = StartServer();
            var requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
            server.Log = requests.Enqueue;
            StartGameBehindLicenceCheck();
            Assert.NotNull(Object.FindObjectOfType<PromoteManager>()); // the game's start started the worker

            Assert.True(EngineLoop.RunUntil(() => Promote.IsEntryDataReady, 600));
            // Before any icon is on disk, a call with true gives no icon at all, while the default
            // call falls back to defaultIcon.
            Assert.Null(Promote.GetRandomIcon(true).icon);
            Assert.Same(Promote.defaultIcon, Promote.GetRandomIcon().icon);
            // Two promoted games are served here, and the folder is expected to hold four png
            // files in all before any icon is checked.
            Assert.True(EngineLoop.RunUntil(() => IconFiles() == 4 && InterstitialVideoCached(), 3000));
            var icon = Promote.GetRandomIcon();
            Assert.NotSame(Promote.defaultIcon, icon.icon);
            // Once downloaded, an icon carries the market link of one of the two promoted games.
            Assert.Contains(icon.link, new[] { "market://details?id=com.example.puzzleworld", "market://details?id=com.example.petsalon" });
            Assert.EndsWith("_icon_128.png", icon.textureId);
            Assert.True(File.Exists(Path.Combine(DataFolder, "more_game", icon.textureId)));

            // The first interstitial offered is the video ad, with its skip button shown after a
            // delay of 3.
            var shown = Promote.GetInterstitialDisplayModel();
            Assert.Equal("Puzzle World", shown.gameName);
            Assert.Equal("Slide the pieces home", shown.gameDesc);
            Assert.True(shown.isShowSkip);
            Assert.Equal(3f, shown.videoSkipDelay);
            var video = Directory.GetFiles(VideoFolder).Single();
            Assert.Equal("778127b9e28417b742989790192aac0d.mp4", Path.GetFileName(video)); // the same in every process
            // GetVideoFullLocalPath maps the video URL to the one file that was downloaded, which
            // is how the cache finds the video again.
            Assert.Equal(Promote.GetVideoFullLocalPath(shown.videoUrl), video);
            // Clearing the current interstitial makes the manager choose again, and the next one
            // it offers is the picture ad.
            Promote.currentInterstitial = null;
            Assert.True(EngineLoop.RunUntil(() => Promote.GetInterstitialDisplayModel() != null, 1200));
            var picture = Promote.GetInterstitialDisplayModel();
            Assert.Equal("Pet Salon", picture.gameName);
            Assert.EndsWith("/promote/petsalon_port.png", picture.pictureId);

            // The queue is emptied so that only the requests of the second run are checked below.
            while (requests.TryDequeue(out _)) { }
            NextRun();
            Assert.True(EngineLoop.RunUntil(() => Promote.IsEntryDataReady, 600));
            // In the second run the icons come from disk as soon as the entry data is ready,
            // unlike the null at the start of the first run.
            Assert.NotNull(Promote.GetRandomIcon(true).icon);
            Assert.True(EngineLoop.RunUntil(() => Promote.isInterstitialReady, 600));
            Assert.Equal(video, Directory.GetFiles(VideoFolder).Single());
            // The video is served from the cache, so no .mp4 request reaches the server in the
            // second run.
            Assert.DoesNotContain(requests, line => line.Contains(".mp4"));
        }
    
        [Fact]
        public void AnInterstitialWhoseVideoIsGoneGivesWayAndIsCachedAgain()
        {
            var server = StartServer();
            int asked = 0;
            // Only requests to the ad info endpoint are counted; the wait below needs two of them
            // along with a ready interstitial.
            server.Log = line => { if (line.Contains("cross/ad_info")) System.Threading.Interlocked.Increment(ref asked); };
            StartGameBehindLicenceCheck();
            Assert.True(EngineLoop.RunUntil(() => Promote.isInterstitialReady && asked == 2, 1500));
            EngineLoop.Step();
            // The cached video is removed behind the worker's back.
            File.Delete(Directory.GetFiles(VideoFolder).Single());

            Assert.True(EngineLoop.RunUntil(() => Promote.isInterstitialReady, 1200));
            // With its video gone, the video ad gives way and the picture ad is offered instead.
            Assert.Equal("Pet Salon", Promote.GetInterstitialDisplayModel().gameName);
            // The missing video is then fetched and cached again.
            Assert.True(EngineLoop.RunUntil(InterstitialVideoCached, 600));
            Promote.currentInterstitial = null;
            // After that, clearing the current interstitial brings the video ad back.
            Assert.Equal("Puzzle World", Promote.GetInterstitialDisplayModel().gameName);
        }

        [Fact]
        public void PollingWhileTheVideoDownloadsStartsOneDownloadAndKeepsTheInterstitial()
        {
            var server = StartServer();
            int asked = 0, videos = 0;
            server.Log = line =>
            {
                if (line.Contains("cross/ad_info")) System.Threading.Interlocked.Increment(ref asked);
                if (line.Contains(".mp4")) System.Threading.Interlocked.Increment(ref videos);
            };
            StartGameBehindLicenceCheck();
            Assert.True(EngineLoop.RunUntil(() => Promote.isInterstitialReady && asked == 2, 1500));
            EngineLoop.Step();
            File.Delete(Directory.GetFiles(VideoFolder).Single());
            // The counter is reset after the file is removed, so only downloads started from here
            // on are counted.
            System.Threading.Interlocked.Exchange(ref videos, 0);

            // Polled several times before the download is in: the picture ad is shown and given up, then the video's.
            Assert.True(Promote.isInterstitialReady);
            Promote.currentInterstitial = null;
            for (int i = 0; i < 4; i++)
                Assert.False(Promote.isInterstitialReady);
            Assert.True(EngineLoop.RunUntil(() => Promote.isInterstitialReady, 30));
            Assert.Equal("Puzzle World", Promote.GetInterstitialDisplayModel().gameName);
            // Exactly one video request shows that the repeated polls shared the same download.
            Assert.Equal(1, videos);
        }

        [Fact]
        public void AVideoTheServerAnswersWithAnErrorPageIsNotCached()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            Assert.True(EngineLoop.RunUntil(() => Promote.isInterstitialReady && InterstitialVideoCached(), 1500));
            var gone = "http://promo.example/promote/gone.mp4"; // the server answers 404 with a text page
            // The current interstitial is pointed at a URL for which the server returns a 404 with
            // a text body.
            Promote.currentInterstitial.materialsVid.vid = gone;
            Assert.False(File.Exists(Promote.GetVideoFullLocalPath(gone)));
            // Reading the ready flag is what starts the download of the new video.
            _ = Promote.isInterstitialReady;
            EngineLoop.Run(10);
            // After the failed download, nothing is left at the path the cache would read, so an
            // error page is never taken for a video.
            Assert.False(File.Exists(Promote.GetVideoFullLocalPath(gone)));
        }

        [Fact]
        public void ReportsGiveTheLocalZoneWithItsSignAndMinutes()
        {
            var server = StartServer();
            StartGameBehindLicenceCheck();
            EngineLoop.Step();
            var names = new[] { "queued", "direct" };
            // The TZ variable is saved so it can be restored, and ClearCachedData makes
            // TimeZoneInfo read the local zone again after the change.
            var zone = System.Environment.GetEnvironmentVariable("TZ");
            System.Environment.SetEnvironmentVariable("TZ", "Pacific/Marquesas"); // UTC-09:30 all year
            System.TimeZoneInfo.ClearCachedData();
            try
            {
                // One report goes through the queued path and one through Report.ReportAd
                // directly; their pictureId values tell the two apart on the server.
                Promote.ReportAd("com.example.petsalon", "click", "queued", "cross", "interstitial", "home", "myart", "", "", "queued");
                Promote.StartCoroutine(Report.ReportAd(Promote.appKey, "udid", "com.example.colormyworld", "com.example.petsalon", "phone", "OPPO",
                    "1.0.0", "show", "cross", "interstitial", "direct", "home"));
                Assert.True(EngineLoop.RunUntil(() => server.PromoteReports.Count(r => names.Contains((string)r["pictureId"])) == 2, 900));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("TZ", zone);
                System.TimeZoneInfo.ClearCachedData();
            }
            // The zone is sent as a sign with hours and minutes, so a half-hour negative offset
            // reads "-09:30".
            Assert.All(server.PromoteReports.Where(r => names.Contains((string)r["pictureId"])), r => Assert.Equal("-09:30", (string)r["localTimeZone"]));
        }

        [Fact]
        public void QueuedReportsReachTheReportEndpointSignedAndLeaveTheQueue()
        {
            var server = StartServer();
            // The queue is a PlayerPrefs string of JSON reports, each ending in "+++". It is
            // seeded with one saved report before the game starts.
            PlayerPrefs.SetString("MORE_GAME_REPORT_EVENT", "{\"appId\":\"com.example.colormyworld\",\"actionType\":\"saved\"}+++");
            StartGameBehindLicenceCheck();
            EngineLoop.Step();
            for (int i = 0; i < 5; i++)
                Promote.ReportAd("com.example.petsalon", "click", "pic" + i, "cross", "interstitial", "home", "myart", "", "", "pic" + i);

            Assert.True(EngineLoop.RunUntil(() => server.PromoteReports.Count == 5, 900));
            // The saved report is sent first, then the new ones in order, so the fifth report to
            // arrive is pic3.
            Assert.Equal("saved", (string)server.PromoteReports[0]["actionType"]);
            Assert.Equal("pic3", (string)server.PromoteReports[4]["pictureId"]);
            // What was sent leaves the queue once answered (reports of the home scene may have joined it since).
            Assert.True(EngineLoop.RunUntil(() => server.PromoteReports.Count == 6 && !PlayerPrefs.GetString("MORE_GAME_REPORT_EVENT").Contains("pic"), 900));
            // The saved report has left the queue together with the pic reports.
            Assert.DoesNotContain("saved", PlayerPrefs.GetString("MORE_GAME_REPORT_EVENT"));
            // Every report, including the saved one, carries the game's own appId.
            Assert.All(server.PromoteReports, r => Assert.Equal("com.example.colormyworld", (string)r["appId"]));
        }

        [Fact]
        public void MoreGameCanShowOnlyWhenTheServerEnablesIt()
        {
            var server = StartServer();
            StartGameBehindLicenceCheck();
            // The entry stays hidden until the server's answer has been read.
            Assert.False(PromoteUIManager.isMoreGameCanShow);
            Assert.True(EngineLoop.RunUntil(() => PromoteUIManager.isMoreGameCanShow, 600));

            server.MoreGameEnabled = false;
            NextRun();
            var finished = new System.Collections.Generic.List<bool>();
            // In the second run the callback reports false once, the entry stays hidden, and even
            // a call with true falls back to defaultIcon.
            Promote.OnMoreGameEntryDataFinished = finished.Add;
            Assert.True(EngineLoop.RunUntil(() => finished.Count == 1, 600));
            Assert.False(finished[0]);
            Assert.False(PromoteUIManager.isMoreGameCanShow);
            Assert.Same(Promote.defaultIcon, Promote.GetRandomIcon(true).icon);
        }

        /// <summary>
        /// Each tap is one step with a began touch, then one step with no touches, so the game sees
        /// a press and a release.
        /// </summary>
        static void Tap(float x, float y)
        {
            Input.SetTouches(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
            EngineLoop.Step();
            Input.SetTouches();
            EngineLoop.Step();
        }

        [Fact]
        public void CornerTapsToggleThePromotionLog()
        {
            PromoteManager.isPromoteLogEnabled = false;
            // DoInit is called directly here, with no game start.
            Promote.DoInit();
            // Screen y grows upward, so (10, top) is the top-left corner and (right, 10) the
            // bottom-right.
            float right = Screen.width - 10, top = Screen.height - 10;
            Tap(10, top); Tap(right, 10); Tap(10, top); Tap(right, 10);
            // A tap in the middle breaks the corner sequence, so the five corner taps around it do
            // not turn the log on.
            Tap(Screen.width / 2f, Screen.height / 2f);
            Tap(10, top);
            Assert.False(PromoteManager.isPromoteLogEnabled);

            // Five corner taps in a row, starting and ending top-left, toggle the log; the same
            // five taps turn it off again.
            Tap(10, top); Tap(right, 10); Tap(10, top); Tap(right, 10); Tap(10, top);
            Assert.True(PromoteManager.isPromoteLogEnabled);
            Tap(10, top); Tap(right, 10); Tap(10, top); Tap(right, 10); Tap(10, top);
            Assert.False(PromoteManager.isPromoteLogEnabled);
        }
    }
}
