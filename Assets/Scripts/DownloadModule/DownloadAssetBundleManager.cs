using System.Collections.Generic;
using System.IO;
using TORVILOR;
using UnityEngine;

namespace DownloadModule
{
    /// <summary>The kinds of WebP image held in the downloaded icon bundles.</summary>
    public enum AssetType
    {
        PatternIcon,
        Sort,
        ThemeGroup
    }

    /// <summary>
    /// Keeps the downloaded asset bundles by their file path and loads assets from them. A path may
    /// start with "[PersistentData]/", which stands for the persistent data folder; a bundle not yet
    /// added is loaded from its file on first use.
    /// </summary>
    public class DownloadAssetBundleManager : MonoSingleton<DownloadAssetBundleManager>
    {
        public const string PERSISTENT_DATA = "[PersistentData]/";

        private readonly Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();

        public static string ToFilePath(string path)
        {
            return path.StartsWith(PERSISTENT_DATA)
                ? Application.persistentDataPath + "/" + path.Substring(PERSISTENT_DATA.Length)
                : path;
        }

        /// <summary>The bundle entry of a WebP image named name.</summary>
        public string GetAssetName(AssetType type, string name)
        {
            return name + ".webp";
        }

        public void AddAssetBundle(string path, AssetBundle bundle, bool replace = false)
        {
            AssetBundle old;
            if (mBundles.TryGetValue(path, out old) && old != null)
            {
                if (!replace)
                    return;
                if (old != bundle)
                    old.Unload(false);
            }
            mBundles[path] = bundle;
        }

        public bool IsExist(string path)
        {
            return mBundles.ContainsKey(path) || File.Exists(ToFilePath(path));
        }

        public T LoadAsset<T>(string path, string assetName) where T : Object
        {
            var bundle = GetBundle(path);
            return bundle == null ? null : bundle.LoadAsset<T>(assetName);
        }

        public T[] LoadAllAssets<T>(string path) where T : Object
        {
            var bundle = GetBundle(path);
            return bundle == null ? new T[0] : bundle.LoadAllAssets<T>();
        }

        private AssetBundle GetBundle(string path)
        {
            AssetBundle bundle;
            if (mBundles.TryGetValue(path, out bundle) && bundle != null)
                return bundle;
            var file = ToFilePath(path);
            if (!File.Exists(file))
            {
                Debug.LogError("No asset bundle at " + file);
                return null;
            }
            bundle = AssetBundle.LoadFromFile(file);
            mBundles[path] = bundle;
            return bundle;
        }
    }
}
