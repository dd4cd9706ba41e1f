/*
 * Fills one leaderboard row from either a player's JSON record or a team's totals, and then reacts
 * to taps on that row. Both configure and configureTeam set the name, points, position, team logo
 * and an action icon, and both remap an event game to its target game. OnClicked then acts on the
 * icon's sprite name, so a configure method must run first. configure also highlights the row when
 * it matches the current user, their profile or their team.
 */
using System;
using UnityEngine;
using SimpleJSON;
using Framework.Utils;
using Framework.Audio;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;

public class PlayerGrid: MonoBehaviour
{
	/// <summary>
	/// Chooses the icon in configureTeam when the row has a name: TEAM_BOTTOM shows the share icon,
	/// TEAM_RANKING the podium icon, and TEAM_TITLEUP keeps the current sprite.
	/// </summary>
	public enum TeamCardType{TEAM_TITLEUP, TEAM_BOTTOM, TEAM_RANKING};
	public delegate void OnTeamViewClicked(string strTeam);
	
	
	/// <summary>
	/// Only configureTeam sets this, and only a podium tap calls it.
	/// </summary>
	OnTeamViewClicked _onTeamViewClicked = null;
	#region "Editor Fields"
	[SerializeField]
	UILabel _name;
	[SerializeField]
	UILabel _points;
	[SerializeField]
	UILabel _position;
	[SerializeField]
	UISprite _team;
	[SerializeField]
	UISprite _icon;
	[SerializeField]
	Color _myColor;
	[SerializeField]
	Color _normalColor;
	[SerializeField]
	FacebookGrid _facebookGrid;
	#endregion
	
	String _userName;
	String _game;
	String _gameEvent;
	String _strTeam;
	
	#region "Getters"
	public String Game
	{
		get {	return _game; }
	}
	#endregion
	
	#region "Unity Calls"
	#endregion
	
	#region "Public Methods"
	
	public void configure(JObject player, int i, string gameEvent)
	{	
		_name.text = (string)player["ProfileName"];
		_userName = (string)player["UserName"];
		_game = (string)player["Game"];

		_gameEvent = string.Empty;
		// If an event's Game matches, that value becomes _gameEvent and _game becomes the event's
		// target. For example, player Game "X" and an event with Game "X" and TargetGame "Y" give
		// _gameEvent "X" and _game "Y".
		GameEventMgr.GameEvent retEvent = GameEventMgr.Instance.GameEvents.Find(item => item.Game == _game);
		if (retEvent != null)
		{
			_gameEvent = _game;
			_game = retEvent.TargetGame;
		}

		// An unknown team clears the logo and leaves _strTeam null.
		if (RalreVio.TeamsData.Instance.getTeam((string)player["Team"]) != null)
		{	
			_team.spriteName = RalreVio.TeamsData.Instance.getTeam((string)player["Team"]).Logo;
			_strTeam = (string)player["Team"];
		}else {
			_team.spriteName = string.Empty;;
			_strTeam = null;
		};
		
		// The score is read as a float and truncated, so 12.9 shows as "12".
		_points.text = ( ((int)player["Score"].AsFloat).ToString() );
		_position.text = i.ToString();
		
		// With no profile name, the team's display name fills in if the team is found, and the
		// icon's parent is hidden, so the row offers no action.
		if (_name.text.Length < 1)
		{
			RalreVio.Team team = RalreVio.TeamsData.Instance.getTeam((string)player["Team"]);
			if (team != null)
			{
				_name.text = team.DisplayName;
			}
			_icon.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			_icon.transform.parent.gameObject.SetActive(true);
			
			Vector3 scale = _icon.transform.localScale;
			// Turns a negative x scale positive so the icon isn't drawn mirrored.
			if (scale.x < 0.0f)
			{
				scale.x = -scale.x;
				_icon.transform.localScale = scale;
			}
		}
		
		// The user's own row gets the share action and every other row gets the challenge action.
		// OnClicked branches on these sprite names.
		if (_userName == SingletonComponent<ApplicationNetwork>.Instance.GetUserName()) 
		{
			_icon.spriteName = "Icn_Share";
		}else{
			_icon.spriteName = "Icn_Match";
		}
		
		
		if (_facebookGrid)
		{
			var id			= (string)player["FacebookId"];

			// The Facebook picture is shown only when the record has a non-empty FacebookId.
			if (String.IsNullOrEmpty(id))
				_facebookGrid.transform.gameObject.SetActive(false);
			else
			{
				_facebookGrid.transform.gameObject.SetActive(true);	
				var f 			= new FacebookFriend(); f.id = id;
				_facebookGrid.configure(f);
			}
		}
		
		// Names the object after its position, for example "3".
		this.gameObject.name = (((int)i)).ToString();
		
		if (SingletonComponent<ApplicationNetwork>.Instance.itsMe(_name.text) ||
		    _name.text == RalreVio.PersistenceManager.Instance.Team ||  
		    _name.text == SingletonComponent<ApplicationNetwork>.Instance.GetProfileName())
		{
			this.GetComponent<UISprite>().color = _myColor;
		}else{
			this.GetComponent<UISprite>().color = _normalColor;
		}
	}

