/*
 * Drives the dunk contest heads-up display. Its properties let the game logic set labels, sprites,
 * bars and feedback, and its button callbacks forward to the current BasketballGameDunkContest.
 * The score setters only record a start value, a target and a countdown. Update then eases the
 * displayed number toward the target over SCOREUPDATE_DURATION of RealTime. OnEnable zeroes both
 * counters and sets their timers to -1, which means idle. Update also mirrors the game's
 * repetition state onto the inputs. Once OnExitToMainMenu raises the exit flag, Update hands
 * result stats to a results screen, navigates there and closes the game screen.
 */
using UnityEngine;
using System;
using Framework.GUI;
using Framework.Utils;
using RalreVio;
using ScreenActions = Framework.GUI.ScreenActions;

public class Screen_DunkContestHUDBehaviour : ScreenBehaviour
{
    /// <summary>
    /// Each non-empty value maps to one of the three configured segment sprite names in
    /// IconFeedback. ICON_EMPTY is also what the getter returns when the sprite matches none of
    /// them.
    /// </summary>
    public enum FeedbackIcon
    {
        ICON_EMPTY,
        ICON_RUN,
        ICON_JUMP,
        ICON_DUNK,
    }


	/// <summary>
	/// Chooses which of the three configured colors SetPhaseIcon applies to a phase's sprite, frame
	/// and label effect.
	/// </summary>
	public enum PhaseIcon
	{
		ICON_DISABLED,
		ICON_FAILED,
		ICON_SUCCESS
	}

	/// <summary>
	/// Seconds a displayed score takes to count from its old value to its new one; the score
	/// setters restart their timers at this value.
	/// </summary>
	private const float SCOREUPDATE_DURATION = 0.5f;

    [SerializeField]
    private UILabel _PlayerName;
    [SerializeField]
    private UILabel _Player2Name;
    [SerializeField]
    private UILabel _GlobalScore;
    [SerializeField]
    private UILabel Player1Score;
    [SerializeField]
    private UILabel Player2Score;
    [SerializeField]
    private UILabel _ChronometerTime;
    [SerializeField]
    private UISprite _ChronometerFill;

    [SerializeField]
    private UISprite SpritePhase1;
    [SerializeField]
    private UISprite SpritePhase2;
    [SerializeField]
    private UISprite SpritePhase3;
    
    [SerializeField]
    private UISprite FramePhase1;
    [SerializeField]
    private UISprite FramePhase2;
    [SerializeField]
    private UISprite FramePhase3;

    [SerializeField]
    private UILabel LabelPhase1;
    [SerializeField]
    private UILabel LabelPhase2;
    [SerializeField]
    private UILabel LabelPhase3;

    [SerializeField]
    private UISprite Player1Dunk1;
    [SerializeField]
    private UISprite Player1Dunk2;
    [SerializeField]
    private UISprite Player1Dunk3;
    
    [SerializeField]
    private UISprite Player2Dunk1;
    [SerializeField]
    private UISprite Player2Dunk2;
    [SerializeField]
    private UISprite Player2Dunk3;

    /// <summary>
    /// Indexed directly by the colorResult argument of SetDunkResult, so that argument must lie
    /// within the array's length.
    /// </summary>
    [SerializeField]
    private Color[] DunkColors;

    [SerializeField]
    private Color ColorPhaseDisabled;
    [SerializeField]
	private Color ColorPhaseFail;
    [SerializeField]
	private Color ColorPhaseSuccess;


    [SerializeField]
    private GameObject _LeftBarRoot;
    [SerializeField]
    private Slamdunk_PercentBar _DifficultyBar;

    
    [SerializeField]
    private GameObject _RunBarRoot;
    [SerializeField]
    private Slamdunk_RunBar _RunBar;

    [SerializeField]
    private InputRunMinigame    _InputRunBar;
    [SerializeField]
    private InputGestureMinigame _InputGestures;
    
    [SerializeField]
    private UILabel _BarScore;
    
    [SerializeField]
    private GameObject _GesturePreviewWindowRoot;
    [SerializeField]
    private GameObject _GesturePreviewObject;
    [SerializeField]
    private GameObject _GesturePreviewFrame;

    [SerializeField]
    private UILabel _labelFeedbackPoints;
    [SerializeField]
    private UILabel _labelFeedbackMessage;
    [SerializeField]
    private UISprite _spriteFeedbackIcon;

    [SerializeField]
	private float _scoreTIME;
    [SerializeField]
    private GameObject _animationScore;

