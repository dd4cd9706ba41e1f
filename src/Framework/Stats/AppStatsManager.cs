/*
 * Singleton component that fans each stats call out to every provider listed in the inspector.
 * Start begins each provider's session and gives it the configured dispatch time. NewPage first
 * drops names found in the page blacklist, while events always reach every provider. The pause and
 * resume handlers are empty.
 */
using Framework.Utils;
using UnityEngine;

namespace Framework.Stats
{
    public class AppStatsManager : SingletonComponent<AppStatsManager>
    {
        [SerializeField]
         private string[] _pageBlackListUser;
        
        [SerializeField]
        private IAppStatsProvider[] _providers;

        [SerializeField]
        private int _timeToDispatch;

        public void OnPauseSession()
        {
            // Nothing to do here by now
        }

        public void OnResumeSession()
        {
            // Nothing to do here by now
        }
        
        public void SetDispatchTime(int seconds)
        {
            foreach( IAppStatsProvider statsProvider in _providers )
            {
                statsProvider.SetDispatchTime(seconds);
            }
        }
        
        public void NewPage(string name)
        {
            bool bBlackListed = false;
            
            for(int pageIndex=0; pageIndex<_pageBlackListUser.Length; ++pageIndex)
            {
                string pageName = _pageBlackListUser[pageIndex];
                // ignoreCase is true, so with MainMenu in the list a page named mainmenu is
                // skipped; the loop stops at the first match.
                if( string.Compare(name, pageName, true) == 0 )
                {
                    bBlackListed = true;
                    break;
                }
            }
            
            if( !bBlackListed )
            {   
                foreach( IAppStatsProvider statsProvider in _providers )
                {
                    statsProvider.NewPage(name);
                }
            }
        }
        
        /// <summary>
        /// value defaults to 1 when the caller gives none.
        /// </summary>
        public void NewEvent(string category, string eventName, string label, int value = 1)
        {
            foreach( IAppStatsProvider statsProvider in _providers )
            {
                statsProvider.NewEvent(category, eventName, label, value);
            }
        }
        
        public string[] PagesBlackList
        {
            get { return _pageBlackListUser; }
        }
        
        public IAppStatsProvider[] Providers
        {
            get { return _providers; }
        }
        
        public int TimeToDispatch
        {
            // Write-only: sets the time on every provider like SetDispatchTime but leaves
            // _timeToDispatch unchanged.
            set 
            {
                foreach( IAppStatsProvider statsProvider in _providers )
                {
                    statsProvider.SetDispatchTime(value);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected void Start()
        {
            foreach( IAppStatsProvider statsProvider in _providers )
            {
                statsProvider.OnStartSession();
                // Each provider's session starts before its dispatch time is set.
                statsProvider.SetDispatchTime(_timeToDispatch);
            }
        }
    }
}
