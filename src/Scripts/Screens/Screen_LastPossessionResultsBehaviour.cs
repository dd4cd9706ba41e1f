/*
 * Fills both sides' names, points, scores, credits and a winner's medal each time it is enabled or
 * setStats is called. When the last step of a match in play is shown, it also adds the local
 * player's credits and stats, saves them and sends a stats update. Back either moves the tactics
 * screen on a step or leaves the match. It leaves to the multiplayer result, the main screen, the
 * multiplayer screen or an event's screen.
 */
using UnityEngine;
using System;
using RalreVio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using Framework.Audio;
using Framework.PlatformNetwork;

public class Screen_LastPossessionResultsBehaviour : ScreenBehaviour
{
    [SerializeField]
    private UILabel _player1Name, _player2Name;

    [SerializeField]
    private UILabel _p1TotalPoints;
    [SerializeField]
    private UILabel _p1FinalScore;
    [SerializeField]
    private UILabel _p1Coins;

    [SerializeField]
    private UILabel _p2TotalPoints;
    [SerializeField]
    private UILabel _p2FinalScore;
    [SerializeField]
    private UILabel _p2Coins;

    [SerializeField]
    private UILabel _coins;

    [SerializeField]
    private GameObject _p1Medal;
    [SerializeField]
    private GameObject _p2Medal;

    public override void SetupScreen()
    {
        base.SetupScreen();

        gameObject.SetActive(true);
    }

    public override void Awake()
    {
        base.Awake();

        RegisterOnClickEvent("Btn_Back", OnClickBack);
        RegisterOnClickEvent("Btn_Accept", OnClickBack);
    }

    public override void OnEnable()
    {
        // On this early return the labels keep what they last showed.
        if (SingletonComponent<GameScreenManager>.Instance == null || !SingletonComponent<GameScreenManager>.Instance.IsInitialized()) return;

        setStats(null);

        _coins.text = PersistenceManager.Instance.Coins.ToString();
    }

    // Both sides' points and scores after a step: 0 is the challenger (the player against the CPU), 1 the challenged (the CPU)
    public void setStats(BasketballGameLastPossession.ResultStats stats)
    {
        BasketballGameLastPossession game = BasketballGame.GetCurrentGame() as BasketballGameLastPossession;
        // Null stats are taken from the current game, except when a multiplayer result is shown or
        // the current game is not of this type; then nothing changes.
        if (stats == null && !PersistenceManager.Instance.MultiplayerResult && game != null)
        {
            stats = game.GetFinalResultStats(1, true, false);
        }

        if (stats == null) return;

        // Names come from the challenge in a match or result against another player, else from the
        // local profile and the HUD's second player.
        if (PersistenceManager.Instance.Multiplayer || PersistenceManager.Instance.MultiplayerResult)
        {
            _player1Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
            _player2Name.text = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
        }
        else
        {
            _player1Name.text = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
            _player2Name.text = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.HUDLastPossession).GetComponent<Screen_LastPossessionHUDBehaviour>().Player2Name;
        }

        _p1TotalPoints.text = Convert.ToString(stats._stats[0]._nPoints);
        _p1FinalScore.text = stats._stats[0]._strFinalScore;
        _p1Coins.text = stats._stats[0]._strFinalCredits;
        _p2TotalPoints.text = Convert.ToString(stats._stats[1]._nPoints);
        _p2FinalScore.text = stats._stats[1]._strFinalScore;
        _p2Coins.text = stats._stats[1]._strFinalCredits;

        // The winner has more points, or the same points and a higher score
        int nPointsDiff = stats._stats[0]._nPoints - stats._stats[1]._nPoints;
        int nScoreDiff = stats._stats[0]._nFinalScore - stats._stats[1]._nFinalScore;
        // Points 3 against 3 with scores 120 against 100 give player 1 the medal; equal points and
        // scores give neither.
        _p1Medal.SetActive(nPointsDiff > 0 || (nPointsDiff == 0 && nScoreDiff > 0));
        _p2Medal.SetActive(nPointsDiff < 0 || (nPointsDiff == 0 && nScoreDiff < 0));

        // The match's credits and stats are kept once, when its last step is played
        if (PersistenceManager.Instance.MultiplayerResult || game == null || game.IsRepetition() || !game.GetStepActions()._bIsLastStep) return;

        // nMe is the local player's side: 1 only when, in a multiplayer match, the local player is
        // not the challenger.
        int nMe = (PersistenceManager.Instance.Multiplayer && !SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger)) ? 1 : 0;
        PersistenceManager.Instance.Coins += stats._stats[nMe]._nFinalCredits;

        GameStats gameStats = PersistenceManager.Instance.GameStatsDic["ultimaPosesion"];
        // Multiplayer and training results are kept apart, and the best score only rises.
        PlayerStats stat = PersistenceManager.Instance.Multiplayer ? gameStats.MultiplayerStats : gameStats.TrainingStats;
        stat._totalScore += stats._stats[nMe]._nFinalScore;
        if (stat._bestScore < stats._stats[nMe]._nFinalScore)
        {
            stat._bestScore = stats._stats[nMe]._nFinalScore;
        }
        stat._games++;

        // Saved locally before the stats update is sent.
        PersistenceManager.Instance.storePlayer();
        SingletonComponent<ApplicationNetwork>.Instance.Cmd_UpdateStats();
    }

    public override void Update()
    {
        base.Update();
        // Set every frame, so the credits added in setStats show at once.
        _coins.text = PersistenceManager.Instance.Coins.ToString();
    }

    // Back to the tactics for the next step, or out of the match once it is over
    protected override void Back()
    {
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX);

        Screen_LastPossessionTacticsBehaviour tactics = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TacticsLastPossession).GetComponent<Screen_LastPossessionTacticsBehaviour>();
        // The tactics' last step decides whether the match is over; when it is null, play goes on
        // to the next step.
        Screen_LastPossessionTacticsBehaviour.StepActions lastStep = tactics.GetStepActions(tactics.GetNumStepActions() - 1);

        if (PersistenceManager.Instance.MultiplayerResult)
        {
            // A viewed multiplayer result goes back to the multiplayer result screen, in place of
            // this one.
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayerResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        }
        else if (lastStep != null && lastStep._bIsLastStep)
        {
            if (!PersistenceManager.Instance.Multiplayer)
            {
                // A match against the CPU ends on the main screen, clearing the stack.
                SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
            }
            else if (string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
            {
                // A challenge outside any event returns to the multiplayer screen; an event's
                // challenge opens that event's screen.
                SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
            }
            else
            {
                Screen_ActiveEventsBehaviour.ShowScreen(PersistenceManager.Instance.CurrentChallenge.GameEvent);
            }
        }
        else
        {
            // The step is played: the player attacks next on a new step, or sets the defence on this one
            if (tactics.GetCurrentMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
            {
                tactics.NextStep();
            }
            else
            {
                tactics.ResetStep();
            }
            // Whichever the step, the tactics screen replaces the whole stack.
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.TacticsLastPossession, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
        }
    }

    private void OnClickBack(GameObject go)
    {
        Back();
    }
}