    [SerializeField]
    private ParticleSystem _ScoreParticle;
    [SerializeField]
    private UILabel _timeAnimation;

    /// <summary>
    /// The getter of IconFeedback compares the current sprite name against the segment names in
    /// order, so if two of these strings were equal the getter would report the earlier icon.
    /// </summary>
    [SerializeField]
    private string _FeedbackSpriteEmpty;
    [SerializeField]
    private string _FeedbackSpriteDunkSegment1;
    [SerializeField]
    private string _FeedbackSpriteDunkSegment2;
    [SerializeField]
    private string _FeedbackSpriteDunkSegment3;

    [SerializeField]
    private GameObject _repetition;
    [SerializeField]
    private GameObject _repetitionButton;

    [SerializeField]
    private UILabel LabelCameraNumber;

    [SerializeField]
    private UILabel LabelDunkNumber;

    [SerializeField]
	private GameObject DunkPerfectCheckBox;
    [SerializeField]
	private GameObject DunkRealtimeCheckBox;

    public string PlayerName
    {
        get { return _PlayerName.text; }
        set { _PlayerName.text = value; }
    }

    public string Player2Name
    {
        get { return _Player2Name.text; }
        set { _Player2Name.text = value; }
    }

    /// <summary>
    /// Start is the number on screen when an animation began and End is its target. Each timer
    /// counts down from SCOREUPDATE_DURATION, and a negative timer means no animation is running.
    /// </summary>
    int _nScoreStart, _nScoreEnd;
    int _nScoreStart2, _nScoreEnd2;
	float _fScoreTimer, _fScoreTimer2;

	/// <summary>
	/// The getter parses the label, so mid-animation it returns the number currently shown, not the
	/// target. A negative value hides both player-one labels and leaves the target untouched.
	/// Setting the current target again does not restart the count. Example: with 40 shown, setting
	/// 100 gives start 40, end 100 and a timer of 0.5.
	/// </summary>
	public int GlobalScore
	{
		get{ return int.Parse( _GlobalScore.text ); }
		set
		{
			if (value < 0)
			{
				_GlobalScore.gameObject.SetActive(false);
				Player1Score.gameObject.SetActive(false);
			}
			else
			{
				_GlobalScore.gameObject.SetActive(true);
				Player1Score.gameObject.SetActive(true);
				if( value != _nScoreEnd )
				{
					_nScoreStart = int.Parse( _GlobalScore.text );
					_nScoreEnd = value;
					_fScoreTimer = SCOREUPDATE_DURATION;
				}
			}
		}
	}

	/// <summary>
	/// Same scheme as GlobalScore for the second player, except a negative value hides only
	/// Player2Score.
	/// </summary>
	public int GlobalScore2
	{
		get{ return int.Parse( Player2Score.text ); }
		set
		{
			if (value < 0)
			{
				Player2Score.gameObject.SetActive(false);
			}
			else
			{
				Player2Score.gameObject.SetActive(true);
				if( value != _nScoreEnd2 )
				{
					_nScoreStart2 = int.Parse( Player2Score.text );
					_nScoreEnd2 = value;
					_fScoreTimer2 = SCOREUPDATE_DURATION;
				}
			}
		}
	}

    public bool RepetitionMode
    {
        get {return _repetition.activeSelf; }
        set { _repetition.SetActive(value); }
    }
    
    /// <summary>
    /// The value is stored inverted: setting 0.25 gives a fillAmount of 0.75, and the getter then
    /// returns 0.75 rather than the value that was set. At zero the scale tween plays in reverse
    /// and the sprite is hidden; otherwise the sprite is shown and the tween plays forward.
    /// </summary>
    public float ChronometerFill
    {
        get { return _ChronometerFill.fillAmount; }
        set 
        {
            _ChronometerFill.fillAmount = 1 - value;
            if (Mathf.Approximately(value, 0))
            {
                TweenScale t = _ChronometerFill.GetComponent<TweenScale>();
                t.PlayReverse();
                _ChronometerFill.gameObject.SetActive(false);
            }
            else
            {
                _ChronometerFill.gameObject.SetActive(true);
                TweenScale t = _ChronometerFill.GetComponent<TweenScale>();
                t.PlayForward();
            }
        }
    }

