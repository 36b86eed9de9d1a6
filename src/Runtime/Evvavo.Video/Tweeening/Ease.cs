/*
 * Declares 32 named easing choices as a plain enum; no curve math lives here.
 */
namespace Evvavo.Video.Tweeening
{
    public enum Ease
    {
        /// <summary>
        /// Values count up from 0 to 31, so Linear is 21; inserting or reordering members shifts
        /// every later value.
        /// </summary>
        EaseInQuad = 0,

        EaseOutQuad,

        EaseInOutQuad,

        EaseInCubic,

        EaseOutCubic,

        EaseInOutCubic,

        EaseInQuart,

        EaseOutQuart,

        EaseInOutQuart,

        EaseInQuint,

        EaseOutQuint,

        EaseInOutQuint,

        EaseInSine,

        EaseOutSine,

        EaseInOutSine,

        EaseInExpo,

        EaseOutExpo,

        EaseInOutExpo,

        EaseInCirc,

        EaseOutCirc,

        EaseInOutCirc,

        Linear,

        Spring,

        EaseInBounce,

        EaseOutBounce,

        EaseInOutBounce,

        EaseInBack,

        EaseOutBack,

        EaseInOutBack,

        EaseInElastic,

        EaseOutElastic,

        EaseInOutElastic
    }
}
