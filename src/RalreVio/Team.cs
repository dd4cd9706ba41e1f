/*
 * Holds one team loaded from JSON: its names, logo, public type value, material and player
 * descriptions. It can also map a player description back to its slot by reference.
 */
using System;
using Framework.IO;
using UnityEngine;

namespace RalreVio
{
    public class Team : IJSONSerializer
    {
        Material _material;
        string _teamLogo;
        int _publicType;
        string _teamName;

        string _displayName;  // Localized name

		BasketballPlayerDesc [] _players;
        
        

        public string TeamName
        {
            get
            {
                return _teamName;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        public Material Material
        {
            get
            {
                return _material;
            }
        }

        public string Logo
        {
            get
            {
                return _teamLogo;
            }
        }
        
		public int PublicType
		{
			get
			{
				return _publicType;
			}
		}
		
		public BasketballPlayerDesc [] Players
		{
			get
			{
				return _players;
			}
		}
	
		public void OnJSONSerialize( JSONNode json, out JSONSerializerResult result )
        {    
            result = JSONSerializerResult.Success;
        }

        /// <summary>
        /// Builds the player array first, then reads the other fields. If a player fails to
        /// deserialize, the loop stops, later entries stay null and result ends as Failed, but the
        /// remaining fields are still read.
        /// </summary>
        public void ONJSONDeserialize( JSONNode json, out JSONSerializerResult result )
        {
            result = JSONSerializerResult.Success;
			JSONArray playerArray = json["Players"].AsArray;
			_players = new BasketballPlayerDesc [playerArray.Count];
			for ( int i = 0; i < playerArray.Count && result != JSONSerializerResult.Failed; i++ )
			{
				_players[i] = new BasketballPlayerDesc();
				_players[i].ONJSONDeserialize( playerArray[i], out result );
			}
            
			_teamLogo = (string) json["TeamLogo"];
			_teamName = (string) json["TeamName"];
            _displayName = (string) json["DisplayName"];
			_publicType = json["Publico"].AsInt;
            // Loads from a Resources path, so a Texture of "Home" gives "Materials/Home". The as
            // cast yields null when the asset is missing or is not a Material.
            _material = Resources.Load("Materials/"+(string)json["Texture"]) as Material;
        }

		/// <summary>
		/// Compares by reference against the first three players only, so a separate object with
		/// equal data is not found. Anything else logs an error and returns -1.
		/// </summary>
		public int GetPlayerIndex( BasketballPlayerDesc desc )
		{
			if ( System.Object.ReferenceEquals( desc, _players[0] ) )
				return 0;
			
			if ( System.Object.ReferenceEquals( desc, _players[1] ) )
				return 1;
			
			if ( System.Object.ReferenceEquals( desc, _players[2] ) )
				return 2;
			
			Debug.LogError("Unknown player");
			
			return -1;
		}
    }
}