    public float ChronometerTime
    {        
        set
        {
            // Two integer digits and two decimals, with dots turned into colons, e.g. 7.5 becomes
            // "07.50" and then "07:50".
            _ChronometerTime.text = string.Format("{0:00.00}", value).Replace(".", ":");
            if (Mathf.Approximately(value, 0))
                _ChronometerTime.gameObject.SetActive(false);
            else
                _ChronometerTime.gameObject.SetActive(true);

            // The warning copy of the time shows only while strictly between 0 and 5 seconds
            // remain.
            if (value < 5 && value > 0)
            {
                _timeAnimation.gameObject.SetActive(true);
                _timeAnimation.text = _ChronometerTime.text;
            }

            else
                _timeAnimation.gameObject.SetActive(false);
                        
        }
    }

    public GameObject DifficultyBarRoot
    {
        get { return _LeftBarRoot;}   
    }

    /// <summary>
    /// Moves the fail boundary while keeping the sum of fail and good, the perfect threshold,
    /// fixed. Example: fail 0.3 and good 0.4 (sum 0.7); setting 0.5 gives fail 0.5 and good 0.2.
    /// The getter returns PercentFail, where the OK zone begins.
    /// </summary>
    public float DifficultyBarPercentOK
    {
        get { return _DifficultyBar.PercentFail; }
        set 
        {
            float okperfect = _DifficultyBar.PercentFail + _DifficultyBar.PercentGood;

            _DifficultyBar.PercentFail = value;
            _DifficultyBar.PercentGood = okperfect - value;
        }
    }

    /// <summary>
    /// The perfect threshold is the cumulative fail plus good, and setting it changes only good.
    /// Example: with fail 0.3, setting 0.9 gives good 0.6. This setter and DifficultyBarPercentOK
    /// each preserve the other's boundary, so they can be set in either order.
    /// </summary>
    public float DifficultyBarPercentPerfect
    {
        get { return _DifficultyBar.PercentFail + _DifficultyBar.PercentGood; }
        set { _DifficultyBar.PercentGood = value - _DifficultyBar.PercentFail; }
    }

    public float GameBarPercent
    {
        get { return _DifficultyBar.PercentGameDunk; }
        set 
        {
            _DifficultyBar.PercentGameDunk = value;
        }
    }

    public string DifficultyBarScore
    {
        get { return _BarScore.text; }
        set { _BarScore.text = value; }
    }

    public GameObject RunBarRoot
    {
        get { return _RunBarRoot; }
    }
        
    public InputRunMinigame InputRunBar
    {
        get { return _InputRunBar; }
    }

    public InputGestureMinigame InputGestures
    {
        get { return _InputGestures; }
    }
    
    public float OKRunPercent
    {
        get { return _RunBar.PercentGood; }
        set { _RunBar.PercentGood = value; }
    }

    public float PerfectRunPercent
    {
        get { return _RunBar.PercentPerfect; }
        set { _RunBar.PercentPerfect = value; }
    }

    public float RunPercent
    {
        get { return _RunBar.PercentRun; }
        set { _RunBar.PercentRun = value; }
    }

    /// <summary>
    /// An empty label reads as 0, and any other text must parse as an integer. A negative value
    /// clears the label without animating. A non-negative value plays the score animation and
    /// copies the number onto the animated label.
    /// </summary>
    public int FeedbackPoints
    {
        get
        {
            if( _labelFeedbackPoints.text.Length == 0 )
            {
                return 0;
            }
            return int.Parse( _labelFeedbackPoints.text );
        }
        set
        {
            if( value < 0 )
            {
                _labelFeedbackPoints.text = string.Empty;
            }
            else
            {
                _labelFeedbackPoints.text = value.ToString();
                _animationScore.GetComponent<Animation>().Play();
                _animationScore.GetComponent<UILabel>().text = value.ToString();
            }


            
		}
	}
	
    public string FeedbackText
    {
        get { return _labelFeedbackMessage.text; }
        set { _labelFeedbackMessage.text = value; }
    }

    public Color FeedbackPointsColor
    {
        get { return _labelFeedbackPoints.color; }
        set { _labelFeedbackPoints.color = value; }
    }

    public Color FeedbackTextColor
    {
        get { return _labelFeedbackMessage.color; }
        set { _labelFeedbackMessage.color = value; }
    }

