// Stand-in for Spine's AnimationState and TrackEntry (spine-csharp ≤ 4.0): tracks, queued entries and listener events driven by Update/Apply, without mixing.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        enum Kind { Start, End, Complete, Event }
        readonly List<(Kind kind, TrackEntry entry, Event e)> queue = new List<(Kind, TrackEntry, Event)>();
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly List<Event> fired = new List<Event>();
        bool draining, drainDisabled;

        /// <summary>
        /// A null argument gives an empty SkeletonData here, whereas Spine's constructor takes an
        /// AnimationStateData and throws ArgumentNullException on null.
        /// </summary>
        public AnimationState(SkeletonData data) { Data = data ?? new SkeletonData(); }
        public SkeletonData Data { get; }
        public float TimeScale { get; set; } = 1;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;
                current.AnimationLast = current.nextAnimationLast;
                current.trackLast = current.nextTrackLast;
                float currentDelta = delta * current.TimeScale;
                if (current.Delay > 0)
                {
                    current.Delay -= currentDelta;
                    if (current.Delay > 0) continue;
                    currentDelta = -current.Delay;
                    current.Delay = 0;
                }
                TrackEntry next = current.Next;
                if (next != null)
                {
                    float nextTime = current.trackLast - next.Delay;
                    if (nextTime >= 0)
                    {
                        next.Delay = 0;
                        next.TrackTime += current.TimeScale == 0 ? 0 : (nextTime / current.TimeScale + delta) * next.TimeScale;
                        current.TrackTime += currentDelta;
                        SetCurrent(i, next);
                        continue;
                    }
                }
                else if (current.trackLast >= current.TrackEnd)
                {
                    tracks[i] = null;
                    Queue(Kind.End, current);
                    continue;
                }
                current.TrackTime += currentDelta;
            }
            Drain();
        }

        /// <summary>
        /// Unlike Spine, Apply here never poses the skeleton: it only queues Event and Complete
        /// callbacks and records the times the next Update starts from.
        /// </summary>
        public bool Apply(Skeleton skeleton)
        {
            if (skeleton == null) throw new ArgumentNullException(nameof(skeleton));
            bool applied = false;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null || current.Delay > 0) continue;
                applied = true;
                float animationTime = current.AnimationTime;
                fired.Clear();
                current.Animation.CollectEvents(current.AnimationLast, animationTime, current.Loop, fired);
                QueueEvents(current, animationTime);
                current.nextAnimationLast = animationTime;
                current.nextTrackLast = current.TrackTime;
            }
            Drain();
            return applied;
        }

        void QueueEvents(TrackEntry entry, float animationTime)
        {
            float start = entry.AnimationStart, end = entry.AnimationEnd, duration = end - start;
            float trackLastWrapped = entry.trackLast % duration;
            int i = 0, n = fired.Count;
            for (; i < n; i++)
            {
                Event e = fired[i];
                if (e.Time < trackLastWrapped) break;
                if (e.Time > end) continue;
                Queue(Kind.Event, entry, e);
            }
            bool complete = entry.Loop ? duration == 0 || trackLastWrapped > entry.TrackTime % duration
                : animationTime >= end && entry.AnimationLast < end;
            if (complete) Queue(Kind.Complete, entry);
            for (; i < n; i++)
                if (fired[i].Time >= start) Queue(Kind.Event, entry, fired[i]);
        }

        public void ClearTracks()
        {
            bool old = drainDisabled;
            drainDisabled = true;
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
            drainDisabled = old;
            Drain();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count) return;
            TrackEntry current = tracks[trackIndex];
            if (current == null) return;
            Queue(Kind.End, current);
            current.Next = null;
            tracks[trackIndex] = null;
            Drain();
        }

        /// <summary>
        /// Spine throws an ArgumentException for a name the skeleton data lacks; this overload
        /// instead plays the one-second animation that Find makes.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => SetAnimation(trackIndex, Find(animationName), loop);

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            TrackEntry current = ExpandToIndex(trackIndex);
            if (current != null) current.Next = null;
            var entry = new TrackEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) => AddAnimation(trackIndex, Find(animationName), loop, delay);

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            TrackEntry last = ExpandToIndex(trackIndex);
            if (last != null) while (last.Next != null) last = last.Next;
            // The new entry's MixDuration stays 0 here, where Spine takes it from the
            // AnimationStateData mix between the last queued animation and this one, so the delay
            // below subtracts nothing.
            var entry = new TrackEntry(trackIndex, animation, loop);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                Drain();
            }
            else
            {
                last.Next = entry;
                if (delay <= 0) delay += last.TrackComplete - entry.MixDuration;
            }
            entry.Delay = delay;
            return entry;
        }

        // A name the skeleton data does not list plays as a one-second animation.
        Animation Find(string name) => Data.FindAnimation(name) ?? new Animation(name ?? throw new ArgumentNullException("animationName"), 1f);

        TrackEntry ExpandToIndex(int index)
        {
            while (tracks.Count <= index) tracks.Add(null);
            return tracks[index];
        }

        void SetCurrent(int index, TrackEntry current)
        {
            TrackEntry from = ExpandToIndex(index);
            tracks[index] = current;
            // The replaced entry gets End at once here, whereas Spine queues Interrupt, mixes it
            // out and ends it on a later update; this state has no Interrupt or Dispose events at
            // all.
            if (from != null) Queue(Kind.End, from);
            Queue(Kind.Start, current);
        }

        void Queue(Kind kind, TrackEntry entry, Event e = null) => queue.Add((kind, entry, e));

        void Drain()
        {
            if (draining || drainDisabled) return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    var (kind, entry, e) = queue[i];
                    switch (kind)
                    {
                        case Kind.Start: entry.OnStart(); Start?.Invoke(entry); break;
                        case Kind.End: entry.OnEnd(); End?.Invoke(entry); break;
                        case Kind.Complete: entry.OnComplete(); Complete?.Invoke(entry); break;
                        case Kind.Event: entry.OnEvent(e); Event?.Invoke(entry, e); break;
                    }
                }
            }
            finally { queue.Clear(); draining = false; }
        }
    }

    public class TrackEntry
    {
        internal float nextAnimationLast = -1, trackLast = -1, nextTrackLast = -1;

        public TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex; Animation = animation; Loop = loop; AnimationEnd = animation.Duration;
        }

        public event AnimationState.TrackEntryDelegate Start, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        public Animation Animation { get; }
        public int TrackIndex { get; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TrackEnd { get; set; } = float.MaxValue;
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }
        public float AnimationLast { get; set; } = -1;
        public float TimeScale { get; set; } = 1;
        public float Alpha { get; set; } = 1;
        public float MixDuration { get; set; }
        public TrackEntry Next { get; internal set; }
        public bool IsComplete => TrackTime >= AnimationEnd - AnimationStart;

        public float AnimationTime
        {
            get
            {
                if (!Loop) return Math.Min(TrackTime + AnimationStart, AnimationEnd);
                float duration = AnimationEnd - AnimationStart;
                return duration == 0 ? AnimationStart : TrackTime % duration + AnimationStart;
            }
        }

        // Track time at which this entry completes its current pass (what AddAnimation's delay <= 0 counts from).
        public float TrackComplete
        {
            get
            {
                float duration = AnimationEnd - AnimationStart;
                if (duration != 0)
                {
                    if (Loop) return duration * (1 + (int)(TrackTime / duration));
                    if (TrackTime < duration) return duration;
                }
                return TrackTime;
            }
        }

        internal void OnStart() => Start?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        internal void OnEvent(Event e) => Event?.Invoke(this, e);
        public override string ToString() => Animation.Name;
    }
}
