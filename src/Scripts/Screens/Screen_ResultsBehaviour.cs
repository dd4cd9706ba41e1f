/*
 * Shows and books the end-of-game results of the three-point shootout. When the screen is enabled
 * after initialization, setStats is called with null and pulls the final stats from the current
 * game. It fills the labels and ball sprites, and only for a game not shown before it either turns
 * the tutorial off or adds the credits to the coins, updates the stored training or multiplayer
 * totals and submits the result. _Played_Games keeps the session game count of the last game
 * shown, which is how a second enable for the same game is told apart from a new one. The buttons
 * go back by mode, restart the game, or open the Facebook or Twitter confirmation with this screen
 * as the source, and Update keeps the coin label current.
 */
using UnityEngine;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using Framework.Audio;
using Framework.PlatformNetwork;

namespace RalreVio
{
public class Screen_ResultsBehaviour : ScreenBehaviour
{
    // Feedback thresholds
    public int ShotsPerfect;
    /// <summary>
    /// Scores up to PointsForMessage1 give Regular and scores up to PointsForMessage2 give Bien, so
    /// PointsForMessage1 must be the lower value, or Bien can never be picked.
    /// </summary>
    public int PointsForMessage1;
    public int PointsForMessage2;

    [SerializeField]
    private UILabel _playerName;
    [SerializeField]
    private UILabel _points;
    [SerializeField]
    private UILabel _baskets;
    [SerializeField]
    private UILabel _streak;
    [SerializeField]
    private UILabel _timeBonus;
    [SerializeField]
    private UILabel _finalScore;
    [SerializeField]
    private UILabel _credits;
    [SerializeField]
    private UILabel _coins;
    /// <summary>
    /// setStats indexes this array by cart and _ballSprites by ball, straight from the stats, so
    /// each array needs at least as many entries as the stats have carts and balls.
    /// </summary>
    [SerializeField]
    private UILabel[] _cartPoints;
    [SerializeField]
    private UISprite[] _ballSprites;		// the balls of each cart, cart after cart

    [SerializeField]
    private GameObject _buttonretry;
    [SerializeField]
    private GameObject _buttonMultiplayer;
    [SerializeField]
    private GameObject _buttonAccept;
    [SerializeField]
    private GameObject _social;
    [SerializeField]
    private GameObject _BallSplash;

    /// <summary>
    /// Session game count of the last game whose results were shown; setStats compares it with the
    /// game's current count to decide whether the results still have to be counted.
    /// </summary>
    public int _Played_Games = 0;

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
        RegisterOnClickEvent("Btn_Twitter", OnClickTwitter);
        RegisterOnClickEvent("Btn_Facebook", OnClickFacebook);
        // The Multiplayer and Accept buttons share the Back handler, so where they lead depends on
        // the mode flags that Back reads.
        RegisterOnClickEvent("Btn_Multiplayer", OnClickBack);
        RegisterOnClickEvent("Btn_Accept", OnClickBack);
    }