    /// <summary>
    /// Reverse-maps the current sprite name to an icon.
    /// </summary>
    public FeedbackIcon IconFeedback
    {
        get
        {
            if(_spriteFeedbackIcon.spriteName == _FeedbackSpriteDunkSegment1)
            {
                return FeedbackIcon.ICON_RUN;
            }
            else if( _spriteFeedbackIcon.spriteName == _FeedbackSpriteDunkSegment2 )
            {
                return FeedbackIcon.ICON_JUMP;
            }
            else if( _spriteFeedbackIcon.spriteName == _FeedbackSpriteDunkSegment3 )
            {
                return FeedbackIcon.ICON_DUNK;
            }

            return FeedbackIcon.ICON_EMPTY;
        }
        set
        {
            if( value == FeedbackIcon.ICON_RUN )
            {
                _spriteFeedbackIcon.spriteName = _FeedbackSpriteDunkSegment1;
            }
            else if( value == FeedbackIcon.ICON_JUMP )
            {
                _spriteFeedbackIcon.spriteName = _FeedbackSpriteDunkSegment2;
            }
            else if( value == FeedbackIcon.ICON_DUNK )
            {
                _spriteFeedbackIcon.spriteName = _FeedbackSpriteDunkSegment3;
            }
            else
            {
                _spriteFeedbackIcon.spriteName = _FeedbackSpriteEmpty;
            }
        }
    }

    public GameObject GesturePreviewWindowRoot
    {
        get { return _GesturePreviewWindowRoot; }
    }

    public GameObject GesturePreviewObject
    {
        get { return _GesturePreviewObject; }
    }

    public GameObject GesturePreviewFrame
    {
        get { return _GesturePreviewFrame; }
    }

	public bool DebugDunkPerfectEnabled {
		get {return DunkPerfectCheckBox.activeSelf ;}
	}

	public bool DebugDunkRealTimeEnabled {
		get {return DunkRealtimeCheckBox.activeSelf ;}
	}

	/// <summary>
	/// On losing focus the game is paused and the pause dialog shown. The paused check keeps an
	/// already paused game from being toggled back to running.
	/// </summary>
	void OnApplicationFocus( bool focusStatus )
	{
		if (!focusStatus && !BasketballGame.GetCurrentGame().IsGamePaused()) 
			{
			BasketballGame.GetCurrentGame().TogglePauseGame();
			Screen_Pause.ShowDialog();
					
			}
	}
	
	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();
		
