/*
 * Lazily builds a shared list of teams by parsing each asset in the Resources "Teams" folder as
 * JSON, and looks teams up by their internal name.
 */
using System;
using Framework.IO;
using UnityEngine;

namespace RalreVio
{
    public class TeamsData {

        Team[] _teams;
        
        private TeamsData()
        {                    
        }

        private static TeamsData _instance;   
        
        public static TeamsData Instance
        {
            get 
            {
                if (_instance != null)
                {
                    return _instance;
                }
                _instance = new TeamsData();
                _instance.init();
                return _instance;

            }
        }

		/// <summary>
		/// Linear search on TeamName, not DisplayName. Returns the first match, or null when none
		/// matches.
		/// </summary>
		public Team getTeam( string team )
		{
			foreach ( Team teamLoop in _teams )
			{
				if ( teamLoop.TeamName == team )
				{
					return teamLoop;	
				}
			}
			return null;
		}

        public Team[] Teams
        {
            get
            {
                return _teams;
            }
        }

        /// <summary>
        /// Sizes the array to the number of loaded assets but advances the index only for files
        /// that parse, so the parsed teams are packed at the front of the array.
        /// </summary>
        public void init()
        {
            UnityEngine.Object[] data = Resources.LoadAll("Teams");

            _teams = new Team[data.Length];
            int currentIndex = 0;
            foreach (TextAsset file in data)
            {
                JSONNode mapList = Framework.IO.JSON.Parse(file.text);
                if (mapList != null)
                {
                    _teams[currentIndex] = new Team();

                    JSONSerializerResult result;
                    _teams[currentIndex].ONJSONDeserialize(mapList, out result);

                    ++currentIndex;
                }
            }
        }
    }
}