	public void configureTeam(GameEventMgr.GameEvent gameEvent, string strTeam, int nPoints, int i, OnTeamViewClicked OnTeamClick, TeamCardType cardType)
	{	
		
		_onTeamViewClicked = OnTeamClick;

		// An empty key skips the lookup and leaves the name empty, which leads into the empty-name
		// branch below.
		RalreVio.Team nameTeam = (string.IsNullOrEmpty(strTeam)) ? null : RalreVio.TeamsData.Instance.getTeam(strTeam);
		_name.text = (nameTeam == null) ? string.Empty : nameTeam.DisplayName;
		_userName = _name.text;
		_strTeam = strTeam;
		// Starts from the event's target game, then remaps it again if that target is itself an
		// event's Game.
		_game = gameEvent.TargetGame;

		_gameEvent = gameEvent.Game;
		GameEventMgr.GameEvent retEvent = GameEventMgr.Instance.GameEvents.Find(item => item.Game == _game);
		if (retEvent != null)
		{
			_gameEvent = _game;
			_game = retEvent.TargetGame;
		}

		if (RalreVio.TeamsData.Instance.getTeam(strTeam) != null)
		{	
			_team.spriteName = RalreVio.TeamsData.Instance.getTeam(strTeam).Logo;
		}else {
			_team.spriteName = string.Empty;;
		};
		
		_points.text = nPoints.ToString();
		_position.text = i.ToString();
		
		
		// A nameless team row keeps its icon visible only for TEAM_TITLEUP cards.
		if (_name.text.Length < 1)
		{
			RalreVio.Team team = RalreVio.TeamsData.Instance.getTeam(strTeam);
			if (team != null)
			{
				_name.text = team.DisplayName;
			}
			_icon.transform.parent.gameObject.SetActive(true);

			if( cardType != TeamCardType.TEAM_TITLEUP)
			{
				_icon.transform.parent.gameObject.SetActive(false);
			}
		}
		else if( cardType != TeamCardType.TEAM_TITLEUP)
		{
			// Bottom and ranking cards force a positive x scale before the scale is written back.
			Vector3 scale = _icon.transform.localScale;
			if (scale.x < 0.0f)
			{
				scale.x = -scale.x;
			}

			if( cardType == TeamCardType.TEAM_BOTTOM)
				_icon.spriteName = "Icn_Share";
			else
				_icon.spriteName = "Icn_Podium";

			_icon.transform.localScale = scale;

			_icon.transform.parent.gameObject.SetActive(true);
		}else
		{
			// Title cards with a name keep whatever icon sprite the row already had.
			_icon.transform.parent.gameObject.SetActive(true);
		}
		
		
		// Team rows never show a Facebook picture.
		if (_facebookGrid)
			_facebookGrid.transform.gameObject.SetActive(false);
	}


	public void OnClicked()
	{
		// The share message is filled only when _game maps to a known game. The ranking position
		// is indexed by that game's enum value.
		if (_icon.spriteName == "Icn_Share")
		{
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ShareRanking, 3, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(RalreVio.GlobalParams._sndMenuSelectionChange, RalreVio.GlobalParams._sndChannelMenuFX);
			
			GameManager.eGameType eGame = GameManager.GetGameByName(_game);

			if (eGame != GameManager.eGameType._None)
			{
				Screen_ShareRanking ss = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ShareRanking).GetComponent<Screen_ShareRanking>();
				ss.Message = "estoy el #" + RalreVio.PersistenceManager.Instance.RankingPosition[(int)eGame] + " en el ranking de RalreVio!";
				ss.PîctureURL = "http://www.studio.example/league/facebook/logos/logo100.png"; 
			}
		}	
		else if (_icon.spriteName == "Icn_Match")
		{	
			// For team rows, _userName holds the team's display name, so that is what gets
			// challenged.
			GameManager.Instance.StartChallenge(_userName, _game, _gameEvent, ChallengeManager.eChallengeType.UserId);
			
			// Stops the menu music channel only while the menu loop is playing.
			if (SingletonComponent<AudioManager>.Instance.IsAudioPlaying(RalreVio.GlobalParams._sndMenuMusicLoop01, RalreVio.GlobalParams._sndChannelMenuMusic))
			{
				SingletonComponent<AudioManager>.Instance.StopChannel(RalreVio.GlobalParams._sndChannelMenuMusic);
			}
		}else if( _icon.spriteName == "Icn_Podium" )
		{
			//visualizar el club
			if( _onTeamViewClicked != null )
				_onTeamViewClicked(_strTeam);
		}
	}
	
	#endregion
}
