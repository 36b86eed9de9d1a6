/*
 * Maps each Ease value to a curve over 0..1 and wraps it in a function that moves from start to
 * end along that curve. Ease-out and ease-in-out variants are built from one ease-in formula per
 * family by Reversed and Mirrored, so a change to a base formula changes all three variants. Every
 * curve gives 0 at 0 and 1 at 1, while Back, Elastic and Spring go outside 0..1 in between. Each
 * call builds new delegates.
 */
using System;
using UnityEngine;

namespace Evvavo.Video.Tweeening
{
    /// <summary>
    /// Standard easing equations for every <see cref="Ease"/>.
    /// </summary>
    public static class EasingFunction
    {
        /// <summary>
        /// Easing function: the value between start and end at the given part of the way (from 0 to 1).
        /// </summary>
        public delegate float Function(float start, float end, float value);

        /// <summary>
        /// Overshoot used by both Back eases; the in-out Back multiplies it by 1.525.
        /// </summary>
        private const float BackOvershoot = 1.70158f;

        /// <summary>
        /// Returns the easing function of the easing.
        /// </summary>
        /// <param name="easing">Easing</param>
        public static Function GetEasingFunction(Ease easing)
        {
            // Any Ease not listed, including values added to the enum later, falls through to the
            // linear curve in the last arm.
            Func<float, float> curve = easing switch
            {
                Ease.EaseInQuad => Power(2),
                Ease.EaseOutQuad => Reversed(Power(2)),
                Ease.EaseInOutQuad => Mirrored(Power(2)),
                Ease.EaseInCubic => Power(3),
                Ease.EaseOutCubic => Reversed(Power(3)),
                Ease.EaseInOutCubic => Mirrored(Power(3)),
                Ease.EaseInQuart => Power(4),
                Ease.EaseOutQuart => Reversed(Power(4)),
                Ease.EaseInOutQuart => Mirrored(Power(4)),
                Ease.EaseInQuint => Power(5),
                Ease.EaseOutQuint => Reversed(Power(5)),
                Ease.EaseInOutQuint => Mirrored(Power(5)),
                Ease.EaseInSine => Sine,
                Ease.EaseOutSine => Reversed(Sine),
                Ease.EaseInOutSine => Mirrored(Sine),
                Ease.EaseInExpo => Expo,
                Ease.EaseOutExpo => Reversed(Expo),
                Ease.EaseInOutExpo => Mirrored(Expo),
                Ease.EaseInCirc => Circ,
                Ease.EaseOutCirc => Reversed(Circ),
                Ease.EaseInOutCirc => Mirrored(Circ),
                Ease.Spring => Spring,
                Ease.EaseInBounce => Reversed(BounceOut),
                Ease.EaseOutBounce => BounceOut,
                Ease.EaseInOutBounce => Mirrored(Reversed(BounceOut)),
                Ease.EaseInBack => t => Back(t, BackOvershoot),
                Ease.EaseOutBack => Reversed(t => Back(t, BackOvershoot)),
                Ease.EaseInOutBack => Mirrored(t => Back(t, BackOvershoot * 1.525f)),
                Ease.EaseInElastic => t => Elastic(t, 3f),
                Ease.EaseOutElastic => Reversed(t => Elastic(t, 3f)),
                Ease.EaseInOutElastic => Mirrored(t => Elastic(t, 4.5f)),
                _ => t => t // Linear
            };

            // The curve's output scales the span. For example, start 10, end 20, EaseInQuad at
            // value 0.5 gives 10 + 10 x 0.25 = 12.5. Value is not clamped.
            return (start, end, value) => start + (end - start) * curve(value);
        }

        /// <summary>
        /// The ease-out curve of an ease-in curve, and back.
        /// </summary>
        private static Func<float, float> Reversed(Func<float, float> curve) => t => 1 - curve(1 - t);

        /// <summary>
        /// The ease-in-out curve of an ease-in curve: in for the first half, out for the second.
        /// </summary>
        private static Func<float, float> Mirrored(Func<float, float> easeIn) =>
            t => t < 0.5f ? easeIn(2 * t) / 2 : 1 - easeIn(2 - 2 * t) / 2;

        /// <summary>
        /// Power(2) at t = 0.5 gives 0.25. Reversed then gives EaseOutQuad 1 - 0.25 = 0.75, and
        /// Mirrored at t = 0.25 gives 0.25 / 2 = 0.125.
        /// </summary>
        private static Func<float, float> Power(float power) => t => Mathf.Pow(t, power);

        private static float Sine(float t) => 1 - Mathf.Cos(t * Mathf.PI / 2);

        /// <summary>
        /// The zero case is needed because 2^(10 x 0 - 10) is about 0.001, not 0. At t = 1 the
        /// formula gives 2^0 = 1.
        /// </summary>
        private static float Expo(float t) => t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10);

        private static float Circ(float t) => 1 - Mathf.Sqrt(1 - t * t);

        /// <summary>
        /// At t = 1 this gives (s + 1) - s = 1. Below about t = 0.6 it dips under 0. For example,
        /// at t = 0.5 with s = 1.70158 it gives 0.3377 - 0.4254 = -0.088.
        /// </summary>
        private static float Back(float t, float overshoot) => (overshoot + 1) * t * t * t - overshoot * t * t;

        /// <summary>
        /// Elastic ease-in; the period is in tenths of the way.
        /// </summary>
        private static float Elastic(float t, float period) =>
            t == 0 || t == 1 ? t : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((10 * t - 10 - period / 4) * 2 * Mathf.PI / period);

        /// <summary>
        /// Both (1 - t) factors vanish at t = 1, leaving exactly 1, and the sine term is 0 at t =
        /// 0.
        /// </summary>
        private static float Spring(float t) =>
            (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1 - t, 2.2f) + t) * (1 + 1.2f * (1 - t));

        /// <summary>
        /// Builds four parabolas joined at t = 1/2.75, 2/2.75 and 2.5/2.75 (about 0.364, 0.727 and
        /// 0.909). The scale 7.5625 equals 2.75 squared, so the first piece reaches exactly 1 at
        /// its end.
        /// </summary>
        private static float BounceOut(float t)
        {
            const float scale = 7.5625f, span = 2.75f;
            if (t < 1 / span)
            {
                return scale * t * t;
            }

            if (t < 2 / span)
            {
                // C# evaluates operands left to right, so the second t is already shifted and this
                // is the square of the shifted t. Each later piece bottoms out at its added
                // constant: 0.75, then 0.9375, then 0.984375.
                return scale * (t -= 1.5f / span) * t + 0.75f;
            }

            if (t < 2.5f / span)
            {
                return scale * (t -= 2.25f / span) * t + 0.9375f;
            }

            // At t = 1 the shift leaves 0.125 / 2.75, whose square times 7.5625 is 0.015625, and
            // 0.984375 + 0.015625 = 1.
            return scale * (t -= 2.625f / span) * t + 0.984375f;
        }
    }
}
