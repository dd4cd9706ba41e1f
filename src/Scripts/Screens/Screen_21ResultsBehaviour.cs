/*
 * Shows the end-of-match results for the 21 mode: two columns of per-player stats, names, medals
 * and times, plus buttons whose visibility depends on whether the match was local, a live
 * multiplayer challenge, or a replayed challenge result. When enabled it calls setStats with null,
 * which then pulls stats from the current game. setStats fills the labels and then, for a fresh
 * non-tutorial match that is not a replayed result, credits coins, adds to the persistent stats,
 * stores the player and pushes results to the network. Back chooses the next screen from the same
 * flags and restores the menu music, while Update keeps the coin label in sync every frame.
 */
using UnityEngine;
using System;
using RalreVio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using Framework.Audio;
using Framework.PlatformNetwork;

public class Screen_21ResultsBehaviour : ScreenBehaviour
{
    [SerializeField]
    private UILabel _player1Name, _player2Name;

    [SerializeField]
    private UILabel _p1FreeThrow;
    [SerializeField]
    private UILabel _p13PointShots;
    [SerializeField]
    private UILabel _p1Public;
    [SerializeField]
    private UILabel _p1Streak;
    [SerializeField]
    private UILabel _p1TotalPoints;
    [SerializeField]
    private UILabel _p1Coins;
    [SerializeField]
    private UILabel _p1FinalScore;
    [SerializeField]
    private UILabel _p1Time;

    [SerializeField]
    private UILabel _p2FreeThrow;
    [SerializeField]
    private UILabel _p23PointShots;
    [SerializeField]
    private UILabel _p2Public;
    [SerializeField]
    private UILabel _p2Streak;
    [SerializeField]
    private UILabel _p2TotalPoints;
    [SerializeField]
    private UILabel _p2Coins;
    [SerializeField]
    private UILabel _p2FinalScore;
    [SerializeField]
    private UILabel _p2Time;

    [SerializeField]
    private UILabel _coins;

    [SerializeField]
    private UISprite _bckground;
    [SerializeField]
    private UISprite _CntP1;
    [SerializeField]
    private UISprite _CntP2;

    [SerializeField]
    private GameObject _buttonretry;
    [SerializeField]
    private GameObject _buttonchangeplayer;
    [SerializeField]
    private GameObject _buttonMultiplayer;
    [SerializeField]
    private GameObject _buttonAccept;

    [SerializeField]
    private GameObject _social;
    [SerializeField]
    private GameObject _p1Medal;
    [SerializeField]
    private GameObject _p2Medal;
    [SerializeField]
    private GameObject _BallSplash;
    /// <summary>
    /// Final-score bounds for the splash feedback: a score up to Msg_1 gives Regular, up to Msg_2
    /// gives Bien, and anything above gives Muy_Bien (see Check_Ball_Splash).
    /// </summary>
    [SerializeField]
    private int Msg_1;
    [SerializeField]
    private int Msg_2;
    /// <summary>
    /// Minimum longest streak that, together with exactly 21 points, earns the Perfecto splash.
    /// </summary>
    [SerializeField]
    private int _Shots_Perfect;
    [SerializeField]
    private Color _WinnerColor;
    [SerializeField]
    private Color _LoserColor;

    /// <summary>
    /// Last session game count handled here; comparing it with game.GetSessionGamesPlayed() makes
    /// the splash appear once per finished game, even if the screen is enabled again.
    /// </summary>
    public int _Played_Games = 0;

    /// <summary>
    /// Used only in replayed-result mode: it is player 1's name and is compared with the
    /// challenge's challenged name to pick the opponent, so it must be set before setStats runs in
    /// that mode.
    /// </summary>
    private string _playerNickName;
    public string PlayerNickName
    {
        set
        {
            _playerNickName = value;
        }
    }

    /// <summary>
    /// Activating the GameObject runs OnEnable when the object was inactive, which fills the
    /// screen.
    /// </summary>
    public override void SetupScreen()
    {
        base.SetupScreen();

        gameObject.SetActive(true);
    }

    public override void Awake()
    {
        base.Awake();

        // Btn_Back and Btn_Accept both lead to Back.
        RegisterOnClickEvent("Btn_Back", OnClickBack);
        RegisterOnClickEvent("Btn_TryAgain", OnClickTryAgain);
        RegisterOnClickEvent("Btn_ChangePlayer", OnClickChangePlayer);
        RegisterOnClickEvent("Btn_Twitter", OnClickTwitter);
        RegisterOnClickEvent("Btn_Facebook", OnClickFacebook);
        RegisterOnClickEvent("Btn_Multiplayer", OnClickMultiplayer);
        RegisterOnClickEvent("Btn_Accept", OnClickBack);
    }

