using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DownloadModule;
using TORVILOR;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void StartGameFetchesTheDataAndReachesTheHomeScene()
        {
            StartServer();
            var progress = new List<float>();
            // The progress callback gets done and total; their ratio must start at 0 and end at 1.
            StartGameBehindLicenceCheck((done, total, _) => progress.Add(done / total));

            Assert.True(RunUntilScene(Host.Scenes.Home));
            var server = ServerManager.Instance;
            // The synced clock must be within five seconds of the real UTC time.
            Assert.InRange(server.ServerTime.NowStamp - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
            Assert.Equal(7, ParseJsonData.artistDataList.Count);
            Assert.Contains(ParseJsonData.galleryDataList, t => t.key == "1");
            Assert.NotNull(ParseJsonData.dailyData);
            Assert.Equal("104,1,3,", ParseJsonData.artistCorrespondThemeDic["201"]);
            Assert.True(File.Exists(DownLoadResources.GetResourceRootPath() + "/ResNodeConfig.json"));
            Assert.True(File.Exists(DownloadManager.Instance.GetDownloadFilePath(eDownloadType.CategoryInfoType, 1)));
            Assert.Equal(0f, progress.First());
            Assert.Equal(1f, progress.Last());
            Assert.Contains(server.ProductInfo, p => p.product_code == "cmw_bulb_5");
        }

        [Fact]
        public void ASecondStartDownloadsOnlyWhatChanged()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            Assert.True(RunUntilScene(Host.Scenes.Home));

            // The same phone starts the game again after the card picture 201 changed on the server.
            EngineLoop.Reset();
            LBNative._native = null;
            // Picture 201 is marked as changed on the server before the second start.
            Server.Touch(201);
            var requests = new List<string>();
            // The server logs from other threads, so the list is locked on both sides.
            Server.Log = line => { lock (requests) requests.Add(line); };
            StartGameBehindLicenceCheck();
            Assert.True(RunUntilScene(Host.Scenes.Loading));

            // What the start fetched, before the home scene asks for its thumbnails and today's picture.
            List<string> downloads;
            lock (requests) downloads = requests.Where(r => r.Contains("/colormyworld/")).ToList();
            // Of the game's resource requests, only the changed picture's webp is fetched again.
            Assert.Single(downloads);
            Assert.Contains("img_webp/201/", downloads[0]);
        }

        [Fact]
        public void APictureAskedForBeforeTheConfigLoadedFailsAtOnce()
        {
            StartHome();
            // A new engine: its download manager has not fetched the config yet.
            EngineLoop.Reset();
            bool? ok = null;
            // The callback is called before this line returns, with false, and the manager is left
            // idle.
            DownloadManager.Instance.StartDownLoadP001(201, null, b => ok = b);

            Assert.False(ok);
            Assert.False(DownloadManager.Instance.IsLoading);
        }

        [Fact]
        public void AQueuedIconThatFailsIsFetchedAgainAndTheOthersStayQueued()
        {
            StartHome();
            // The network drops while two icons wait in the queue, then comes back.
            Server.Dispose();
            var done = new List<int>();
            DownloadManager.Instance.AddDownloadQueue(new DownloadInfo(eDownloadType.ImgWebpType, 202, -1, null, ok => { if (ok) done.Add(202); }));
            DownloadManager.Instance.AddDownloadQueue(new DownloadInfo(eDownloadType.ImgWebpType, 203, -1, null, ok => { if (ok) done.Add(203); }));
            EngineLoop.Run(10);
            // A new server is started on the same port, so the queued icons can reach it again.
            Server = StandIn.Server.GameServer.Start(Server.Port);

            // Both icons finish: the one that failed is fetched again, and the other stays queued
            // until then.
            Assert.True(EngineLoop.RunUntil(() => done.Count == 2, 600));
        }

        [Fact]
        public void WithoutTheServerTheClockFallsBackToTheLocalOneAndTheStartStops()
        {
            // Port 1 has no listener, so every request fails.
            StandIn.Settings.ServerPort = 1;   // nothing listens there
            StartGameBehindLicenceCheck();
            EngineLoop.Run(120);

            var time = ServerManager.Instance.ServerTime;
            // The fallback clock is the local one, so it is within five seconds of the machine's
            // time.
            Assert.InRange(time.NowStamp - System.DateTimeOffset.Now.ToUnixTimeSeconds(), -5, 5);
            Assert.True(Logged("启用本地时间"));
            Assert.True(Logged("no resource config"));
            // With no config, the start stops short of the home scene.
            Assert.NotEqual(Host.Scenes.Home, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Theory]
        [InlineData("{\"code\":1,\"message\":\"busy\",\"data\":null}")]
        [InlineData("busy")]
        public void ARefusedOrUnreadableReplyStillAnswersEachCaller(string reply)
        {
            using (Answering(reply))
            {
                StartGameBehindLicenceCheck();
                EngineLoop.Run(120);
                // The clock stays local and the start goes on to the config, which the reply fails too.
                var time = ServerManager.Instance.ServerTime;
                Assert.InRange(time.NowStamp - System.DateTimeOffset.Now.ToUnixTimeSeconds(), -5, 5);
                // The config request fails the same way, and the start logs that there is no
                // config.
                Assert.True(Logged("no resource config"));

                bool? tasksLoaded = null;
                ServerManager.Instance.InitDailyTask(1, true, ok => tasksLoaded = ok);
                Assert.True(EngineLoop.RunUntil(() => tasksLoaded != null, 120));
                // The daily task call also gets an answer, false, rather than being left waiting.
                Assert.False(tasksLoaded);
            }
        }

        /// <summary>A server on the settings' port that gives every request the same reply.</summary>
        static HttpListener Answering(string reply)
        {
            // Binding to port 0 lets the system pick a free port; the port is read back and freed
            // for the HttpListener.
            var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            free.Start();
            StandIn.Settings.ServerPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + StandIn.Settings.ServerPort + "/");
            listener.Start();
            Task.Run(async () =>
            {
                var body = Encoding.UTF8.GetBytes(reply);
                // Every request gets the same body until the listener stops, which happens when
                // the caller's using block disposes it.
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }
    }
}
