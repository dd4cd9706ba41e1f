/*
 * Drives the in-game HUD of a basketball screen by turning values from game code into widget
 * state: difficulty bands and a strength marker, direction arrows, a countdown, a chronometer,
 * score labels, ball sprites and feedback icons. Most properties write straight through to widgets
 * when set. Update runs the timed effects each frame: the failed-direction arrow blink, the camera
 * and multiplier halo pulses, the score count-up started by the Score setter, and the exit
 * transition raised by OnExitToMainMenu. Awake caches the bar heights and halo colours these rely
 * on. OnEnable resets the count-up state and reapplies the stored layout settings.
 */
using System;
using UnityEngine;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using RalreVio;

public class Screen_21HUDBehaviour : ScreenBehaviour
{
	/********************/
	/* PUBLIC & PRIVATE */
	/********************/
	[SerializeField] private UILabel _player1Name;
	[SerializeField] private UILabel _player2Name;

	[SerializeField] private UISprite _normalScoreDifficultyBar;
	[SerializeField] private UISprite _normalBuryDifficultyBar;
	[SerializeField] private UISprite _normalStrengthBar;
	[SerializeField] private UISprite _floatingScoreDifficultyBar;
	[SerializeField] private UISprite _floatingBuryDifficultyBar;
	[SerializeField] private UISprite _floatingStrengthBar;
	[SerializeField] private Color _DefaultBarColor;
	[SerializeField] private Color _CleanScoreBarColor;
	[SerializeField] private Color _ScoreBarColor;
	
	[SerializeField] private UISprite _horizontalBar;
	[SerializeField] private Color    _VeryBadColor;
	[SerializeField] private Color    _BadColor;
	[SerializeField] private Color    _GreatColor;
	[SerializeField] private float    _Indice_BadColor;
	[SerializeField] private float    _Indice_GreatColor;

	[SerializeField] private UISprite _countdownSpriteCanvas;
	[SerializeField] private UISprite _countdownSprite;
	[SerializeField] private GameObject _floatActualDirection;
	[SerializeField] private GameObject _normalActualDirection;
	[SerializeField] private GameObject _normalArrow;
	[SerializeField] private GameObject _floatingHUD;
	[SerializeField] private GameObject _normalHUD;

	[SerializeField] private UISprite _tapButton;
	[SerializeField] private UISprite _handIcon;

	[SerializeField] private Transform _shotBar;
	[SerializeField] private Transform _downBar;
	[SerializeField] private Transform _highBar;

	/// <summary>
	/// Full pixel heights for a difficulty value of 1. Awake copies both from the floating strength
	/// bar's height.
	/// </summary>
	private int _buryHeight;
	private int _scoreHeight;

	[SerializeField] private GameObject WaveDirectionFail;
	[SerializeField] private Color		FailColor;
	[SerializeField] private float		FailBlinkFrequency;
	[SerializeField] private float		FailBlinkDuration;
	/// <summary>
	/// Seconds of arrow blinking left. TriggerDirectionFailEffect sets it and Update counts it
	/// down.
	/// </summary>
	private float   _directionFailEffectTimer = 0f;
	private UIWidget _widgetArrow;

	/* independent object*/
	[SerializeField] private UIPanel _shotBarAlpha;

	/* effects*/
	[SerializeField] private UIWidget WidgetMultiplierHalo1;
	[SerializeField] private UIWidget WidgetMultiplierHalo2;
	[SerializeField] private float    MultiplierHaloBlinkFrequency;
	[SerializeField] private UIWidget WidgetCameraHalo1;
	[SerializeField] private UIWidget WidgetCameraHalo2;
	[SerializeField] private float    CameraHaloBlinkFrequency;
	[SerializeField] private UISprite[] _ballUISprites;
	[SerializeField] private UILabel _time;
	[SerializeField] private UILabel _P1Score;
	[SerializeField] private UILabel _P2Score;