    public override void OnEnable()
    {
        // Nothing is filled while the screen manager is missing or not yet initialized, for
        // example when the object is enabled during scene setup.
        if (SingletonComponent<GameScreenManager>.Instance == null || !SingletonComponent<GameScreenManager>.Instance.IsInitialized()) return;

        // A null argument makes setStats fetch the stats from the current game itself.
        setStats(null);

        _coins.text = PersistenceManager.Instance.Coins.ToString();
        playResultsMusic();
    }

    /// <summary>
    /// Takes the stats that are passed in; if none are passed and this is not a replayed result, it
    /// asks the current BasketballGame21 for its final stats. After display, the reward and
    /// persistence branch runs only outside the tutorial and outside replayed-result mode.
    /// </summary>
    public void setStats(BasketballGame21.ResultStats stats)
    {        
        if (stats == null && !PersistenceManager.Instance.MultiplayerResult)
        {

            RalreVio.BasketballGame game = RalreVio.BasketballGame.GetCurrentGame();

            // For any other game type stats stays null, so the method returns below without
            // touching the UI.
            if (game.GetType() == typeof(BasketballGame21))
            {
                stats = (game as BasketballGame21).GetFinalResultStats(1, true, false);

                // The splash appears only for a finished, non-cancelled, non-tutorial game not yet
                // counted. Tutorial or cancelled games still update the counter, so they cannot
                // trigger the splash later.
                if (!PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._21] && !game.GameCancelled && _Played_Games != game.GetSessionGamesPlayed())
                {
                    _Played_Games = game.GetSessionGamesPlayed();
                    Check_Ball_Splash(stats);
                }
                else if(PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._21] || game.GameCancelled)
                {
                    _Played_Games = game.GetSessionGamesPlayed();
                }
            }
        }

        // Reached when result mode gets no stats or the current game is not a 21 game.
        if (stats == null) return;

        _bckground.spriteName = "Brd_Scoreboard";

        bool bMultiplayer = PersistenceManager.Instance.Multiplayer;
        bool bMultiplayerResult = PersistenceManager.Instance.MultiplayerResult;

        // Social, retry, change-player and accept buttons appear only for local play, and the
        // multiplayer button only for a live challenge. In replayed-result mode none of them show
        // and the board shrinks from 680 to 570.
        _social.SetActive(!bMultiplayer && !bMultiplayerResult);
        _buttonretry.SetActive(!bMultiplayer && !bMultiplayerResult);
        _buttonchangeplayer.SetActive(!bMultiplayer && !bMultiplayerResult); 
        _buttonAccept.SetActive(!bMultiplayer && !bMultiplayerResult); 
        _buttonMultiplayer.SetActive(bMultiplayer && !bMultiplayerResult); 
        _bckground.height = (bMultiplayerResult ? 570 : 680);
		
        
        // In result mode player 1 is the supplied nickname, and player 2 is whichever challenge
        // participant name differs from it.
        if (PersistenceManager.Instance.MultiplayerResult)
        {
            _player1Name.text = _playerNickName;
            if (_playerNickName.Equals(PersistenceManager.Instance.CurrentChallenge.ChallengedName))
            {
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
            }else
            {
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengedName; 
            }
        }
        else
        {
            _player1Name.text = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
            // During a live challenge the opponent is the other side of the challenge; otherwise
            // the name comes from the 21 HUD screen.
            if (PersistenceManager.Instance.Multiplayer && SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
            {
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
            }else if (PersistenceManager.Instance.Multiplayer && SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenged))
            {
                _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
            }
            else
            {
                _player2Name.text = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.HUD21).GetComponent<Screen_21HUDBehaviour>().Player2Name;
            }
        }

        // Index 0 fills the left column and index 1 fills the opponent column.
        _p1FreeThrow.text = Convert.ToString(stats._stats[0]._nFreethrows);
        _p13PointShots.text = Convert.ToString(stats._stats[0]._nShots3P);
        _p1Public.text = Convert.ToString(stats._stats[0]._nCrowdPoints);
        _p1Streak.text = Convert.ToString(stats._stats[0]._nMaxConsecutive);
        _p1TotalPoints.text = Convert.ToString(stats._stats[0]._nPoints);
        _p1Coins.text = Convert.ToString(stats._stats[0]._nFinalCredits);
        _p1FinalScore.text = Convert.ToString(stats._stats[0]._nFinalScore);
        // A medal marks a column whose points are exactly 21 or 31, and its state also chooses the
        // winner or loser colour for that column's container.
        _p1Medal.SetActive((stats._stats[0]._nPoints == 21) | (stats._stats[0]._nPoints == 31));
        if (_p1Medal.activeSelf)
        {
            _CntP1.color = _WinnerColor;
        }
        else
        {
            _CntP1.color = _LoserColor;
        }
        // Two integer digits and two decimals, with the dot then swapped for a colon: 7.25 seconds
        // becomes "07:25".
        _p1Time.text = string.Format("{0:00.00}", stats._stats[0]._fTimePlayed).Replace(".", ":");

        _p2FreeThrow.text = Convert.ToString(stats._stats[1]._nFreethrows);
        _p23PointShots.text = Convert.ToString(stats._stats[1]._nShots3P);
        _p2Public.text = Convert.ToString(stats._stats[1]._nCrowdPoints);
        _p2Streak.text = Convert.ToString(stats._stats[1]._nMaxConsecutive);
        _p2TotalPoints.text = Convert.ToString(stats._stats[1]._nPoints);
        _p2Coins.text = Convert.ToString(stats._stats[1]._nFinalCredits);
        _p2FinalScore.text = Convert.ToString(stats._stats[1]._nFinalScore);
        _p2Medal.SetActive((stats._stats[1]._nPoints == 21) | (stats._stats[1]._nPoints == 31));
        if (_p2Medal.activeSelf)
        {
            _CntP2.color = _WinnerColor;
        }
        else
        {
            _CntP2.color = _LoserColor;
        }
        _p2Time.text = string.Format("{0:00.00}", stats._stats[1]._fTimePlayed).Replace(".", ":");

        // After the first tutorial result, the flag is cleared, the tutorial popup shown and the
        // player stored, with no coins or stats granted.
        if (PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._21])
        {
            PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._21] = false;

            Screen_PopUp.ShowPopup(string.Empty, "_RESULTS_TUTORIAL", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);

            PersistenceManager.Instance.storePlayer();
        }
        else if (PersistenceManager.Instance.MultiplayerResult)
        {
            // Replayed results are only displayed; nothing is credited a second time.
            return;
        }
        else
        {
            // Only player 1's earned credits are added to the wallet.
            PersistenceManager.Instance.Coins += stats._stats[0]._nFinalCredits;

            GameStats gameStats = PersistenceManager.Instance.GameStatsDic["21"];
            // Totals go to the multiplayer bucket during a live challenge and to the training
            // bucket otherwise.
            PlayerStats stat = PersistenceManager.Instance.Multiplayer ? gameStats.MultiplayerStats : gameStats.TrainingStats;
            stat._timePlayed += stats._stats[0]._fTimePlayed;
            stat._totalScore += stats._stats[0]._nFinalScore;
            stat._shotsDone += stats._stats[0]._nShotsAttempted;
            stat._shotsSuccess += stats._stats[0]._nShotsSuccess;
            stat._shotsClean += stats._stats[0]._nShotsClean;
            // _times21 counts only games that end at exactly 21, while the medal also accepts 31.
            if (stats._stats[0]._nPoints == 21)
            {
                stat._times21++;
            }
            // Longest streak and best score keep running maxima; the other fields accumulate.
            if (stat._maxSpell < stats._stats[0]._nMaxConsecutive)
            {
                stat._maxSpell = stats._stats[0]._nMaxConsecutive;
            }
            if (stat._bestScore < stats._stats[0]._nFinalScore)
            {
                stat._bestScore = stats._stats[0]._nFinalScore;
            }
            stat._games++;

            // store values
            PersistenceManager.Instance.storePlayer();

            if (PersistenceManager.Instance.Multiplayer)
            {
                // The serialized result is submitted and also stored on the current challenge
                // under the side this profile plays.
                SimpleJSON.JSONClass jsonResult = stats.serialize();
                
                SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitChallengeResult(jsonResult);
                
                if(SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
                {
                    PersistenceManager.Instance.CurrentChallenge.ChallengerResult = jsonResult;
                }else
                {
                    PersistenceManager.Instance.CurrentChallenge.ChallengedResult = jsonResult;
                }
                
            }

            // update global stats on the server
            SingletonComponent<ApplicationNetwork>.Instance.Cmd_UpdateStats();
        }
    }

    public override void Update()
    {
        base.Update();
        // Refreshed every frame so coin changes, such as the credit in setStats, show without
        // enabling the screen again.
        _coins.text = PersistenceManager.Instance.Coins.ToString();
    }

    /// <summary>
    /// Activates the splash if one is assigned and chooses its feedback. Perfecto needs exactly 21
    /// points and a longest streak of at least _Shots_Perfect; otherwise the final score decides.
    /// For example, with Msg_1 = 100 and Msg_2 = 200, a score of 150 gives Bien and 250 gives
    /// Muy_Bien.
    /// </summary>
    private void Check_Ball_Splash(BasketballGame21.ResultStats stats)
    {

        if (_BallSplash != null)
        {
            _BallSplash.SetActive(true);
        }

        // SendMessage calls a SetLabel method by name on the splash object's components.
        Results_BallBehaviour._ResultFeedback aux = Results_BallBehaviour._ResultFeedback.Perfecto;
        if (stats._stats[0]._nMaxConsecutive >= _Shots_Perfect && stats._stats[0]._nPoints == 21)
        {
            _BallSplash.SendMessage("SetLabel", aux);
        }
        else if (stats._stats[0]._nFinalScore <= Msg_1)
        {
            aux = Results_BallBehaviour._ResultFeedback.Regular;
            _BallSplash.SendMessage("SetLabel", aux);
        }
        else if (stats._stats[0]._nFinalScore <= Msg_2)
        {
            aux = Results_BallBehaviour._ResultFeedback.Bien;
            _BallSplash.SendMessage("SetLabel", aux);
        }
        else
        {
            aux = Results_BallBehaviour._ResultFeedback.Muy_Bien;
            _BallSplash.SendMessage("SetLabel", aux);
        }
    }

    /// <summary>
    /// In result mode it goes to the challenge result screen. In a live challenge, the challenger
    /// (or anyone when no challenger is set) goes to the multiplayer screen or, for an event
    /// challenge, to the active events screen, while the challenged side goes to the result screen.
    /// Otherwise the stack is cleared back to main.
    /// </summary>
    protected override void Back()
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX);

        if(PersistenceManager.Instance.MultiplayerResult)
        {
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        }
        else if (PersistenceManager.Instance.Multiplayer)
        {
            if (SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger) || string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.Challenger))
            {
                if (string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
                {
                    SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
                }
                else
                {
                    Screen_ActiveEventsBehaviour.ShowScreen(PersistenceManager.Instance.CurrentChallenge != null ? PersistenceManager.Instance.CurrentChallenge.GameEvent : string.Empty);
                }
            }
            else
            {
                SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
            }
        }
        else
        {
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
        }
        
        // Replaces the results track started by playResultsMusic with the looping menu music.
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX);
        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, true);

        // For a 21 game it makes one more GetFinalResultStats call with flags (false, true),
        // unlike the (true, false) used in setStats; the returned value is not used.
        BasketballGame game = BasketballGame.GetCurrentGame();
        if (game != null && game.GetType() == typeof(BasketballGame21))
        {
            (game as BasketballGame21).GetFinalResultStats(1, false, true);
		}
	}

    private void OnClickFacebook(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX);

        Screen_PublishFacebookConfirmationBehaviour.ConfirmFacebookAction(this);
    }

    private void OnClickTwitter(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuClick, GlobalParams._sndChannelMenuFX);

        Screen_PublishTwitterConfirmationBehaviour.ConfirmTwitterAction(this);

    }

    /// <summary>
    /// The multiplayer button uses the same routing as Back.
    /// </summary>
    private void OnClickMultiplayer(GameObject go)
    {
        Back();
    }
    /// <summary>
    /// Opens team selection in place of this screen and records this screen as its source.
    /// </summary>
    private void OnClickChangePlayer(GameObject go)
    {
        Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Right);

        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);

        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, true);
        SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.SelectTeam).GetComponent<Screen_TeamBehaviour>().SetSourceScreen(this);
    }

    /// <summary>
    /// Opens team selection first when there is no player description. If pushing HUD21 then fails,
    /// it returns before starting the game or clearing the flags.
    /// </summary>
    private void OnClickTryAgain(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);

        if (PersistenceManager.Instance.PlayerDesc == null)
        {
            Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
        }

        if (!SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUD21, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current)) return;
        // start game
        SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Game21, 2, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);

        // A retry is always a local game, so both multiplayer flags are cleared.
        PersistenceManager.Instance.MultiplayerResult = false;
        PersistenceManager.Instance.Multiplayer = false;

        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
    }

    private void OnClickBack(GameObject go)
    {
        Back();
    }

    /// <summary>
    /// Swaps the menu music channel to the looping results track; OnEnable calls it after filling
    /// the screen.
    /// </summary>
    private void playResultsMusic()
    {
        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicResults, GlobalParams._sndChannelMenuMusic, true);
    }
}
