/*
 * Stand-in for DOTween's Ease, LoopType and RotateMode enums, with the easing curves of the values the
 * game uses (the standard Penner formulas, written from their definitions).
 */
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        /// <summary>
        /// InBack = 26 matches DOTween's numbering, where InCirc, OutCirc, InOutCirc, InElastic,
        /// OutElastic and InOutElastic take 20 to 25; those eases and DOTween's Flash eases are not
        /// defined in this stub.
        /// </summary>
        InBack = 26, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    static class Easing
    {
        /// <summary>
        /// The Back eases always overshoot by 1.70158, DOTween's default, since this stub has no
        /// SetEase overload that takes an overshoot.
        /// </summary>
        const float Back = 1.70158f;

        /// <summary>The eased fraction for t in 0..1 (Back eases overshoot).</summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: case Ease.InCubic: case Ease.InQuart: case Ease.InQuint: return In(t, Power(ease));
                case Ease.OutQuad: case Ease.OutCubic: case Ease.OutQuart: case Ease.OutQuint: return 1f - In(1f - t, Power(ease));
                case Ease.InOutQuad: case Ease.InOutCubic: case Ease.InOutQuart: case Ease.InOutQuint:
                    return t < 0.5f ? In(2f * t, Power(ease)) / 2f : 1f - In(2f - 2f * t, Power(ease)) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack: { var u = t - 1f; return 1f + (Back + 1f) * u * u * u + Back * u * u; }
                case Ease.InOutBack:
                {
                    const float c = Back * 1.525f;
                    return t < 0.5f
                        ? (4f * t * t * ((c + 1f) * 2f * t - c)) / 2f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((c + 1f) * (2f * t - 2f) + c) + 2f) / 2f;
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return 1f - In(1f - t, 2); // Unset: DOTween's default, OutQuad
            }
        }

        static int Power(Ease ease) { return ease <= Ease.InOutQuad ? 2 : ease <= Ease.InOutCubic ? 3 : ease <= Ease.InOutQuart ? 4 : 5; }

        static float In(float t, int power) { return (float)Math.Pow(t, power); }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
