using System.Collections.Generic;
using System.IO;
using System.Linq;
using DownloadModule;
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
            StartGameBehindLicenceCheck((done, total, _) => progress.Add(done / total));

            Assert.True(RunUntilScene(Host.Scenes.Home));
            var server = ServerManager.Instance;
            Assert.InRange(server.ServerTime.NowStamp - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
            Assert.Equal(6, ParseJsonData.artistDataList.Count);
            Assert.Contains(ParseJsonData.galleryDataList, t => t.key == "1");
            Assert.NotNull(ParseJsonData.dailyData);
            Assert.True(File.Exists(DownLoadResources.GetResourceRootPath() + "/ResNodeConfig.json"));
            Assert.True(File.Exists(DownloadManager.Instance.GetDownloadFilePath(eDownloadType.CategoryInfoType, 1)));
            Assert.Equal(0f, progress.First());
            Assert.Equal(1f, progress.Last());
            Assert.NotNull(server.ProductInfo);
            Assert.Contains(server.ProductInfo, p => p.product_code == "cmw_bulb_5");
        }
    }
}