	[SerializeField] private UILabel _score;
	/// <summary>
	/// Seconds a score count-up should last. The Score setter divides the gap by it to get a rate.
	/// </summary>
	[SerializeField] private float   _scoreTIME;
	[SerializeField] private ParticleSystem _ScoreParticle;
	private float _timeLeft;
	/// <summary>
	/// Count-up state: while the flag is true, Update moves _Score_Begin (the shown value) toward
	/// _Score_Prev (the target) by Sec_Time points per second.
	/// </summary>
	private bool _ScoreFlag = false;
	public float _Score_Prev = 0;
	public float _Score_Begin = 0;
	public float Sec_Time = 0;

	[SerializeField] private string[] _ballSprites;

	[SerializeField] private UIAnchor _anchorBottom;
	
	/* Feedback StrikeZone*/
	[SerializeField] private UILabel  _labelFeedbackPoints;
	[SerializeField] private UILabel  _labelFeedbackMessage;
	[SerializeField] private UISprite _spriteFeedbackIcon;

	[SerializeField] private string FeedbackSpriteEmpty;
	[SerializeField] private string FeedbackSpriteBalls1;
	[SerializeField] private string FeedbackSpriteBalls3;
	[SerializeField] private string FeedbackSpriteBalls5;
	[SerializeField] private string FeedbackSpriteBalls7;
	[SerializeField] private string FeedbackSpriteBalls9;
	[SerializeField] private string FeedbackComboTrail;
	[SerializeField] private string FeedbackComboFire;
	[SerializeField] private string FeedbackComboBlue;
	[SerializeField] private string FeedbackCamUP;
	[SerializeField] private string FeedbackCamPOV;
	[SerializeField] private string FeedbackCamTV;
	[SerializeField] private string FeedbackTap;

	[SerializeField] private GameObject     _animationScore;

	[SerializeField] private UISprite _camera1;
	[SerializeField] private UISprite _camera1Icon;
	[SerializeField] private UISprite _camera2;
	[SerializeField] private UISprite _camera2Icon;
	[SerializeField] private UISprite _camera3;
	[SerializeField] private UISprite _camera3Icon;
	private bool _bBlinkCamera;						// start to blink camera sprites
	private bool _bBlinkMultiplier;					// start to blink multiplier sprites
	private Color _colCameraHalo1;					// start value for halos
	private Color _colCameraHalo2;					// start value for halos
	private Color _colMultiplierHalo1;				// start value for halos
	private Color _colMultiplierHalo2;				// start value for halos
	/// <summary>
	/// Set by OnExitToMainMenu; Update keeps trying the screen change until it succeeds.
	/// </summary>
	private bool _exit;

    /* GTP countdown */
    public  int CountDown
	{
		// Shows digit sprites for 1 to 3 and the go sprite for 0, and hides both sprites for -1.
		// Any other value leaves the display as it was.
		set
		{
            if (value == -1)
            {
                _countdownSprite.gameObject.SetActive(false);
                _countdownSpriteCanvas.gameObject.SetActive(false);
            }
            else if (value == 0)
            {
                _countdownSprite.gameObject.SetActive(true);
                _countdownSpriteCanvas.gameObject.SetActive(true);
                _countdownSprite.spriteName = "Spr_4_Go";
            }
            else if (value == 1)
            {
                _countdownSprite.gameObject.SetActive(true);
                _countdownSpriteCanvas.gameObject.SetActive(true);
                _countdownSprite.spriteName = "Spr_1";
            }
            else if (value == 2)
            {
                _countdownSprite.gameObject.SetActive(true);
                _countdownSpriteCanvas.gameObject.SetActive(true);
                _countdownSprite.spriteName = "Spr_2";
            }
            else if (value == 3)
            {
                _countdownSprite.gameObject.SetActive(true);
                _countdownSpriteCanvas.gameObject.SetActive(true);
                _countdownSprite.spriteName = "Spr_3";
            }
        }
    }
    
