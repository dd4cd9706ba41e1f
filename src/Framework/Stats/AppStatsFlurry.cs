/*
 * Stats provider whose session, dispatch, page and event callbacks all do nothing; it only stores
 * the Flurry keys for Android and iOS set in the inspector and exposes them read-only.
 */
using Framework.Utils;
using UnityEngine;

namespace Framework.Stats
{
    public class AppStatsFlurry : IAppStatsProvider
    {
        [SerializeField]
        private string _flurryAndroidKey = string.Empty;
        
        [SerializeField]
        private string _flurryIOSKey = string.Empty;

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
            // Nothing to do here
        }
        
        public override void NewEvent(string category, string eventName, string label, int value)
        {
            // Nothing to do here
        }
        
        /// <summary>
        /// These getters are the only way the keys leave this class.
        /// </summary>
        public string FlurryAndroidKey
        {
            get { return _flurryAndroidKey; }
        }
        
        public string FlurryIOSKey
        {
            get { return _flurryIOSKey; }
        }
        
    }
}
