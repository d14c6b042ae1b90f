/*
 * Turns sound template rows, looked up by key, into SoundBaseInfo objects and hands them to
 * WJSound2D as background music or sound effects.
 */
using TORVILOR;
using UnityEngine;
using Game.ColoringMyWorld.CSScripts.Common;

namespace ColorMyWorld
{
    public static class SoundUtil
    {
        /// <summary>
        /// Field-by-field copy, so a field added to both types must also be copied here.
        /// </summary>
        public static SoundBaseInfo ToSoundInfo(this SoundTemplateByte.SoundTemplate element)
        {
            return new SoundBaseInfo
            {
                key = element.key,
                Delay = element.Delay,
                Volume = element.Volume,
                IsLoop = element.IsLoop,
                PlayMode = element.PlayMode,
                MutexSoundID = element.MutexSoundID,
                MutexAndStopSoundID = element.MutexAndStopSoundID,
                Name = element.Name
            };
        }

        public static SoundBaseInfo GetSoundInfo(string key)
        {
            return SoundTemplateByte.Instance.Tem(key).ToSoundInfo();
        }

        public static void PlayBackground(string key)
        {
            WJSound2D.PlayBackground(GetSoundInfo(key));
        }

        public static void PlaySoundEffect(string key)
        {
            WJSound2D.PlaySoundEffect(GetSoundInfo(key));
        }
    }

}