	/* independent object*/
	public float ShotBarAlpha
	{
		get { return _shotBarAlpha.alpha; }
		set { _shotBarAlpha.alpha = value; }
    }

    /// <summary>
    /// Each set moves the colour only 5% toward the colour for the band the value falls in, so
    /// colour changes fade in over repeated sets. For example, with thresholds 0.3 and 0.7 a value
    /// of 0.5 drifts toward _BadColor.
    /// </summary>
    public float HorizontalBar
    {
        get { return _horizontalBar.fillAmount; }
        set
        {
        	_horizontalBar.fillAmount = value;
        	if ( value < _Indice_BadColor )
        	   _horizontalBar.color = Color.Lerp(_horizontalBar.color, _VeryBadColor, 0.05f);
        	else if ( value < _Indice_GreatColor )
        	   _horizontalBar.color = Color.Lerp(_horizontalBar.color, _BadColor, 0.05f);
        	else
            {
        	   _horizontalBar.color = Color.Lerp(_horizontalBar.color, _GreatColor, 0.05f);
            }
        }
    }
    
    /// <summary>
    /// Visibility of the horizontal bar's GameObject.
    /// </summary>
    public bool RunGame
    {
		get { return  (_horizontalBar.gameObject.activeSelf);}
		set { _horizontalBar.gameObject.SetActive(value); }
	}

    public bool LateralStrengthBar
	{
        get { return _normalHUD.activeSelf; }
		set { _normalHUD.SetActive(value); }
	}

    /// <summary>
    /// Puts the shot marker on the line from _downBar to _highBar (0 at bottom, 1 at top) and
    /// colours the fill by which band centred on 0.5 holds the value. The bury band is tested
    /// first. With BuryDifficulty 0.2 (0.4 to 0.6) and ScoreDifficulty 0.5 (0.25 to 0.75), 0.55
    /// gets the clean colour, 0.7 the score colour and 0.8 the default one.
    /// </summary>
    public float Strength
	{
		get { return  _normalStrengthBar.fillAmount;}
        set
        {
            _shotBar.position = Vector3.Lerp(_downBar.position, _highBar.position, value);
            _normalStrengthBar.fillAmount = value;
            _normalStrengthBar.color = _DefaultBarColor;
            if (value < (BuryDifficulty/2) + 0.5f && value > 0.5f - (BuryDifficulty/2))
            {
                _normalStrengthBar.color = _CleanScoreBarColor;
            }
            
            else if (value < (ScoreDifficulty/2) + 0.5f && value > 0.5f - (ScoreDifficulty/2))
            {
                _normalStrengthBar.color = _ScoreBarColor;
            }

            else
            {
                _normalStrengthBar.color = _DefaultBarColor;
            }
        }
	}

    /// <summary>
    /// Stored as a whole pixel height on both bars, so the value read back is truncated. With
    /// _buryHeight 200, setting 0.333 gives 66 px and reading gives 0.33.
    /// </summary>
    public float BuryDifficulty
    {
    	// height in pixels
    	// return percentage (from 0 to 1) of height
        get { return (float)_floatingBuryDifficultyBar.height / (float)_buryHeight; }
        set
        {
            _floatingBuryDifficultyBar.height = (int)(value * _buryHeight);
            _normalBuryDifficultyBar.height = (int)(value * _buryHeight);
        }
    }

    /// <summary>
    /// Write-only. The clamp keeps the arrows within ±18 degrees: 0.4 becomes -45 × 0.4 = -18
    /// degrees about z, and -0.4 becomes +18.
    /// </summary>
    public float CurrentDirection
	{
        set
        {
        	// from -0.4f to 0.4f
			float val = Mathf.Clamp (value, -0.4f, 0.4f);
			_floatActualDirection.transform.eulerAngles = new Vector3(0, 0, -45.0f * val);
			_normalActualDirection.transform.eulerAngles = new Vector3(0, 0, -45.0f * val);
        }
	}

