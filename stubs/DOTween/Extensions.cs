/*
 * Stand-in for DOTween's extension methods: the settings chain (SetEase, SetLoops, SetDelay,
 * SetAutoKill, OnComplete, OnUpdate), control (Play, Pause, Kill, WaitForCompletion), the DO* shortcuts
 * the game calls, and DOTween Pro's DOTweenAnimation.DOPlay.
 */
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.SetDelayValue(delay); return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !t.isComplete) t.isPlaying = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.isPlaying = false; return t; }   // null-safe, as DOTween
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }

        /// <summary>A yield instruction that waits until the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return DOTween.Runner.StartCoroutine(DOTweenComponent.WaitFor(t));
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<float, float, FloatOptions> Float(object target, DOGetter<float> g, DOSetter<float> s, float end, float duration)
        {
            return TweenerCore<float, float, FloatOptions>.Create(g, s, end, duration, (a, b, t) => a + (b - a) * t, target);
        }

        static TweenerCore<Vector3, Vector3, VectorOptions> Vector(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration)
        {
            return TweenerCore<Vector3, Vector3, VectorOptions>.Create(g, s, end, duration, Vector3.LerpUnclamped, target);
        }

        static TweenerCore<Vector2, Vector2, VectorOptions> Vector(object target, DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float duration)
        {
            return TweenerCore<Vector2, Vector2, VectorOptions>.Create(g, s, end, duration, Vector2.LerpUnclamped, target);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            var end = target.color;
            end.a = endValue;
            return target.DOColorCore(end, duration, true);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return target.DOColorCore(endValue, duration, false);
        }

        static TweenerCore<Color, Color, ColorOptions> DOColorCore(this Graphic target, Color endValue, float duration, bool alphaOnly)
        {
            return TweenerCore<Color, Color, ColorOptions>.Create(() => target.color, c =>
            {
                if (alphaOnly) { var now = target.color; now.a = c.a; c = now; }
                target.color = c;
            }, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.value, v => target.value = snapping ? Mathf.Round(v) : v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// The snapping argument is ignored here and in the other move, anchor and size shortcuts
        /// below, so values are never rounded; DOTween rounds them to whole numbers when it is set,
        /// as DOValue does in this stub.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        /// <summary>Turns the local Euler angles to endValue; Fast takes the shorter way round each axis.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tween = Vector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
            if (mode == RotateMode.Fast)
            {
                var getter = tween.getter;
                tween.getter = () =>
                {
                    var start = getter();
                    for (int i = 0; i < 3; i++) start[i] = endValue[i] + Mathf.DeltaAngle(endValue[i], start[i]);
                    return start;
                };
            }
            return tween;
        }

        /// <summary>Shakes the scale around its value at the start by up to strength, settling back on it at the end.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return TweenerCore<Vector3, Vector3, VectorOptions>.Create(() => target.localScale, v => target.localScale = v, Vector3.zero, duration,
                (start, _, t) => t >= 1f ? start : start + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))
                    * (strength * (fadeOut ? 1f - t : 1f)), target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
        }
    }

    /// <summary>DOTween Pro's inspector-made animation: DOPlay plays the tweens made on this object.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// Unlike DOTween Pro, this component builds no tween from inspector settings; it only
        /// restarts existing, unfinished tweens whose target is this component, its transform or
        /// its game object.
        /// </summary>
        public void DOPlay()
        {
            DOTween.Play(this);
            DOTween.Play(transform);
            DOTween.Play(gameObject);
        }
    }
}
