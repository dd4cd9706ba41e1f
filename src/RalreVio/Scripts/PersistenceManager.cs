/*
 * Keeps the player's saved profile as a lazily created singleton and saves it to and loads it from
 * PlayerInfo.json in Unity's persistent data folder. The first read of Instance builds defaults in
 * the constructor, then loadPlayer reads the file and hands the parsed JSON to ONJSONDeserialize.
 * Saving goes the other way: storePlayer passes this object to JSONSerializer, which calls
 * OnJSONSerialize to build the JSON. Purchase methods change coins and owned items, notify
 * ApplicationNetwork and save at once. Dunk selection and game-event flags change only memory
 * until the next storePlayer.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Xml.Serialization;
using Framework.IO;
using System.Linq;
using Framework.Utils;
using System.Collections.Generic;
using Framework.Stats;
using Framework.PlatformNetwork;
using Framework.GUI.ScreenActions;
using Random = UnityEngine.Random;


namespace RalreVio
{
	/// <summary>
	/// Singleton holding the profile; the private constructor forces every caller through Instance.
	/// </summary>
	public class PersistenceManager : IJSONSerializer
	{

		const int DEFAULT_CAMERA = 1;
		/// <summary>
		/// Starting coin balance for a new profile, used when no saved file overrides it.
		/// </summary>
		public static readonly int DEFAULT_COINS = 1100;
		/// <summary>
		/// Number of dunk slots; SelectedDunks is padded or trimmed to this length.
		/// </summary>
		public static  readonly int k_MaxDunkSlots = 3;


		public Dictionary<string, GameStats>  GameStatsDic;
		private static PersistenceManager _instance;

		/// <summary>
		/// Both arrays have five entries, one per tutorial flag written in OnJSONSerialize.
		/// </summary>
		public int[] RankingPosition = new int[5];
		public bool[] TutorialEnabled = new bool[5];


		private PersistenceManager()
		{
            for (int i = 0; i < 5 /*Tutorial array size*/; ++i)
            {
                RankingPosition[i] = 0;
                TutorialEnabled[i] = true;
            }


			PlayerDesc = null;
			Multiplayer = false;
			ValidVersion = false; 
			Coins = DEFAULT_COINS;
			Camera = DEFAULT_CAMERA;
			LeftHanded = false;
			PushService = true;
			SoundVolume = 1.0f;
			MusicVolume = 1.0f;

			BoughtPlayers = new JSONClass();
            BoughtDunks = new List<string>();

            SelectedDunks = new List<string>();
			// Fills the slots with empty strings so indexes 0 to k_MaxDunkSlots-1 exist before
			// anything is selected; selectDunk and getDunkInSlot depend on that.
			SelectedDunks = Enumerable.Repeat<string>(string.Empty, k_MaxDunkSlots).ToList();

			HUDBarType = 0;

			HasRateApp = false;
			


		}



		public static PersistenceManager Instance
		{
			get
			{
				// Builds defaults first and then overlays the saved file, so any field the file
				// lacks keeps its constructor default.
				if (_instance==null) 
				{
					_instance=new PersistenceManager();
					_instance.loadPlayer();
				}
				return _instance;
			}
		}
		

		public static void Reset()
		{
			// Reset reads the current instance, so Instance must already have been created; only
			// the two volume levels survive the reset.
			float musicVolume = _instance.MusicVolume;
			float soundVolume = _instance.SoundVolume;

			// Reset builds a new instance without calling loadPlayer, so the saved file is ignored
			// and is overwritten with defaults by storePlayer below.
			_instance=new PersistenceManager();
			
			// inicializar GameStats
			_instance.GameStatsDic = new Dictionary<string, GameStats>();
			foreach (var gameName in GameManager.k_GameNames)
			{
				_instance.GameStatsDic[gameName] = new GameStats();
			}

			_instance.LastPossesionData = null;
			_instance.PlayerDesc = null;
			_instance.BoughtPlayers = new JSONClass();
			_instance.BoughtDunks = new List<string>();
			_instance.SelectedDunks = new List<string>();
			_instance.SelectedDunks = Enumerable.Repeat<string>(string.Empty, k_MaxDunkSlots).ToList();
			_instance.GameEvents = new JSONClass();

			_instance.MusicVolume = musicVolume;
			_instance.SoundVolume = soundVolume;

			
			_instance.storePlayer();
			
		}

		public  BasketballPlayerDesc PlayerDesc
		{
			get;
			set;
		}

	
		public JSONClass BoughtPlayers
		{
			get;
			set;
		}

        public List<string> BoughtDunks
		{
			get;
			private set;
		}

		public List<string> SelectedDunks
		{
			get;
			set;
		}

		public JSONClass GameEvents
		{
			get;
			private set ;
		}

		/// <summary>
		/// Gets or sets the team.
		/// </summary>
		/// <value>The team name</value>
		public string Team
		{
			get;
			set;
		}

		/// <summary>
		/// Multiplayer
		/// </summary>
		/// <value><c>true</c> if the game is multiplayer; otherwise, <c>false</c>.</value>
		public bool Multiplayer
		{
			get;
			set;
		}

		public bool MultiplayerResult
		{
            get;
            set;
        }

        public bool LeftHanded
        {
            get;
            set;
        }

		public Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo[] LastPossesionData
		{
			get;
			set;
		}

		/// <summary>
		/// Return a typical random player.
		/// </summary>
		public BasketballPlayerDesc RandomPlayer
		{
			get
			{
				var teams = TeamsData.Instance.Teams;
				// Random.Range with ints excludes the upper bound, so both picks stay in range.
				// The team is chosen first and then a player within it, so a player on a
				// three-player team has a 1/(teams × 3) chance.
				int tidx = Random.Range(0, teams.Length);
				int pidx=Random.Range(0,teams[tidx].Players.Length);
				return  teams[tidx].Players[pidx];
			}
		}

		public Team RandomTeam
		{
			get
			{
				var teams = TeamsData.Instance.Teams;
				int tidx = Random.Range(0, teams.Length);
				return teams[tidx];
			}
		}

		/// <summary>
		/// Gets the opp player - Only has sense in multiplayer, where we know the two
		/// players that the users will play with.
		/// </summary>
		/// <value>The opp player.</value>
		public BasketballPlayerDesc OppPlayer
		{
			get {
				// When the local user is the challenged side, the opponent is the challenger, and
				// the reverse. Outside multiplayer the result is null.
				if (Instance.Multiplayer)
				{
					if(ApplicationNetwork.Instance.itsMe(CurrentChallenge.Challenged))
						return CurrentChallenge.ChallengerPlayer;
					else
						return CurrentChallenge.ChallengedPlayer;
				}
				return null;
			}
		}

		

		/// <summary>
		/// Gets the opp team - Only has sense in multiplayer.
		/// </summary>
		/// <value>The opp team.</value>
		public Team oppTeam
		{
			get {
				if (Instance.Multiplayer)
				{
					if (ApplicationNetwork.Instance.itsMe(CurrentChallenge.Challenged)) 
						return TeamsData.Instance.getTeam(CurrentChallenge.ChallengerTeam);
					else
						return TeamsData.Instance.getTeam(CurrentChallenge.ChallengedTeam);
				}
				return null;	
			}

		}


		public BasketballPlayerDesc GetSelectedPlayerDesc()
		{
			// for multiplayer compatiblilty
			if (CurrentChallenge != null && (false == string.IsNullOrEmpty(CurrentChallenge.GameEvent)) && Multiplayer &&
				(!string.IsNullOrEmpty(CurrentChallenge.GameEvent)))
			{
				GameEventMgr.GameEvent gameEvent = GameEventMgr.Instance.FindEvent(CurrentChallenge.GameEvent);
				if (!string.IsNullOrEmpty(gameEvent.SelectedTeam) && 
				    gameEvent.SelectedPlayer >= 0 && 
				    gameEvent.SelectedPlayer < 3)
				{
					return TeamsData.Instance.getTeam( gameEvent.SelectedTeam).Players[gameEvent.SelectedPlayer];


				}


			}


			return PlayerDesc;
		}





		public string GetSelectedTeam()
		{
			// for multiplayer compatiblilty
			if (CurrentChallenge != null && (false == string.IsNullOrEmpty(CurrentChallenge.GameEvent)) && Multiplayer &&
				(!string.IsNullOrEmpty(CurrentChallenge.GameEvent)))
			{
				GameEventMgr.GameEvent gameEvent = GameEventMgr.Instance.FindEvent(CurrentChallenge.GameEvent);
				// Same game-event override as GetSelectedPlayerDesc, but only the team name is
				// needed.
				if (!string.IsNullOrEmpty(gameEvent.SelectedTeam))
				{
					return gameEvent.SelectedTeam;
				}
			}

			return Team;
		}




		/// <summary>
		/// Gets or sets the current challenge
		/// </summary>
		/// <value>The current challenge.</value>
		public Challenge CurrentChallenge {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the coins.
		/// </summary>
		/// <value>The coins.</value>
		public int Coins {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the camera.
		/// </summary>
		/// <value>The camera.</value>
		public int Camera {
			get;
			set;
		}


		/// <summary>
		/// Gets or sets a value indicating whether [push service].
		/// </summary>
		/// <value><c>true</c> if [push service]; otherwise, <c>false</c>.</value>
		public bool PushService {
			get;
			set;
		}


		public bool ValidVersion
		{
			get;
			set;
		}
		
		public bool Maintenance
		{
			get;
			set;
		}


		public float SoundVolume
		{
			get;
			set;
		}


		public float MusicVolume
		{
			get;
			set;
		}


		
		public int TotalGames3P {
			get {
				// Dictionary indexer: throws if the key is missing. loadPlayer and Reset add one
				// entry for each name in GameManager.k_GameNames.
				return GameStatsDic["triples"].MultiplayerStats._games+GameStatsDic["triples"].TrainingStats._games;
			}
		}
		public int TotalGames21 {
			get {
				return GameStatsDic["21"].MultiplayerStats._games+GameStatsDic["21"].TrainingStats._games;
			}
		}
		public int TotalGamesLP {
			get {
				return GameStatsDic["ultimaPosesion"].MultiplayerStats._games+GameStatsDic["ultimaPosesion"].TrainingStats._games;
			}
		}
		public int TotalGamesDunkContest {
			get {
				return GameStatsDic["mates"].MultiplayerStats._games+GameStatsDic["mates"].TrainingStats._games;
			}
		}


		public int HUDBarType {
			get;
			set;
		}

		public bool HasRateApp {
			get;
			set;
		}
		


		public void loadPlayer() {
			// inicializar GameStats
			GameStatsDic = new Dictionary<string, GameStats>();
			foreach (var gameName in GameManager.k_GameNames)
			{
				GameStatsDic[gameName] = new GameStats();
			}
			LastPossesionData = null;

			// inicializar el idioma
			bool defaultLanguage = false;
			
			string filename=Application.persistentDataPath+"/PlayerInfo.json";

			// Any failure here is logged and treated like a missing file: a missing file, bad
			// JSON, or an exception thrown while deserializing. In that case the language falls
			// back to the system language. A partly applied deserialize keeps whatever fields it
			// reached.
			try {
				// StreamReader detects the byte order mark, so the UTF-16 file written by
				// storePlayer is read back correctly.
				StreamReader r =new StreamReader(filename);
				string rawDataStr=r.ReadToEnd();
				JSONNode rawData= JSON.Parse(rawDataStr);
				if (rawData!=null) 
				{
					Debug.Log("loading player data from json");
					JSONSerializerResult result;
					ONJSONDeserialize(rawData,out result);
				}
				else
					defaultLanguage=true;
				
				r.Close();

			}
			catch (System.Exception exc) {
				Debug.LogException(exc);
				defaultLanguage=true;
			}
			
			if (defaultLanguage) {
				if (Application.systemLanguage==SystemLanguage.Spanish) {
					Localization.language="Localization/Spanish";
				}
				else if (Application.systemLanguage==SystemLanguage.Catalan){
					Localization.language="Localization/Catalonian";
				}
				else
					Localization.language="Localization/English";
			}
			


		}
		
		public void storePlayer() {
			
			//Store Application state to File
			string filename=Application.persistentDataPath+"/PlayerInfo.json";
			// The false argument truncates the file, so each save fully replaces the previous
			// profile.
			StreamWriter w = new StreamWriter(filename,false,Encoding.Unicode);
			
			JSONSerializer.SaveJSONObject(w,this);
			
			w.Close();
		}
		




		public BasketballPlayerDesc GetRandomPlayer(Team team)
		{
			int pidx=Random.Range(0,team.Players.Length);
			return team.Players[pidx];
			
		}
		
		public int getNumPlayersBought()
		{
			int nPlayers=0;

			Team[] teams = TeamsData.Instance.Teams;
			for (int i=0;i<teams.Length;i++) {
				// Only player indexes 0, 1 and 2 are counted in each team, matching the
				// three-player range used elsewhere.
				if (isPlayerBought(teams[i].TeamName,0)) ++nPlayers;
				if (isPlayerBought(teams[i].TeamName,1)) ++nPlayers;
				if (isPlayerBought(teams[i].TeamName,2)) ++nPlayers;
			}

			return nPlayers;


		}

        public void FillBoughtDunks(string boughtDunks)
        {
            this.BoughtDunks.Clear();
            // The saved list is a semicolon-joined string. Empty pieces are dropped, so "a;;b"
            // gives ["a","b"].
            BoughtDunks.AddRange(boughtDunks.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries));

            int initialBoughtDunks = this.BoughtDunks.Count;
            for (int i = 0; i < this.BoughtDunks.Count; ++i)
            {
                var dunk = DunkData.Instance.GetDunkDef(this.BoughtDunks[i]);
                if (dunk == null)
                {
                    Debug.LogWarning(" Dunk id " + this.BoughtDunks[i] +" not found in Dunk DB. Will be removed from BoughtDunks. ");
                    // Removing an item shifts the later items down, so i is moved back to check
                    // the new item at the same index. Example: ["a","x","b"] with x unknown
                    // becomes ["a","b"], and b is still checked.
                    this.BoughtDunks.RemoveAt(i);
                    --i;
                }
            }

            // Reset selected
            if (initialBoughtDunks != this.BoughtDunks.Count)
            {
                Debug.LogWarning("SelectedDunks will be reset because some dunks were not in the Dunk DB and were removed!");
				// Any removal clears every selected slot back to empty strings, because a selected
				// dunk may have been one of those removed.
				SelectedDunks = SelectedDunks = Enumerable.Repeat<string>(string.Empty, k_MaxDunkSlots).ToList();
            }
        }
		#region IJSONSerializer implementation
		public void OnJSONSerialize (JSONNode json, out JSONSerializerResult result) {
			result=JSONSerializerResult.Success;


			json.Add("Team", this.Team);
			if (PlayerDesc!=null)
			{
				int idx;
				Team team=TeamsData.Instance.getTeam(Team);
				// The player is saved as their index in the team, found by matching PrefabName,
				// rather than as the description itself; ONJSONDeserialize turns the index back
				// into team.Players[index].
				for (idx=0;idx<team.Players.Length;++idx)
				{
					if (team.Players[idx].PrefabName==PlayerDesc.PrefabName) break;
				}
				json.Add("Player",Convert.ToString(idx));
			}
			
			// Booleans are written as "1" or "0" strings and read back with AsInt > 0.
			int tuto0=TutorialEnabled[0]?1:0;
			int tuto1=TutorialEnabled[1]?1:0;
			int tuto2=TutorialEnabled[2]?1:0;
			int tuto3=TutorialEnabled[3]?1:0;
			int tuto4=TutorialEnabled[4]?1:0;
			int lefthanded=LeftHanded?1:0;
			int pushservice=PushService?1:0;
			
			json.Add("Coins",Convert.ToString(Coins));
			json.Add("Camera",Convert.ToString(Camera));
			json.Add("Tutorial3P",Convert.ToString(tuto0));
			json.Add("Tutorial21",Convert.ToString(tuto1));
			json.Add("TutorialLastPossession",Convert.ToString(tuto2));
			json.Add("TutorialDunkContest",Convert.ToString(tuto3));
			json.Add("Tutorial3PLanderex",Convert.ToString(tuto4));
			json.Add("PushService",Convert.ToString(pushservice));
			json.Add("LeftHanded",Convert.ToString(lefthanded));
			json.Add("SoundVolume",Convert.ToString(SoundVolume));
			json.Add("MusicVolume",Convert.ToString(MusicVolume));
			json.Add("BoughtPlayers",BoughtPlayers);

			// Dunks
			json.Add("BoughtDunks", string.Join(";", BoughtDunks.ToArray()));
			// Empty slots are joined as empty pieces, for example ["a","","b"] becomes "a;;b".
			json.Add("SelectedDunks", string.Join(";", SelectedDunks.ToArray()));

			json.Add("HasRateApp", Convert.ToString(HasRateApp?1:0));

			// GameEvents
			if (GameEvents == null)
				this.GameEvents = new JSONClass();
			// GameEvents is created if null, so the key is always written as an object.
			json.Add("GameEvents",GameEvents);

			// Language
			json.Add("Language",Localization.language);
			
			// UI
			json.Add("HUD",Convert.ToString(HUDBarType));
			
			// Stats Section
			json.Add("Stats",getStatsAsJSON());
			
			// Minigame Data
			json.Add("MinigameData",getLastPossesionDataAsJSON());
		}
		#endregion
		
		#region JSON implementation
		public void ONJSONDeserialize(JSONNode json, out JSONSerializerResult result) {
			result=JSONSerializerResult.Success;
			Team=(string)json["Team"];
			Team team=TeamsData.Instance.getTeam(Team);
			if (team!=null)
			{
				// The player index is only applied when the saved team name resolves to a known
				// team; otherwise PlayerDesc keeps its current value.
				int nplayer=json["Player"].AsInt;
				PlayerDesc=team.Players[nplayer];
			}
			
			Coins=json["Coins"].AsInt;
			Camera=json["Camera"].AsInt;
			
			
			TutorialEnabled[0]=json["Tutorial3P"].AsInt>0;
			TutorialEnabled[1]=json["Tutorial21"].AsInt>0;
			TutorialEnabled[2]=json["TutorialLastPossession"].AsInt>0;
			TutorialEnabled[3]=json["TutorialDunkContest"].AsInt>0;
			TutorialEnabled[4]=json["Tutorial3PLanderex"].AsInt>0;
			
			PushService=json["PushService"].AsInt>0;
			LeftHanded=json["LeftHanded"].AsInt>0;
			
			SoundVolume=json["SoundVolume"].AsFloat;
			MusicVolume=json["MusicVolume"].AsFloat;
			
			HasRateApp=json["HasRateApp"].AsInt>0;
			
			HUDBarType=json["HUD"].AsInt;
			
			BoughtPlayers=json["BoughtPlayers"].AsObject;
			SelectedDunks.Clear();
			// Splitting drops empty slots, so gaps close up. "a;;b" becomes ["a","b"], the Take
			// and the padding loop then give ["a","b",""], and any extra entries beyond the slot
			// count are dropped.
			SelectedDunks.AddRange(json["SelectedDunks"].Value.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries));
			SelectedDunks = SelectedDunks.Take(k_MaxDunkSlots).ToList();
			while (SelectedDunks.Count < k_MaxDunkSlots)
			{
				SelectedDunks.Add(string.Empty);
			}

            // This runs after SelectedDunks is filled so that, if unknown bought dunks are
            // removed, the reset of the selection it performs is not overwritten by the saved
            // selection.
            FillBoughtDunks(json["BoughtDunks"].Value);
			GameEvents=json["GameEvents"].AsObject;
			
			JSONClass jsonminigame=json["MinigameData"].AsObject;
			JSONArray ultimaposesiondata=jsonminigame["ultimaPosesion"].AsArray;
			// Entries are placed in array order from index 0. Because null slots are skipped when
			// saving, stored entries come back packed at the front of the five slots.
			LastPossesionData=new Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo[5];
			int playeridx=0;
			foreach (JSONClass jsondata in ultimaposesiondata) {
				
				Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo data=new Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo();
				
				data._nStars=jsondata["Stars"].AsInt;
				data._strTeam=(string)jsondata["Team"];
				data._defenseSlotIdx=jsondata["defenseSlotIdx"].AsInt;
				data._attackSlotIdx=jsondata["attackSlotIdx"].AsInt;
				// defenseType was saved as the enum member name; the parse ignores case.
				data._defenseType = (BasketballGameLastPossession.eDefensiveSelect)System.Enum.Parse(typeof(BasketballGameLastPossession.eDefensiveSelect), (string)jsondata["defenseType"], true);
				
				LastPossesionData[playeridx]=data;
				playeridx++;
				
			}
			
			string language=(string)json["Language"];
			Localization.language="Localization/"+language;
			
			if (string.IsNullOrEmpty(Localization.language)) {
				Localization.language="Localization/"+Localization.knownLanguages[0];
			}
			
			JSONClass jsonstats=json["Stats"].AsObject;
			IEnumerator jsonstatsnode=jsonstats.GetEnumerator();
			// Each saved game key replaces its GameStats with a new one. Keys that are not in
			// k_GameNames are added as new entries.
			while (jsonstatsnode.MoveNext()) {
				
				KeyValuePair<string, JSONNode> kvp=(KeyValuePair<string, JSONNode>) jsonstatsnode.Current;
				GameStats stat=new GameStats();
				GameStatsDic[kvp.Key]=stat;
				
				// Each stats block is turned back into text and parsed as a SimpleJSON.JObject,
				// the form handed to the stats deserialize calls here.
				SimpleJSON.JObject jsontraining = SimpleJSON.JObject.Parse(kvp.Value["Training"].ToString());
				SimpleJSON.JObject jsonmultiplayer = SimpleJSON.JObject.Parse(kvp.Value["MultiPlayer"].ToString());
				
				stat.TrainingStats.deserialize(jsontraining.AsObject);
				stat.MultiplayerStats.deserialize(jsonmultiplayer.AsObject);
			}
		}
		
		
		public JSONClass getStatsAsJSON() {
			JSONClass jsonstats=new JSONClass();
			
			foreach (KeyValuePair<string, GameStats> kvp in GameStatsDic) {
				JSONClass jsongame = new JSONClass();
				
				JSONClass jsontraining=new JSONClass();
				JSONClass jsonmultiplayer=new JSONClass();
				
				// The reverse of the load path: an empty object is converted to a JObject through
				// text, filled by serialize, then parsed back into a JSONClass so it can be added
				// to the output tree.
				var tempTraining = SimpleJSON.JObject.Parse(jsontraining.ToString()).AsObject;
				var tempMulti = SimpleJSON.JObject.Parse(jsonmultiplayer.ToString()).AsObject;
				
				kvp.Value.TrainingStats.serialize(tempTraining.AsObject);
				
				kvp.Value.MultiplayerStats.serialize(tempMulti.AsObject);
				
				jsontraining = JSONNode.Parse(tempTraining.ToString()).AsObject;
				jsonmultiplayer = JSONNode.Parse(tempMulti.ToString()).AsObject;
				
				
				
				jsongame.Add("Training",jsontraining);
				jsongame.Add("MultiPlayer",jsonmultiplayer);
				
				// Output shape: { gameName: { "Training": {...}, "MultiPlayer": {...} } }, the
				// same keys ONJSONDeserialize reads.
				jsonstats.Add(kvp.Key,jsongame);
				
				
			}
			
			return jsonstats;
		}
		
		public JSONClass getLastPossesionDataAsJSON() {
			JSONClass json=new JSONClass();
			
			JSONArray ultimaposesiondata=new JSONArray();
			
			json["ultimaPosesion"]=ultimaposesiondata;
			if (LastPossesionData!=null) {
				foreach (Screen_LastPossessionTacticsBehaviour.PlayerSlotInfo slotdata in LastPossesionData) {
					
					// Null slots are skipped, so the saved array may be shorter than
					// LastPossesionData.
					if (slotdata!=null) {
						JSONClass jsondata=new JSONClass();
						jsondata["Stars"]=Convert.ToString(slotdata._nStars);
						// A null team is written as an empty string.
						jsondata["Team"]=Convert.ToString(slotdata._strTeam==null?string.Empty:slotdata._strTeam);
						jsondata["defenseSlotIdx"]=Convert.ToString(slotdata._defenseSlotIdx);
						jsondata["attackSlotIdx"]=Convert.ToString(slotdata._attackSlotIdx);
						jsondata["defenseType"]=Convert.ToString(slotdata._defenseType);
						
						ultimaposesiondata.Add(jsondata);
					}
				}
			}
			
			
			return json;
		}
		
		/// <summary>
		/// Replaces per-game stats from an object keyed by game name, in the same
		/// Training/MultiPlayer shape that getStatsAsJSON produces. Games not in the object keep
		/// their current stats.
		/// </summary>
		public void setStatsFromJSON( SimpleJSON.JSONClass jsonstats){
			
			IEnumerator jsonstatsnode=jsonstats.GetEnumerator();
			while (jsonstatsnode.MoveNext()) {
				
				KeyValuePair<string, SimpleJSON.JObject> kvp=(KeyValuePair<string, SimpleJSON.JObject>) jsonstatsnode.Current;
				GameStats stat=new GameStats();
				GameStatsDic[kvp.Key]=stat;
				stat.TrainingStats.deserialize(kvp.Value["Training"].AsObject);
				stat.MultiplayerStats.deserialize(kvp.Value["MultiPlayer"].AsObject);
				
				
				
			}
			
		}
		#endregion
		
		
		

		public bool isPlayerBought(string team,int player)
		{
        
			// BoughtPlayers maps each team name to an object whose keys are player indexes as
			// strings, for example {"TeamA": {"0":"0","2":"2"}}.
			if (BoughtPlayers.ContainsKey(team))
			{
				JSONClass teamdata=BoughtPlayers[team].AsObject;
				if (teamdata.ContainsKey(Convert.ToString(player)))
					return true;
			}
			return false;
		}


        public bool isDunkBought(string dunkId)
        {
            return BoughtDunks.Contains(dunkId);
        }


		public bool buyPlayer(string team,int player) {
			
			Team teamdata=TeamsData.Instance.getTeam(team);
			int price=teamdata.Players[player].Price;
			// A price equal to the balance is allowed, and the balance drops to zero.
			if (price>Coins) return false;
			JSONClass newteamdata=BoughtPlayers[team].AsObject;
			// The index is added to the team's existing entry. If that throws, the catch builds a
			// new one-entry object for the team instead.
			try {
				newteamdata.Add(Convert.ToString(player),Convert.ToString(player));
				BoughtPlayers.Add(team,newteamdata);
			}
			catch (System.Exception) {
				newteamdata=new JSONClass();
				newteamdata.Add(Convert.ToString(player),Convert.ToString(player));
				BoughtPlayers.Add(team,newteamdata);
			}

			
			// Coins are deducted only after the record is written. The network update is sent
			// before saving to disk.
			Coins-=price;

            ApplicationNetwork.Instance.Cmd_UpdatePlayersBought(BoughtPlayers);
			storePlayer();
			return true;
		}

        public bool buyDunk(DunkDef dunkDef)
        {
            if (dunkDef.Price > Coins)
            {
                // Only a lack of coins shows the popup and logs a stats event. A dunk that is
                // already owned is refused without telling the user.
                Screen_PopUp.ShowPopup(string.Empty,
                                       "_ERROR_INSUFFICIENT_COINS",
                                       GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
                                       Framework.GUI.ScreenActions.ScreenAction.ScreenActionID.Transition_Center);
                AppStatsManager.Instance.NewEvent("Compra mate", "mate " + dunkDef.Id, "No dinero", 1);
            }

            // Can not allow to buy if it can not be bought.
            if (dunkDef.Price > Coins || isDunkBought(dunkDef.Id))
                return false;

			// Buy it!
            Coins -= dunkDef.Price;
			// Owned dunks are recorded by id; isDunkBought and FillBoughtDunks match against these
			// ids.
			BoughtDunks.Add(dunkDef.Id);

            ApplicationNetwork.Instance.Cmd_UpdateBoughtDunks();
			
			storePlayer();
			return true;
        }


		public string getDunkInSlot(int slotIdx)
		{
			// A slot index past the end returns an empty string, the same value an empty slot
			// holds.
			return SelectedDunks.Count > slotIdx ? SelectedDunks[slotIdx] : string.Empty;
		}

		public int getDunkSlotIdx(DunkDef dunkDef)
		{ 
			for(int i=0;i<SelectedDunks.Count;++i)
			{
				if (SelectedDunks[i]==dunkDef.Id)
					return i;
			}
			// -1 means the dunk is in no slot.
			return -1;
		}

		public bool selectDunk(int slotIdx, DunkDef dunkDef)
		{
			// A dunk is placed only if it is owned, is not already in another slot, and the slot
			// exists. The change is not saved here; it persists on the next storePlayer.
			if (dunkDef != null && 
				!SelectedDunks.Contains(dunkDef.Id) && 
				isDunkBought(dunkDef.Id) && 
				slotIdx < SelectedDunks.Count)
			{
				SelectedDunks[slotIdx] = dunkDef.Id;
				return true;
			}

			return false;
		}

		
		
		public void CheckVersion(string version, bool maintenance) {
			TextAsset ver = Resources.Load("version") as TextAsset;
			JSONNode rawData= JSON.Parse(ver.text);
			// The version is valid only when the server string exactly matches the Version field
			// of the bundled "version" text asset.
			ValidVersion=String.Compare((string)rawData["Version"],version)==0;
			Maintenance=maintenance;
		}
		

        public bool GameEvents_IsPopupWasDisplayed(string game)
        {
			JSONClass jGame = GameEvents[game].AsObject;
			// A missing flag reads as false.
			return jGame.ContainsKey("IsPopupWasDisplayed") ? jGame["IsPopupWasDisplayed"].AsBool : false;
        }

        public void GameEvents_SetIsPopupWasDisplayed(string game, bool value)
        {
			JSONClass jGame = GameEvents[game].AsObject;
			// Stored as the bool's text, "True" or "False", inside the game's entry under
			// GameEvents. It is written to disk only by the next storePlayer.
			jGame["IsPopupWasDisplayed"] = Convert.ToString(value);
		}
	}
}
