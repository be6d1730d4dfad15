// Stand-in for the Spine runtime's animations: an Animation is a name, a duration and its timelines;
// Mix poses a skeleton at a time. The timelines kept are the attachment swaps and the keyed events
// (Event/EventData) that the callers read.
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

        public override string ToString() { return name; }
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

        public int SlotIndex { get { return slotIndex; } set { slotIndex = value; } }
        public string[] AttachmentNames { get { return attachmentNames; } }

        public void SetFrame(int frameIndex, float time, string attachmentName)
        {
            frames[frameIndex] = time;
            attachmentNames[frameIndex] = attachmentName;
        }

        public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (frames.Length == 0 || time < frames[0] || slotIndex >= skeleton.slots.Count) return;
            int frame = frames.Length - 1;
            while (frame > 0 && frames[frame] > time) frame--;
            string attachmentName = attachmentNames[frame];
            skeleton.slots.Items[slotIndex].attachment = attachmentName == null ? null : skeleton.GetAttachment(slotIndex, attachmentName);
        }
    }

    /// <summary>Fires the events keyed after lastTime up to time; a wrapped loop fires the rest of the
    /// previous pass and the start of the next one.</summary>
    public class EventTimeline : Timeline
    {
        public float[] frames;
        public Event[] events;

        public EventTimeline(int frameCount)
        {
            frames = new float[frameCount];
            events = new Event[frameCount];
        }

        public void SetFrame(int frameIndex, Event e)
        {
            frames[frameIndex] = e.Time;
            events[frameIndex] = e;
        }

        public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (firedEvents == null || frames.Length == 0) return;
            if (lastTime > time)
            {
                Apply(skeleton, lastTime, float.MaxValue, firedEvents, alpha);
                lastTime = -1f;
            }
            for (int i = 0; i < frames.Length; i++)
                if (frames[i] > lastTime && frames[i] <= time) firedEvents.Add(events[i]);
        }
    }

    public class EventData
    {
        internal string name;
        public EventData(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.name = name;
        }
        public string Name { get { return name; } }
        public string String { get; set; }
        public override string ToString() { return name; }
    }

    /// <summary>A keyed event; its text starts as its EventData's.</summary>
    public class Event
    {
        public Event(float time, EventData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            Time = time;
            Data = data;
            String = data.String;
        }
        public EventData Data { get; private set; }
        public float Time { get; private set; }
        public string String { get; set; }
        public override string ToString() { return Data.Name; }
    }
}
