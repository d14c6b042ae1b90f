// Stand-in for Unity's built-in components that draw or play: Camera (plain orthographic mapping, blank capture),
// Canvas, CanvasGroup, CanvasRenderer, renderers, AudioSource/AudioListener (record what was asked, play nothing),
// ParticleSystem, Animation/Animator (plain), Gradient.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Camera.main here has no enabled check, unlike Unity's, which takes the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        /// <summary>
        /// Returns main, where Unity's current is the camera now rendering and is null outside
        /// rendering.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => targetTexture?.width ?? Screen.width;
        public int pixelHeight => targetTexture?.height ?? Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // Orthographic: the screen's height spans 2 * orthographicSize world units, centred on the camera.
        float UnitsPerPixel => 2f * orthographicSize / pixelHeight;
        /// <summary>
        /// The mapping is always orthographic and ignores rotation and rect, even when orthographic
        /// is false. Example: with orthographicSize 5 and 600 pixels high, one pixel is 1/60 unit,
        /// so screen point (500, 300) on an 800-wide screen lies 100/60 units right of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
        // The renderer is not rebuilt: rendering clears the target to the background colour.
        public void Render()
        {
            var t = targetTexture;
            if (t == null) return;
            // Every flag other than SolidColor, the default Skybox included, fills transparent
            // black; Unity would draw the skybox, and for Depth or Nothing it keeps the colour
            // already there.
            Color32 c = clearFlags == CameraClearFlags.SolidColor ? backgroundColor : new Color(0, 0, 0, 0);
            for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = c;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.gameObject.components.OfType<Canvas>().FirstOrDefault(); if (p != null) c = p; } return c; } }
        /// <summary>
        /// Empty here, where Unity rebuilds pending canvas layout and graphics.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        float alphaValue = 1f;
        Color colorValue = Color.white;
        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public int materialCount { get; set; }
        public void SetAlpha(float alpha) => alphaValue = alpha;
        public float GetAlpha() => alphaValue;
        public void SetColor(Color color) => colorValue = color;
        public Color GetColor() => colorValue;
        public void Clear() { }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        /// <summary>
        /// Ignores cameras, where Unity is true only while some camera sees the renderer.
        /// </summary>
        public bool isVisible => enabledFlag && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Material sharedMaterial { get => mats.FirstOrDefault(); set => mats = new[] { value }; }
        public Material material
        {
            get { if (mats.Length > 0 && mats[0] != null && !mats[0].name.EndsWith("(Instance)")) mats[0] = new Material(mats[0]) { name = mats[0].name + " (Instance)" }; return mats.FirstOrDefault(); }
            set => mats = new[] { value };
        }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = value ?? new Material[0]; }
        /// <summary>
        /// Returns the shared materials themselves, where Unity's materials getter gives
        /// per-renderer instances.
        /// </summary>
        public Material[] materials { get => (Material[])mats.Clone(); set => mats = value ?? new Material[0]; }
        /// <summary>
        /// A zero-size box at the pivot, where Unity gives the world bounds of what is drawn.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // Plays nothing; keeps what was asked (clip, state, one-shots) so the game and tests can see it.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        /// <summary>
        /// The clip length is counted from Play in scaled time, ignoring pitch and the time
        /// property.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.time - started < clip.length);
        public List<AudioClip> oneShots { get; } = new List<AudioClip>();
        bool playing;
        float started;
        public void Play() { playing = true; started = Time.time; }
        /// <summary>
        /// The delay is ignored and playback starts at once, where Unity waits.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        /// <summary>
        /// started is not moved, so the paused span counts toward the clip's length, where Unity
        /// resumes where it stopped.
        /// </summary>
        public void UnPause() => playing = true;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(clip);
        /// <summary>
        /// Does nothing, where Unity creates a temporary object that plays the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem system;
            public bool loop { get => system.loopValue; set => system.loopValue = value; }
            public float duration { get => system.durationValue; set => system.durationValue = value; }
            /// <summary>
            /// Kept only in this struct copy, and main builds a new one each time, so a set value
            /// is lost; Unity's module setters write to the system.
            /// </summary>
            public float simulationSpeed { get; set; }
            public bool playOnAwake { get; set; }
        }
        bool loopValue;
        float durationValue = 1f, startedAt = -1f;
        bool paused;
        public MainModule main => new MainModule { system = this };
        public bool isPlaying => startedAt >= 0 && !paused && (loopValue || Time.time - startedAt < durationValue);
        public bool isStopped => !isPlaying;
        public bool isPaused => paused;
        public bool loop { get => loopValue; set => loopValue = value; }
        public float duration => durationValue;
        public int particleCount => 0;
        public void Play() => Play(true);
        public void Play(bool withChildren) { startedAt = Time.time; paused = false; }
        public void Stop() => Stop(true);
        /// <summary>
        /// Playback ends at once and IsAlive turns false, where Unity lets live particles die out
        /// first.
        /// </summary>
        public void Stop(bool withChildren) => startedAt = -1;
        public void Pause() => paused = true;
        public void Clear() { }
        public void Simulate(float t) { }
        public bool IsAlive() => isPlaying;
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool playAutomatically { get; set; } = true;
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
        public void Stop(string name) => isPlaying = false;
        /// <summary>
        /// The name is ignored: any name gives whether anything plays.
        /// </summary>
        public bool IsPlaying(string name) => isPlaying;
    }
    public sealed class AnimationClip : Object { public float length { get; set; } }
    public class RuntimeAnimatorController : Object { }
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// <summary>
        /// Does nothing, where Unity switches to the named state.
        /// </summary>
        public void Play(string stateName) { }
        public void Play(string stateName, int layer) { }
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }

    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public void SetKeys(GradientColorKey[] colors, GradientAlphaKey[] alphas) { colorKeys = colors; alphaKeys = alphas; }
        public Color Evaluate(float time)
        {
            var c = Pick(colorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            var a = Pick(alphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time);
            return new Color(c.x, c.y, c.z, a.x);
        }
        static Vector4 Pick((float time, Vector4 v)[] keys, float t)
        {
            if (keys.Length == 0) return Vector4.one;
            if (t <= keys[0].time) return keys[0].v;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Vector4.Lerp(keys[i - 1].v, keys[i].v, (t - keys[i - 1].time) / Math.Max(1e-6f, keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].v;
        }
    }
}
