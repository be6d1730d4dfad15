// Stand-in for the Spine runtime's animations: an Animation is a name, a duration and its timelines;
// Mix poses a skeleton at a time. The timeline kept is the attachment swap; Event and EventData are the
// keyed events the callers read, of which no timeline here fires any.
using System;

namespace Spine
{
    public class Animation
    {
        internal string name;
        internal ExposedList<Timeline> timelines;
        public float duration;

        public Animation(string name, ExposedList<Timeline> timelines, float duration)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.name = name;
            this.timelines = timelines ?? new ExposedList<Timeline>();
            this.duration = duration;
        }

        public string Name { get { return name; } }
        public ExposedList<Timeline> Timelines { get { return timelines; } }

        /// <summary>Poses the skeleton at time (wrapped when looping); events keyed after lastTime up to
        /// time are added to events when it is given. Attachment swaps and events do not blend by alpha.</summary>
        public void Mix(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events, float alpha)
        {
            if (skeleton == null) throw new ArgumentNullException("skeleton");
            if (loop && duration > 0)
            {
                time %= duration;
                if (lastTime > 0) lastTime %= duration;
            }
            for (int i = 0; i < timelines.Count; i++) timelines.Items[i].Apply(skeleton, lastTime, time, events, alpha);
        }
    }

    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
    }

    /// <summary>Swaps the attachment of one slot at each keyed time (a null name hides the slot).</summary>
    public class AttachmentTimeline : Timeline
    {
        public int slotIndex;
        public float[] frames;
        public string[] attachmentNames;

        public AttachmentTimeline(int frameCount)
        {
            frames = new float[frameCount];
            attachmentNames = new string[frameCount];
        }

        public int SlotIndex { get { return slotIndex; } }
        public string[] AttachmentNames { get { return attachmentNames; } }

        public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (frames.Length == 0 || time < frames[0] || slotIndex >= skeleton.slots.Count) return;
            int frame = frames.Length - 1;
            while (frame > 0 && frames[frame] > time) frame--;
            string attachmentName = attachmentNames[frame];
            skeleton.slots.Items[slotIndex].attachment = attachmentName == null ? null : skeleton.GetAttachment(slotIndex, attachmentName);
        }
    }

    public class EventData
    {
        public string Name { get; private set; }
    }

    /// <summary>A keyed event.</summary>
    public class Event
    {
        public EventData Data { get; private set; }
        public string String { get; private set; }
    }
}
