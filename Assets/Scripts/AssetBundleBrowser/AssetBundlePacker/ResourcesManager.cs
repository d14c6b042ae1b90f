/*
 * Resolves a project-relative asset path to a synchronous Resources lookup, and wraps that same
 * lookup in an RSG promise for callers that chain on results. Every load goes through
 * StripExtension. The untyped overloads pick a type with TypeOf, then hand off to the typed
 * LoadByRelativePath. The promise form does its load at once, so the promise is already resolved
 * or rejected when the caller gets it, and onProgress is only ever told 1.
 */
using System;
using System.IO;
using RSG;
using UnityEngine;

namespace AssetBundleBrowser.AssetBundlePacker
{
    /// <summary>
    /// Loads the game's resources by their project-relative paths ("Prefabs/P000_Start/PageItem.prefab"):
    /// the extension is dropped and the asset comes from Resources, typed by the caller or, when no
    /// type is given, by the extension.
    /// </summary>
    public static class ResourcesManager
    {
        public static string GameFolderName { get; private set; }

        public static void SetGameFolderName(string gameName)
        {
            GameFolderName = gameName;
        }

        /// <summary>
        /// This is the typed load. A missing asset still returns null, so callers must check the
        /// result. Pass logError false for assets that may be absent, to keep the error log quiet.
        /// </summary>
        public static T Load<T>(string path, bool logError = true) where T : UnityEngine.Object
        {
            var asset = Resources.Load<T>(StripExtension(path));
            if (asset == null && logError)
                Debug.LogError("ResourcesManager: no " + typeof(T).Name + " at " + path);
            return asset;
        }

        public static UnityEngine.Object LoadByRelativePath(string path)
        {
            // The type comes from the extension. "Prefabs/A.prefab" asks for a GameObject, while
            // an unlisted extension asks for plain Object.
            return LoadByRelativePath(TypeOf(path), path);
        }

        public static UnityEngine.Object LoadByRelativePath(Type type, string path)
        {
            return Resources.Load(StripExtension(path), type);
        }

        /// <summary>Resources of the main app, kept under the same roots as the game's own.</summary>
        public static UnityEngine.Object LoadMainAppResource(string path)
        {
            return LoadByRelativePath(path);
        }

        public static IPromise<UnityEngine.Object> LoadByRelativePathPromise(string path, Action<float> onProgress = null)
        {
            return LoadByRelativePathPromise(TypeOf(path), path, onProgress);
        }

        public static IPromise<UnityEngine.Object> LoadByRelativePathPromise(Type type, string path, Action<float> onProgress = null)
        {
            // The load below is synchronous, so this promise is settled before it is returned.
            var promise = new Promise<UnityEngine.Object>();
            var asset = LoadByRelativePath(type, path);
            if (onProgress != null)
                onProgress(1f);
            // A miss becomes a rejection carrying FileNotFoundException, not a null resolution, so
            // the promise never resolves with null.
            if (asset == null)
                promise.Reject(new FileNotFoundException("ResourcesManager: no " + type.Name + " at " + path));
            else
                promise.Resolve(asset);
            return promise;
        }

        private static string StripExtension(string path)
        {
            // Path.GetExtension includes the dot. ".prefab" is 7 characters, so
            // "Prefabs/P000_Start/PageItem.prefab" becomes "Prefabs/P000_Start/PageItem". A path
            // with no extension is kept as it is, because Resources.Load takes paths without
            // extensions.
            var ext = Path.GetExtension(path);
            return string.IsNullOrEmpty(ext) ? path : path.Substring(0, path.Length - ext.Length);
        }

        private static Type TypeOf(string path)
        {
            // Matching ignores case, so ".PNG" also gives Texture2D. Extensions not listed here,
            // and paths with none, fall to Object, which matches any asset.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".png":
                case ".jpg": return typeof(Texture2D);
                case ".mat": return typeof(Material);
                case ".ttf":
                case ".otf": return typeof(Font);
                case ".mp3":
                case ".wav":
                case ".ogg": return typeof(AudioClip);
                case ".txt":
                case ".bytes":
                case ".json": return typeof(TextAsset);
                default: return typeof(UnityEngine.Object);
            }
        }
    }
}
