// Stand-in for DOTween's DOTween class: runs every live tween on the engine's game clock.
// Not DOTween's code; only the members the game calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // The tweens that play on their own; nested tweens are driven by their sequence.
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.FloatTo(null, getter, setter, endValue, duration);
        }

        // Kills the tweens made on a target; returns how many.
        public static int Kill(object target, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in new List<Tween>(tweens))
                if (!t.killed && ReferenceEquals(t.target, target))
                {
                    t.KillNow(complete);
                    killed++;
                }
            return killed;
        }

        // Called by the player loop once a frame, after Update and coroutines. Tweens made during
        // the tick start on the next one.
        internal static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in new List<Tween>(tweens))
            {
                if (t.killed) continue;
                // Safe mode: a tween whose object was destroyed is dropped without callbacks.
                if (t.TargetDestroyed())
                {
                    t.onComplete = null;
                    t.KillNow(false);
                    continue;
                }
                if (!t.playing || (dt <= 0f && t.FullDuration > 0f)) continue;
                try { t.Goto(t.position + dt); }
                catch (Exception e)
                {
                    Engine.Report(e);
                    t.KillNow(false);
                }
                if (t.completed) t.KillNow(false);
            }
        }

        internal static void Reset()
        {
            foreach (Tween t in new List<Tween>(tweens)) t.KillNow(false);
        }
    }
}
