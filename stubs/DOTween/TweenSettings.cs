// Stand-in for DOTween's settings and control extensions on tweens. Not DOTween's code; only the
// members the game calls. Each returns the tween it was given; Kill and the waits accept null.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease, float overshoot = 1.70158f, float period = 0f) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            t.curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            t.curve = curve;
            return t;
        }

        // -1 loops for ever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // Fires when the tween starts playing, after its delay.
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = true;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.KillNow(complete);
        }

        public static CustomYieldInstruction WaitForKill(this Tween t) { return new TweenWait(t, false); }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(t, true); }
    }
}
