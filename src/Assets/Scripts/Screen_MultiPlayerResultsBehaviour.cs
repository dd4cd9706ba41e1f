/*
 * Shows the outcome of the two-player challenge held in
 * PersistenceManager.Instance.CurrentChallenge: names, team logos, points, coins and a baskets
 * figure for each side, win or lose colors and message, a 3D player model and a fixed camera spot.
 * OnEnable picks a fill method from the challenge's game type. The 3-point, 21 and dunk fill
 * methods create two empty ResultStats and let fillWithGenericStuff deserialize them from the
 * challenger or challenged result, depending on whether the local user is the challenger, before
 * copying fields into labels. The detail buttons push the matching per-game result screen, rematch
 * starts a new challenge against the same opponent, and back returns to the multiplayer screen or
 * an event screen. Update keeps the loading indicator in step with pending challenge requests.
 */
using UnityEngine;

using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using Framework.Audio;
using RalreVio;

public class Screen_MultiPlayerResultsBehaviour : ScreenBehaviour
{
    /// <summary>
    /// Labels prefixed "_my" are filled from the local user's side of the challenge; the "_their"
    /// labels that follow are filled from the opponent's side.
    /// </summary>
    [SerializeField] UILabel _myName;
    [SerializeField] UILabel _MyPoints;
    [SerializeField] UILabel _MyCoins;
    [SerializeField] UILabel _MyBaskets;
    [SerializeField] UILabel _theirName;
    [SerializeField] UILabel _theirPoints;
    [SerializeField] UILabel _theirCoins;
    [SerializeField] UILabel _theirBaskets;

    /// <summary>
    /// Shows the local player's coin total, read from PersistenceManager each time the screen is
    /// enabled.
    /// </summary>
    [SerializeField] UILabel _coins;

    [SerializeField] UILabel _FeedbackMsg;
    [SerializeField] UILabel _Game;

    /// <summary>
    /// Both cards are tinted in fillWithGenericStuff, one with _winnerColor and the other with
    /// _loserColor.
    /// </summary>
    [SerializeField] UISprite _myCard;
    [SerializeField] UISprite _otherCard;
    [SerializeField] UISprite _myTeam;
    [SerializeField] UISprite _otherTeam;
    [SerializeField] UISprite _DetailTint;
    [SerializeField] UISprite _Contenedor;

    [SerializeField] UISprite _GameIcn;

    /// <summary>
    /// The winner and loser colors tint the cards and the feedback message; the two detail colors
    /// tint _DetailTint and _Contenedor.
    /// </summary>
    [SerializeField] Color _winnerColor;
    [SerializeField] Color _loserColor;
    [SerializeField] Color _windetail;
    [SerializeField] Color _loserdetail;

    [SerializeField] GameObject _loading;
    /// <summary>
    /// Parent of the player models; a child is looked up by the player's prefab name, and the
    /// object also receives a "changePlayers" message carrying a Team.
    /// </summary>
    [SerializeField] GameObject _3Dplayer;

    [SerializeField] Transform _PlayerSpawn;

    /// <summary>
    /// The camera always looks at _CamLook; it is placed at the winner or loser position depending
    /// on the result.
    /// </summary>
    [SerializeField] Transform _CamLook;
    [SerializeField] Transform _CamPosWinner;
    [SerializeField] Transform _CamPosLosser;

    [SerializeField] Camera _Camera;
    /// <summary>
    /// Path sampled by MovingCamera at a distance of _Percent times the path length.
    /// </summary>
    [SerializeField] CatmullPath _CameraPath;
    [SerializeField] float _CameraSpeed;

    /// <summary>
    /// Receives ChangeCameraReflex and ChangeLayerReflex through SendMessage, so the receiving
    /// methods are matched by name at runtime.
    /// </summary>
    [SerializeField] GameObject _Reflexion;
    [SerializeField] ParticleSystem _SparksWin;

