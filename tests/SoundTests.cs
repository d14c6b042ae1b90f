/*
 * Plays sounds by table key through SoundUtil and stops them through WJSound2D. Each check finds
 * the playing AudioSource by the name of its clip. The mute test checks that the global mute
 * silences the listener and marks each new source as muted.
 */
using System.Linq;
using ColorMyWorld;
using TORVILOR;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SoundTests : GameTest
    {
        static AudioSource Playing(string clipName)
        {
            // Returns null when no source is playing that clip.
            return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.clip != null && s.clip.name == clipName && s.isPlaying);
        }

        [Fact]
        public void SoundsPlayByKeyWithTheTablesSettings()
        {
            SoundUtil.PlayBackground("BGM:p001");
            SoundUtil.PlaySoundEffect("Common:light");
            EngineLoop.Run(2);

            var music = Playing("bgm_p001");
            Assert.NotNull(music);
            Assert.True(music.loop);
            var light = Playing("common_light");
            Assert.NotNull(light);

            WJSound2D.StopSoundEffect("Common:light");
            Assert.False(light.isPlaying);
        }

        [Fact]
        public void MutedSoundsPlayMuted()
        {
            WJSound2D.Mute = true;
            SoundUtil.PlaySoundEffect("Common:light");
            EngineLoop.Run(2);

            Assert.True(Playing("common_light").mute);
            Assert.Equal(0f, AudioListener.volume);
            // Mute is static, so it is turned off again before later tests run.
            WJSound2D.Mute = false;
        }
    }
}
