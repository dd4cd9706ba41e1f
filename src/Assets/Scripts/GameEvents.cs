/*
 * Keeps one shared list of game events fetched from the network layer and lets other code look
 * events up. RequestUpdate sends one request at a time through ApplicationNetwork. Callers who
 * arrive while that request is in flight only join the callback chain. OnGetGameEvents handles the
 * response: on success it rebuilds GameEvents from the JSON, on code -10 it shows a timeout popup,
 * and in every case it then runs and clears the callbacks. The Find methods scan the list in order
 * and return the first match.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Globalization;
using System.Collections.Generic;
using Framework.Utils;
using Framework.PlatformNetwork;
using Framework.GUI.ScreenActions;

public class GameEventMgr {

	private static GameEventMgr _instance;

	public delegate void OnGameEventRecivedHandler();
	/// <summary>
	/// Callbacks waiting on the current request; it can hold several delegates and is set to null
	/// after each response.
	/// </summary>
	private OnGameEventRecivedHandler _callback;

	/// <summary>
	/// Cleared and refilled in place on each successful response, so code holding this list sees
	/// the new contents.
	/// </summary>
	public List<GameEvent> GameEvents = new List<GameEvent>();

	/// <summary>
	/// One entry per element of the response; the ranking fields keep the raw JSON nodes instead of
	/// copying their data.
	/// </summary>
	public class GameEvent {
		public string Type;
		public string Title;
		public string LegalLink;
		public string Desc;
		public string ShortDesc;
		public string Game;
		public string TargetGame;
		public DateTime StartDate;
		public DateTime EndDate;
		public string TimeZone;
		public JSONClass JUserRankingByTeam;
		public JArray JRanking;
		public JSONClass JUserRanking;
		public List<string> TeamFilter;
		public Dictionary<string, int> TeamRanking;
		public string SelectedTeam = string.Empty;
		public int SelectedPlayer;
	}

	/// <summary>
	/// The constructor is private, so the lazily created Instance is the only object of this type.
	/// </summary>
	private GameEventMgr() {}
	
	public static GameEventMgr Instance {
		get {
			if ( _instance == null ) {
				_instance = new GameEventMgr();
				_instance.IsRequestPending = false;
			}
			return _instance;
		}
	}
	
	public bool IsRequestPending { get; private set; }
	
	/// <summary>
	/// When there is no ApplicationNetwork it returns at once, and the callback is never called.
	/// </summary>
	public void RequestUpdate( OnGameEventRecivedHandler callback = null ) {
		if( SingletonComponent<ApplicationNetwork>.Instance==null ) {
			return;
		}
		if( IsRequestPending ) {
			// Removing before adding keeps the same delegate from being queued twice; no second
			// request is sent.
			if( callback != null ) {
				this._callback -= callback;
				this._callback += callback;
			}
			return;
		}
		IsRequestPending = true;
		// This replaces the chain instead of adding to it; the previous response already set it to
		// null.
		this._callback = callback;
		// Unsubscribing first keeps at most one subscription of this handler, however many
		// requests are made.
		SingletonComponent<ApplicationNetwork>.Instance.OnGetGameEventsEvent -= this.OnGetGameEvents;
		SingletonComponent<ApplicationNetwork>.Instance.OnGetGameEventsEvent += this.OnGetGameEvents;
		SingletonComponent<ApplicationNetwork>.Instance.Cmd_GetGameEvents();
	}
	
	public void OnGetGameEvents(int responseCode, JObject table) {
		// Cleared for every response code, so a later RequestUpdate can send again.
		IsRequestPending = false;
		if( responseCode==0 ) {
			// The old events are dropped only on success; on a failure the previous list stays as
			// it was.
			this.GameEvents.Clear();
			JArray jGameEvents = table["GameEvents"].AsArray;
			if( jGameEvents!=null ) {
				foreach(JObject jde in jGameEvents.Childs ) {
					JObject jGameEvent = jde["GameEvent"];
					JObject jJGameRanking = jde["Ranking"];
					string sTimeZone = jGameEvent["TimeZone"].Value;
					// Type falls back to "A" when it is missing or empty. Dates must match the
					// day/month/year 24-hour pattern exactly. ParseExact gives an unspecified
					// kind, which ToLocalTime treats as UTC before it converts to device time.
					// JRanking and JUserRanking come from the entry's Ranking object, while
					// JUserRankingByTeam comes from the event's own Ranking.
					GameEvent ge = new GameEvent(){ 
						Type 			= string.IsNullOrEmpty(jGameEvent["Type"].Value)? "A" : jGameEvent["Type"].Value, 
						Title 			= jGameEvent["Title"].Value,
						LegalLink 		= jGameEvent["LegalLink"].Value, 
						Desc 			= jGameEvent["Desc"].Value, 
						ShortDesc 		= jGameEvent["ShortDesc"].Value, 
						Game			= jGameEvent["Game"].Value,
						TargetGame		= jGameEvent["TargetGame"].Value,
						StartDate 		= DateTime.ParseExact(jGameEvent["StartDate"].Value, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture).ToLocalTime(), 
						EndDate 		= DateTime.ParseExact(jGameEvent["EndDate"].Value, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture).ToLocalTime(),
						TeamFilter		= new List<string>(),
						JRanking		= jJGameRanking["Ranking"].AsArray,
						JUserRanking	= jJGameRanking["UserRanking"].AsObject,
						JUserRankingByTeam		= jGameEvent["Ranking"].AsObject,
						SelectedTeam	= jde["Team"].Value,
						SelectedPlayer	= jde["Player"].AsInt
					};
					this.GameEvents.Add( ge );
					// The team filter is split on semicolons with empty pieces dropped, so
					// "red;;blue;" gives red and blue.
					ge.TeamFilter.AddRange( jGameEvent["TeamFilter"].Value.Split(new []{";"}, StringSplitOptions.RemoveEmptyEntries) );
					ge.TeamRanking	= new Dictionary<string, int>();
					// Copies each TeamRanking key with its value read as an integer.
					var numerator = jGameEvent["TeamRanking"].AsObject.GetEnumerator();
					while( numerator.MoveNext() ) {
						KeyValuePair<string, JObject> kvp = (KeyValuePair<string, JObject>)numerator.Current; 
						ge.TeamRanking[ kvp.Key ] = kvp.Value.AsInt;
					}
				}
			} 
		}
		else if( responseCode==-10 ) {
			Screen_PopUp.ShowPopup(string.Empty, "_ERROR_CHALLENGE_TIMEOUT", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
		}
		// The callbacks run after the list is rebuilt, on success and on failure alike.
		if( this._callback != null ) {
			this._callback();
			this._callback = null;
		}
	}
	
	/// <summary>
	/// Turns the enum into a name with GameManager.GetGameName and then matches it against
	/// TargetGame.
	/// </summary>
	public GameEvent FindEventByGame( GameManager.eGameType gameType ) {
		string game = GameManager.GetGameName( gameType );
		return this.FindEventByGame( game );
	}

	/// <summary>
	/// Returns the first event whose TargetGame equals game, or null when none does.
	/// </summary>
	public GameEvent FindEventByGame( string game ) {
		for( int i=0; i<Instance.GameEvents.Count; i++ ) {
			if( this.GameEvents[i].TargetGame.Equals( game ) ) {
				return this.GameEvents[ i ];
			}
		}			
		return null;
	}
	
	/// <summary>
	/// Matches on Game, not TargetGame, and returns -1 when nothing matches. FindEvent follows the
	/// same rule but returns the event itself.
	/// </summary>
	public int FindEventIdx( string gameEvent ) {
		for( int i=0; i<Instance.GameEvents.Count; i++ ) {
			if( this.GameEvents[i].Game==gameEvent ) {
				return i;
			}
		}			
		return -1;
	}

	public GameEvent FindEvent( string gameEvent ) {
		for( int i=0; i<Instance.GameEvents.Count; i++ ) {
			if( this.GameEvents[i].Game==gameEvent ) {
				return this.GameEvents[ i ];
			}
		}			
		return null;
	}
}
