using System.Linq;
using TORVILOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class LaunchTests : GameTest
    {
        [Fact]
        public void LaunchSceneStartsAndQuitsAtTheSignatureCheck()
        {
            SceneManager.LoadScene(Host.Scenes.Launch);
            EngineLoop.RunUntilQuit(600);

            Assert.True(EngineLoop.QuitRequested);
            Assert.True(Logged("CHANNEL:OPPO"));
            Assert.True(Logged("LBNative_Android:Start>packageName:" + StandIn.Settings.PackageName));
            Assert.False(Logged("Package Name Mismatch"));
            Assert.True(Logged("Package Signature Mismacth"));
            var asked = StandIn.Phone.Requests.Select(r => r.Action).ToList();
            Assert.Contains(73, asked);
            Assert.Contains(77, asked);
            var launch = Object.FindObjectOfType<Launch>();
            Assert.True(launch.sgEN.gameObject.activeSelf);
            Assert.True(string.IsNullOrEmpty(launch.copyRightText.text));
        }
    }
}
