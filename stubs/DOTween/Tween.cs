/*
 * Stand-in for DOTween's tweens (Tween, Tweener, Sequence, TweenerCore, DOTween): tweens really run on
 * the player loop. A hidden DontDestroyOnLoad object advances every playing tween each frame by
 * Time.deltaTime (remade if destroyed); a tween whose target is a destroyed UnityEngine.Object is killed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        /// <summary>
        /// Only OnComplete and OnUpdate are supported; DOTween's other callbacks, such as OnStart,
        /// OnPlay, OnPause, OnStepComplete and OnKill, do not exist in this stub.
        /// </summary>
        public TweenCallback onComplete;
        public TweenCallback onUpdate;
        public object target;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        /// <summary>
        /// Tweens always start with OutQuad, autoKill and autoplay on, whereas DOTween takes these
        /// from its global defaults (defaultEaseType, defaultAutoKill, defaultAutoPlay), which can
        /// be changed.
        /// </summary>
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, active = true, isPlaying = true, started, isComplete;
        internal Sequence parent;
        float elapsed, delayLeft;
        int completedLoops, lastLoop = -1;
        bool delaySet;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal void SetDelayValue(float value) { delay = delayLeft = value; delaySet = true; }

        /// <summary>One frame of a playing top-level tween.</summary>
        internal void Update(float dt)
        {
            if (!isPlaying || isComplete) return;
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
                delayLeft = 0f;
            }
            Goto(elapsed + dt);
        }

        /// <summary>Renders the tween at elapsed time e (delay excluded) and fires the callbacks it crosses.</summary>
        internal void Goto(float e)
        {
            if (!started) { started = true; Startup(); }
            elapsed = e;
            bool done = loops >= 0 && (e >= FullDuration || duration <= 0f);
            int loop;
            float pos;
            if (done) { loop = Math.Max(loops - 1, 0); pos = duration; }
            else { loop = (int)Math.Floor(e / duration); pos = e - loop * duration; }
            if (loop != lastLoop) { if (lastLoop >= 0 && loop > lastLoop) OnNewLoop(); lastLoop = loop; }
            Render(loop, pos);
            if (!active) return;
            onUpdate?.Invoke();
            if (!done) { isComplete = false; completedLoops = Math.Min(completedLoops, loop); return; }
            if (isComplete) return;
            isComplete = true;
            completedLoops = loops;
            if (parent == null) isPlaying = false;
            onComplete?.Invoke();
            if (parent == null && autoKill && active) Kill();
        }

        /// <summary>Back to the start without callbacks, for a sequence that loops again.</summary>
        internal virtual void Rewind()
        {
            if (started) Render(0, 0f);
            elapsed = 0f;
            lastLoop = -1;
            isComplete = false;
            if (delaySet) delayLeft = delay;
        }

        internal virtual void Startup() { }
        internal virtual void OnNewLoop() { }
        internal abstract void Render(int loop, float position);

        /// <summary>The eased 0..1 fraction at a position of a loop, a Yoyo loop played backwards.</summary>
        internal float Fraction(int loop, float position)
        {
            var t = duration <= 0f ? 1f : position / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            return Easing.Evaluate(ease, t);
        }

        internal bool TargetDestroyed { get { return target is UnityEngine.Object o && !o; } }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete && !isComplete && loops >= 0)
            {
                var kill = autoKill;
                autoKill = false;
                Goto(FullDuration);
                autoKill = kill;
            }
            Kill();
        }

        internal virtual void Kill()
        {
            active = false;
            isPlaying = false;
            DOTween.Remove(this);
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public float last = -1f; }
        readonly List<Item> items = new List<Item>();
        float lastAt, lastLocal = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                DOTween.Remove(tween);
                tween.parent = this;
                duration = Math.Max(duration, at + tween.delay + tween.duration * Math.Max(tween.loops, 1));
            }
            duration = Math.Max(duration, at);
            items.Add(new Item { at = at, tween = tween, callback = callback });
            return this;
        }

        /// <summary>
        /// Only Append, Join, AppendInterval and AppendCallback are offered; DOTween's sequences
        /// also have Insert, Prepend, InsertCallback, PrependInterval and more.
        /// </summary>
        public Sequence Append(Tween t) { lastAt = duration; return Add(duration, t, null); }
        public Sequence Join(Tween t) { return Add(lastAt, t, null); }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { return Add(duration, null, callback); }

        internal override void OnNewLoop()
        {
            if (loopType == LoopType.Yoyo) return;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].tween?.Rewind();
                items[i].last = -1f;
            }
            lastLocal = -1f;
        }

        internal override void Rewind() { OnNewLoop(); base.Rewind(); }

        internal override void Render(int loop, float position)
        {
            var local = Fraction(loop, position) * duration;
            bool forward = local >= lastLocal;
            foreach (var item in items.ToArray())
            {
                if (!active) return;
                if (item.callback != null)
                {
                    if (forward && lastLocal < item.at && item.at <= local) item.callback();
                    continue;
                }
                var child = item.tween;
                var childTime = Math.Min(Math.Max(local - item.at - child.delay, 0f), child.duration * Math.Max(child.loops, 1));
                if (local < item.at + child.delay && !child.started) continue;
                if (childTime == item.last) continue;
                item.last = childTime;
                child.Goto(childTime);
            }
            lastLocal = local;
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (var item in items) if (item.tween != null) item.tween.active = false;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        internal static DOTweenComponent Runner
        {
            get
            {
                if (!runner)
                {
                    var go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<DOTweenComponent>();
                }
                return runner;
            }
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            if (!runner) _ = Runner;
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) { tweens.Remove(tween); }

        internal static void UpdateAll()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetDestroyed) { t.Kill(); continue; }
                // Every tween advances by the scaled Time.deltaTime in the runner's Update; this
                // stub has no per-tween or global timeScale, no SetUpdate and no unscaled, late or
                // fixed updates, all of which DOTween offers.
                try { t.Update(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Clear() { tweens.Clear(); }

        public static Sequence Sequence() { return Register(new Sequence()); }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenerCore<float, float, FloatOptions>.Create(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenerCore<int, int, NoOptions>.Create(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), null);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return TweenerCore<Vector2, Vector2, VectorOptions>.Create(getter, setter, endValue, duration, Vector2.LerpUnclamped, null);
        }

        /// <summary>Kills the playing tweens with this target, completing them first when complete is set.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            // Tweens here carry no id, so only an equal target matches, whereas DOTween's Kill
            // also matches tweens by their id.
            int count = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && Equals(t.target, targetOrId)) { t.Kill(complete); count++; }
            return count;
        }

        internal static void Play(object target)
        {
            foreach (var t in tweens) if (Equals(t.target, target) && !t.isComplete) t.isPlaying = true;
        }
    }

    /// <summary>The hidden object that runs the tweens.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.UpdateAll(); }
        void OnDestroy() { DOTween.Clear(); }

        internal static IEnumerator WaitFor(Tween t)
        {
            while (t.active && !t.isComplete) yield return null;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value from the getter's value at its start to endValue.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        public T1 startValue;
        public T2 endValue;
        Func<T1, T2, float, T1> lerp;

        internal static TweenerCore<T1, T2, TPlugOptions> Create(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue,
            float duration, Func<T1, T2, float, T1> lerp, object target)
        {
            return DOTween.Register(new TweenerCore<T1, T2, TPlugOptions>
            {
                getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp, target = target
            });
        }

        internal override void Startup() { startValue = getter(); }

        internal override void Render(int loop, float position)
        {
            if (TargetDestroyed) return;
            var t = Fraction(loop, position);
            if (loopType == LoopType.Incremental) t += loop;
            setter(lerp(startValue, endValue, t));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct NoOptions { }
}
