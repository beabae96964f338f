// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity). The art is blank: every
// skeleton starts looping its animation, every animation lasts 1 s of game time, and Complete
// fires at its end (at each loop's end when looping). Not Spine's code; only the members the game
// calls.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class Animation
    {
        public Animation(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public class TrackEntry
    {
        internal const float Duration = 1f;
        internal float time;

        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
            current[trackIndex] = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (TrackEntry entry in new List<TrackEntry>(current.Values))
            {
                entry.time += delta;
                if (entry.time + 1e-4f < TrackEntry.Duration) continue;
                entry.time -= TrackEntry.Duration;
                // A finished animation that is not looping holds its last frame until the next one starts.
                if (!entry.Loop) entry.time = float.NegativeInfinity;
                Complete?.Invoke(entry);
            }
        }

        // The names of the animations playing, as Spine's own state prints them.
        public override string ToString()
        {
            var names = new List<string>();
            foreach (TrackEntry entry in current.Values) names.Add(entry.Animation.Name);
            return names.Count == 0 ? "<none>" : string.Join(", ", names);
        }
    }
}

namespace Spine.Unity
{
    public abstract class SkeletonRenderer : MonoBehaviour
    {
        [System.NonSerialized] internal AnimationState animationState;

        internal AnimationState State
        {
            get
            {
                if (animationState == null)
                {
                    animationState = new AnimationState();
                    animationState.SetAnimation(0, "animation", true);
                }
                return animationState;
            }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop = true;

        public AnimationState state { get { return State; } }

        public string AnimationName
        {
            get { return State.ToString(); }
            set { State.SetAnimation(0, value, loop); }
        }

        void Update() { State.Update(Time.deltaTime); }
    }

    public class SkeletonGraphic : SkeletonRenderer
    {
        public bool freeze;
        public Color color = Color.white;

        public AnimationState AnimationState { get { return State; } }

        void Update()
        {
            if (!freeze) State.Update(Time.deltaTime);
        }
    }
}
