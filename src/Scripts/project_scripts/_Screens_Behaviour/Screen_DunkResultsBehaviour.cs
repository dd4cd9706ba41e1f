/*
 * Drives the dunk contest results screen: it shows the score, credits and per-dunk cards, decides
 * which buttons show for single-player, live multiplayer or viewed multiplayer results, and
 * records the game. setStats is the main entry: it fills the labels, adds the game to the saved
 * player stats, submits a live challenge result, saves the coin total and may show a feedback
 * splash. Update keeps the coin label in step with the saved total each frame and shows the
 * results tutorial once. Back and the button handlers pick the next screen from the multiplayer
 * flags and the current challenge, and swap the results music for the menu loop.
 */
using UnityEngine;
using System;
using RalreVio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Audio;
using Framework.Utils;
using Framework.PlatformNetwork;
using SimpleJSON;

/// <summary>
/// Results Screen behaviour.
/// </summary>
public class Screen_DunkResultsBehaviour : ScreenBehaviour
{
	#region Properties

	/// <summary>
	/// Labels, buttons and cards wired in the Inspector; setStats and the button handlers use them
	/// without null checks, except _BallSplash.
	/// </summary>
	[SerializeField]
	private UILabel _totalPoints = null;
	[SerializeField]
	private UILabel _timeLeft = null;
	[SerializeField]
	private UILabel _spell = null;
	[SerializeField]
	private UILabel _ballCoins = null;
	[SerializeField]
	private UILabel _coins = null;

	[SerializeField]
	private GameObject _buttonretry = null;
	[SerializeField]
	private GameObject _buttonchangeplayer = null;
	[SerializeField]
	private GameObject _buttonMultiplayer = null;
	[SerializeField]
	private GameObject _buttonAccept = null;

	[SerializeField]
	private SlamDunkStatsCard[] _slamDunkStatsCard = null;
	[SerializeField]
	private UISprite _bckground = null;
	[SerializeField]
	private GameObject _social = null;
	[SerializeField]
	private GameObject _BallSplash = null;
	/// <summary>
	/// Score limits for the splash feedback, compared against the final score in Check_Ball_Splash.
	/// </summary>
	[SerializeField]
	private Int32 _Msg1 = 0;
	[SerializeField]
	private Int32 _Msg2 = 0;

	/// <summary>
	/// Session game count at which the splash was last handled, so setStats shows it at most once
	/// for each new game in the session.
	/// </summary>
	public Int32 _Played_Games = 0;
	#endregion Properties
	/// <summary>
	/// Setups the screen.
	/// </summary>
	public override void SetupScreen()
	{
		base.SetupScreen();

		gameObject.SetActive(true);
	}// SetupScreen

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

