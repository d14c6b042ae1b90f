// Stand-in for Unity's player loop (stand-in only API): the host registers scenes and steps frames of simulated time
// (1/60 s each); the loop runs posted actions, scene loads, Start, FixedUpdate, Update, coroutines and Invoke,
// LateUpdate, end-of-frame yields and deferred Destroys, in Unity's order.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        internal static readonly List<SceneRecord> scenes = new List<SceneRecord>();
        static readonly List<SceneLoad> loads = new List<SceneLoad>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static List<MonoBehaviour> deferredAwake;   // while a scene is built or a copy made: Awake waits for the whole set
        internal static List<Component> deferredFill;   // and placeholder fields are filled once every object of the set is there
        static int nextSceneHandle = 1;
        static bool quitHandled, initializersRun;
        internal static int activeSceneHandle;
        internal const int DontDestroyHandle = -1;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float due, repeat; }
        internal class SceneRecord { public int handle, buildIndex; public string name; public bool loaded; }
        class SceneLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; }

        static EngineLoop() { Reset(); }

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            if (!sceneBuilders.ContainsKey(name)) sceneOrder.Add(name);
            sceneBuilders[name] = build;
        }
        internal static int BuildIndex(string name) => sceneOrder.IndexOf(name);
        internal static string SceneName(int buildIndex) => buildIndex >= 0 && buildIndex < sceneOrder.Count ? sceneOrder[buildIndex] : null;

        public static void Post(Action action) => posted.Enqueue(action);

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }
        public static int RunUntilQuit(int maxFrames = int.MaxValue)
        {
            int frames = 0;
            while (!QuitRequested && frames < maxFrames) { Step(); frames++; }
            return frames;
        }

        /// <summary>The phone going to the background (true) or coming back (false): OnApplicationFocus and OnApplicationPause on every active behaviour.</summary>
        public static void ApplicationPause(bool paused)
        {
            if (paused) { SendToAll("OnApplicationFocus", false); SendToAll("OnApplicationPause", true); }
            else { SendToAll("OnApplicationPause", false); SendToAll("OnApplicationFocus", true); }
        }

        public static GameObject Placeholder(string name, Transform parent = null)
        {
            var go = new GameObject(name, false, true);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static void Reset()
        {
            // An OnDestroy may make a new object (a singleton read again): destroy those too, or they outlive the run.
            for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
                foreach (var go in objects.ToArray()) if (Object.Alive(go) && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); running.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear(); operations.Clear();
            while (posted.TryDequeue(out _)) { }
            scenes.Clear();
            deferredAwake = null;
            Time.Reset();
            QuitRequested = false; quitHandled = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Resources.ClearCache();
            Input.Reset();
            PlayerPrefs.Reload();
            scenes.Add(new SceneRecord { handle = DontDestroyHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true });
            var first = new SceneRecord { handle = nextSceneHandle++, name = "Untitled", buildIndex = -1, loaded = true };
            scenes.Add(first);
            activeSceneHandle = first.handle;
        }

        // ---- the frame ----
        public static void Step()
        {
            Time.Advance(FrameTime);
            while (posted.TryDequeue(out var action)) Guard(action);
            ProcessLoads();
            RunStarts();
            if (Time.fixedTimeAdvance())
            {
                foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "FixedUpdate");
                ResumeWhere(c => c.kind == WaitKind.Fixed);
            }
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "Update");
            int frame = Time.frameCount;
            ResumeWhere(c => c.yieldFrame < frame && c.Ready());
            RunInvokes();
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "LateUpdate");
            ResumeWhere(c => c.kind == WaitKind.EndOfFrame);
            foreach (var d in destroys.ToArray())
                if (d.due <= Time.time + 1e-4f) { destroys.Remove(d); if (Object.Alive(d.target)) DestroyNow(d.target); }
            Input.EndFrame();
            if (QuitRequested && !quitHandled)
            {
                quitHandled = true;
                foreach (var mb in Live()) if (mb.gameObject.activeInHierarchy) CallMessage(mb, "OnApplicationQuit");
                PlayerPrefs.Save();
            }
        }

        static MonoBehaviour[] Live() => behaviours.Where(b => Object.Alive(b)).ToArray();

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = behaviours.Where(b => !b.started && b.awoken && Object.Alive(b) && b.isActiveAndEnabled).ToArray();
                if (due.Length == 0) return;
                foreach (var mb in due)
                {
                    if (mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    var m = Messages.Get(mb.GetType(), "Start");
                    if (m != null && Call(mb, m, null) is IEnumerator e) mb.StartCoroutine(e);
                }
            }
        }

        static void Guard(Action action)
        {
            try { action(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- lifecycle ----
        internal static void Register(GameObject go)
        {
            objects.Add(go);
            var scene = scenes.FirstOrDefault(s => s.handle == activeSceneHandle && s.loaded);
            go.sceneHandle = scene?.handle ?? activeSceneHandle;
        }
        internal static void BecameRoot(GameObject go)
        {
            if (!objects.Contains(go) && !go.isAsset) objects.Add(go);
            go.sceneHandle = activeSceneHandle;
        }
        internal static int RootIndex(GameObject go) => objects.Where(o => o.transform.parent == null && o.sceneHandle == go.sceneHandle).ToList().IndexOf(go);
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in objects.ToArray())
                if (Object.Alive(go) && !go.transform.root.gameObject.isAsset) yield return go;
        }

        internal static void Added(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            behaviours.Add(mb);
            if (!mb.gameObject.activeInHierarchy) return;
            if (deferredAwake != null) deferredAwake.Add(mb);
            else Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!Object.Alive(mb) || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; CallMessage(mb, "Awake"); }
            if (Object.Alive(mb) && mb.isActiveAndEnabled && !mb.enableCalled) { mb.enableCalled = true; CallMessage(mb, "OnEnable"); }
        }
        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            CallMessage(mb, "OnDisable");
        }

        // Runs Awake/OnEnable of the components added inside the action only once it has finished.
        internal static void Deferred(Action action)
        {
            var outer = deferredAwake;
            deferredAwake = new List<MonoBehaviour>();
            var list = deferredAwake;
            var fills = deferredFill == null ? deferredFill = new List<Component>() : null;
            try { action(); }
            finally
            {
                deferredAwake = outer;
                if (fills != null)
                {
                    deferredFill = null;
                    foreach (var c in fills) if (Object.Alive(c)) Placeholders.Fill(c);
                }
                foreach (var mb in list) { if (outer != null) outer.Add(mb); else Wake(mb); }
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var all = SubTree(go).ToList();
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && Object.Alive(mb))
                    {
                        if (nowActive) { if (g.activeInHierarchy) { if (deferredAwake != null) deferredAwake.Add(mb); else Wake(mb); } }
                        else if (!g.activeInHierarchy) { Sleep(mb); StopCoroutines(mb); }
                    }
        }
        static IEnumerable<GameObject> SubTree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    foreach (var g in SubTree(child.gameObject)) yield return g;
        }

        internal static void EnabledChanged(Behaviour b, bool nowOn)
        {
            if (b is not MonoBehaviour mb) return;
            if (nowOn) Wake(mb); else Sleep(mb);
        }

        internal static void MarkDontDestroy(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.sceneHandle = DontDestroyHandle;
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    var all = AllBelow(go).ToList();
                    if (go.activeInHierarchy)
                        foreach (var g in all) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Sleep(mb);
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour mb && Object.Alive(mb)) { StopCoroutines(mb); CancelInvoke(mb, null); if (mb.awoken) CallMessage(mb, "OnDestroy"); }
                    go.transform.parentRef?.children.Remove(go.transform);
                    foreach (var g in all)
                    {
                        foreach (var c in g.components) { c.destroyed = true; c.OnDestroyed(); }
                        g.destroyed = true;
                        objects.Remove(g);
                    }
                    behaviours.RemoveAll(b => b.destroyed);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour m)
                    {
                        Sleep(m); StopCoroutines(m); CancelInvoke(m, null);
                        if (m.awoken) CallMessage(m, "OnDestroy");
                        behaviours.Remove(m);
                    }
                    comp.gameObject?.components.Remove(comp);
                    comp.destroyed = true;
                    comp.OnDestroyed();
                    break;
                default:
                    obj.destroyed = true;
                    obj.OnDestroyed();
                    break;
            }
        }
        static IEnumerable<GameObject> AllBelow(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in AllBelow(child.gameObject)) yield return g;
        }

        // ---- messages ----
        internal static object CallMessage(MonoBehaviour mb, string message)
        {
            var m = Messages.Get(mb.GetType(), message);
            return m == null || m.GetParameters().Length != 0 ? null : Call(mb, m, null);
        }
        internal static void SendToAll(string message, object arg)
        {
            foreach (var mb in Live())
            {
                if (!mb.gameObject.activeInHierarchy) continue;
                var m = Messages.Get(mb.GetType(), message);
                if (m != null) Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
        }
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutine(Coroutine c) => Finish(c);
        static void StopCoroutines(MonoBehaviour mb) { foreach (var c in mb.coroutines.ToArray()) Finish(c); }
        static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            running.Remove(c);
            c.owner?.coroutines.Remove(c);
        }

        static void ResumeWhere(Func<Coroutine, bool> ready)
        {
            foreach (var c in running.ToArray())
                if (!c.done && ready(c))
                {
                    if (!Object.Alive(c.owner)) { Finish(c); continue; }
                    Advance(c);
                }
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                var y = top.Current;
                c.yieldFrame = Time.frameCount;
                c.waitingFor = y;
                switch (y)
                {
                    case WaitForSeconds w: c.kind = WaitKind.Seconds; c.resumeAt = Time.time + w.seconds; return;
                    case WaitForSecondsRealtime w: c.kind = WaitKind.Realtime; c.resumeAt = Time.unscaledTime + w.waitTime; return;
                    case CustomYieldInstruction _: c.kind = WaitKind.Custom; return;
                    case WaitForEndOfFrame _: c.kind = WaitKind.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.kind = WaitKind.Fixed; return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.kind = WaitKind.Coroutine; return;
                    case AsyncOperation _: c.kind = WaitKind.Async; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: c.kind = WaitKind.Frame; return;
                }
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
            => invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.due > Time.time + 1e-4f) continue;
                if (!Object.Alive(i.owner)) { invokes.Remove(i); continue; }
                if (i.repeat < 0) invokes.Remove(i); else i.due += Math.Max(i.repeat, FrameTime);
                var m = Messages.Get(i.owner.GetType(), i.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                Call(i.owner, m, null);
            }
        }

        // ---- scenes ----
        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            loads.Add(new SceneLoad { name = name, mode = mode, op = op });
            return op;
        }
        static void ProcessLoads()
        {
            foreach (var op in operations.ToArray()) op.Tick();
            while (loads.Count > 0)
            {
                var load = loads[0];
                if (!load.op.allowSceneActivation) { load.op.progressValue = 0.9f; return; }
                loads.RemoveAt(0);
                LoadNow(load.name, load.mode);
                load.op.Complete();
            }
        }
        static void LoadNow(string name, LoadSceneMode mode)
        {
            if (!initializersRun) { initializersRun = true; RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad); }
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.Where(s => s.loaded && s.handle != DontDestroyHandle).ToList()) UnloadNow(s);
            var record = new SceneRecord { handle = nextSceneHandle++, name = name, buildIndex = BuildIndex(name), loaded = true };
            scenes.Add(record);
            var previous = SceneManager.GetActiveScene();
            if (mode == LoadSceneMode.Single) activeSceneHandle = record.handle;
            int saved = activeSceneHandle;
            activeSceneHandle = record.handle;
            if (sceneBuilders.TryGetValue(name, out var build)) Deferred(() => Guard(build));
            else Debug.Log("[EngineLoop] scene '" + name + "' is not registered: it loads empty");
            activeSceneHandle = saved;
            SceneManager.RaiseLoaded(new Scene(record.handle), mode);
            if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveChanged(previous, new Scene(record.handle));
            if (initializersRun && !afterRun) { afterRun = true; RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad); }
        }
        static bool afterRun;
        internal static void UnloadNow(SceneRecord s)
        {
            foreach (var go in objects.ToArray())
                if (Object.Alive(go) && go.transform.parent == null && go.sceneHandle == s.handle) DestroyNow(go);
            s.loaded = false;
            scenes.Remove(s);
            if (activeSceneHandle == s.handle)
                activeSceneHandle = scenes.FirstOrDefault(x => x.loaded && x.handle != DontDestroyHandle)?.handle ?? 0;
            SceneManager.RaiseUnloaded(new Scene(s.handle) { nameCache = s.name });
        }

        static void RunInitializers(RuntimeInitializeLoadType when)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || asm.FullName.StartsWith("System") || asm.FullName.StartsWith("Microsoft")) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a == null) continue;
                        bool before = a.loadType != RuntimeInitializeLoadType.AfterSceneLoad;
                        if (before == (when == RuntimeInitializeLoadType.BeforeSceneLoad)) Call(null, m, null);
                    }
            }
        }
    }

    internal enum WaitKind { Frame, Seconds, Realtime, Custom, EndOfFrame, Fixed, Coroutine, Async }

    // Finds the message methods (Awake, Update...) and SendMessage targets of a type, private ones of base classes included.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Get(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                return cache[(type, name)] = m;
            }
        }
        internal static MethodInfo Find(Type type, string name, object value)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var ms = t.GetMethods(Flags).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition).ToList();
                var m = ms.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms.FirstOrDefault();
                if (m != null) return m;
            }
            return null;
        }
    }
}