    public override void OnEnable()
    {
        // The screen can be enabled before the screen manager exists or has initialized, and in
        // that case nothing is filled in.
        if (SingletonComponent<GameScreenManager>.Instance == null || !SingletonComponent<GameScreenManager>.Instance.IsInitialized()) return;

        // Null makes setStats fetch the stats from the current game itself.
        setStats(null);

        // This is set after setStats, so the label already includes any credits that setStats has
        // just added.
        _coins.text = PersistenceManager.Instance.Coins.ToString();
        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicResults, GlobalParams._sndChannelMenuMusic, true);
    }

    /// <summary>
    /// With null stats, and when no multiplayer result is being shown, the stats come from the
    /// current game if it is a 3-point shootout. When no stats are found, the method returns
    /// without touching the screen. Only a game whose session count differs from the last one shown
    /// is booked, so calling it again for the same game only redraws the screen.
    /// </summary>
    public void setStats(BasketballGame3PShootout.ResultStats stats)
    {
        bool bNewGame = false;
        // A multiplayer result view needs its stats from the caller; a null there leaves the
        // screen unchanged.
        if (stats == null && !PersistenceManager.Instance.MultiplayerResult)
        {
            BasketballGame game = BasketballGame.GetCurrentGame();

            // GetType is compared exactly, so a class derived from BasketballGame3PShootout is not
            // taken here.
            if (game.GetType() == typeof(BasketballGame3PShootout))
            {
                stats = (game as BasketballGame3PShootout).GetFinalResultStats(1, true, false);
                // Example: if the last game shown had session count 3 and the session now counts
                // 4, the game is new; another enable while the count is still 4 only redraws.
                bNewGame = _Played_Games != game.GetSessionGamesPlayed();
                _Played_Games = game.GetSessionGamesPlayed();

                // The splash feedback needs a new game that was not cancelled and a tutorial flag
                // that is already off, so the first game played with the tutorial on shows no
                // splash.
                if (bNewGame && !game.GameCancelled && !PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._3PShoot])
                {
                    Check_Ball_Splash(stats);
                }
            }
        }

        if (stats == null) return;

        bool bMultiplayer = PersistenceManager.Instance.Multiplayer;
        bool bMultiplayerResult = PersistenceManager.Instance.MultiplayerResult;

        // Social, retry and accept are for a training game, and the multiplayer button is for a
        // multiplayer game; a multiplayer result view shows none of the four.
        _social.SetActive(!bMultiplayer && !bMultiplayerResult);
        _buttonretry.SetActive(!bMultiplayer && !bMultiplayerResult);
        _buttonAccept.SetActive(!bMultiplayer && !bMultiplayerResult);
        _buttonMultiplayer.SetActive(bMultiplayer && !bMultiplayerResult);

        _playerName.text = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
        _points.text = stats._nFinalPoints.ToString();
        _baskets.text = stats._nShotsSuccess.ToString();
        _streak.text = stats._strMaxConsecutiveShots;
        _timeBonus.text = stats._strTimeBonus;
        _finalScore.text = stats._strFinalScore;
        _credits.text = stats._strFinalCredits;
        // The loop runs over the carts in _listCartResults and reads _listCartPoints with the same
        // index, so both lists must have the same length.
        for (int i = 0; i < stats._listCartResults.Length; i++)
        {
            ScreenUtils.SetLabelText(_cartPoints[i], stats._listCartPoints[i]);
            for (int j = 0; j < stats._listCartResults[i].Length; j++)
            {
                // Ball j of cart i is at i * (balls in cart i) + j. For example, with carts of 5
                // balls, ball 3 of cart 2 is sprite 13. This matches the cart-after-cart order as
                // long as every cart holds the same number of balls.
                ScreenUtils.SetTextureSpriteByName(_ballSprites[i * stats._listCartResults[i].Length + j], ScreenUtils.GetTextureName.ByShotResult(stats._listCartResults[i][j]));
            }
        }

        // a game's result is counted once, when its screen opens
        if (!bNewGame) return;

        // While the tutorial flag is on, a finished game only clears the flag, shows the tutorial
        // popup and saves; its credits and stats are not booked.
        if (PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._3PShoot])
        {
            PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._3PShoot] = false;

            Screen_PopUp.ShowPopup(string.Empty, "_RESULTS_TUTORIAL", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);

            PersistenceManager.Instance.storePlayer();
        }
        else
        {
            PersistenceManager.Instance.Coins += stats._nFinalCredits;

            // This mode's totals are kept under the "triples" key, split into multiplayer and
            // training stats.
            GameStats gameStats = PersistenceManager.Instance.GameStatsDic["triples"];
            PlayerStats stat = bMultiplayer ? gameStats.MultiplayerStats : gameStats.TrainingStats;
            stat._timePlayed += stats._fTimePlayed;
            stat._totalScore += stats._nFinalScore;
            stat._shotsDone += stats._nShotsAttempted;
            stat._shotsSuccess += stats._nShotsSuccess;
            stat._shotsClean += stats._nShotsClean;
            // The streak and the best score are kept as maximums, while the other fields are
            // summed. Example: with a best of 40, a game of 55 sets it to 55, and a later game of
            // 30 leaves it at 55.
            if (stat._maxSpell < stats._nMaxConsecutive)
            {
                stat._maxSpell = stats._nMaxConsecutive;
            }
            if (stat._bestScore < stats._nFinalScore)
            {
                stat._bestScore = stats._nFinalScore;
            }
            stat._games++;

            // store values
            PersistenceManager.Instance.storePlayer();

            if (bMultiplayer)
            {
                // The same serialized result is submitted and kept on the current challenge, in
                // the challenger slot when the local profile is the challenger and in the
                // challenged slot otherwise.
                SimpleJSON.JSONClass jsonResult = stats.serialize();

                SingletonComponent<ApplicationNetwork>.Instance.Cmd_SubmitChallengeResult(jsonResult);

                if (SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
                {
                    PersistenceManager.Instance.CurrentChallenge.ChallengerResult = jsonResult;
                }
                else
                {
                    PersistenceManager.Instance.CurrentChallenge.ChallengedResult = jsonResult;
                }
            }

            // update global stats on the server
            SingletonComponent<ApplicationNetwork>.Instance.Cmd_UpdateStats();
        }
    }

    /// <summary>
    /// The coin label is refreshed every frame, so coin changes made while the screen is open show
    /// up.
    /// </summary>
    public override void Update()
    {
        base.Update();
        _coins.text = PersistenceManager.Instance.Coins.ToString();
    }

    /// <summary>
    /// Picks one feedback and sends it with SendMessage to a SetLabel method on the splash object.
    /// Example with ShotsPerfect 10, PointsForMessage1 100 and PointsForMessage2 200: a streak of
    /// 10 gives Perfecto at any score; otherwise a score of 100 gives Regular, 150 gives Bien and
    /// 201 gives Muy_Bien.
    /// </summary>
    private void Check_Ball_Splash(BasketballGame3PShootout.ResultStats stats)
    {
        _BallSplash.SetActive(true);

        Results_BallBehaviour._ResultFeedback aux;
        if (stats._nMaxConsecutive >= ShotsPerfect)
        {
            aux = Results_BallBehaviour._ResultFeedback.Perfecto;
        }
        else if (stats._nFinalScore <= PointsForMessage1)
        {
            aux = Results_BallBehaviour._ResultFeedback.Regular;
        }
        else if (stats._nFinalScore <= PointsForMessage2)
        {
            aux = Results_BallBehaviour._ResultFeedback.Bien;
        }
        else
        {
            aux = Results_BallBehaviour._ResultFeedback.Muy_Bien;
        }
        _BallSplash.SendMessage("SetLabel", aux);
    }

    /// <summary>
    /// A multiplayer result view returns to the multiplayer results screen. A multiplayer game
    /// returns to the multiplayer menu, or to its event's screen when the challenge names an event.
    /// Training clears the stack down to the main menu. In every case the back sound plays and the
    /// menu loop music restarts.
    /// </summary>
    protected override void Back()
    {
        if (PersistenceManager.Instance.MultiplayerResult)
        {
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        }
        else if (PersistenceManager.Instance.Multiplayer)
        {
            if (string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
            {
                SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
            }
            else
            {
                Screen_ActiveEventsBehaviour.ShowScreen(PersistenceManager.Instance.CurrentChallenge.GameEvent);
            }
        }
        else
        {
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
        }

        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX);
        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, true);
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

    private void OnClickTryAgain(GameObject go)
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);

        // If the HUD cannot replace this screen, nothing else happens. Otherwise the game screen
        // is pushed, the stack is cleared, and the menu music stops.
        if (!SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUD3P, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current)) return;
        // start game
        SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.TripleGame, 2, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);

        SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
    }

    private void OnClickBack(GameObject go)
    {
        Back();
    }
}
}