    /// <summary>
    /// Same pixel round trip as BuryDifficulty, against _scoreHeight.
    /// </summary>
    public float ScoreDifficulty
    {
    	// height in pixels
    	// return percentage (from 0 to 1) of height
        get { return (float)_floatingScoreDifficultyBar.height / (float)_scoreHeight; }
        set
        {
            _floatingScoreDifficultyBar.height = (int)(value * _scoreHeight);
            _normalScoreDifficultyBar.height = (int)(value * _scoreHeight);
        }
    }

    /// <summary>
    /// Formats with two whole and two decimal digits, then swaps the period for a colon, so 7.5
    /// shows as "07:50". The swap only acts when the current culture's decimal separator is a
    /// period.
    /// </summary>
    public float ChronometerTime
	{
        get { return _timeLeft; }
        set
        {
            _timeLeft = value;
			_time.text = string.Format("{0:00.00}", _timeLeft).Replace('.', ':');
        }
	}

    public string Player1Name
    {
        get { return _player1Name.text; }
        set { _player1Name.text = value; }
    }

    public string Player2Name
    {
        get{ return _player2Name.text;}
        set{ _player2Name.text = value;}
    }

    /// <summary>
    /// The getter parses the label text, so it throws if the label holds something other than a
    /// number.
    /// </summary>
    public float P1Score
    {
        get{ return float.Parse(_P1Score.text);}
        set{ _P1Score.text = value.ToString();}
    }

    public float P2Score
    {
        get { return float.Parse(_P2Score.text); }
        set { _P2Score.text = value.ToString(); }
    }

    /// <summary>
    /// The getter parses the label, which shows the rounded in-progress value during a count-up.
    /// The setter is ignored while a count-up runs. Otherwise it starts one from the shown value:
    /// label "10", set 40, _scoreTIME 2 gives Sec_Time 15 points per second. Setting the value
    /// already shown does nothing.
    /// </summary>
    public float Score
    {
        get { return float.Parse(_score.text); }

        set
        {
            if (!_ScoreFlag)
            {
                _Score_Prev = value;
                _Score_Begin = float.Parse(_score.text);
                if (_Score_Begin != _Score_Prev)
                {
                    _ScoreFlag = true;
                    float Result = _Score_Prev - _Score_Begin;
                    Sec_Time = Result / _scoreTIME;
                }
            }
        }
    }

    /// <summary>
    /// Write-only; fades the tap button and hand icon together.
    /// </summary>
    public float TapAlpha
	{
		set
		{
			_tapButton.alpha = value;
			_handIcon.alpha = value;
		}		
	}

