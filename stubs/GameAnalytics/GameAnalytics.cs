// Stand-in for the GameAnalytics SDK (an analytics service, not rebuilt): it records each design
// event and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<KeyValuePair<string, float?>> designEvents = new List<KeyValuePair<string, float?>>();

        public static void NewDesignEvent(string eventName) { Record(eventName, null); }
        public static void NewDesignEvent(string eventName, float eventValue) { Record(eventName, eventValue); }

        static void Record(string eventName, float? value)
        {
            designEvents.Add(new KeyValuePair<string, float?>(eventName, value));
            Debug.Log("GameAnalytics design event " + eventName + (value.HasValue ? " = " + value.Value : string.Empty));
        }
    }
}
