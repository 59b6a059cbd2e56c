// Stand-in for the Spine runtime (namespace Spine) and its Unity component SkeletonAnimation (global namespace): an
// animation state plays named animations on tracks over time (set, queue, loop) and raises Start, End, Complete and
// Event as the runtime does; the skeleton holds its tint. No skeleton data is served, so a skeleton knows every
// animation name asked of it (an empty animation of one second) unless a test gives it one.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; set; }
        // key-framed events: time in seconds and the event fired then
        public readonly List<KeyValuePair<float, Event>> Events = new List<KeyValuePair<float, Event>>();
    }

    public class Event
    {
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }
    }

    public class SkeletonData
    {
        readonly List<Animation> animations = new List<Animation>();

        public Animation FindAnimation(string animationName)
        {
            Animation a = animations.Find(x => x.Name == animationName);
            // A name not yet known gives a new empty one-second animation in this stub, while
            // Spine's FindAnimation gives null for a name the skeleton lacks.
            if (a == null)
            {
                a = new Animation(animationName, 1f);
                animations.Add(a);
            }
            return a;
        }
    }

    public class Skeleton
    {
        public float r = 1, g = 1, b = 1, a = 1;
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal float delay;
        internal float lastTime = -1;

        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Time { get; set; }
        public float EndTime { get; set; }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
                return;
            if (End != null)
                End(this, trackIndex);
            tracks[trackIndex] = null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(animationName, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        // queued after the current animation (or its queue) ends; a delay of 0 or less starts it when the one before
        // completes, plus the delay
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(animationName, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
                last = last.next;
            last.next = entry;
            entry.delay = delay <= 0 ? Mathf.Max(last.EndTime + delay, 0f) : delay;
            return entry;
        }

        TrackEntry NewEntry(string animationName, bool loop)
        {
            // Spine's SetAnimation and AddAnimation throw for an animation name the skeleton
            // lacks; here every name is found, so neither ever does.
            Animation animation = data.FindAnimation(animationName);
            return new TrackEntry { Animation = animation, Loop = loop, EndTime = animation.Duration };
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index)
                tracks.Add(null);
            if (tracks[index] != null && End != null)
                End(this, index);
            tracks[index] = entry;
            if (Start != null)
                Start(this, index);
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null)
                    continue;
                current.lastTime = current.Time;
                current.Time += delta;
                FireEvents(i, current);
                if (current.EndTime > 0 && current.Time >= current.EndTime
                    && (int)(current.lastTime / current.EndTime) < (int)(current.Time / current.EndTime))
                {
                    if (Complete != null)
                        Complete(this, i, (int)(current.Time / current.EndTime));
                }
                TrackEntry next = current.next;
                if (next != null && current.Time >= next.delay)
                {
                    next.Time = current.Time - next.delay;
                    SetCurrent(i, next);
                }
                else if (!current.Loop && current.lastTime >= current.EndTime && next == null)
                {
                    if (End != null)
                        End(this, i);
                    tracks[i] = null;
                }
            }
        }

        void FireEvents(int trackIndex, TrackEntry entry)
        {
            if (Event == null || entry.EndTime <= 0)
                return;
            float from = entry.Loop ? entry.lastTime % entry.EndTime : entry.lastTime;
            float to = entry.Loop ? entry.Time % entry.EndTime : entry.Time;
            foreach (KeyValuePair<float, Event> e in entry.Animation.Events)
                if ((from < to && e.Key > from && e.Key <= to) || (from > to && (e.Key > from || e.Key <= to)))
                    Event(this, trackIndex, e.Value);
        }
    }
}

// A skeleton shown with its animation state, updated each frame.
public class SkeletonAnimation : MonoBehaviour
{
    public Spine.SkeletonData skeletonData = new Spine.SkeletonData();
    public bool loop;

    Spine.Skeleton skeletonInstance;
    Spine.AnimationState stateInstance;

    public Spine.Skeleton skeleton
    {
        get { Initialize(); return skeletonInstance; }
    }

    public Spine.AnimationState state
    {
        get { Initialize(); return stateInstance; }
    }

    // a new copy starts from the skeleton's setup, not from the state of the one it was copied from
    void Awake()
    {
        Reset();
    }

    void Initialize()
    {
        if (stateInstance != null)
            return;
        skeletonInstance = new Spine.Skeleton();
        stateInstance = new Spine.AnimationState(skeletonData);
    }

    // the animation playing on track 0; setting it starts that one (looping as `loop` says), empty clears the track
    public string AnimationName
    {
        get
        {
            Spine.TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.Animation.Name;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
                state.ClearTrack(0);
            else
                state.SetAnimation(0, value, loop);
        }
    }

    // back to the skeleton's setup: a new skeleton and a new, empty animation state
    public void Reset()
    {
        skeletonInstance = null;
        stateInstance = null;
        Initialize();
    }

    public void Update()
    {
        Update(Time.deltaTime);
    }

    public void Update(float deltaTime)
    {
        state.Update(deltaTime);
    }
}
