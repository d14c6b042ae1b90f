/*
 * Checks that a phone set to Chinese carries through to the running game. The game is started
 * behind the licence check and run until Home. The settings object must then hold Chinese, a page
 * item must show its Chinese text object with the SourceHanSansSC font while the English one is
 * hidden, and I18N must return Chinese strings.
 */
using System.Linq;
using ColorMyWorld;
using TORVILOR;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The phone's language setting picks the strings and fonts.</summary>
    public class LanguageTests : GameTest
    {
        [Fact]
        public void AChinesePhoneShowsTheChineseStringsAndFonts()
        {
            StandIn.Settings.Language = "chinese";
            I18N.Get("LOADING"); // as a new process would: I18N reads the phone's language on a lookup
            try
            {
                StartServer();
                StartGameBehindLicenceCheck();
                Assert.True(RunUntilScene(Host.Scenes.Home));
                // Runs 120 more frames so the home page items exist before they are looked up.
                EngineLoop.Run(120);

                Assert.Equal(SystemLanguage.Chinese, SettingReader.ScriptableObject.Language);
                var sign = Object.FindObjectsOfType<UI_PageItem>(true).First().newText;
                Assert.Same(sign.text_CH, sign.text);
                Assert.False(sign.text_EN.gameObject.activeSelf);
                Assert.Equal("新", sign.text.text);
                Assert.Equal("SourceHanSansSC-Regular", sign.text.font.name);
                Assert.Equal("加载中...", I18N.Get("LOADING"));
            }
            finally
            {
                // Runs even when an assertion fails, because SettingReader.ScriptableObject is
                // static and outlives this test.
                SettingReader.ScriptableObject.Language = SystemLanguage.English;
            }
        }
    }
}
