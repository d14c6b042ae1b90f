/*
 * Gives the code one SettingAsset, loaded from Resources on first use through
 * SettingReader.ScriptableObject. SettingReader only fixes the generic base's type arguments.
 * keyValuePair is the serializable entry that the asset's promoted game list is made of.
 */
using System;
using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Reads a settings asset of type TAsset once, from Resources under the asset type's name, and
    /// keeps it for the run.
    /// </summary>
    public abstract class IScriptableObjectReader<TReader, TAsset> where TAsset : ScriptableObject
    {
        /// <summary>
        /// Static fields of a generic type are kept per closed type, so each reader and asset pair
        /// has its own cached asset.
        /// </summary>
        private static TAsset s_asset;

        public static TAsset ScriptableObject
        {
            get
            {
                if (s_asset == null)
                {
                    s_asset = Resources.Load<TAsset>(typeof(TAsset).Name);
                    // A missing asset is logged and s_asset stays null, so the next access tries
                    // the load again and logs again.
                    if (s_asset == null)
                        Debug.LogError(typeof(TAsset).Name + " not be FOUND!");
                }
                return s_asset;
            }
        }
    }

    public class SettingReader : IScriptableObjectReader<SettingReader, SettingAsset>
    {
    }

    [Serializable]
    public class keyValuePair
    {
        public string key;
        public string value;
    }

    /// <summary>The game's build settings (Resources/SettingAsset.json).</summary>
    public class SettingAsset : ScriptableObject
    {
        public string GameName;
        public string MainAppName;
        public SystemLanguage Language = SystemLanguage.English;
        public bool isLoadFromAssetBundle;
        public bool showHealthNotice;
        public bool showTorvilorGameCode;
        public string copyRight;
        public string signature;
        public keyValuePair[] PromoteGames;

        public string GetCopyRightString()
        {
            return copyRight;
        }
    }
}