		// Hooks the skip button by its object name, so the button must keep that name for skipping
		// to work.
		RegisterOnClickEvent("Btn_SkipRepetition", OnClickSkipRepetition);
	}	

    /// <summary>
    /// Raised by OnExitToMainMenu and cleared only when GotoScreen returns true. Until then, Update
    /// retries the result transition every frame.
    /// </summary>
    bool _bExit = false;

    public override void Update()
    {
        base.Update();

        
        // The cast yields null when the current game is not a dunk contest; the repetition toggles
        // run only when it succeeds.
        BasketballGameDunkContest pCurrentGame = BasketballGame.GetCurrentGame() as BasketballGameDunkContest;

        if(pCurrentGame)
        {
            // During a repetition the skip button is shown and both input minigames are hidden.
            _repetitionButton.SetActive(pCurrentGame.IsRepetition());
            _InputRunBar.gameObject.SetActive(!pCurrentGame.IsRepetition());
            _InputGestures.gameObject.SetActive(!pCurrentGame.IsRepetition());
        }
              
        // While the timer is non-negative the count is animating. Example: start 40, end 100, 0.2
        // s elapsed leaves a timer of 0.3, so f = 0.4 and the label shows 64. On the frame the
        // timer reaches zero, the final value is shown and the pulse animation and particle play
        // once. After that the timer stays negative, so the else branch just keeps the text at the
        // target.
        if (_fScoreTimer >= 0)
        {
            _fScoreTimer -= RealTime.deltaTime;

            if (_fScoreTimer <= 0)
            {
                _GlobalScore.text = Mathf.RoundToInt(_nScoreEnd).ToString();
                Animation a = _GlobalScore.gameObject.GetComponent<Animation>();
                Player1Score.text = _GlobalScore.text;
                a.Play();
                _ScoreParticle.Play();
            }
            else
            {
                float f = Mathf.Clamp01((SCOREUPDATE_DURATION - _fScoreTimer) / SCOREUPDATE_DURATION);
                _GlobalScore.text = Mathf.RoundToInt(Mathf.Lerp(_nScoreStart, _nScoreEnd, f)).ToString();
                Player1Score.text = _GlobalScore.text;
            }
        }
        else
        {
            _GlobalScore.text = Mathf.RoundToInt(_nScoreEnd).ToString();
            Player1Score.text = _GlobalScore.text;
        }

        // Same countdown for the second player, without the pulse or particle at the end.
        if (_fScoreTimer2 >= 0)
        {
            _fScoreTimer2 -= RealTime.deltaTime;

            if (_fScoreTimer2 <= 0)
            {
                Player2Score.text = Mathf.RoundToInt(_nScoreEnd2).ToString();
            }
            else
            {
                float f = Mathf.Clamp01((SCOREUPDATE_DURATION - _fScoreTimer2) / SCOREUPDATE_DURATION);
                Player2Score.text = Mathf.RoundToInt(Mathf.Lerp(_nScoreStart2, _nScoreEnd2, f)).ToString();
            }
        }
        else
        {
            Player2Score.text = Mathf.RoundToInt(_nScoreEnd2).ToString();
        }

        // Steps the score particle by hand using RealTime's frame time, including child systems
        // and without restarting it.
        _ScoreParticle.Simulate(RealTime.deltaTime, true, false);

        // Camera and dunk indices are zero-based in the game and shown one-based.
        LabelCameraNumber.text = (pCurrentGame.GetCameraIndex() + 1).ToString();
        LabelDunkNumber.text = (pCurrentGame.GetDunkIndex() + 1).ToString();

        if (_bExit)
        {
			BasketballGameDunkContest.ResultStats stats = pCurrentGame.GetFinalResultStats (1.0f, true, false);

            if (!pCurrentGame.IsRepetition())
            {
                // A second-player final score of -1 marks a single-player contest, whose stats go
                // to the plain results screen; otherwise they go to the versus screen.
                if (stats._stats[1]._nFinalScore == -1)
                {
                    Screen_DunkResultsBehaviour pScreenBehaviour = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ResultDunkContest).GetComponent<Screen_DunkResultsBehaviour>();
                    pScreenBehaviour.setStats(stats);
                }

                else
                {
                    Screen_DunkResultVSBehaviour pScreenBehaviour = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ResultDunkContestVS).GetComponent<Screen_DunkResultVSBehaviour>();
                    pScreenBehaviour.setStats(stats);
                }
            }

            else if(stats == null)
            {
                // In a repetition with no final stats, the repetition stats are sent to the
                // single-player results screen instead.
                stats = pCurrentGame.GetIAOrRepetitionStats();
                Screen_DunkResultsBehaviour pScreenBehaviour = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ResultDunkContest).GetComponent<Screen_DunkResultsBehaviour>();
                pScreenBehaviour.setStats(stats);
            }

            // Navigation picks its target by the same second-player test. The exit flag is cleared
            // only if GotoScreen reports success.
            if (stats._stats[1]._nFinalScore == -1)
            {
                if (SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ResultDunkContest,
                                                                        0,
                                                                        ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All,
                                                                        1,
                                                                        ScreenActions.GotoScreenInfo.ModalMode.None,
                                                                        -1))
                {
                    _bExit = false;
                }
            }

            else if (SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ResultDunkContestVS,
                                                                        0,
                                                                        ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All,
                                                                        1,
                                                                        ScreenActions.GotoScreenInfo.ModalMode.None,
                                                                        -1))
            {
                _bExit = false;
            }
            
            // The game screen is closed on every frame the exit flag is raised, whether or not
            // navigation succeeded.
            SingletonComponent<GameScreenManager>.Instance.CloseScreen(SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.GameDunkContest), 1);            
        }
    }

	
	/// <summary>
	/// Resets both displays and targets to zero. The timers are set to -1 so Update starts in the
	/// idle branch instead of animating.
	/// </summary>
	void OnEnable()
	{
		_GlobalScore.text = "0";
        Player1Score.text = "0";
        Player2Score.text = "0";

		_nScoreStart = 0;
        _nScoreEnd = 0;
        _nScoreStart2 = 0;
        _nScoreEnd2 = 0;
		_fScoreTimer = -1.0f;
        _fScoreTimer2 = -1.0f;
	}
	
	/// <summary>
	/// Toggles first and then shows the dialog only if the game is now paused, so the same button
	/// both pauses and resumes.
	/// </summary>
	public void OnTogglePauseButton()
	{
		BasketballGame.GetCurrentGame().TogglePauseGame();			

		if (BasketballGame.GetCurrentGame().IsGamePaused())
				Screen_Pause.ShowDialog();
	}
	
	/// <summary>
	/// Only raises the flag; the transition happens in the next Update. A cancelled game that is
	/// paused is unpaused first.
	/// </summary>
	public void OnExitToMainMenu(bool bGameCancelled)
	{
        _bExit = true;

				
		if ((bGameCancelled) && BasketballGame.GetCurrentGame().IsGamePaused())
			BasketballGame.GetCurrentGame().TogglePauseGame();
		
	}

    /// <summary>
    /// Phases are 0 to 2, and any other index changes nothing. ICON_DISABLED, like any value other
    /// than failed or success, keeps the disabled color. The label receives the color as its effect
    /// color, not its text color.
    /// </summary>
    public void SetPhaseIcon(int nPhase, PhaseIcon icon)
    {

        Color c = ColorPhaseDisabled;

        if (icon == PhaseIcon.ICON_FAILED)
        {
            c = ColorPhaseFail;
        }

        else if (icon == PhaseIcon.ICON_SUCCESS)
        {
            c = ColorPhaseSuccess;
        }

        if (nPhase == 0)
        {
            SpritePhase1.color = c;
            FramePhase1.color = c;
            LabelPhase1.effectColor = c;
        }

        else if (nPhase == 1)
        {
            SpritePhase2.color = c;
            FramePhase2.color = c;
            LabelPhase2.effectColor = c;
        }

        else if (nPhase == 2)
        {
            SpritePhase3.color = c;
            FramePhase3.color = c;
            LabelPhase3.effectColor = c;
        }

    }


    /// <summary>
    /// Player 1 selects the first row, and any other player number selects the second. dunkRef 1
    /// and 2 pick the first two slots, and every other value, including 0, picks the third.
    /// </summary>
    public void SetDunkResult(int player, int dunkRef, int colorResult)
    {
        
        if(player == 1)
        {
            if(dunkRef == 1)
            {
                Player1Dunk1.color = DunkColors[colorResult];
            }
           
            else if (dunkRef == 2)
            {
                Player1Dunk2.color = DunkColors[colorResult];
            }

            else 
            {
                Player1Dunk3.color = DunkColors[colorResult];
            }

        }

        else
        {

            if (dunkRef == 1)
            {
                Player2Dunk1.color = DunkColors[colorResult];
            }
            
            else if (dunkRef == 2)
            {
                Player2Dunk2.color = DunkColors[colorResult];
            }
           
            else 
            {
                Player2Dunk3.color = DunkColors[colorResult];
            }

        }

        
            
    }

    /// <summary>
    /// Ends the game through ExitGame(true) only while a repetition is playing; otherwise the click
    /// does nothing.
    /// </summary>
    public void OnClickSkipRepetition(GameObject go)
    {
        BasketballGameDunkContest pCurrentGame = BasketballGame.GetCurrentGame() as BasketballGameDunkContest;

        if (pCurrentGame.IsRepetition())
            pCurrentGame.ExitGame(true);
    }



	/// <summary>
	/// The camera and dunk buttons only forward to the game; Update then shows the resulting
	/// indices on the labels.
	/// </summary>
	public void OnClickCameraPlus()
	{
		BasketballGameDunkContest pCurrentGame = BasketballGame.GetCurrentGame() as BasketballGameDunkContest;
		pCurrentGame.HUDCameraNext();
	}
	
	public void OnClickCameraMinus()
	{
		BasketballGameDunkContest pCurrentGame = BasketballGame.GetCurrentGame() as BasketballGameDunkContest;
		pCurrentGame.HUDCameraPrevious();
	}
	
	public void OnClickDunkPlus()
	{
		BasketballGameDunkContest pCurrentGame = BasketballGame.GetCurrentGame() as BasketballGameDunkContest;
		pCurrentGame.HUDDunkNext();
	}

	public void OnClickDunkMinus()
	{
		BasketballGameDunkContest pCurrentGame = BasketballGame.GetCurrentGame() as BasketballGameDunkContest;
		pCurrentGame.HUDDunkPrevious();	
	}

    /// <summary>
    /// Flips the checkbox that DebugDunkPerfectEnabled reports.
    /// </summary>
    public void OnClickToggleDunkPerfect()
    {
		DunkPerfectCheckBox.SetActive(!DunkPerfectCheckBox.activeSelf);
    }
    
    /// <summary>
    /// Besides flipping the checkbox read by DebugDunkRealTimeEnabled, this resets the current dunk
    /// through HUDDunkReset.
    /// </summary>
    public void OnClickToggleDunkRealtime()
    {
		DunkRealtimeCheckBox.SetActive(!DunkRealtimeCheckBox.activeSelf);

		BasketballGameDunkContest pCurrentGame = BasketballGame.GetCurrentGame() as BasketballGameDunkContest;
		pCurrentGame.HUDDunkReset();
    }
}
