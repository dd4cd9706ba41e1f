/*
 * Stats provider that turns pages and events into GA design events named from colon-separated
 * parts; its session and dispatch-time callbacks do nothing.
 */
using Framework.Utils;
using UnityEngine;

namespace Framework.Stats
{
    public class AppStatsGameAnalytics : IAppStatsProvider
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
            // Nothing to do here
        }
        
        public override void NewPage(string name)
        {
            GA.API.Design.NewEvent("Page:" + name, 1f);
        }
        
        public override void NewEvent(string category, string eventName, string label, int value)
        {
            // Example: category Menu, event Click, label Play and value 3 send the event
            // Menu:Click:Play with value 3; an empty label leaves a trailing colon, as in
            // Menu:Click:.
            GA.API.Design.NewEvent(category + ":" + eventName + ":" + label, value);  
        }
    }
}
