// Stand-in for UnityEngine.Analytics (Unity Analytics): nothing is sent; CustomEvent records each event.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, AnalyticsDisabled, InvalidData }

    // Stand-in record of one event.
    public class AnalyticsEventRecord
    {
        public string name;
        public Dictionary<string, object> data;   // a copy of what was passed (empty when none)
    }

    public static class Analytics
    {
        static Analytics() { EngineHost.OnReset += () => { events.Clear(); enabled = true; }; }

        public static bool enabled { get; set; } = true;
        // Stand-in record: every event accepted, oldest first (cleared by EngineHost.Reset).
        public static readonly List<AnalyticsEventRecord> events = new List<AnalyticsEventRecord>();

        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            events.Add(new AnalyticsEventRecord
            {
                name = customEventName,
                data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData)
            });
            return AnalyticsResult.Ok;
        }
    }
}
