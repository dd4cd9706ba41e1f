/*
 * Shows the two-player result screen of the dunk contest. setStats fills both players' stat cards,
 * totals, credits and names from a ResultStats object and styles the winner, the loser or a tie.
 * Unless a stored multiplayer result is being viewed, it then adds player one's figures to the
 * persisted "mates" stats, adds credits to the coins, saves, and in multiplayer submits the
 * serialized result. It may also show a ball splash feedback. The button handlers route back
 * through the screen manager and restore the menu music, and Update keeps the coin label current.
 */
using UnityEngine;
using Framework.GUI;
using Framework.Utils;
using Framework.Audio;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using SimpleJSON;
 
using RalreVio;

public class Screen_DunkResultVSBehaviour : ScreenBehaviour {
    [SerializeField]
    private UILabel _totalPointsP1;
    [SerializeField]
    private UILabel _totalPointsP2;
    [SerializeField]
    private UILabel _timeLeft;
    [SerializeField]
    private UILabel _spell;
    [SerializeField]
    private UILabel _ballCoinsP1;
    [SerializeField]
    private UILabel _ballCoinsP2;
    [SerializeField]
    private UILabel _coins;
    [SerializeField]
    private UILabel _player1Name;
    [SerializeField]
    private UILabel _player2Name;
    [SerializeField]
    private GameObject _buttonretry;
    [SerializeField]
    private GameObject _buttonchangeplayer;
    [SerializeField]
    private GameObject _buttonMultiplayer;
    [SerializeField]
    private GameObject _buttonAccept;
    [SerializeField]
    private GameObject _p1Medal;
    [SerializeField]
    private GameObject _p2Medal;
    [SerializeField]
    private SlamDunkStatsCard[] _slamDunkStatsCardP1;
    [SerializeField]
    private SlamDunkStatsCard[] _slamDunkStatsCardP2;
    [SerializeField]
    private UITexture _p1Glow;
    [SerializeField]
    private UITexture _p2Glow;
    [SerializeField]
    private UISprite _bckground;
    [SerializeField]
    private UISprite _p1Box;
    [SerializeField]
    private UISprite _p2Box;

    [SerializeField]
    private GameObject _social;

    [SerializeField]
    private GameObject _BallSplash;
    /// <summary>
    /// Score threshold for Check_Ball_Splash. When not all three dunks are clean, a final score at
    /// or below this value gives Regular feedback.
    /// </summary>
    [SerializeField]
    private int _Msg1;
    /// <summary>
    /// Second threshold, checked only after _Msg1. A score above _Msg1 and at or below this value
    /// gives Bien, and a higher score gives Muy_Bien.
    /// </summary>
    [SerializeField]
    private int _Msg2;

    /// <summary>
    /// Holds the session game count last handled by setStats. Comparing it with
    /// GetSessionGamesPlayed lets the splash fire only when that count has changed since the last
    /// call.
    /// </summary>
    public int _Played_Games;


    public override void SetupScreen()
    {
        base.SetupScreen();

        gameObject.SetActive(true);
        
    }

    public override void Awake()
    {
        base.Awake();

        RegisterOnClickEvent("Btn_Back", OnClickBack);
        RegisterOnClickEvent("Btn_TryAgain", OnClickTryAgain);
        RegisterOnClickEvent("Btn_ChangePlayer", OnClickChangePlayer);
        RegisterOnClickEvent("Btn_Twitter", OnClickTwitter);
        RegisterOnClickEvent("Btn_Facebook", OnClickFacebook);
        RegisterOnClickEvent("Btn_Multiplayer", OnClickMultiplayer);
        RegisterOnClickEvent("Btn_Accept", OnClickBack);
    }

    /// <summary>
    /// Returns early until GameScreenManager exists and reports initialized, so no music plays and
    /// no label is touched during startup.
    /// </summary>
    public override void OnEnable()
    {
        if (!SingletonComponent<GameScreenManager>.Instance || !SingletonComponent<GameScreenManager>.Instance.IsInitialized())
            return;

        playResultsMusic();
        _coins.text = PersistenceManager.Instance.Coins.ToString();

    }

