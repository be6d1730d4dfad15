// Stand-in for the Unity engine's UnityEngine.Analytics: nothing is sent anywhere. Each custom event
// that Unity would accept is logged and recorded, with a copy of its values, in Analytics.Recorded for a test or
// host to read (Unity refuses an event with no name or with more than ten values).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, TooManyItems = 3, InvalidData = 6 }

    public sealed class RecordedEvent
    {
        public readonly string name;
        public readonly Dictionary<string, object> values;
        internal RecordedEvent(string name, Dictionary<string, object> values) { this.name = name; this.values = values; }
        public override string ToString() { return name + " (" + values.Count + " values)"; }
    }

    public static class Analytics
    {
        /// <summary>Every custom event accepted so far, in order. A test may read or clear it.</summary>
        public static readonly List<RecordedEvent> Recorded = new List<RecordedEvent>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            if (eventData != null && eventData.Count > 10) return AnalyticsResult.TooManyItems;
            RecordedEvent recorded = new RecordedEvent(customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData));
            Recorded.Add(recorded);
            Debug.Log("Analytics event: " + customEventName + " " + string.Join(" ", recorded.values.Select(v => v.Key + "=" + v.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
