/*
 * Fills one row of the multiplayer challenge list from a Challenge and reacts to its buttons.
 * configure must run first, because the fill methods, delete and playChallenge all read the stored
 * challenge. configure picks the opponent's name, team logo and Facebook picture by whether the
 * local user issued the challenge. It then routes by game type to a fillWith method, each of which
 * calls _fillGenericGameStuff. Pressing play or view calls playChallenge, which starts the match
 * or opens results; delete removes the challenge from the network and from the list.
 */
using UnityEngine;
using RalreVio;
using Framework;
using Framework.Utils;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;

public class MultiplayerGrid : MonoBehaviour 
{
	[SerializeField] UILabel _name;
	[SerializeField] GameObject _deleteButton;
	[SerializeField] GameObject _PlayButton;
	[SerializeField] GameObject _ViewButton;
	[SerializeField] GameObject _WaitButton;
	
	[SerializeField] Color			_winnerColor;
	[SerializeField] Color			_loserColor;
	[SerializeField] Color			_normalColor;
	
	[SerializeField] UISprite _playIcon;
	[SerializeField] UISprite _team;
	
	
	[SerializeField] UISprite	_game;
	[SerializeField] UILabel	_GameName;
	
	[SerializeField] FacebookGrid _facebookGrid;
	
	Challenge _thisChallenge;
		
	/// <summary>
	/// Button visibility is set in stages, and each stage overrides the one before: first by role,
	/// then by the turn check for "ultimaPosesion", then by the finished-result check in the fill
	/// methods.
	/// </summary>
	public void configure(Challenge chg)
	{
		_thisChallenge = chg;
		_PlayButton.SetActive(true);
		
		ControlInput ci = _PlayButton.GetComponent<ControlInput>();
		
		if(ci != null)
		{
			// Removing the handler before adding it keeps a single subscription when the row is
			// reconfigured, so one press doesn't run playChallenge twice.
			ci.OnPressEvent -= playChallenge;
			ci.OnPressEvent += playChallenge;
		}
		
		ci = _ViewButton.GetComponent<ControlInput>();
		
		if(ci != null)
		{
			// The view button shares playChallenge; that method tells play from view by which of
			// the two buttons is active.
			ci.OnPressEvent -= playChallenge;
			ci.OnPressEvent += playChallenge;
		}
		
		ci = _deleteButton.GetComponent<ControlInput>();
		
		if(ci != null)
		{
			ci.OnPressEvent -= delete;
			ci.OnPressEvent += delete;
		}
		
		// If the local user issued the challenge, the row shows the challenged side and waits.
		// Otherwise it shows the challenger with play and delete enabled.
		if(chg.Challenger == SingletonComponent<ApplicationNetwork>.Instance.GetUserName())
		{
			if(TeamsData.Instance.getTeam(chg.ChallengedTeam) != null)
			{
				_team.spriteName = TeamsData.Instance.getTeam(chg.ChallengedTeam).Logo;
			}
			else
			{
				_team.spriteName = string.Empty;
			}
			_name.text = chg.ChallengedName;
			
			if (_facebookGrid)
			{
				// With no Facebook id the picture object is hidden rather than configured.
				if (string.IsNullOrEmpty(chg.ChallengedFacebookId))
				{
					_facebookGrid.transform.gameObject.SetActive(false);
				}
				else
				{
					_facebookGrid.transform.gameObject.SetActive(true);
					FacebookFriend facebookFriend = new FacebookFriend();
					facebookFriend.id = chg.ChallengedFacebookId;
					_facebookGrid.configure(facebookFriend);
				}
			}
			
			_deleteButton.SetActive(false);
			_ViewButton.SetActive(false);
			_WaitButton.SetActive(true);
			_PlayButton.SetActive(false);
			
		}
		else
		{
			if(TeamsData.Instance.getTeam(chg.ChallengerTeam) != null)
			{
				_team.spriteName = TeamsData.Instance.getTeam(chg.ChallengerTeam).Logo;
			}
			else
			{
				_team.spriteName = string.Empty;
			}
			_name.text = chg.ChallengerName;
			_deleteButton.SetActive(true);
			_ViewButton.SetActive(false);
			_WaitButton.SetActive(false);
			_PlayButton.SetActive(true);
			
			if (_facebookGrid)
			{
				if (string.IsNullOrEmpty(chg.ChallengerFacebookId))
				{
					_facebookGrid.transform.gameObject.SetActive(false);
				}
				else
				{
					_facebookGrid.transform.gameObject.SetActive(true);
					FacebookFriend facebookFriend = new FacebookFriend();
					facebookFriend.id = chg.ChallengerFacebookId;
					_facebookGrid.configure(facebookFriend);
				}
			}
		}
		
		if(chg.Game == "ultimaPosesion")
		{
			// Turn parity comes from the challenger's stored "nSteps": the challenger moves on
			// even counts and the challenged on odd ones. For example, with nSteps 3 it is the
			// challenged player's turn, so the challenger sees Wait.
			if((SingletonComponent<ApplicationNetwork>.Instance.itsMe(chg.Challenger) && chg.ChallengerResult["nSteps"].AsInt%2 == 0) ||
				(SingletonComponent<ApplicationNetwork>.Instance.itsMe(chg.Challenged) && chg.ChallengerResult["nSteps"].AsInt%2 == 1))
			{
				_WaitButton.SetActive(false);
				_PlayButton.SetActive(true);
			}
			else
			{
				_WaitButton.SetActive(true);
				_PlayButton.SetActive(false);
			}
		}

		GameManager.eGameType gameType = GameManager.GetGameByName(chg.Game);

		// The enum value indexes both the icon table and the label table, so both tables must
		// follow the enum's order.
		_game.spriteName = GameManager.k_GameIconNames[(int)gameType];
		_GameName.text = Localization.Get(GameManager.k_GameTextLabel[(int)gameType]);
		
		switch(gameType)
		{
		case GameManager.eGameType._3PShoot:
			fillWith3P();
			break;
		
		case GameManager.eGameType._21:
			fillWith21();
			break;
		
		case GameManager.eGameType._Possession:
			fillWithLP();
			break;
		
		case GameManager.eGameType._SlamDunks:
			fillWithDunk();
			break;
		
		default:
			Debug.LogError("Missing case statement for: " + gameType);
			break;
		}

		// A challenge linked to an event replaces the game icon set above.
		if (!string.IsNullOrEmpty(chg.GameEvent))
		{
			_game.spriteName = "Icn_Contest";
		}
	}
	