    /// <summary>
    /// Expects stats._stats to hold at least two players, each with at least three _aDunkStats. The
    /// P2 card array must be at least as long as the P1 array, because both are indexed by the P1
    /// length.
    /// </summary>
    public void setStats(BasketballGameDunkContest.ResultStats stats)
    {
        _bckground.spriteName = "Brd_Scoreboard";
        bool multiplayer = PersistenceManager.Instance.Multiplayer;
        bool multiplayerResult = PersistenceManager.Instance.MultiplayerResult;
        // Social, retry, change-player and accept are shown only in single play, when neither flag
        // is set. The multiplayer button appears only in a live multiplayer game, not when a
        // stored result is being viewed.
        _social.SetActive(!multiplayer && !multiplayerResult);
        _buttonretry.SetActive(!multiplayer && !multiplayerResult);
        _buttonchangeplayer.SetActive(!multiplayer && !multiplayerResult);
        _buttonAccept.SetActive(!multiplayer && !multiplayerResult);
        _buttonMultiplayer.SetActive(multiplayer && !multiplayerResult);        
        _bckground.height = multiplayerResult ? 640 : 730;

        
        // Each card gets the full stats, its dunk index, its player index and a win flag. The flag
        // uses >=, so on a tie both cards are flagged as winning.
        for (int i = 0; i < _slamDunkStatsCardP1.Length; i++)
        {
            _slamDunkStatsCardP1[i].ConfigureVS(stats, i, 0, (stats._stats[0]._nFinalScore >= stats._stats[1]._nFinalScore));
            _slamDunkStatsCardP2[i].ConfigureVS(stats, i, 1, (stats._stats[1]._nFinalScore >= stats._stats[0]._nFinalScore));
        }
        
        _totalPointsP1.text = "" + stats._stats[0]._nFinalScore;
        _totalPointsP2.text = "" + stats._stats[1]._nFinalScore;
        
        // Example: 30 against 25 gives P1 the medal, the glow, a green box and a white total,
        // while P2 gets a red box and a red total. Equal scores take the last branch, which styles
        // both players as winners.
        if (stats._stats[0]._nFinalScore > stats._stats[1]._nFinalScore)
        {
            _p1Medal.SetActive(true);
            _p2Medal.SetActive(false);
            _p1Glow.transform.gameObject.SetActive(true);
            _p2Glow.transform.gameObject.SetActive(false);
            _p1Box.color = Color.green;
            _p2Box.color = Color.red;
            _totalPointsP1.color = Color.white;
            _totalPointsP2.color = Color.red; 
        }
        else if (stats._stats[0]._nFinalScore < stats._stats[1]._nFinalScore)
        {
            _p1Medal.SetActive(false);
            _p2Medal.SetActive(true);
            _p1Glow.transform.gameObject.SetActive(false);
            _p2Glow.transform.gameObject.SetActive(true);
            _p1Box.color = Color.red;          
            _p2Box.color = Color.green;
            _totalPointsP1.color = Color.red;
            _totalPointsP2.color = Color.white; 
        }
        else
        {
            _p1Medal.SetActive(true);
            _p2Medal.SetActive(true);
            _p1Glow.transform.gameObject.SetActive(true);
            _p2Glow.transform.gameObject.SetActive(true);
            _p1Box.color = Color.green;
            _p2Box.color = Color.green;
            _totalPointsP1.color = Color.white;
            _totalPointsP2.color = Color.white;
        }

        _ballCoinsP1.text = "" + stats._stats[0]._nFinalCredits;
        _ballCoinsP2.text = "" + stats._stats[1]._nFinalCredits;
        
        if(PersistenceManager.Instance.MultiplayerResult)
        {
            // When a stored result is viewed, the local player is always listed first. If the
            // local player is the challenged one, the challenged name goes on top.
            if (ApplicationNetwork.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenged))
            {
                _player1Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
            }
            else
            {
                _player1Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
            }
        }
        else
        {
            // In a live game, player one is the local profile. Player two is the opponent taken
            // from the challenge by the local role, or, outside multiplayer, the Player2Name held
            // by the dunk contest HUD screen.
            _player1Name.text = ApplicationNetwork.Instance.GetProfileName();

            if (PersistenceManager.Instance.Multiplayer && ApplicationNetwork.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
            {
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
            }
            else if (PersistenceManager.Instance.Multiplayer && ApplicationNetwork.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenged))
            {
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
            }
            else
                _player2Name.text = GameScreenManager._Instance.GetScreen((int)GameScreenManager.ScreenID.HUDDunkContest).GetComponent<Screen_DunkContestHUDBehaviour>().Player2Name;
        }

        // Stops here when a stored result is viewed, so stats, coins and the network submission
        // are not recorded a second time.
        if (PersistenceManager.Instance.MultiplayerResult) return;

