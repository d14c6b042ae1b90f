// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's registered callbacks (EngineLoop.RegisterScene);
// loads happen at the start of the next frame, as in Unity.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int handleValue;
        internal string nameCache;
        internal Scene(int handle) { handleValue = handle; nameCache = null; }
        EngineLoop.SceneRecord Record { get { int h = handleValue; return EngineLoop.scenes.FirstOrDefault(s => s.handle == h); } }
        public int handle => handleValue;
        public string name => Record?.name ?? nameCache;
        /// <summary>
        /// The path is always built from the name under Assets/Scenes, while Unity reports the
        /// scene asset's real path.
        /// </summary>
        public string path => name == null ? null : "Assets/Scenes/" + name + ".unity";
        public int buildIndex => Record?.buildIndex ?? -1;
        public bool isLoaded => Record?.loaded ?? false;
        public bool isDirty => false;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => Record != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = handleValue;
            return EngineLoop.SceneObjects().Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
        public bool Equals(Scene o) => handleValue == o.handleValue;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => EngineLoop.scenes.Count(s => s.loaded && s.handle != EngineLoop.DontDestroyHandle);
        public static int sceneCountInBuildSettings => Enumerable.Range(0, 1000).TakeWhile(i => EngineLoop.SceneName(i) != null).Count();

        public static Scene GetActiveScene() => new Scene(EngineLoop.activeSceneHandle);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var previous = GetActiveScene();
            EngineLoop.activeSceneHandle = scene.handle;
            if (previous != scene) activeSceneChanged?.Invoke(previous, scene);
            return true;
        }
        public static Scene GetSceneByName(string name)
            => new Scene(EngineLoop.scenes.FirstOrDefault(s => s.loaded && s.name == name)?.handle ?? 0);
        public static Scene GetSceneByBuildIndex(int buildIndex) => GetSceneByName(EngineLoop.SceneName(buildIndex));
        public static Scene GetSceneAt(int index) => new Scene(EngineLoop.scenes.Where(s => s.loaded && s.handle != EngineLoop.DontDestroyHandle).ElementAt(index).handle);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineLoop.QueueLoad(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineLoop.QueueLoad(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        static string NameOf(int index) => EngineLoop.SceneName(index) ?? "#" + index;

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(EngineLoop.scenes.FirstOrDefault(s => s.loaded && s.name == sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(EngineLoop.scenes.FirstOrDefault(s => s.loaded && s.handle == scene.handle));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(NameOf(sceneBuildIndex));
        /// <summary>
        /// The options are ignored here; both overloads behave like the ones without options.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(sceneName);
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        static AsyncOperation Unload(EngineLoop.SceneRecord record)
        {
            if (record == null) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = AsyncOperation.NextFrame();
            op.onActivation = () => { if (record.loaded) EngineLoop.UnloadNow(record); };
            return op;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => Raise(() => sceneLoaded?.Invoke(scene, mode));
        internal static void RaiseUnloaded(Scene scene) => Raise(() => sceneUnloaded?.Invoke(scene));
        internal static void RaiseActiveChanged(Scene previous, Scene now) => Raise(() => activeSceneChanged?.Invoke(previous, now));
        static void Raise(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
    }
}
