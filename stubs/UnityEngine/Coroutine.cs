// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame and CustomYieldInstruction. Not Unity's code; the engine stand-in runs them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitFrame = -1;
        internal float waitUntil = -1f;
        internal bool endOfFrame;
        internal Coroutine waitOn;

        internal void Clear()
        {
            waitFrame = -1;
            waitUntil = -1f;
            endOfFrame = false;
            waitOn = null;
        }

        internal bool Ready(bool endOfFramePhase)
        {
            if (endOfFrame || endOfFramePhase) return endOfFrame && endOfFramePhase;
            if (waitOn != null) return waitOn.done;
            if (waitUntil >= 0f) return Time.time + 1e-4f >= waitUntil;
            return Engine.frame > waitFrame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }
}
