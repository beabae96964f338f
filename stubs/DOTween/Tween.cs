// Stand-in for DOTween's tweens: Tween, Tweener and Sequence, their eases and loop types. Not
// DOTween's code; written from the game's calls. Time is the game clock (DOTween.Tick).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InBack, OutBack, InOutBack, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal float overshoot = 1.70158f;
        internal AnimationCurve curve;
        internal TweenCallback onComplete, onPlay;
        internal bool playing = true, started, completed, killed;
        internal float position; // time played, the delay included

        // One loop, without the delay.
        internal abstract float Duration { get; }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + Duration * loops; }
        }

        // Takes the start values, the first time the tween plays.
        internal abstract void Startup();

        // Shows the tween at a time within a loop.
        internal abstract void Render(int loop, float time);

        // Moves the tween to a time played, firing OnPlay when it starts and OnComplete when it ends.
        internal void Goto(float time)
        {
            float full = FullDuration;
            if (time >= full - 1e-4f) time = full;
            if (time < 0f) time = 0f;
            if (started && time == position) return;
            position = time;
            if (!started)
            {
                if (time < delay) return;
                started = true;
                Startup();
                Fire(onPlay);
                if (killed) return;
            }
            float played = Math.Max(time - delay, 0f), d = Duration;
            int loop = 0;
            float local = d;
            if (d > 0f)
            {
                loop = (int)(played / d);
                if (loops >= 0 && loop >= loops) loop = loops - 1;
                local = played - loop * d;
            }
            else if (loops > 0) loop = loops - 1;
            Render(loop, local);
            if (time < full) completed = false;
            else if (!completed)
            {
                completed = true;
                Fire(onComplete);
            }
        }

        internal virtual bool TargetDestroyed()
        {
            return !ReferenceEquals(target, null) && target == null;
        }

        internal void KillNow(bool complete)
        {
            if (killed) return;
            if (complete && !completed && loops >= 0) Goto(FullDuration);
            killed = true;
            DOTween.tweens.Remove(this);
            if (this is Sequence s)
                foreach (Sequence.Item item in s.items)
                    if (item.tween != null) item.tween.KillNow(false);
        }

        // The eased fraction of a loop; Back eases may leave 0..1.
        internal float Eased(float f)
        {
            if (curve != null)
                return curve.keys.Length == 0 ? f : curve.Evaluate(f * curve.keys[curve.keys.Length - 1].time);
            float s = overshoot;
            switch (ease)
            {
                case Ease.OutQuad: return -f * (f - 2f);
                case Ease.InBack: return f * f * ((s + 1f) * f - s);
                case Ease.OutBack: f -= 1f; return f * f * ((s + 1f) * f + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    f *= 2f;
                    if (f < 1f) return 0.5f * (f * f * ((s + 1f) * f - s));
                    f -= 2f;
                    return 0.5f * (f * f * ((s + 1f) * f + s) + 2f);
                case Ease.OutBounce:
                    if (f < 1f / 2.75f) return 7.5625f * f * f;
                    if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
                    if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
                    f -= 2.625f / 2.75f;
                    return 7.5625f * f * f + 0.984375f;
                default: return f;
            }
        }

        // The fraction of the loop to show: Yoyo plays odd loops backwards.
        internal float Fraction(int loop, float time)
        {
            float f = Duration > 0f ? time / Duration : 1f;
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - f : f;
        }

        // A callback that throws is logged and does not stop the other tweens.
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Engine.Report(e); }
        }
    }

    // A tween of one value: the start is read when it starts playing, then set on every frame.
    public class Tweener : Tween
    {
        readonly float duration;
        readonly TweenCallback startup;
        readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, TweenCallback startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            ease = Ease.OutQuad;
            // A zero duration sets the end value at once.
            if (duration <= 0f)
            {
                startup();
                apply(1f);
            }
        }

        internal override float Duration { get { return duration; } }

        internal override void Startup() { startup(); }

        internal override void Render(int loop, float time) { apply(Eased(Fraction(loop, time))); }
    }

    // Tweens and callbacks placed on a timeline and driven by it.
    public sealed class Sequence : Tween
    {
        internal struct Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
        }

        internal readonly List<Item> items = new List<Item>();
        float duration, lastInsert, current = -1f;
        int lastLoop;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration { get { return duration; } }

        internal override void Startup() { }

        internal override bool TargetDestroyed()
        {
            foreach (Item item in items)
                if (item.tween != null && item.tween.TargetDestroyed()) return true;
            return false;
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Join(Tween t) { return Insert(lastInsert, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add(new Item { time = atPosition, tween = t });
            lastInsert = atPosition;
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                item.time += interval;
                items[i] = item;
            }
            lastInsert += interval;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { time = duration, callback = callback });
            lastInsert = duration;
            return this;
        }

        float TimeOf(int loop, float time)
        {
            return duration > 0f ? duration * Mathf.Clamp01(Eased(Fraction(loop, time))) : 0f;
        }

        internal override void Render(int loop, float time)
        {
            if (loop != lastLoop)
            {
                // Ends the loop before, then with Restart rewinds to the start.
                Move(TimeOf(lastLoop, Duration));
                lastLoop = loop;
                if (loopType == LoopType.Restart)
                {
                    Move(0f);
                    current = -1f;
                }
            }
            Move(TimeOf(loop, time));
        }

        // Forwards, the nested tweens play in order and callbacks passed fire; backwards, they
        // rewind in reverse order. Times within 1e-4 s count as reached, as frames add up in floats.
        void Move(float to)
        {
            if (to >= current)
            {
                for (int i = 0; i < items.Count && !killed; i++)
                {
                    Item item = items[i];
                    if (item.tween == null)
                    {
                        if (item.time > current + 1e-4f && item.time <= to + 1e-4f) Fire(item.callback);
                    }
                    else if (to + 1e-4f >= item.time && !item.tween.killed) item.tween.Goto(Math.Min(to - item.time, item.tween.FullDuration));
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && !killed; i--)
                {
                    Tween t = items[i].tween;
                    if (t != null && t.started && !t.killed) t.Goto(Math.Max(to - items[i].time, 0f));
                }
            }
            current = to;
        }
    }

    // What WaitForKill and WaitForCompletion return to a coroutine.
    sealed class TweenWait : CustomYieldInstruction
    {
        readonly Tween tween;
        readonly bool untilComplete;

        internal TweenWait(Tween tween, bool untilComplete)
        {
            this.tween = tween;
            this.untilComplete = untilComplete;
        }

        public override bool keepWaiting
        {
            get { return tween != null && !tween.killed && !(untilComplete && tween.completed); }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
}
