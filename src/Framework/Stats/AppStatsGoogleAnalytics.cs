/*
 * Stats provider that forwards dispatch time, pages and events to the GoogleAnalytics singleton.
 * Pages become GALevel entries and events become GAEvent entries, while session start and end do
 * nothing.
 */
using Framework.Utils;
using UnityEngine;

namespace Framework.Stats
{
    public class AppStatsGoogleAnalytics : IAppStatsProvider
    {
        public override void OnStartSession()
        {
            // Nothing to do here
        }
        
        public override void OnEndSession()
        {
            // Nothing to do here
        }

        public override void SetDispatchTime(int seconds)
        {
            // Sets the singleton's dispatch interval directly; AppStatsManager calls this from
            // Start with its configured time.
            SingletonComponent<GoogleAnalytics>.Instance.DispatchTime = seconds;
        }
        
        public override void NewPage(string name)
        { 
            GALevel gALevel = new GALevel(name);
            SingletonComponent<GoogleAnalytics>.Instance.Add(gALevel);
        }
        
        public override void NewEvent(string category, string eventName, string label, int value)
        {           
            GAEvent gAEvent = new GAEvent(category, eventName, label, value);
            SingletonComponent<GoogleAnalytics>.Instance.Add(gAEvent);
        }
    }
}
