/*
 * Base component for a stats back end: session start and end, a dispatch interval in seconds, and
 * page and event records.
 */
using UnityEngine;

namespace Framework.Stats
{
    public abstract class IAppStatsProvider : MonoBehaviour
    {
        public abstract void OnStartSession();
        public abstract void OnEndSession();
        public abstract void SetDispatchTime(int seconds);
        public abstract void NewPage(string name);
        public abstract void NewEvent(string category, string eventName, string label, int value);
    }
}