        // Btn_Back and Btn_Accept both end in Back, so they navigate the same way.
        RegisterOnClickEvent("Btn_Back", OnClickBack);
		RegisterOnClickEvent("Btn_TryAgain", OnClickTryAgain);
		RegisterOnClickEvent("Btn_ChangePlayer", OnClickChangePlayer);
		RegisterOnClickEvent("Btn_Twitter", OnClickTwitter);
		RegisterOnClickEvent("Btn_Facebook", OnClickFacebook);
		RegisterOnClickEvent("Btn_Multiplayer", OnClickMultiplayer);
		RegisterOnClickEvent("Btn_Accept", OnClickBack);
	}// Awake

	/// <summary>
	/// OnEnable
	/// </summary>
	public override void OnEnable()
	{
		// Until the screen manager exists and is initialized, enabling the screen plays no music
		// and leaves the coin label unchanged.
		if ((SingletonComponent<GameScreenManager>.Instance == null) || (!SingletonComponent<GameScreenManager>.Instance.IsInitialized()))
			return;

		playResultsMusic();

        _coins.text = PersistenceManager.Instance.Coins.ToString();

	}// OnEnable

	/// <summary>
	/// Expects stats._stats[0] to hold the local player's result with at least three dunk entries,
	/// since the loops below read indices 0 to 2.
	/// </summary>
	public void setStats(BasketballGameDunkContest.ResultStats stats)
	{
        _bckground.spriteName = "Brd_Scoreboard"; 

		bool bMultiplayer = PersistenceManager.Instance.Multiplayer;
		bool bMultiplayerResult = PersistenceManager.Instance.MultiplayerResult;

		// In single player both flags are false, so social, retry, change player and accept show
		// and the multiplayer button hides; in a live match only the multiplayer button shows;
		// when viewing a result all five hide.
		_social.SetActive(!bMultiplayer && !bMultiplayerResult);
		_buttonretry.SetActive(!bMultiplayer && !bMultiplayerResult);
		_buttonchangeplayer.SetActive(!bMultiplayer && !bMultiplayerResult);
		_buttonAccept.SetActive(!bMultiplayer && !bMultiplayerResult);
		_buttonMultiplayer.SetActive(bMultiplayer && !bMultiplayerResult);		

		// The board is shorter when viewing a result, which has no button row.
		_bckground.height = bMultiplayerResult ? 640 : 730;

        for (Int32 t = 0; t < _slamDunkStatsCard.Length; t++)
		{
			_slamDunkStatsCard[t].Configure(stats, t);
		}// for

		_totalPoints.text = string.Empty + stats._stats[0]._nFinalScore;
        _ballCoins.text = string.Empty + stats._stats[0]._nFinalCredits;

		// Viewing a result only displays it; the stat updates, submission and coin reward below
		// are skipped.
		if (PersistenceManager.Instance.MultiplayerResult)
			return;

		if (PersistenceManager.Instance.MultiplayerResult)
			return;

        // A dunk counts as perfect only when both phases are Perfect, and as successful when it
        // has a non-empty dunk name.
        Int32 perfectDunks = 0;
		Int32 successfulDunks = 0;
		for (Int32 t = 0; t < 3; t++)
		{


			if (stats._stats[0]._aDunkStats[t]._resultPhase1 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect && stats._stats[0]._aDunkStats[t]._resultPhase2 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect)
				perfectDunks++;
			if (string.IsNullOrEmpty(stats._stats[0]._aDunkStats[t]._strDunk) == false)
				successfulDunks++;
		}

		GameStats gameStats = PersistenceManager.Instance.GameStatsDic["mates"];
		// Live matches add to the multiplayer stats and other games to the training stats, both
		// kept under the "mates" entry.
		PlayerStats playerStats = PersistenceManager.Instance.Multiplayer? gameStats.MultiplayerStats : gameStats.TrainingStats;			

		playerStats._timePlayed += stats._stats[0]._fTimePlayed;
		playerStats._shotsSuccess += successfulDunks;
		// A clean game needs all three dunks perfect and adds one; _maxSpell instead adds the
		// number of perfect dunks, from 0 to 3.
		playerStats._shotsClean += perfectDunks == 3 ? 1 : 0;
		playerStats._maxSpell += perfectDunks;
		playerStats._bestScore = Mathf.Max(playerStats._bestScore, stats._stats[0]._nFinalScore);
		playerStats._totalScore += stats._stats[0]._nFinalScore;
		playerStats._games++;

		if (PersistenceManager.Instance.Multiplayer)
		{
			JSONClass result = stats.serialize();
			// The serialized result goes into the slot for this player's role, challenger or
			// challenged, before being sent.
			if (SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
			{
				PersistenceManager.Instance.CurrentChallenge.ChallengerResult = result;
			}
			else
			{
				PersistenceManager.Instance.CurrentChallenge.ChallengedResult = result;
			}
			SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitChallengeResult(result);
		}
		// Credits are added and the player saved before the stats are sent to the network.
		PersistenceManager.Instance.Coins += stats._stats[0]._nFinalCredits;
		PersistenceManager.Instance.storePlayer();
		SingletonComponent<ApplicationNetwork>.Instance.Cmd_UpdateStats();
        
		BasketballGame game = BasketballGame.GetCurrentGame();
		if (game.GetType() == typeof(BasketballGameDunkContest))
		{
			stats = ( game as BasketballGameDunkContest ).GetFinalResultStats(1f, true, false);
            // The splash shows only when the results tutorial is off, the game wasn't cancelled
            // and the session count moved since the last call. During the tutorial or after a
            // cancel the count is still recorded, so a later call for the same game won't show it.
            if(!PersistenceManager.Instance.TutorialEnabled[3] && game.GameCancelled != true && _Played_Games != game.GetSessionGamesPlayed())
            {
                _Played_Games = game.GetSessionGamesPlayed();

                Check_Ball_Splash(stats);
            }
            else if(PersistenceManager.Instance.TutorialEnabled[3] == true || game.GameCancelled == true)
            {
                _Played_Games = game.GetSessionGamesPlayed();
            }
        }


	}// setStats


    /// <summary>
    /// Swaps whatever is on the menu music channel for the results track.
    /// </summary>
    public void playResultsMusic()
    {
        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicResults, GlobalParams._sndChannelMenuMusic, false, null, true);
    }

    // Update is called once per frame
    public override void Update () 
	{
        base.Update();

		// Once the tutorial popup reports it was shown, flag 3 is cleared, which also lets
		// setStats show the splash for later games.
		if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_DUNK_RESULT_TITLE", "_TUTORIAL_DUNK_RESULT", GameManager.eGameType._SlamDunks))
            PersistenceManager.Instance.TutorialEnabled[3] = false;

        _coins.text = PersistenceManager.Instance.Coins.ToString();

        
	}// Update

	protected override void Back()
	{			
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
		
        // A viewed result returns to the multiplayer result screen. In a live match the
        // challenger, or a player with no challenger set, goes to the multiplayer screen or to the
        // event screen when the challenge has an event; the challenged player goes to the
        // multiplayer result screen. Otherwise the whole stack is replaced by the main screen.
        if (PersistenceManager.Instance.MultiplayerResult)
		{
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
		}
		else if (PersistenceManager.Instance.Multiplayer)
		{
			if (SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger) || string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.Challenger))
			{
				if (string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
				{
					SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
				}
				else
				{
					Screen_ActiveEventsBehaviour.ShowScreen(PersistenceManager.Instance.CurrentChallenge != null ? PersistenceManager.Instance.CurrentChallenge.GameEvent : string.Empty);
				}
			}
			else
			{
				SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
			}
		}
		else
		{
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
		}
        // Every path ends by restarting the menu loop music on its channel.
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);

        BasketballGame game = BasketballGame.GetCurrentGame();
		if (game != null)
		{
			( game as BasketballGameDunkContest ).GetFinalResultStats(1f, false, true);			
		}
	}// Back

    /// <summary>
    /// With no splash object assigned nothing happens; otherwise it is activated and sent one
    /// feedback value.
    /// </summary>
    private void Check_Ball_Splash(BasketballGameDunkContest.ResultStats stats)
    {
        if (_BallSplash != null)
            _BallSplash.SetActive(true);
        else
            return;

        Results_BallBehaviour._ResultFeedback _ball = Results_BallBehaviour._ResultFeedback.Perfecto;

        Int32 perfectDunks = 0;
		for (Int32 t = 0; t < 3; t++)
		{


			if (stats._stats[0]._aDunkStats[t]._resultPhase1 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect && stats._stats[0]._aDunkStats[t]._resultPhase2 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect)
				perfectDunks++;
        }

        // Three perfect dunks always give Perfecto, whatever the score. Otherwise the score picks
        // the value: with _Msg1 at 100 and _Msg2 at 200, a score of 150 fails the first test and
        // passes the second, giving Bien, while 250 gives Muy_Bien.
        if (perfectDunks == 3)
        {
            _BallSplash.SendMessage("SetLabel", _ball);
            return;
        }
        else if (stats._stats[0]._nFinalScore <= _Msg1)
        {
            _ball = Results_BallBehaviour._ResultFeedback.Regular;
            _BallSplash.SendMessage("SetLabel", _ball);
        }
        else if (stats._stats[0]._nFinalScore <= _Msg2)
        {
            _ball = Results_BallBehaviour._ResultFeedback.Bien;
            _BallSplash.SendMessage("SetLabel", _ball);
        }
        else
        {
            _ball = Results_BallBehaviour._ResultFeedback.Muy_Bien;
            _BallSplash.SendMessage("SetLabel", _ball);
        }
    }

    /// <summary>
    /// Opens the team selection dialog in place of this screen and tells it this screen opened it.
    /// </summary>
    private void OnClickChangePlayer(GameObject go)
	{		
		Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Right);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);

		SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
		
		GameObject dialog_g = SingletonComponent<GameScreenManager>.Instance.GetScreen((Int32)GameScreenManager.ScreenID.SelectTeam);
		Screen_TeamBehaviour screen_TeamBehaviour = dialog_g.GetComponent<Screen_TeamBehaviour>() as Screen_TeamBehaviour;
		screen_TeamBehaviour.SetSourceScreen(this);
	}

	private void OnClickTryAgain(GameObject go)
	{	
		SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);

        // Restores the menu music and sound before GameManager starts a new dunk contest.
        GameManager.Instance.StartDunkContest();
	}// OnClickTryAgain

	private void OnClickMultiplayer(GameObject go)
	{
		Back();
	}// OnClickMultiplayer

	private void OnClickBack(GameObject go)
	{
		Back();
	}// OnClickBack

	private void OnClickFacebook(GameObject go)
	{
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);

		Screen_PublishFacebookConfirmationBehaviour.ConfirmFacebookAction(this);
	}// OnClickFacebook

	private void OnClickTwitter(GameObject go)
	{
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);

		Screen_PublishTwitterConfirmationBehaviour.ConfirmTwitterAction(this);
	}// OnClickTwitter
}// Screen_DunkResultsBehaviour
