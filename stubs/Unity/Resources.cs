// Stand-in for UnityEngine.Resources: reads the project's Resources/ folder (<repo>/Assets/Resources/):
// TextAssets from any file, textures and sprites from images (SkiaSharp), ScriptableObject assets from JSON;
// art that is not there is a blank placeholder, and a prefab that is not there is a placeholder GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static List<string> roots;

        /// <summary>Stand-in hook: asked first for (path, type); an asset source such as the bundle stand-in answers here, null passes on.</summary>
        public static Func<string, Type, Object> AssetProvider;

        internal static void ClearCache() { lock (cache) cache.Clear(); lock (prefabs) prefabs.Clear(); }

        /// <summary>The Resources/ folders of the repo's top folders (<repo>/Assets/Resources).</summary>
        public static IReadOnlyList<string> Roots
        {
            get
            {
                return roots ?? (roots = ProjectFolders("Resources"));
            }
        }

        /// <summary>The repo's top folders' subfolders of the given name (<repo>/Assets/name).</summary>
        internal static List<string> ProjectFolders(string name)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) dir = dir.Parent;
            return dir == null ? new List<string>()
                : dir.GetDirectories().Select(d => Path.Combine(d.FullName, name)).Where(Directory.Exists).OrderBy(p => p).ToList();
        }

        static IEnumerable<string> Files(string path)
        {
            path = path.Replace('\\', '/').TrimStart('/');
            foreach (var root in Roots)
            {
                var full = Path.Combine(root, path);
                var folder = Path.GetDirectoryName(full);
                if (!Directory.Exists(folder)) continue;
                var stem = Path.GetFileName(full);
                foreach (var f in Directory.GetFiles(folder).OrderBy(f => f))
                    if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) yield return f;
            }
        }
        static bool IsImage(string f) => new[] { ".png", ".jpg", ".jpeg", ".webp" }.Contains(Path.GetExtension(f).ToLowerInvariant());
        static bool IsArt(Type t) => t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(Font) || t == typeof(AudioClip) || t == typeof(Material);

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var key = (path, systemTypeInstance);
            lock (cache) if (cache.TryGetValue(key, out var hit) && Object.Alive(hit)) return hit;
            var result = Find(path, systemTypeInstance);
            if (result != null) lock (cache) cache[key] = result;
            return result;
        }

        static Object Find(string path, Type type)
        {
            var provided = AssetProvider?.Invoke(path, type);
            if (provided != null) return provided;
            var name = Path.GetFileName(path);
            var files = Files(path).ToList();
            // A path with no matching file still yields a placeholder GameObject here (or that
            // placeholder's component of the asked type), where Unity's Resources.Load gives null.
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object) && files.Count == 0)
            {
                var prefab = Prefab(path, name);
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object))
            {
                var image = files.FirstOrDefault(IsImage);
                if (image != null)
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    if (tex.LoadImage(File.ReadAllBytes(image)))
                        return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                }
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
                return files.Count == 0 ? null : new TextAsset(File.ReadAllBytes(files[0]), name);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var json = files.FirstOrDefault(f => f.EndsWith(".json") || f.EndsWith(".asset"));
                if (json == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                JsonUtility.FromJsonOverwrite(File.ReadAllText(json), so);
                return so;
            }
            // Unity gives null for any missing asset, but this stub turns missing sprites,
            // textures, fonts, audio clips and materials into blank placeholders, so a null check
            // on them does not detect an absent file.
            return IsArt(type) ? Placeholders.Asset(type, name) : null;
        }

        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static GameObject Prefab(string path, string name)
        {
            lock (prefabs)
            {
                if (prefabs.TryGetValue(path, out var p) && Object.Alive(p)) return p;
                return prefabs[path] = new GameObject(name, true, true);
            }
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded at once, during this call; only the request's completion is held
            // back until the next frame, whereas Unity loads in the background.
            var op = new ResourceRequest { result = Load(path, type), finishFrame = Time.frameCount + 1 };
            EngineLoop.operations.Add(op);
            return op;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            foreach (var root in Roots)
            {
                var dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) continue;
                foreach (var f in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f))
                {
                    var rel = Path.GetRelativePath(root, Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))).Replace('\\', '/');
                    var o = Load(rel, type);
                    if (o != null && type.IsInstanceOfType(o)) list.Add(o);
                }
            }
            var array = (Object[])Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) array[i] = list[i];
            return array;
        }
        public static void UnloadAsset(Object assetToUnload)
        {
            // Only this stub's cache entries for the asset are dropped; the object itself stays
            // usable, unlike Unity, which destroys the asset.
            lock (cache) foreach (var k in cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) cache.Remove(k);
        }
        /// <summary>
        /// Nothing is freed here; the returned operation just completes next frame, while Unity
        /// unloads assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.NextFrame();
    }
}
