/*
 * Every call goes through a hidden instance that is created on first use and kept across scene
 * loads. It holds one AudioSource for the background and one more per effect key, and later plays
 * reuse them. Clips load from Resources at Sound/ plus the row's Name. Effects play in a coroutine
 * so that a row's Delay can be waited out first.
 */
using System.Collections;
using System.Collections.Generic;
using Game.ColoringMyWorld.CSScripts.Common;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Plays the Sound table's rows on AudioSources under one persistent object: one background
    /// track, and effects by key. MutexSoundID names keys (comma separated) that keep this sound
    /// from starting while they play; MutexAndStopSoundID names keys that are stopped first.
    /// Mute is kept in PlayerPrefs.
    /// </summary>
    public class WJSound2D : MonoBehaviour
    {
        private const string MUTE_KEY = "WJSound2D_Mute";
        private const string CLIP_FOLDER = "Sound/";

        private static WJSound2D s_instance;
        private AudioSource mBackground;
        private readonly Dictionary<string, AudioSource> mEffects = new Dictionary<string, AudioSource>();

        public static bool Mute
        {
            get { return PlayerPrefs.GetInt(MUTE_KEY, 0) == 1; }
            // Stores the flag and sets the listener volume to zero or one at once. Sources that
            // are already playing keep the mute flag they started with.
            set
            {
                PlayerPrefs.SetInt(MUTE_KEY, value ? 1 : 0);
                PlayerPrefs.Save();
                AudioListener.volume = value ? 0 : 1;
            }
        }

        private static WJSound2D Instance
        {
            get
            {
                if (s_instance == null)
                {
                    var go = new GameObject("WJSound2D");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<WJSound2D>();
                    s_instance.mBackground = go.AddComponent<AudioSource>();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// A new background replaces the clip on the single background source and restarts it.
        /// </summary>
        public static void PlayBackground(SoundBaseInfo info)
        {
            var source = Instance.mBackground;
            source.clip = Resources.Load<AudioClip>(CLIP_FOLDER + info.Name);
            source.volume = info.Volume;
            source.loop = info.IsLoop;
            source.mute = Mute;
            source.Play();
        }

        public static void PlaySoundEffect(SoundBaseInfo info)
        {
            Instance.StartCoroutine(Instance.PlayEffect(info));
        }

        public static void StopSoundEffect(string key)
        {
            AudioSource source;
            if (Instance.mEffects.TryGetValue(key, out source) && source != null)
                source.Stop();
        }

        private IEnumerator PlayEffect(SoundBaseInfo info)
        {
            // The mutex check comes after the delay, so it sees what is playing when the sound
            // would start. If any mutex key is playing, this play is dropped and the stop list is
            // not applied.
            if (info.Delay > 0)
                yield return new WaitForSeconds(info.Delay);
            foreach (var key in Keys(info.MutexSoundID))
            {
                AudioSource other;
                if (mEffects.TryGetValue(key, out other) && other != null && other.isPlaying)
                    yield break;
            }
            foreach (var key in Keys(info.MutexAndStopSoundID))
                StopSoundEffect(key);

            AudioSource source;
            // The null test catches a source that was destroyed; a fresh one is then added and
            // stored under the key.
            if (!mEffects.TryGetValue(info.key, out source) || source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                mEffects[info.key] = source;
            }
            source.clip = Resources.Load<AudioClip>(CLIP_FOLDER + info.Name);
            source.volume = info.Volume;
            source.loop = info.IsLoop;
            source.mute = Mute;
            source.Play();
        }

        /// <summary>
        /// Splits on commas, trims each part and skips blanks, so " a, ,b" gives a and b. A null or
        /// empty list gives nothing.
        /// </summary>
        private static IEnumerable<string> Keys(string list)
        {
            if (string.IsNullOrEmpty(list))
                yield break;
            foreach (var key in list.Split(','))
                if (key.Trim().Length > 0)
                    yield return key.Trim();
        }
    }
}
