// Stand-in for UnityEngine.Application, Time, Debug (with unityLogger), Screen and SystemInfo: the phone the game
// believes it runs on (Android), values from StandIn.Settings, simulated time from EngineLoop, logs to stdout.
using System;
using System.IO;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        public static string persistentDataPath { get { Directory.CreateDirectory(StandIn.Settings.DataFolder); return StandIn.Settings.DataFolder; } }
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath => Path.Combine(persistentDataPath, "data");
        /// <summary>The game's StreamingAssets folder, as it ships (<repo>/Assets/StreamingAssets).</summary>
        public static string streamingAssetsPath => Resources.ProjectFolders("StreamingAssets").FirstOrDefault() ?? "jar:file://" + dataPath + "!/assets";
        public static string version => Environment.GetEnvironmentVariable("COLORMYWORLD_VERSION") is { Length: > 0 } v ? v : "1.0.0";
        public static string identifier => StandIn.Settings.PackageName;
        public static string bundleIdentifier => identifier;
        public static string productName => "ColorMyWorld";
        public static string companyName => "StandIn";
        public static string unityVersion => "2019.4.0f1";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        /// <summary>
        /// The Language setting is parsed as an enum name, ignoring case, so "chinese" gives
        /// Chinese rather than ChineseSimplified. Any name that fails to parse gives English, where
        /// Unity reports the device's own language.
        /// </summary>
        public static SystemLanguage systemLanguage
            => Enum.TryParse<SystemLanguage>(StandIn.Settings.Language, true, out var l) ? l : SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static void Quit()
        {
            Console.WriteLine("[Application] Quit");
            EngineLoop.QuitRequested = true;
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
        /// <summary>
        /// exitCode is ignored here; in Unity it becomes the process exit code on platforms that
        /// support one.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        /// <summary>
        /// Only prints the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);

        /// <summary>
        /// Both events are raised on whichever thread logged. Unity raises logMessageReceived only
        /// for logs made on the main thread.
        /// </summary>
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// smoothDeltaTime is the raw deltaTime and realtimeSinceStartup is the simulated unscaled
        /// time, not a smoothed value or wall-clock seconds as in Unity. timeSinceLevelLoad is not
        /// reset when a scene loads.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = EngineLoop.FrameTime;
        public static float fixedTime { get; private set; }
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = fixedTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
        /// <summary>
        /// deltaTime is dt times timeScale with no cap. Unity limits it to maximumDeltaTime, which
        /// is stored but not applied here.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }
        // True when a fixed step falls in this frame (at most one per frame).
        internal static bool fixedTimeAdvance()
        {
            // One call moves fixedTime by a single step, and if it still trails time by a full
            // step it jumps to time, so the owed steps are dropped. For example, with
            // fixedDeltaTime 0.02 and time going from 0 to 0.1 in one frame, fixedTime becomes
            // 0.02 and then 0.1, and one step runs. Unity would run five FixedUpdates for that
            // frame.
            if (fixedDeltaTime <= 0 || fixedTime + fixedDeltaTime > time + 1e-5f) return false;
            fixedTime += fixedDeltaTime;
            if (fixedTime + fixedDeltaTime <= time) fixedTime = time;
            return true;
        }
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }
    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        ILogHandler logHandler { get; set; }
        void Log(object message);
        void Log(LogType logType, object message);
    }
    public class Logger : ILogger, ILogHandler
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public ILogHandler logHandler { get; set; }
        public void Log(object message) => Log(LogType.Log, message);
        /// <summary>
        /// filterLogType is never consulted, so every log type passes while logEnabled is true.
        /// Unity's Logger drops the types its filter does not allow.
        /// </summary>
        public void Log(LogType logType, object message) { if (logEnabled) logHandler.LogFormat(logType, null, "{0}", message); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (logEnabled) logHandler.LogFormat(logType, context, format, args); }
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
    }

    public static class Debug
    {
        class ConsoleHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args)
                => Write(args == null || args.Length == 0 ? format : string.Format(format, args), logType, Environment.StackTrace);
            public void LogException(Exception exception, Object context) => Write(exception.ToString(), LogType.Exception, exception.StackTrace ?? "");
        }
        public static ILogger unityLogger { get; } = new Logger(new ConsoleHandler());
        public static ILogger logger => unityLogger;
        public static bool isDebugBuild => false;
        public static bool developerConsoleVisible { get; set; }

        static readonly object gate = new object();
        static void Write(string text, LogType type, string stack)
        {
            lock (gate)
                Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            Application.RaiseLog(text, stack, type);
        }
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => unityLogger.Log(LogType.Log, Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, null, format, args);
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Warning, null, format, args);
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Error, null, format, args);
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);
        public static void LogException(Exception exception) => unityLogger.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => unityLogger.Log(LogType.Assert, Text(message));
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceUniqueIdentifier => StandIn.Settings.DeviceId;
        public static string deviceModel => "StandIn Phone";
        public static string deviceName => "StandIn";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 10 / API-29";
        public static int systemMemorySize => 4096;
        public static string processorType => "ARMv8";
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "StandIn GPU";
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.OpenGLES3;
        public static int graphicsMemorySize => 1024;
        public static int graphicsShaderLevel => 45;
        public static int maxTextureSize => 8192;
        public static bool supportsGyroscope => false;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
}
