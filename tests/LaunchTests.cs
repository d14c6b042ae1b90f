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
            // Only checks that requests with action codes 73 and 77 were sent, not their order or
            // parameters.
            Assert.Contains(73, asked);
            Assert.Contains(77, asked);
            var launch = Object.FindObjectOfType<Launch>();
            Assert.True(launch.sgEN.gameObject.activeSelf);
            Assert.True(string.IsNullOrEmpty(launch.copyRightText.text));
        }
    

        [Fact]
        public void AChinesePhoneShowsTheChineseSplashAndTheCopyright()
        {
            StandIn.Settings.Language = "chinese";
            I18N.Get("LOADING"); // I18N reads the phone's language again on each lookup; this process already looked up in English
            SceneManager.LoadScene(Host.Scenes.Launch);
            EngineLoop.RunUntilQuit(600);

            var launch = Object.FindObjectOfType<Launch>();
            Assert.True(launch.sgZH.gameObject.activeSelf);
            Assert.False(launch.sgEN.gameObject.activeSelf);
            Assert.Equal(SettingReader.ScriptableObject.GetCopyRightString(), launch.copyRightText.text);
            Assert.True(launch.HealthText.gameObject.activeSelf);
        }

        [Fact]
        public void AnotherPackageNameQuitsAtThePackageCheck()
        {
            StandIn.Settings.PackageName = "com.example.other";
            SceneManager.LoadScene(Host.Scenes.Launch);
            EngineLoop.RunUntilQuit(600);

            Assert.True(EngineLoop.QuitRequested);
            Assert.True(Logged("Package Name Mismatch"));
        }

        [Fact]
        public void AWebPageThatNamesNoPlatformKeepsTheDefaultWebChannel()
        {
            LBNative_H5.WebGL_Platform = "browser";
            Assert.Equal("TORVILOR_H5", new LBNative_H5().GetChannelName());
        }
    }
}