    /// <summary>
    /// The getter treats an empty label as 0. A negative value clears the label without the popup.
    /// Zero or more shows the value and restarts the popup animation with the same text.
    /// </summary>
    public int FeedbackPoints
    {
        get { return _labelFeedbackPoints.text.Length > 0 ? int.Parse(_labelFeedbackPoints.text) : 0; }
        set
        {
			if (value < 0)
				_labelFeedbackPoints.text = string.Empty;
			else 
			{
				_labelFeedbackPoints.text = value.ToString();

				_animationScore.SetActive(true);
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

    public enum FeedbackSpriteImage
    {
    	Empty = 0,
    	ConsecutiveBalls1,
    	ConsecutiveBalls3,
    	ConsecutiveBalls5,
    	ConsecutiveBalls7,
    	ConsecutiveBalls9,
    	ComboTrail,
    	ComboFire,
    	ComboBlue,
        CamUP,
        CamPOV,
        CamTV,
        Tap
    }

    /// <summary>
    /// The getter maps the current sprite name back through the serialized names in declaration
    /// order. If two names are equal, the earlier entry wins, and an unmatched name reads as Empty.
    /// The setter leaves the sprite unchanged for values outside the enum.
    /// </summary>
    public FeedbackSpriteImage FeedbackSprite
	{
        get
        {
			if (_spriteFeedbackIcon.spriteName == FeedbackSpriteEmpty) return FeedbackSpriteImage.Empty;
			else if (_spriteFeedbackIcon.spriteName == FeedbackSpriteBalls1) return FeedbackSpriteImage.ConsecutiveBalls1;
			else if (_spriteFeedbackIcon.spriteName == FeedbackSpriteBalls3) return FeedbackSpriteImage.ConsecutiveBalls3;
			else if (_spriteFeedbackIcon.spriteName == FeedbackSpriteBalls5) return FeedbackSpriteImage.ConsecutiveBalls5;
			else if (_spriteFeedbackIcon.spriteName == FeedbackSpriteBalls7) return FeedbackSpriteImage.ConsecutiveBalls7;
			else if (_spriteFeedbackIcon.spriteName == FeedbackSpriteBalls9) return FeedbackSpriteImage.ConsecutiveBalls9;
            else if (_spriteFeedbackIcon.spriteName == FeedbackComboTrail) return FeedbackSpriteImage.ComboTrail;
			else if (_spriteFeedbackIcon.spriteName == FeedbackComboFire) return FeedbackSpriteImage.ComboFire;
			else if (_spriteFeedbackIcon.spriteName == FeedbackComboBlue) return FeedbackSpriteImage.ComboBlue;
            else if (_spriteFeedbackIcon.spriteName == FeedbackCamUP) return FeedbackSpriteImage.CamUP;
            else if (_spriteFeedbackIcon.spriteName == FeedbackCamPOV) return FeedbackSpriteImage.CamPOV;
            else if (_spriteFeedbackIcon.spriteName == FeedbackCamTV) return FeedbackSpriteImage.CamTV;
            else if (_spriteFeedbackIcon.spriteName == FeedbackTap) return FeedbackSpriteImage.Tap;

            return FeedbackSpriteImage.Empty;
        }
		
        	
        set
        {
			switch(value)
			{
				case FeedbackSpriteImage.Empty: _spriteFeedbackIcon.spriteName = FeedbackSpriteEmpty; break;
				case FeedbackSpriteImage.ConsecutiveBalls1: _spriteFeedbackIcon.spriteName = FeedbackSpriteBalls1; break;
				case FeedbackSpriteImage.ConsecutiveBalls3: _spriteFeedbackIcon.spriteName = FeedbackSpriteBalls3; break;
				case FeedbackSpriteImage.ConsecutiveBalls5: _spriteFeedbackIcon.spriteName = FeedbackSpriteBalls5; break;
				case FeedbackSpriteImage.ConsecutiveBalls7: _spriteFeedbackIcon.spriteName = FeedbackSpriteBalls7; break;
				case FeedbackSpriteImage.ConsecutiveBalls9: _spriteFeedbackIcon.spriteName = FeedbackSpriteBalls9; break;
				case FeedbackSpriteImage.ComboTrail: _spriteFeedbackIcon.spriteName = FeedbackComboTrail; break;
				case FeedbackSpriteImage.ComboFire: _spriteFeedbackIcon.spriteName = FeedbackComboFire; break;
				case FeedbackSpriteImage.ComboBlue: _spriteFeedbackIcon.spriteName = FeedbackComboBlue; break;
                case FeedbackSpriteImage.CamUP: _spriteFeedbackIcon.spriteName = FeedbackCamUP; break;
                case FeedbackSpriteImage.CamPOV: _spriteFeedbackIcon.spriteName = FeedbackCamPOV; break;
                case FeedbackSpriteImage.CamTV: _spriteFeedbackIcon.spriteName = FeedbackCamTV; break;
                case FeedbackSpriteImage.Tap: _spriteFeedbackIcon.spriteName = FeedbackTap; break;
			}
		}
	}

	public enum Combo
	{
		FIRSTCOMBO = 0, 
		SECONDCOMBO,
		THIRDCOMBO,
		FOURTHCOMBO
	}

	/* Camera sprite */
	public bool BlinkCamera
	{
		set{ _bBlinkCamera = value; }
		get{ return _bBlinkCamera; }
	}

	public bool BlinkMultiplier
	{
		set{ _bBlinkMultiplier = value; }
		get{ return _bBlinkMultiplier; }
	}

    /// <summary>
    /// Runs the timed effects in order: arrow blink, halo pulses, score count-up, then the exit
    /// transition.
    /// </summary>
    public override void Update()
    {
		base.Update ();
		/* fail sprite */
		if(_directionFailEffectTimer>0) 
		{
			_directionFailEffectTimer-=Time.deltaTime;
			// The alpha (sin(t·f·π)+1)/2 stays within 0 to 1. With FailBlinkFrequency 1 one full
			// pulse takes 2 seconds.
			_widgetArrow.color = new Color(FailColor.r, FailColor.g, FailColor.b, (Mathf.Sin (Time.time*FailBlinkFrequency*Mathf.PI)+1f)*.5f);
		}
		else
		{
			// Clamps leftover negative time and sets the arrow to white on every frame that is not
			// blinking, so any other colour put on the arrow is overwritten.
			_directionFailEffectTimer = 0;
			_widgetArrow.color = Color.white;
		}


		/* effects */
		if (_bBlinkCamera) 
		{
			// Keeps each halo's RGB and pulses only alpha with sin·0.5+0.5, so it spans 0 to 1.
			WidgetCameraHalo1.color = new Color(WidgetCameraHalo1.color.r, WidgetCameraHalo1.color.g, WidgetCameraHalo1.color.b, Mathf.Sin ( Time.time * Mathf.PI * CameraHaloBlinkFrequency ) * 0.5f + 0.5f );
			WidgetCameraHalo2.color = new Color(WidgetCameraHalo2.color.r, WidgetCameraHalo2.color.g, WidgetCameraHalo2.color.b, Mathf.Sin ( Time.time * Mathf.PI * CameraHaloBlinkFrequency ) * 0.5f + 0.5f );
		}
		else
		{
			WidgetCameraHalo1.color	= _colCameraHalo1;
			WidgetCameraHalo2.color	= _colCameraHalo2;
		}
		if (_bBlinkMultiplier) 
		{
			WidgetMultiplierHalo1.color = new Color(WidgetMultiplierHalo1.color.r, WidgetMultiplierHalo1.color.g, WidgetMultiplierHalo1.color.b, Mathf.Sin( Time.time * Mathf.PI * MultiplierHaloBlinkFrequency ) * 0.5f + 0.5f );
			WidgetMultiplierHalo2.color = new Color(WidgetMultiplierHalo2.color.r, WidgetMultiplierHalo2.color.g, WidgetMultiplierHalo2.color.b, Mathf.Sin( Time.time * Mathf.PI * MultiplierHaloBlinkFrequency ) * 0.5f + 0.5f );
		} 
		else 
		{
			WidgetMultiplierHalo1.color	= _colMultiplierHalo1;
			WidgetMultiplierHalo2.color	= _colMultiplierHalo2;
		}

        /*Animacion de conteo de puntos*/
        if (_ScoreFlag)
            Update_Score();


		if(_exit){
			// GotoScreen is retried each frame until it reports success. CloseScreen on the game
			// screen runs on every frame _exit is set, including the successful one.
			if(Framework.Utils.SingletonComponent<GameScreenManager>.Instance.GotoScreen( (int)GameScreenManager.ScreenID.Result21, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1 ))
				_exit = false;

			Framework.Utils.SingletonComponent<GameScreenManager>.Instance.CloseScreen( Framework.Utils.SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.Game21 ), 1 );
		}



    }
	/// <summary>
	/// Adds Sec_Time × deltaTime to the shown value and displays it rounded; begin 10, rate 15,
	/// delta 0.02 gives 10.3, shown "10". When the value reaches or passes the target, the exact
	/// target is shown, the count-up ends, and the label animation and particles play. A target
	/// below the start gives a negative rate, so it fails the first test and is shown on the first
	/// call.
	/// </summary>
	public void Update_Score()
	{
       float Result = _Score_Begin;

		if(Result < _Score_Prev )
		{
            Result = Result + (Sec_Time * Time.deltaTime);
            _Score_Begin = Result;
            _score.text = Mathf.RoundToInt(Result).ToString();
		}
        else if (Result >= _Score_Prev)
        {
            _score.text = _Score_Prev.ToString();
            _ScoreFlag = false;
            _Score_Prev = 0;

            Animation a = _score.gameObject.GetComponent<Animation>();
            a.Play();
            _ScoreParticle.Play();

        }

	}

	/// <summary>
	/// Activates the GameObject after the base setup so the HUD becomes visible.
	/// </summary>
	public override void SetupScreen()
	{
		base.SetupScreen ();
		this.gameObject.SetActive (true);

	}
	
	/// <summary>
	/// Both difficulty heights come from the strength bar, so a difficulty of 1 spans the full
	/// strength bar. The halo colours saved here are what Update restores when blinking stops.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		_time.text = string.Format("{0:00.00}", 0d).Replace('.', ':');

		_buryHeight = _floatingStrengthBar.height;
		_scoreHeight = _floatingStrengthBar.height;
		_directionFailEffectTimer = 0;
		_widgetArrow = _normalArrow.GetComponent<UIWidget>();

		_colCameraHalo1	= WidgetCameraHalo1.color;
		_colCameraHalo2 = WidgetCameraHalo2.color;
		_colMultiplierHalo1 = WidgetMultiplierHalo1.color;
		_colMultiplierHalo2 = WidgetMultiplierHalo2.color;
	}

	/// <summary>
	/// Losing focus while unpaused pauses the game and opens the pause dialog. Regaining focus does
	/// not resume.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{
		if (!(RalreVio.BasketballGame.GetCurrentGame().IsGamePaused()) && !focusStatus)
		{
			RalreVio.BasketballGame.GetCurrentGame().TogglePauseGame();
			Screen_Pause.ShowDialog();
		}

	}

