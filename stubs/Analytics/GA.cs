// Stands in for the GameAnalytics Unity SDK: design events are recorded here and logged instead of being sent.
using System.Collections.Generic;

public static class GA
{
    public static class API
    {
        public static class Design
        {
            public static readonly List<KeyValuePair<string, float>> Events = new List<KeyValuePair<string, float>>();

            public static void NewEvent(string eventName, float value)
            {
                Events.Add(new KeyValuePair<string, float>(eventName, value));
                UnityEngine.Debug.Log("GameAnalytics event: " + eventName + " " + value);
            }
        }
    }
}
