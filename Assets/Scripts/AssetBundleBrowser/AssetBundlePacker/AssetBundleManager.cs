using System;
using System.Collections;
using System.IO;
using TORVILOR;
using UnityEngine;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Owns the game's bundle folder. It is launched once its folder under the persistent data path
    /// exists; the launch scripts wait for that before anything loads bundles.
    /// </summary>
    public class AssetBundleManager : MonoSingleton<AssetBundleManager>
    {
        private bool mLaunched;

        public string BundleRoot
        {
            get
            {
                return Application.persistentDataPath + "/AssetBundle/" +
                       SettingReader.ScriptableObject.GameName.ToLower() + "/";
            }
        }

        protected override void Init()
        {
            StartCoroutine(Launch());
        }

        private IEnumerator Launch()
        {
            if (SettingReader.ScriptableObject.isLoadFromAssetBundle)
                Directory.CreateDirectory(BundleRoot);
            yield return null;
            mLaunched = true;
        }

        /// <summary>
        /// Loads the bundle file at path, reporting progress, then hands it to loaded, or the
        /// failure to error.
        /// </summary>
        public IEnumerator PreloadAssetBundleCoroutine(string name, string path, Action<AssetBundle> loaded,
            Action<float> progress, Action<Exception> error, bool isCache = false)
        {
            var request = AssetBundle.LoadFromFileAsync(path);
            while (!request.isDone)
            {
                if (progress != null) progress(request.progress);
                yield return null;
            }
            if (request.assetBundle == null)
            {
                if (error != null) error(new FileNotFoundException("No asset bundle " + name + " at " + path));
                yield break;
            }
            if (progress != null) progress(1f);
            if (loaded != null) loaded(request.assetBundle);
        }

        public bool WaitForLaunch()
        {
            return mLaunched;
        }
    }
}