	/// <summary>
	/// Clears any unfinished count-up so the HUD restarts at "0" with centred arrows each time it
	/// is enabled.
	/// </summary>
	public override void OnEnable()
	{
		_animationScore.SetActive (false);
		_score.text = "0";
        _ScoreFlag = false;
        _Score_Prev = 0;
        _Score_Begin = 0;
        Sec_Time = 0;

		CurrentDirection = 0;
		_directionFailEffectTimer = 0;

		_anchorBottom.enabled = true;

		updateHUDInformation();
	}


	/// <summary>
	/// Reads persisted preferences. Left-handed play anchors the bottom group at 0.9 of the width
	/// instead of 0.1. HUDBarType 0 chooses the floating HUD, and any other value the normal one.
	/// All child anchors are then re-enabled.
	/// </summary>
	public void updateHUDInformation()
	{
		_anchorBottom.enabled = true;

		if (RalreVio.PersistenceManager.Instance.LeftHanded)
			_anchorBottom.relativeOffset = new Vector2(0.9f, 0f);
		else
			_anchorBottom.relativeOffset = new Vector2(0.1f, 0f);

		if (RalreVio.PersistenceManager.Instance.HUDBarType == 0)
		{
			_floatingHUD.SetActive(true);
			_normalHUD.SetActive(false);
		}
		else
		{
			_floatingHUD.SetActive(false);
			_normalHUD.SetActive(true);
		}

		UIAnchor[] anchors = this.gameObject.GetComponentsInChildren<UIAnchor>();
		foreach(UIAnchor i in anchors)
			i.enabled = true;
	}