    /// <summary>
    /// A LayerMask of -1 has every bit set, so it covers all layers until changed in the inspector.
    /// _ReflectLayers is applied while the screen is enabled and _DefaultReflectLayer is restored
    /// on disable.
    /// </summary>
    [SerializeField]
    public LayerMask _ReflectLayers = -1;
    [SerializeField]
    public LayerMask _DefaultReflectLayer = -1;

    /// <summary>
    /// Fraction of the camera path still ahead, counted down from 1 toward 0 by MovingCamera.
    /// </summary>
    float _Percent = 1.0f;

    #region overrides
    /// <summary>
    /// Polled every frame, so the loading object follows ChallengeManager's pending-request state,
    /// including after OnEnable or OnClickRematch set it.
    /// </summary>
    public override void Update()
    {
        _loading.SetActive(ChallengeManager.Instance.IsRequestPending);
    }
    /// <summary>
    /// With no current challenge there is nothing to show, so the screen goes back straight away
    /// through the same Back path the buttons use.
    /// </summary>
    public override void SetupScreen()
    {
        base.SetupScreen();
        this.gameObject.SetActive(true);

        if (PersistenceManager.Instance.CurrentChallenge == null)
        {
            this.Back();
        }
    }

    /// <summary>
    /// Btn_Back and Btn_Accept are both routed to OnClickBack, so accepting the result and going
    /// back behave the same.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        RegisterOnClickEvent("Btn_MyDetails", OnClickMyDetailsButton);
        RegisterOnClickEvent("Btn_TheirDetails", OnClickTheirDetailsButton);
        RegisterOnClickEvent("Btn_Back", OnClickBack);
        RegisterOnClickEvent("Btn_Accept", OnClickBack);
        RegisterOnClickEvent("Btn_Rematch", OnClickRematch);
        RegisterOnClickEvent("Btn_Facebook", OnClickFacebook);
        RegisterOnClickEvent("Btn_Twitter", OnClickTwitter);
    }

    public override void OnEnable()
    {
        // put all the stuff that requires some actual values
        _coins.text = PersistenceManager.Instance.Coins.ToString();

        // Without a challenge, none of the per-player labels are written, so they keep whatever
        // values they held before.
        if (PersistenceManager.Instance.CurrentChallenge != null)
        {
            // The enum value is used as an index into both the label and the icon arrays, so those
            // arrays must follow the order of eGameType.
            GameManager.eGameType eType = GameManager.GetGameByName(PersistenceManager.Instance.CurrentChallenge.Game);
            _Game.text = Localization.Get(GameManager.k_GameTextLabel[(int) eType]);
            _GameIcn.spriteName = GameManager.k_GameIconNames[(int)eType];

            switch (eType)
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
                    // For any other game type only the title and icon are set; names, stats,
                    // colors and camera stay untouched.
                    Debug.LogError("Missing case statement for: " + eType);
                    break;
            }
        }

        // The loading object is hidden here, and Update shows it again on the next frame if a
        // request is pending.
        _loading.SetActive(false);
        _Reflexion.SendMessage("ChangeCameraReflex", _Camera);
        _Reflexion.SendMessage("ChangeLayerReflex", _ReflectLayers);

        // Sparks appear only when a challenge exists and the local user is its winner.
        _SparksWin.gameObject.SetActive(PersistenceManager.Instance.CurrentChallenge != null && PersistenceManager.Instance.CurrentChallenge.imWinner());
    }

    /// <summary>
    /// Puts the reflection back on the default layers that OnEnable replaced.
    /// </summary>
    public override void OnDisable()
    {
        _Reflexion.SendMessage("ChangeLayerReflex", _DefaultReflectLayer);
    }

    /// <summary>
    /// With no challenge, or a challenge without a GameEvent, the current screen is replaced by the
    /// multiplayer screen. Otherwise the event screen for that GameEvent is shown.
    /// </summary>
    protected override void Back()
    {
        // play menu back sound
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX);
        
        // member result screen is visible or has been visible. So go back to the current dashboard
        if (PersistenceManager.Instance.CurrentChallenge == null || string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
        {
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
        }
        else
        {
            Screen_ActiveEventsBehaviour.ShowScreen(PersistenceManager.Instance.CurrentChallenge != null ? PersistenceManager.Instance.CurrentChallenge.GameEvent : string.Empty);
        }
    }

    #endregion

    /// <summary>
    /// Each call moves _Percent back by deltaTime times _CameraSpeed, so a full pass over the path
    /// takes 1/_CameraSpeed seconds. For example, a speed of 0.5 takes 2 seconds. The camera runs
    /// from the path's end toward its start, and once _Percent reaches 0 it jumps back to 1 and the
    /// pass starts again.
    /// </summary>
    void MovingCamera()
    {
        Vector3 _newPosition = Vector3.zero;
        _Percent -= Time.deltaTime * _CameraSpeed;
        _CameraPath.EvaluateUsingDistance(_Percent * _CameraPath.GetPathLength(), out _newPosition);
        _Camera.transform.position = _newPosition;
        _Camera.transform.LookAt(_CamLook);
        if (_Percent <= 0)
            _Percent = 1.0f;
    }

    /// <summary>
    /// Places the camera at a fixed point and turns it toward _CamLook.
    /// </summary>
    void SetCamera(Transform CamPosition)
    {
        _Camera.transform.position = CamPosition.position;
        _Camera.transform.LookAt(_CamLook);
    }
    /// <summary>
    /// Sets the multiplayer result flags and turns off the first five tutorial entries before
    /// pushing a result screen chosen by the challenge's game string. isChallengerDetails chooses
    /// between ChallengerResult and ChallengedResult for triples and 21. For any game string not
    /// listed, the flags are still changed but no screen is pushed.
    /// </summary>
    void _ShowGameDetailsScreen(bool isChallengerDetails)
    {
        PersistenceManager.Instance.MultiplayerResult = true;
        PersistenceManager.Instance.Multiplayer = true;

        // Exactly five tutorial entries are cleared, so TutorialEnabled must hold at least five
        // items.
        for (int i = 0; i < 5; i++)
        {
            PersistenceManager.Instance.TutorialEnabled[i] = false;
        }

        RalreVio.Challenge challenge = PersistenceManager.Instance.CurrentChallenge;

        // check the game type to determine the screen that needs to be displayed. 
        if (challenge.Game.Equals("triples"))
        {
            BasketballGame3PShootout.ResultStats result = new BasketballGame3PShootout.ResultStats();
            result.deserialize(isChallengerDetails ? challenge.ChallengerResult : challenge.ChallengedResult);

            // Stats are handed to the target screen before GotoScreen, so they are in place when
            // it is shown.
            SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.IndResult).GetComponent<Screen_ResultsBehaviour>().setStats(result);
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.IndResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top);
        }
        else if (challenge.Game.Equals("21"))
        {
            BasketballGame21.ResultStats result = new BasketballGame21.ResultStats();
            result.deserialize(isChallengerDetails ? challenge.ChallengerResult : challenge.ChallengedResult);

            // The 21 results screen also takes a nickname, taken from the same side as the result.
            SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.Result21).GetComponent<Screen_21ResultsBehaviour>().PlayerNickName = isChallengerDetails ? challenge.ChallengerName : challenge.ChallengedName;
            SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.Result21).GetComponent<Screen_21ResultsBehaviour>().setStats(result);
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Result21, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top);
        }
        else if (challenge.Game.Equals("mates"))
        {
            // For dunks, ChallengedResult is always read whatever isChallengerDetails says. It
            // carries two stat entries, and when the local user is the challenger they are swapped
            // into a fresh ResultStats through CopyFrom, so the order depends on the local user's
            // role and not on which button was pressed.
            BasketballGameDunkContest.ResultStats result = new BasketballGameDunkContest.ResultStats();
            result.deserialize(challenge.ChallengedResult);
            if (SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
            {
                BasketballGameDunkContest.ResultStats auxResult = new BasketballGameDunkContest.ResultStats();
                auxResult._stats[0].CopyFrom(result._stats[1]);
                auxResult._stats[1].CopyFrom(result._stats[0]);
                result = auxResult;
            }
            SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ResultDunkContestVS).GetComponent<Screen_DunkResultVSBehaviour>().setStats(result);
            SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ResultDunkContestVS, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top);
        }
        else if (challenge.Game.Equals("ultimaPosesion"))
        {
			// For last possession, ChallengerResult is replayed through the tactics screen, its
			// last step is selected, and that step's _resultStats feed the result screen, so both
			// detail buttons show the same data.
			Screen_LastPossessionTacticsBehaviour tacticScreen = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TacticsLastPossession).GetComponent<Screen_LastPossessionTacticsBehaviour>();
			tacticScreen.ProcessStoredActions( PersistenceManager.Instance.CurrentChallenge.ChallengerResult );
			tacticScreen.SetSelectedStep( tacticScreen.GetNumStepActions() - 1);
            Screen_LastPossessionTacticsBehaviour.StepActions lastStepActions = tacticScreen.GetStepActions( tacticScreen.GetNumStepActions() - 1 );

			SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ResultLastPossession).GetComponent<Screen_LastPossessionResultsBehaviour>().setStats( lastStepActions._resultStats );
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ResultLastPossession, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top);
        }
    }

	// Button callback functions
	private void OnClickMyDetailsButton(GameObject go)
	{
		Debug.Log("OnClickMyDetailsButton");
		
		// play button select sound
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);
		
        // Passes true when the local user is the challenger, so the local user's own result is
        // shown.
        this._ShowGameDetailsScreen(SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger));
	}
	
	/// <summary>
	/// The negated check picks the opposite side from OnClickMyDetailsButton, which shows the
	/// opponent's result.
	/// </summary>
	private void OnClickTheirDetailsButton(GameObject go)
	{
        // important: this called only in multiplayer mode. 
		Debug.Log("OnClickTheirDetailsButton");
		
		// play button select sound
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);

        // display the opponent results screen
        this._ShowGameDetailsScreen(!SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger));
	}

	private void OnClickBack(GameObject go)
	{
		Back();
	}

	/// <summary>
	/// Shows loading, stops menu music and clears MultiplayerResult before requesting a new
	/// challenge. The opponent is the Challenger when the local user is the Challenged, and the
	/// Challenged otherwise. Game and GameEvent are reused from the current challenge.
	/// </summary>
	private void OnClickRematch(GameObject go)
	{
		_loading.SetActive(true);
		SingletonComponent<AudioManager>.Instance.StopChannel(GlobalParams._sndChannelMenuMusic);
		
        // i already know the result - dont need to display it
        PersistenceManager.Instance.MultiplayerResult = false;
        // get the opponent name
        string name =  SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenged) ?
			PersistenceManager.Instance.CurrentChallenge.Challenger :
			PersistenceManager.Instance.CurrentChallenge.Challenged;
		// create a challenge
		GameManager.Instance.StartChallenge(
			name,
			PersistenceManager.Instance.CurrentChallenge.Game,
			PersistenceManager.Instance.CurrentChallenge.GameEvent,
			ChallengeManager.eChallengeType.UserId);
	}

	/// <summary>
	/// Plays the click sound and hands this screen to the Facebook confirmation flow;
	/// OnClickTwitter below does the same with the Twitter flow.
	/// </summary>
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
    /// Shared fill step for every game type. It deserializes both sides' stats when both are given,
    /// then sets names, team logos, the 3D player and its animation, colors, the feedback text and
    /// the camera spot. "Owner" means the local user is the challenger, which decides whether
    /// ChallengerResult or ChallengedResult counts as "mine".
    /// </summary>
    void fillWithGenericStuff(IResultStats myStats, IResultStats theirStats)
    {
        bool isOwnerOfTheChallenge = 
            Framework.Utils.SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.
            itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger);

        Challenge challenge = PersistenceManager.Instance.CurrentChallenge;
        // If either argument is null, both are skipped; fillWithLP passes null for both and reads
        // its stats elsewhere.
        if (myStats != null && theirStats != null)
        {
            myStats.deserialize(isOwnerOfTheChallenge ? challenge.ChallengerResult : challenge.ChallengedResult);
            theirStats.deserialize(isOwnerOfTheChallenge ? challenge.ChallengedResult : challenge.ChallengerResult );
        }

        _myName.text = isOwnerOfTheChallenge ? challenge.ChallengerName : challenge.ChallengedName;
        _theirName.text = isOwnerOfTheChallenge ? challenge.ChallengedName : challenge.ChallengerName;

        _myTeam.spriteName = TeamsData.Instance.getTeam( isOwnerOfTheChallenge ? challenge.ChallengerTeam : challenge.ChallengedTeam ).Logo;
        _otherTeam.spriteName = TeamsData.Instance.getTeam( isOwnerOfTheChallenge ? challenge.ChallengedTeam : challenge.ChallengerTeam ).Logo;

        Team t = TeamsData.Instance.getTeam( isOwnerOfTheChallenge ? challenge.ChallengerTeam : challenge.ChallengedTeam );
        // The 3D player object is sent only the local user's team.
        _3Dplayer.SendMessage("changePlayers", t);

        // activate winning/losing players and start animations
        Transform playerToDisplay = GameObjectUtils.SearchForChildByTransform(_3Dplayer.transform,
                         isOwnerOfTheChallenge ? challenge.ChallengerPlayer.PrefabName : challenge.ChallengedPlayer.PrefabName);
        // The local user's model is turned on and moved to the spawn point; its Animator gets the
        // "Result" bool set to the win state.
        playerToDisplay.gameObject.SetActive(true);
        playerToDisplay.transform.position = _PlayerSpawn.position;

        Animator anim = playerToDisplay.gameObject.GetComponent<Animator>();
        anim.SetBool("Result", challenge.imWinner() );

        // determine which ones won
        bool win = RalreVio.PersistenceManager.Instance.CurrentChallenge.imWinner();

		// Cards are tinted in opposite colors: winning turns the local card to the winner color
		// and the opponent's to the loser color, and losing does the reverse.
		_myCard.GetComponent<UISprite>().color = win ? this._winnerColor : this._loserColor;
		_otherCard.GetComponent<UISprite>().color = win ? this._loserColor : this._winnerColor;

		_FeedbackMsg.color = win ? _winnerColor : _loserColor;
		_FeedbackMsg.text = win ? Localization.Get("_WIN") : Localization.Get("_VANQUISH");

        if (win)
            SetCamera(_CamPosWinner);
        else
            SetCamera(_CamPosLosser);

		_DetailTint.color = win ? this._windetail: this._loserdetail;
		_Contenedor.color = win ? this._windetail : this._loserdetail;
	}

	/// <summary>
	/// The 3-point result reads its top-level fields directly, with successful shots as the baskets
	/// figure.
	/// </summary>
	void fillWith3P()
	{
        BasketballGame3PShootout.ResultStats myStats = new BasketballGame3PShootout.ResultStats();
        BasketballGame3PShootout.ResultStats theirStats = new BasketballGame3PShootout.ResultStats();
        fillWithGenericStuff(myStats, theirStats);

        _MyPoints.text = myStats._strFinalScore;
        _MyCoins.text = myStats._strFinalCredits;
        _MyBaskets.text = myStats._nShotsSuccess.ToString() ;
        _theirPoints.text = theirStats._strFinalScore;
        _theirCoins.text = theirStats._strFinalCredits;
		_theirBaskets.text= theirStats._nShotsSuccess.ToString() ;
	}

	/// <summary>
	/// For 21, each side's result is read from its first stat entry, _stats[0].
	/// </summary>
	void fillWith21()
	{
        BasketballGame21.ResultStats myStats = new BasketballGame21.ResultStats();
        BasketballGame21.ResultStats theirStats = new BasketballGame21.ResultStats();
        fillWithGenericStuff(myStats, theirStats);

        _MyPoints.text = myStats._stats[0]._strFinalScore;
        _MyCoins.text = myStats._stats[0]._strFinalCredits;
        _MyBaskets.text = myStats._stats[0]._nShotsSuccess.ToString();
        _theirPoints.text = theirStats._stats[0]._strFinalScore;
        _theirCoins.text = theirStats._stats[0]._strFinalCredits;
        _theirBaskets.text = theirStats._stats[0]._nShotsSuccess.ToString();
	}

    /// <summary>
    /// The baskets label counts, for each side, how many of the first three dunks have no phase
    /// marked Fail. For example, if dunk 1 has no failed phase, dunk 2 failed phase 2 and dunk 3
    /// has no failed phase, the count is 2.
    /// </summary>
    void fillWithDunk()
    {
        BasketballGameDunkContest.ResultStats myStats = new BasketballGameDunkContest.ResultStats();
        BasketballGameDunkContest.ResultStats theirStats = new BasketballGameDunkContest.ResultStats();
        fillWithGenericStuff(myStats, theirStats);

        int dunkSuccess = 0;
        for (int i = 0; i < 3; ++i)
        {
            if (myStats._stats[0]._aDunkStats[i]._resultPhase1 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail &&
                myStats._stats[0]._aDunkStats[i]._resultPhase2 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail &&
                myStats._stats[0]._aDunkStats[i]._resultPhase3 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail)
                ++dunkSuccess;
        }

        int dunkSuccessOther = 0;
        for (int i = 0; i < 3; ++i)
        {
            if (theirStats._stats[0]._aDunkStats[i]._resultPhase1 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail &&
                theirStats._stats[0]._aDunkStats[i]._resultPhase2 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail &&
                theirStats._stats[0]._aDunkStats[i]._resultPhase3 != BasketballGameDunkContest.ResultStats.DunkStats.PhaseResult.Fail)
                ++dunkSuccessOther;
        }

        _MyPoints.text = myStats._stats[0]._strFinalScore;
        _MyCoins.text = myStats._stats[0]._strFinalCredits;
        _MyBaskets.text = dunkSuccess.ToString();
        _theirPoints.text = theirStats._stats[0]._strFinalScore;
        _theirCoins.text = theirStats._stats[0]._strFinalCredits;
        _theirBaskets.text = dunkSuccessOther.ToString();
    }

	/// <summary>
	/// Both stat arguments are null, so fillWithGenericStuff sets only names, logos, model, colors
	/// and camera. Scores come from the last step of a replay of ChallengerResult. Baskets are
	/// fixed at "0". Entry 0 belongs to the challenger and entry 1 to the challenged, so a local
	/// user who was challenged gets pMy 1 and pOther 0.
	/// </summary>
	public void fillWithLP()
	{
		fillWithGenericStuff(null, null);
		Screen_LastPossessionTacticsBehaviour tacticScreen = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TacticsLastPossession).GetComponent<Screen_LastPossessionTacticsBehaviour>();
		tacticScreen.ProcessStoredActions( PersistenceManager.Instance.CurrentChallenge.ChallengerResult );
		Screen_LastPossessionTacticsBehaviour.StepActions lastStepActions = tacticScreen.GetStepActions( tacticScreen.GetNumStepActions() - 1 );
		
		_MyBaskets.text= "0" ;
		_theirBaskets.text= "0" ;
		// When switching to LP stats will be from challenger or challended
		bool isOwnerOfTheChallenge = SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger);
		int pMy = (isOwnerOfTheChallenge) ? 0 : 1;
		int pOther = (isOwnerOfTheChallenge) ? 1 : 0;
		_MyPoints.text = lastStepActions._resultStats._stats[pMy]._strFinalScore;
		_MyCoins.text = lastStepActions._resultStats._stats[pMy]._strFinalCredits;
		_theirPoints.text = lastStepActions._resultStats._stats[pOther]._strFinalScore;
		_theirCoins.text = lastStepActions._resultStats._stats[pOther]._strFinalCredits;
	}
}