        // A dunk is clean when both phases are Perfect, and good when its dunk name is non-empty.
        // Example: dunks 0 and 2 are clean and all three are named, so cleanlaunchs is 2 and
        // goodLaunchs is 3. That adds 3 to _shotsSuccess, 0 to _shotsClean (which needs all 3
        // clean) and 2 to _maxSpell.
        int cleanlaunchs = 0;
        int goodLaunchs = 0;
        for(int i = 0; i < 3; i++)
        {
            if (stats._stats[0]._aDunkStats[i]._resultPhase1 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect &&
                stats._stats[0]._aDunkStats[i]._resultPhase2 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect)
                    cleanlaunchs++;
            if (!string.IsNullOrEmpty(stats._stats[0]._aDunkStats[i]._strDunk)) 
                goodLaunchs++;
        }

        GameStats gameStats = PersistenceManager.Instance.GameStatsDic["mates"];
        // Multiplayer games count toward MultiplayerStats and every other game toward
        // TrainingStats. Only player one's figures are added.
        PlayerStats statsRef = (PersistenceManager.Instance.Multiplayer ? gameStats.MultiplayerStats : gameStats.TrainingStats);     

        statsRef._timePlayed += stats._stats[0]._fTimePlayed;
        statsRef._shotsSuccess += goodLaunchs;
        statsRef._shotsClean += (cleanlaunchs == 3 ? 1 : 0);
        statsRef._maxSpell += cleanlaunchs;
        statsRef._bestScore = Mathf.Max(statsRef._bestScore, stats._stats[0]._nFinalScore);
        statsRef._totalScore += stats._stats[0]._nFinalScore;
        statsRef._games++;