    /// <summary>
    /// Each entry is an index into _ballSprites. Only as many slots as the shorter array are
    /// updated, and an out-of-range index throws.
    /// </summary>
    public void updateBalls(int[] balls)
	{
		for(int i = 0; i < balls.Length && i < _ballUISprites.Length; i++)
		{
			_ballUISprites[i].spriteName = _ballSprites[balls[i]];
		}
	}

    /// <summary>
    /// Sets every ball slot to the first sprite name.
    /// </summary>
    public void resetBalls()
	{
		for(int i = 0; i < _ballUISprites.Length; i++)
		{
			_ballUISprites[i].spriteName = _ballSprites[0];
		}
	}

	/// <summary>
	/// Switching the wave object off and on restarts it even if it is already active. The timer
	/// then makes Update blink the arrow for FailBlinkDuration seconds.
	/// </summary>
	public void TriggerDirectionFailEffect()
	{
		WaveDirectionFail.SetActive(false);
		WaveDirectionFail.SetActive(true);

		_directionFailEffectTimer = FailBlinkDuration;
	}

	/// <summary>
	/// Toggles pause and opens the dialog only when the toggle leaves the game paused.
	/// </summary>
	public  void OnTogglePauseButton()
	{
		RalreVio.BasketballGame.GetCurrentGame().TogglePauseGame();

		if (RalreVio.BasketballGame.GetCurrentGame().IsGamePaused())
		{
			Screen_Pause.ShowDialog();

		}
    }