	private void _fillGenericGameStuff()
	{
		// A Result of 0 counts as finished: only the view button stays visible, and the row is
		// tinted by imWinner. Any other value keeps the buttons configure chose and uses the
		// normal color.
		if(_thisChallenge.Result == 0)
		{
			_ViewButton.SetActive(true);
			_PlayButton.SetActive(false);
			_deleteButton.SetActive(false);
			_WaitButton.SetActive(false);
			if(_thisChallenge.imWinner())
			{
				GetComponent<UISprite>().color = _winnerColor;
			}
			else
			{
				GetComponent<UISprite>().color = _loserColor;
			}
		}
		else
		{
			GetComponent<UISprite>().color = _normalColor;
		}
	}
	
	public void fillWith3P()
	{
		_fillGenericGameStuff();
		
		if(_thisChallenge.Result == 0)
		{
			BasketballGame3PShootout.ResultStats myStats = new BasketballGame3PShootout.ResultStats();
			BasketballGame3PShootout.ResultStats otherStats = new BasketballGame3PShootout.ResultStats();
			myStats.deserialize(_thisChallenge.ChallengerResult);
			otherStats.deserialize(_thisChallenge.ChallengedResult);
		}
	}
	
	public void fillWith21()
	{
		_fillGenericGameStuff();
		
		if(_thisChallenge.Result == 0)
		{
			BasketballGame21.ResultStats myStats = new BasketballGame21.ResultStats();
			BasketballGame21.ResultStats otherStats = new BasketballGame21.ResultStats();
			myStats._stats[0].deserialize(_thisChallenge.ChallengerResult);
			otherStats._stats[0].deserialize(_thisChallenge.ChallengedResult);
		}
	}
	
	public void fillWithDunk()
	{
		_fillGenericGameStuff();
		
		if(_thisChallenge.Result == 0)
		{
			BasketballGameDunkContest.ResultStats myStats = new BasketballGameDunkContest.ResultStats();
			BasketballGameDunkContest.ResultStats otherStats = new BasketballGameDunkContest.ResultStats();
			myStats._stats[0].deserialize(_thisChallenge.ChallengerResult);
			otherStats._stats[0].deserialize(_thisChallenge.ChallengedResult);
			
		}
	}
	
	public void fillWithLP()
	{
		_fillGenericGameStuff();
		
		if(_thisChallenge.Result == 0)
		{
			
			// Replays the challenger's stored actions through the tactics screen to count its
			// steps. With more than one step, the delete button stays hidden.
			Screen_LastPossessionTacticsBehaviour lp = SingletonComponent<GameScreenManager>.Instance.GetScreen((int) GameScreenManager.ScreenID.TacticsLastPossession).GetComponent<Screen_LastPossessionTacticsBehaviour>();
			lp.ProcessStoredActions(_thisChallenge.ChallengerResult);
			if(lp.GetNumStepActions() > 1)
			{
				_deleteButton.SetActive(false);
			}
		}
	}
	
	public void delete(GameObject go, bool isDown)
	{
		// Sends the delete request first, then drops this row from the multiplayer screen's list
		// before destroying it.
		ApplicationNetwork.Instance.Cmd_DeleteChallenge(this._thisChallenge);
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false);
		GameScreenManager.Instance.GetScreen((int) GameScreenManager.ScreenID.MultiPlayer).GetComponent<Screen_MultiPlayerBehaviour>().DestroyGridObject(this.gameObject);
		Destroy(gameObject);
	}
	
	public void playChallenge(GameObject go, bool isDown)
	{
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false);
		PersistenceManager.Instance.CurrentChallenge = _thisChallenge;

		Debug.Log(_thisChallenge);
		
		// The play button's active state picks the branch, so this relies on configure having
		// already set visibility.
		if(_PlayButton.activeSelf)
		{
			PersistenceManager.Instance.MultiplayerResult= false;
			PersistenceManager.Instance.Multiplayer = true;
			// Turns off the first five TutorialEnabled entries so the match starts without
			// tutorials.
			for(int i = 0 ; i < 5 ; i++ )
			{
				PersistenceManager.Instance.TutorialEnabled[i] = false;
			}
			
			// If there is no player description or no valid team, the team selection dialog opens
			// instead and the match is not started.
			if((PersistenceManager.Instance.PlayerDesc == null || TeamsData.Instance.getTeam(PersistenceManager.Instance.Team) == null))
			{
				Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
				return;
			}
			
			GameManager.Instance.StartCurrentChallenge();

			// Menu music is left running for "ultimaPosesion"; for other games the menu music
			// channel is stopped.
			if( _thisChallenge.Game != "ultimaPosesion" &&
				AudioManager.Instance.IsAudioPlaying(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic))
			{
				AudioManager.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
			}
		}
		else if(_ViewButton.activeSelf)
		{
			GameScreenManager.Instance.GotoScreen((int) GameScreenManager.ScreenID.MultiPlayerResult, 0);
		}
	}
}