        if (PersistenceManager.Instance.Multiplayer)
        {
            // The serialized result is stored in the challenge slot for the local player's role
            // before it is submitted.
            JSONClass json = stats.serialize();
            if (ApplicationNetwork.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
                PersistenceManager.Instance.CurrentChallenge.ChallengerResult = json;
            else
                PersistenceManager.Instance.CurrentChallenge.ChallengedResult = json;

            ApplicationNetwork.Instance.Cmd_SubmitChallengeResult(json);
            
        }
		// Credits are added before storePlayer and Cmd_UpdateStats, so both of those calls see the
		// new coin total.
		PersistenceManager.Instance.Coins += stats._stats[0]._nFinalCredits;
		PersistenceManager.Instance.storePlayer ();
        ApplicationNetwork.Instance.Cmd_UpdateStats();
        BasketballGame lastgame = BasketballGame.GetCurrentGame();
        // The exact type comparison means only a BasketballGameDunkContest instance passes, not a
        // subclass. The splash then uses the stats returned by GetFinalResultStats rather than the
        // ones passed in.
        if (lastgame.GetType() == typeof(BasketballGameDunkContest))
        {
            stats = (lastgame as BasketballGameDunkContest).GetFinalResultStats(1, true, false);


            // The splash is shown only when the dunk tutorial flag is false, the game was not
            // cancelled and the session count has changed. A repeated call for the same game
            // therefore does not show it again.
            if ((PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._SlamDunks] == false) && (lastgame.GameCancelled == false))
                if (_Played_Games != lastgame.GetSessionGamesPlayed())
                {
                    _Played_Games = lastgame.GetSessionGamesPlayed();
                    Check_Ball_Splash(stats);
                }


            // With the tutorial still enabled or the game cancelled, the counter is synced without
            // a splash, so this game's count cannot trigger one later.
            if ((PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._SlamDunks] == true) || (lastgame.GameCancelled == true))
                _Played_Games = lastgame.GetSessionGamesPlayed();
        }

    }

    public void playResultsMusic()
    {
        // The menu music channel is stopped first, so the results track replaces whatever was
        // playing on it.
        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicResults, GlobalParams._sndChannelMenuMusic, false, null, true);

    }

    public override void Update()
    {
        base.Update();

        // Runs every frame. When ShowTutorialPopup returns true, the dunk tutorial flag is
        // cleared, which lets later calls to setStats show the splash.
        if (TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_DUNK_RESULT_TITLE", "_TUTORIAL_DUNK_RESULT", GameManager.eGameType._SlamDunks))
            PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._SlamDunks] = false;


        // Refreshed every frame, so coin changes made after OnEnable, such as the credits added in
        // setStats, become visible.
        _coins.text = PersistenceManager.Instance.Coins.ToString();

    }
    /// <summary>
    /// Routing works as follows. A viewed result goes to MultiPlayerResult. In a multiplayer game,
    /// the challenger, or an empty Challenger, goes to the MultiPlayer screen, or to the events
    /// screen when GameEvent is set. The challenged player goes to MultiPlayerResult. Everything
    /// else goes to Main using PUSH_Remove_All. The menu loop music is restarted in every case.
    /// </summary>
    protected override void Back()
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
        if (PersistenceManager.Instance.MultiplayerResult)
        {
            GameScreenManager._Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        }
        else if (PersistenceManager.Instance.Multiplayer)
        {
            if (ApplicationNetwork.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger) || string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.Challenger))
            {
                if (string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
                {
                    GameScreenManager._Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
                }
                else
                {
                    Screen_ActiveEventsBehaviour.ShowScreen(PersistenceManager.Instance.CurrentChallenge != null ? PersistenceManager.Instance.CurrentChallenge.GameEvent : string.Empty);
                }
            }
            else
            {
                GameScreenManager._Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
            }
        }
        else
        {
            GameScreenManager._Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
        }
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay (GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
		SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
        // Calls GetFinalResultStats with different flags from setStats and discards the returned
        // stats.
        BasketballGame lastgame = BasketballGame.GetCurrentGame();
        if (lastgame != null)
        {
            (lastgame as BasketballGameDunkContest).GetFinalResultStats(1, false, true);
        }
    }

    /// <summary>
    /// Feedback is chosen as follows. If all three dunks are clean, Perfecto is sent whatever the
    /// score. Otherwise the final score is compared with the two thresholds. Example: with
    /// _Msg1=100 and _Msg2=200, a score of 150 sends Bien and 250 sends Muy_Bien. The choice
    /// reaches the splash object through SendMessage("SetLabel").
    /// </summary>
    void Check_Ball_Splash(BasketballGameDunkContest.ResultStats stats)
    {
		if (_BallSplash != null)
        {
            _BallSplash.SetActive(true);
        }

        Results_BallBehaviour._ResultFeedback dato = Results_BallBehaviour._ResultFeedback.Perfecto;                


        int cleanlaunchs = 0;

        for (int i = 0; i < 3; i++)
        {
            if (stats._stats[0]._aDunkStats[i]._resultPhase1 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect &&
                stats._stats[0]._aDunkStats[i]._resultPhase2 == BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Perfect)
                cleanlaunchs++;
        }

        if (cleanlaunchs == 3)
        {
            _BallSplash.SendMessage("SetLabel", dato);
        }
        else if (stats._stats[0]._nFinalScore <= _Msg1)
        {
            dato = Results_BallBehaviour._ResultFeedback.Regular;
            _BallSplash.SendMessage("SetLabel", dato);
        }
        else if (stats._stats[0]._nFinalScore <= _Msg2)
        {
            dato = Results_BallBehaviour._ResultFeedback.Bien;
            _BallSplash.SendMessage("SetLabel", dato);
        }
        else
        {
            dato = Results_BallBehaviour._ResultFeedback.Muy_Bien;
            _BallSplash.SendMessage("SetLabel", dato);
        }
    }

    private void OnClickChangePlayer(GameObject go)
    {
        // Opens team selection in place of this screen, restarts the menu loop music, and
        // registers this screen as the team screen's source screen.
        Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
        GameScreenManager._Instance.GetScreen((int)GameScreenManager.ScreenID.SelectTeam).GetComponent<Screen_TeamBehaviour>().SetSourceScreen(this);
    }

    private void OnClickTryAgain(GameObject go)
    {
		SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic, false);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false, null, true);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
        // Switches to the menu loop music, then starts a new dunk contest through GameManager.
        GameManager.Instance.StartDunkContest();
    }

    /// <summary>
    /// The multiplayer button, like Back and Accept, only runs Back, so where it leads depends on
    /// the persisted multiplayer flags.
    /// </summary>
    private void OnClickMultiplayer(GameObject go)
    {
        Back();
    }

    private void OnClickBack(GameObject go)
    {
        Back();
    }
    
    private void OnClickFacebook(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
        // Plays the click sound and opens the Facebook confirmation, passing this screen.
        Screen_PublishFacebookConfirmationBehaviour.ConfirmFacebookAction(this);        
    }

    private void OnClickTwitter(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX, false, null);
        // Plays the click sound and opens the Twitter confirmation, passing this screen.
        Screen_PublishTwitterConfirmationBehaviour.ConfirmTwitterAction(this);
    }
    
}