	/// <summary>
	/// The screen change happens in later Update calls. A cancelled game that is paused is unpaused
	/// first.
	/// </summary>
	public  void OnExitToMainMenu(bool bGameCancelled)
	{

		Debug.Log("OnExitToMainMenu "+ bGameCancelled);
		_exit = true;

		if (bGameCancelled && RalreVio.BasketballGame.GetCurrentGame().IsGamePaused())
		{
			RalreVio.BasketballGame.GetCurrentGame().TogglePauseGame();
		}
	}

	/// <summary>
	/// The back action behaves like the pause button.
	/// </summary>
	protected override void Back() 
	{
		OnTogglePauseButton();
	}

	/// <summary>
	/// Acts only when the current game's exact type is BasketballGame21; derived types do not
	/// match. This button calls ActivateCamNear.
	/// </summary>
	public void OnClickCamPOVButton()
	{
		if (RalreVio.BasketballGame.GetCurrentGame().GetType() == typeof( BasketballGame21 ))
		{
			BasketballGame21 game21 = RalreVio.BasketballGame.GetCurrentGame() as BasketballGame21;
			game21.ActivateCamNear();
		}
	}

	/// <summary>
	/// Same exact-type check; calls ActivateCamFar.
	/// </summary>
	public void OnClickCamUpButton()
	{
		if (RalreVio.BasketballGame.GetCurrentGame().GetType() == typeof( BasketballGame21 ))
		{
			BasketballGame21 game21 = RalreVio.BasketballGame.GetCurrentGame() as BasketballGame21;
			game21.ActivateCamFar();
		}
	}

	/// <summary>
	/// Same exact-type check; calls ActivateCamTV.
	/// </summary>
	public void OnClickCamTVButton()
	{
		if (RalreVio.BasketballGame.GetCurrentGame().GetType() == typeof( BasketballGame21 ))
		{
			BasketballGame21 game21 = RalreVio.BasketballGame.GetCurrentGame() as BasketballGame21;
			game21.ActivateCamTV();
		}
	}

	/// <summary>
	/// Flags the three camera sprites and their icons as changed so NGUI rebuilds them.
	/// </summary>
	public void refreshCameraSprites()
	{
		_camera1.MarkAsChanged();
		_camera2.MarkAsChanged();
		_camera3.MarkAsChanged();
		_camera1Icon.MarkAsChanged();
		_camera2Icon.MarkAsChanged();
		_camera3Icon.MarkAsChanged();
	}
}
