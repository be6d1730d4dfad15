// Stand-in for the Spine runtime's AnimationState, AnimationStateData and TrackEntry. Each track plays
// one entry and keeps a queue of entries to follow it. Update advances the playing entries and starts a
// queued one once its delay has passed (ending the one before); an entry that does not loop ends a frame
// after it completes when nothing follows. Apply poses the skeleton and raises the keyed events and
// Complete (once per pass). Start, End, Complete and Event are raised on the state, in the delegate
// shapes the callers subscribe with: (state, trackIndex[, loopCount | event]).
// Nothing is mixed: a new entry replaces the old one at once.
using System;

namespace Spine
{
    public class AnimationStateData
    {
        public SkeletonData skeletonData;
        public AnimationStateData(SkeletonData skeletonData)
        {
            if (skeletonData == null) throw new ArgumentNullException("skeletonData");
            this.skeletonData = skeletonData;
        }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly AnimationStateData m_data;
        readonly ExposedList<TrackEntry> m_tracks = new ExposedList<TrackEntry>();

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            m_data = data;
        }

        public AnimationStateData Data { get { return m_data; } }

        public void Update(float delta)
        {
            for (int i = 0; i < m_tracks.Count; i++)
            {
                TrackEntry current = m_tracks.Items[i];
                if (current == null) continue;
                current.time += delta;
                TrackEntry next = current.next;
                if (next != null)
                {
                    // Measured on the last applied time, so the entry's own Complete is raised first.
                    if (current.lastTime >= next.delay)
                    {
                        next.time = current.time - next.delay;
                        SetCurrent(i, next);
                    }
                }
                else if (!current.loop && current.lastTime >= current.endTime)
                    ClearTrack(i);
            }
        }

        public void Apply(Skeleton skeleton)
        {
            ExposedList<Spine.Event> fired = new ExposedList<Spine.Event>();
            for (int i = 0; i < m_tracks.Count; i++)
            {
                TrackEntry current = m_tracks.Items[i];
                if (current == null) continue;
                float time = current.time, endTime = current.endTime;
                if (!current.loop && time > endTime) time = endTime;
                fired.Clear();
                current.animation.Mix(skeleton, current.lastTime, time, current.loop, fired, 1f);
                foreach (Spine.Event e in fired.ToArray()) Event?.Invoke(this, i, e);
                int passes = endTime <= 0 ? 1 : current.loop ? (int)(time / endTime) : (time >= endTime ? 1 : 0);
                if (passes > current.completed)
                {
                    current.completed = passes;
                    Complete?.Invoke(this, i, passes);
                }
                current.lastTime = current.time;
            }
        }

        /// <summary>Ends the entry playing on the track; what was queued after it never starts.</summary>
        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= m_tracks.Count) return;
            TrackEntry current = m_tracks.Items[trackIndex];
            if (current == null) return;
            m_tracks.Items[trackIndex] = null;
            current.next = null;
            End?.Invoke(this, trackIndex);
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_tracks.Count ? m_tracks.Items[trackIndex] : null;
        }

        /// <summary>Plays the animation on the track at once, dropping what was queued there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = FindAnimation(animationName);
            TrackEntry current = Expand(trackIndex);
            if (current != null) current.next = null;
            TrackEntry entry = new TrackEntry(animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues the animation after the last entry of the track, delay seconds after that one
        /// starts (delay 0 or less: after its first pass, plus delay). An empty track plays it at once.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(FindAnimation(animationName), loop);
            TrackEntry last = Expand(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            last.next = entry;
            if (delay <= 0) delay += last.endTime;
            entry.delay = delay;
            return entry;
        }

        Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName");
            return m_data.skeletonData.FindAnimation(animationName);
        }

        TrackEntry Expand(int trackIndex)
        {
            if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
            if (trackIndex >= m_tracks.Count) m_tracks.EnsureSize(trackIndex + 1);
            return m_tracks.Items[trackIndex];
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            TrackEntry old = Expand(trackIndex);
            m_tracks.Items[trackIndex] = entry;
            if (old != null)
            {
                old.next = null;
                End?.Invoke(this, trackIndex);
            }
            Start?.Invoke(this, trackIndex);
        }
    }

    /// <summary>One play of an animation on a track.</summary>
    public class TrackEntry
    {
        internal readonly Animation animation;
        internal readonly bool loop;
        internal TrackEntry next;
        internal float delay, time, lastTime = -1f, endTime;
        internal int completed;     // passes completed so far

        internal TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
            endTime = animation.duration;
        }

        public Animation Animation { get { return animation; } }
    }
}
