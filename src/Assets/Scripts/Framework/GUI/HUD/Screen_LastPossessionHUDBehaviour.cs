/*
 * A heads-up display for the last-possession game mode. Game code pushes values in through its
 * properties (shot strength, difficulty windows, aim direction, clock, scores, feedback), and each
 * setter redraws the matching widgets at once. Update runs the per-frame effects: the aim-fail
 * blink, the halo blinks, the animated count-up of the score, and the delayed move to the result
 * or tactics screen once an exit is requested. The action buttons open the dribbling or pass
 * minigame, or the shot bar HUD. Minigame end events hand their results back to the current
 * BasketballGameLastPossession. Awake must run before the difficulty setters, because it caches
 * the reference height they scale by.
 */
using UnityEngine;

using Framework.Utils;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using RalreVio;

public class Screen_LastPossessionHUDBehaviour : Framework.GUI.ScreenBehaviour {

	/// <summary>
	/// Each value maps to one serialized sprite name (FeedbackSpriteEmpty, FeedbackSpriteBalls1,
	/// FeedbackCamUP and so on) in the FeedbackSprite property.
	/// </summary>
	public enum FeedbackSpriteImage {
		Empty,
		ConsecutiveBalls1,
		CamUP,
		CamPOV,
		CamTV,
		Tap
	}

	[SerializeField]
	private UILabel _player1Name;
	[SerializeField]
	private UILabel _player2Name;

	[SerializeField]
	private UISprite _normalScoreDifficultyBar;
	[SerializeField]
	private UISprite _normalBuryDifficultyBar;
	[SerializeField]
	private UISprite _normalStrengthBar;
	[SerializeField]
	private Color _DefaultBarColor;
	[SerializeField]
	private Color _CleanScoreBarColor;
	[SerializeField]
	private Color _ScoreBarColor;

	[SerializeField]
	private UISprite _floatingScoreDifficultyBar;
	[SerializeField]
	private UISprite _floatingBuryDifficultyBar;
	[SerializeField]
	private UISprite _floatingStrengthBar;
	[SerializeField]
	private UISprite _passBarSprite;

	[SerializeField]
	private GameObject _floatActualDirection;
	[SerializeField]
	private GameObject _normalActualDirection;
	[SerializeField]
	private GameObject _normalArrow;

	[SerializeField]
	private GameObject _floatingHUD;
	[SerializeField]
	private GameObject _normalHUD;

	//Actions
	[SerializeField]
	private GameObject _passButton;
	[SerializeField]
	private GameObject _dribblingButton;
	[SerializeField]
	private GameObject _throwButton;
	[SerializeField]
	private GameObject _skipButton;

	[SerializeField]
	private UISprite _tapButton;
	[SerializeField]
	private UISprite _handIcon;

	[SerializeField]
	private Transform _shotBar;
	[SerializeField]
	private Transform _downBar;
	[SerializeField]
	private Transform _highBar;

	[SerializeField]
	private GameObject WaveDirectionFail;
	[SerializeField]
	private Color FailColor;
	[SerializeField]
	private float FailBlinkFrequency;
	[SerializeField]
	private float FailBlinkDuration;
	[SerializeField]
	private UIPanel _shotBarAlpha;


	[SerializeField]
	private UIWidget WidgetMultiplierHalo1;
	[SerializeField]
	private UIWidget WidgetMultiplierHalo2;
	[SerializeField]
	private float MultiplierHaloBlinkFrequency;

	[SerializeField]
	private UIWidget WidgetCameraHalo1;
	[SerializeField]
	private UIWidget WidgetCameraHalo2;
	[SerializeField]
	private float CameraHaloBlinkFrequency;


	[SerializeField]
	private UISprite[] _ballUISprites;
	[SerializeField]
	private UILabel _time;
	[SerializeField]
	private UILabel _P1Score;
	[SerializeField]
	private UILabel _P2Score;
	[SerializeField]
	private UILabel _score;
	[SerializeField]
	private float _scoreTIME;
	[SerializeField]
	private ParticleSystem _ScoreParticle;
	[SerializeField]
	private UILabel _timeAnimation;
	[SerializeField]
	private string[] _ballSprites;

	//Anchors
	[SerializeField]
	private UIAnchor _anchorBottom;

	//Feedback
	[SerializeField]
	private UILabel _labelFeedbackPoints;
	[SerializeField]
	private UILabel _labelFeedbackMessage;
	[SerializeField]
	private UISprite _spriteFeedbackIcon;
	[SerializeField]
	private string FeedbackSpriteEmpty;
	[SerializeField]
	private string FeedbackSpriteBalls1;
	[SerializeField]
	private string FeedbackCamUP;
	[SerializeField]
	private string FeedbackCamPOV;
	[SerializeField]
	private string FeedbackCamTV;
	[SerializeField]
	private string FeedbackTap;

	//Minigames
	[SerializeField]	
	private DribblingMinigame _dribblingMinigame;
	[SerializeField]
	private PassMinigame _passMinigame;
	//ScoreAnimation
	[SerializeField]
	private GameObject _animationScore;
	//Cameras
	[SerializeField]
	private UISprite _camera1;
	[SerializeField]
	private UISprite _camera1Icon;
	[SerializeField]
	private UISprite _camera2;
	[SerializeField]
	private UISprite _camera2Icon;
	[SerializeField]
	private UISprite _camera3;
	[SerializeField]
	private UISprite _camera3Icon;

	//
	// no more accesibles
	//

	private int _buryHeight;
	private int _scoreHeight;
	private float _timeLeft;

	/// <summary>
	/// Seconds left of the aim-fail blink; Update counts it down and paints the arrow white once it
	/// reaches zero.
	/// </summary>
	private float _directionFailEffectTimer;
	private UIWidget _widgetArrow;

	private bool _bBlinkCamera;
	private bool _bBlinkMultiplier;

	private Color _colCameraHalo1;
	private Color _colCameraHalo2;
	private Color _colMultiplierHalo1;
	private Color _colMultiplierHalo2;

	/// <summary>
	/// Set by OnExitToMainMenu and cleared only when Update manages to switch screens, so the
	/// switch is retried every frame until it succeeds.
	/// </summary>
	private bool _exit;

	/// <summary>
	/// True while Update_Score is counting the displayed score from _Score_Begin up to _Score_Prev
	/// at Sec_Time units per second.
	/// </summary>
	private bool _ScoreFlag;
	private float _Score_Prev;
	private float _Score_Begin;
	private float Sec_Time;
	
	public float ShotBarAlpha
	{
		get 
		{
			return _shotBarAlpha.alpha;
		}
		set
		{
			_shotBarAlpha.alpha = value;
		}
	}
	
	/// <summary>
	/// Moves the shot marker between _downBar and _highBar and colours the strength bar by the
	/// difficulty window it falls in.
	/// </summary>
	public float Strength 
	{
		get
		{
			return _normalStrengthBar.fillAmount;
		}
		set
		{
			_shotBar.position = Vector3.Lerp(_downBar.position, _highBar.position, value);
			_normalStrengthBar.fillAmount = value;
			_normalStrengthBar.color = _DefaultBarColor;
			// Windows are centred on 0.5. With BuryDifficulty 0.2 and ScoreDifficulty 0.5, a value
			// of 0.55 gets the clean colour, 0.7 gets the score colour and 0.9 keeps the default.
			// The bury window is tested first, so it wins where the two overlap.
			if(value < BuryDifficulty / 2.0f + 0.5f && value > 0.5f - BuryDifficulty / 2.0f)
			{
				_normalStrengthBar.color = _CleanScoreBarColor;
			}
			else if(value < ScoreDifficulty / 2.0f + 0.5f && value > 0.5f - ScoreDifficulty / 2.0f)
			{
				_normalStrengthBar.color = _ScoreBarColor;
			}
			else
			{
				_normalStrengthBar.color = _DefaultBarColor;
			}
		}
	}

	public float PassBar
	{
		get
		{
			return _passMinigame.transform.position.x;
		}
		set
		{
			// Sets world x to value times half the pass bar width, e.g. width 400 and value 0.5
			// give x = 100. The getter returns that raw x, not the value passed in.
			_passMinigame.transform.position = new Vector3(value * (_passBarSprite.width * 0.5f), _passMinigame.transform.position.y, 0.0f);
		}
	}

	public float BuryDifficulty 
	{
		get
		{
			// Reads the floating bar only; both bars are always written together, so they hold the
			// same height.
			return (float)_floatingBuryDifficultyBar.height / (float)_buryHeight;
		}
		set
		{
			// The cast truncates: with a reference height of 200, a value of 0.333 gives 66, so
			// the getter then returns 0.33.
			_floatingBuryDifficultyBar.height = (int)(value * _buryHeight);
			_normalBuryDifficultyBar.height = (int)(value * _buryHeight);
		}
	}

	public float CurrentDirection
	{
		set
		{
			// Clamping to ±0.4 limits the arrows to ±18 degrees (-45 × 0.4); positive values
			// rotate clockwise.
			float clampedValue = Mathf.Clamp(value, -0.4f, 0.4f);
			_floatActualDirection.transform.eulerAngles = new Vector3(0.0f, 0.0f, -45.0f * clampedValue);
			_normalActualDirection.transform.eulerAngles = new Vector3(0.0f, 0.0f, -45.0f * clampedValue);
		}
	}

	public float ScoreDifficulty 
	{
		get
		{
			return (float)_floatingScoreDifficultyBar.height / (float)_scoreHeight;
		}
		set
		{
			_floatingScoreDifficultyBar.height = (int)(value * _scoreHeight);
			_normalScoreDifficultyBar.height = (int)(value * _scoreHeight);
		}
	}

	public float ChronometerTime
	{
		get 
		{
			return _timeLeft;
		}
		set
		{
			_timeLeft = value;
			// For example, 3.456 formats as "03.46" and is shown as "03:46". If the current
			// culture uses a comma as decimal separator, the Replace finds no period.
			_time.text = string.Format("{0:00.00}", _timeLeft).Replace(".", ":");
			// The pulsing copy of the clock shows only strictly between 0 and 5 seconds, so it
			// hides again at exactly zero.
			if(value < 5.0f && value > 0.0f)
			{
				_timeAnimation.gameObject.SetActive(true);
				_timeAnimation.text = _time.text;
			}
			else
			{
				_timeAnimation.gameObject.SetActive(false);
			}
		}

	}

	public float Score 
	{
		get
		{
			// Parses the label, which during a count-up holds the rounded intermediate value
			// rather than the target.
			return float.Parse(_score.text);
		}
		set 
		{
			// A new target is ignored while a count-up is running, and equal targets start
			// nothing.
			if (!_ScoreFlag) {
				_Score_Prev = value;
				_Score_Begin = float.Parse(_score.text);
				if (_Score_Begin != _Score_Prev) {
					_ScoreFlag = true;
					float Add_Value_Score = _Score_Prev - _Score_Begin;
					// The rate makes any count-up last _scoreTIME seconds: from 10 to 30 with
					// _scoreTIME 2 gives 10 units per second. A lower target gives a negative
					// rate, and Update_Score then snaps straight to it.
					Sec_Time = (Add_Value_Score) / _scoreTIME;
				}		
			}
		}
	}
	
	public string Player1Name
	{
		get
		{
			return _player1Name.text;
		}
		set
		{
			_player1Name.text = value;
		}
	}
	
	public string Player2Name
	{
		get
		{
			return _player2Name.text;
		}
		set
		{
			_player2Name.text = value;
		}
	}

	public float P1Score
	{
		get 
		{
			return float.Parse(_P1Score.text);
		}
		set {
			_P1Score.text = value.ToString();
		}
	}

	public float P2Score
	{
		get 
		{
			return float.Parse(_P2Score.text);
		}
		set {
			_P2Score.text = value.ToString();
		}
	}

	public float TapAlpha {
		set {
			_tapButton.alpha = value;
			_handIcon.alpha = value;
		}
	}

	public int FeedbackPoints {
		get {
			// An empty label reads as 0, since int.Parse would throw on it.
			if(_labelFeedbackPoints.text.Length == 0) {
				return 0;
			}
			return int.Parse(_labelFeedbackPoints.text);
		}
		set {
			// Negative values clear the label and play nothing. Zero or more shows the value and
			// replays the floating score animation with the same number.
			if(value < 0) {
				_labelFeedbackPoints.text = string.Empty;
			} else {
				_labelFeedbackPoints.text = value.ToString();
				_animationScore.GetComponent<Animation>().Play();
				_animationScore.GetComponent<UILabel>().text = value.ToString();
			}
		}
	}

	public string FeedbackText {
		get {
			return _labelFeedbackMessage.text;
		}
		set {
			_labelFeedbackMessage.text = value;
		}
	}

	public Color FeedbackPointsColor {
		get {
			return _labelFeedbackPoints.color;
		}
		set {
			_labelFeedbackPoints.color = value;
		}
	}
	
	public Color FeedbackTextColor {
		get {
			return _labelFeedbackMessage.color;
		}
		set {
			_labelFeedbackMessage.color = value;
		}
	}
	
	public FeedbackSpriteImage FeedbackSprite {
		get {
			// Compares against the serialized names in enum order, so the first match wins if two
			// names coincide; an unknown sprite reads as Empty.
			if(_spriteFeedbackIcon.spriteName == FeedbackSpriteEmpty) {
				return FeedbackSpriteImage.Empty;
			} else if(_spriteFeedbackIcon.spriteName == FeedbackSpriteBalls1) {
				return FeedbackSpriteImage.ConsecutiveBalls1;
			} else if(_spriteFeedbackIcon.spriteName == FeedbackCamUP) {
				return FeedbackSpriteImage.CamUP;
			} else if(_spriteFeedbackIcon.spriteName == FeedbackCamPOV) {
				return FeedbackSpriteImage.CamPOV;
			} else if(_spriteFeedbackIcon.spriteName == FeedbackCamTV) {
				return FeedbackSpriteImage.CamTV;
			} else if(_spriteFeedbackIcon.spriteName == FeedbackTap) {
				return FeedbackSpriteImage.Tap;
			} else {
				return FeedbackSpriteImage.Empty;
			}
		}
		set {
			switch(value) {
			case FeedbackSpriteImage.Empty:
				_spriteFeedbackIcon.spriteName = FeedbackSpriteEmpty;
				break;
			case FeedbackSpriteImage.ConsecutiveBalls1:
				_spriteFeedbackIcon.spriteName = FeedbackSpriteBalls1;
				break;
			case FeedbackSpriteImage.CamUP:
				_spriteFeedbackIcon.spriteName = FeedbackCamUP;
				break;
			case FeedbackSpriteImage.CamPOV:
				_spriteFeedbackIcon.spriteName = FeedbackCamPOV;
				break;
			case FeedbackSpriteImage.CamTV:
				_spriteFeedbackIcon.spriteName = FeedbackCamTV;
				break;
			case FeedbackSpriteImage.Tap:
				_spriteFeedbackIcon.spriteName = FeedbackTap;
				break;
			}
		}
	}


	public bool BlinkCamera
	{
		get {
			return _bBlinkCamera;
		}
		set {
			_bBlinkCamera = value;
		}
	}
	
	public bool BlinkMultiplier
	{
		get {
			return _bBlinkMultiplier;
		}
		set {
			_bBlinkMultiplier = value;
		}
	}

	public bool IsPassMinigameEnabled{ get {return _passMinigame.gameObject.activeSelf;} }
	public bool IsDribblingMinigameEnabled{ get {return _dribblingMinigame.gameObject.activeSelf;} }


	public override void Update()
	{
		base.Update();
		
		// While the timer runs, the arrow alpha follows (sin(t·f·π)+1)/2 between 0 and 1, one full
		// pulse every 2/FailBlinkFrequency seconds. Afterwards the arrow is forced white every
		// frame.
		if(_directionFailEffectTimer > 0.0f) {
			_directionFailEffectTimer -= Time.deltaTime;
			_widgetArrow.color = new Color(FailColor.r, FailColor.g, FailColor.b, (Mathf.Sin(Time.time * FailBlinkFrequency * Mathf.PI) + 1.0f) * 0.5f);
		} else {
			_directionFailEffectTimer = 0.0f;
			_widgetArrow.color = Color.white;
		}
		
		
		// Blinking changes only alpha and keeps the halo RGB. Turning it off restores the colours
		// cached in Awake.
		if(_bBlinkCamera) {
			WidgetCameraHalo1.color = new Color(WidgetCameraHalo1.color.r, WidgetCameraHalo1.color.g, WidgetCameraHalo1.color.b,
			                                    Mathf.Sin(Time.time * Mathf.PI * CameraHaloBlinkFrequency) * 0.5f + 0.5f);
			WidgetCameraHalo2.color = new Color(WidgetCameraHalo2.color.r, WidgetCameraHalo2.color.g, WidgetCameraHalo2.color.b,
			                                    Mathf.Sin(Time.time * Mathf.PI * CameraHaloBlinkFrequency) * 0.5f + 0.5f);
		} else {
			WidgetCameraHalo1.color = _colCameraHalo1;
			WidgetCameraHalo2.color = _colCameraHalo2;
		}
		
		if(_bBlinkMultiplier) {
			WidgetMultiplierHalo1.color = new Color(WidgetMultiplierHalo1.color.r, WidgetMultiplierHalo1.color.g, WidgetMultiplierHalo1.color.b,
			                                        Mathf.Sin(Time.time * Mathf.PI * MultiplierHaloBlinkFrequency) * 0.5f + 0.5f);
			
			WidgetMultiplierHalo2.color = new Color(WidgetMultiplierHalo2.color.r, WidgetMultiplierHalo2.color.g, WidgetMultiplierHalo2.color.b,
			                                        Mathf.Sin(Time.time * Mathf.PI * MultiplierHaloBlinkFrequency) * 0.5f + 0.5f);
		} else {
			WidgetMultiplierHalo1.color = _colMultiplierHalo1;
			WidgetMultiplierHalo2.color = _colMultiplierHalo2;
		}
		// Advances the score count-up by one frame.
		if (_ScoreFlag) {
			Update_Score();
		}
		// Repetitions go back to tactics, otherwise to the result screen. The game screen is
		// closed on every attempt, even when GotoScreen fails and the attempt repeats next frame.
		if(_exit) {
			Screen_LastPossessionTacticsBehaviour screen = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TacticsLastPossession).GetComponent<Screen_LastPossessionTacticsBehaviour>();
			if(!screen.IsRepetition()) {
				if(SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ResultLastPossession, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1)) {
					_exit = false;
				}
				SingletonComponent<GameScreenManager>.Instance.CloseScreen(SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.GameLastPossession),1);
			}
			else {
				if(SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.TacticsLastPossession, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1)) {
					_exit = false;
				}
				SingletonComponent<GameScreenManager>.Instance.CloseScreen(SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.GameLastPossession),1);
			}
		}
	}

	public void Update_Score(){
		// Each call adds rate × deltaTime to _Score_Begin and shows the rounded value. When it
		// reaches or passes the target, the exact target is shown, the flag clears and the score
		// animation and particles play once.
		float _iteration = _Score_Begin;
		if (_iteration < _Score_Prev) {
			_iteration += Sec_Time * Time.deltaTime;
			_Score_Begin = _iteration;
			_score.text = Mathf.RoundToInt (_iteration).ToString ();
		} else if (_iteration >= _Score_Prev) {
			_score.text = _Score_Prev.ToString ();
			_ScoreFlag = false;
			_Score_Prev = 0.0f;
			Animation _panim = _score.gameObject.GetComponent<Animation>();
			_panim.Play();
			_ScoreParticle.Play();
		}
	}

	public override void SetupScreen ()
	{
		base.SetupScreen ();
		gameObject.SetActive(true);
	}

	public override void Awake ()
	{
		base.Awake();


		// Shows "00:00" before any ChronometerTime is set.
		_time.text = string.Format("{0:00.00}", 0.0).Replace(".", ":");
		// Both difficulty reference heights come from the strength bar, so a difficulty of 1 fills
		// the full strength bar height.
		_buryHeight = _floatingStrengthBar.height;
		_scoreHeight = _floatingStrengthBar.height;

		_directionFailEffectTimer = 0.0f;
		_widgetArrow = _normalArrow.GetComponent<UIWidget>();

		_colCameraHalo1 = WidgetCameraHalo1.color;
		_colCameraHalo2 = WidgetCameraHalo2.color;
		_colMultiplierHalo1 = WidgetMultiplierHalo1.color;
		_colMultiplierHalo2 = WidgetMultiplierHalo2.color;

		// Binds the named child buttons; the handler names show which action each name triggers.
		RegisterOnClickEvent("Btn_Dribble",OnClickDribbling);
		RegisterOnClickEvent("Btn_Pass",OnClickPass);
		RegisterOnClickEvent("Btn_Shoot",OnClickShoot);
		RegisterOnClickEvent("Btn_SkipTutorial",OnClickSkip);


		// Removing before adding keeps a single subscription if Awake runs again on the same
		// minigames.
		_dribblingMinigame.OnGameEnd -= OnDribblingGameEnd;
		_dribblingMinigame.OnGameEnd += OnDribblingGameEnd;
		_passMinigame.OnGameEnd -= OnPassGameEnd;
		_passMinigame.OnGameEnd += OnPassGameEnd;
	}

	private void OnApplicationFocus(bool focusStatus) {
		// Losing focus mid-game pauses it and shows the pause dialog; nothing happens when focus
		// returns or the game is already paused.
		if(!BasketballGame.GetCurrentGame().IsGamePaused() && !focusStatus) {
			BasketballGame.GetCurrentGame().TogglePauseGame();
			Screen_Pause.ShowDialog();
		}
	}

	public override void OnEnable()
	{
		CurrentDirection = 0.0f;
		_directionFailEffectTimer = 0.0f;
		_score.text = "0";
		_ScoreFlag = false;
		_Score_Prev = 0.0f;
		_Score_Begin = 0.0f;
		Sec_Time = 0.0f;

		_anchorBottom.enabled = true;

		// finishAction hides both shot HUDs and the minigames. The four buttons are then hidden
		// regardless of what it chose, so none show until finishAction is called again.
		finishAction();
		_passButton.SetActive(false);
		_dribblingButton.SetActive(false);
		_throwButton.SetActive(false);
		_skipButton.SetActive(false);

		updateHUDInformation();
		
		// Show tutorial on attack mode only
		var possessionGame = BasketballGame.GetCurrentGame() as BasketballGameLastPossession ;
		// Only the last-possession game shows the attack tutorial; other game types stop here.
		if( possessionGame == null) {
			return;
		}
		if( possessionGame.GetCurrentMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack) {
			TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_LP_ATTACK_ACTIONS_TITLE", "_TUTORIAL_LP_ATTACK_ACTIONS", GameManager.eGameType._Possession);
		}
	}

	public void updateHUDInformation()
	{
		_anchorBottom.enabled = true;
		
		if(RalreVio.PersistenceManager.Instance.LeftHanded)
		{
			_anchorBottom.relativeOffset = new Vector2(0.9f,0.0f);
		}
		else 
		{
			_anchorBottom.relativeOffset = new Vector2(0.1f,0.0f);
		}
		
		// Swaps between floating and normal bars only if one is already shown, so a hidden shot
		// HUD stays hidden. HUDBarType 0 means floating, anything else normal.
		if(_floatingHUD.activeInHierarchy || _normalHUD.activeInHierarchy)
		{
			if(RalreVio.PersistenceManager.Instance.HUDBarType == 0)
			{
				_floatingHUD.SetActive(true);
				_normalHUD.SetActive(false);
			}
			else
			{
				_floatingHUD.SetActive(false);
				_normalHUD.SetActive(true);
			}
		}

		// Re-enables every child anchor so they reposition for the new offset and visible HUD.
		UIAnchor [] anchors = GetComponentsInChildren<UIAnchor>();
		foreach(UIAnchor anchor in anchors)
		{
			anchor.enabled = true;
		}
	}


	public void finishAction()
	{
		BasketballGameLastPossession game = BasketballGame.GetCurrentGame() as BasketballGameLastPossession;

		_floatingHUD.SetActive(false);
		_normalHUD.SetActive(false);
		_dribblingMinigame.gameObject.SetActive(false);
		_passMinigame.gameObject.SetActive(false);

		// With no last-possession game the buttons are left as they were.
		if(null != game && !game.IsRepetition()) {
			bool bEnable = (game.GetCurrentMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack);
			// Pass is offered only in attack, while the active player index is below 2 and fewer
			// than 3 action rounds have passed.
			_passButton.SetActive(bEnable && game.GetActivePlayerIdx() < 2 && game.GetCurrentActionsRound()<3);
			_dribblingButton.SetActive(bEnable);
			_throwButton.SetActive(bEnable);
			_skipButton.SetActive(false);
		}
		else if(null != game && game.IsRepetition()) {
			_passButton.SetActive(false);
			_dribblingButton.SetActive(false);
			_throwButton.SetActive(false);
			_skipButton.SetActive(true);
		}
	}

	public void updateBalls(int [] balls)
	{
		// Each entry of balls indexes _ballSprites; the loop stops at the shorter of balls and
		// _ballUISprites.
		for(int i=0; i<balls.Length && i<_ballUISprites.Length; i++)
		{
			_ballUISprites[i].spriteName = _ballSprites[balls[i]];
		}
	}

	public void resetBalls()
	{
		for(int i=0; i<_ballUISprites.Length; i++)
		{
			_ballUISprites[i].spriteName = _ballSprites[0];
		}
	}

	public void TriggerDirectionFailEffect() {
		// Deactivating then activating restarts the wave effect even when it is still showing.
		WaveDirectionFail.SetActive(false);
		WaveDirectionFail.SetActive(true);
		_directionFailEffectTimer = FailBlinkDuration;
	}

	//Button Events
	public void OnTogglePauseButton()
	{
		BasketballGame.GetCurrentGame().TogglePauseGame();

		if(BasketballGame.GetCurrentGame().IsGamePaused()) {
			Screen_Pause.ShowDialog();
		}
	}

	// MSG
	public void OnExitToMainMenu(bool bGameCancelled)
	{
		Debug.Log("OnExitToMainMenu " + bGameCancelled);

		// The screen change happens later in Update; cancelling also unpauses a paused game.
		_exit = true;
		if(bGameCancelled && BasketballGame.GetCurrentGame().IsGamePaused()) {
			BasketballGame.GetCurrentGame().TogglePauseGame();
		}
	}
	
	protected override void Back ()
	{
		OnTogglePauseButton();
	}

	//Button Events
	public void OnClickCamPOVButton()
	{
		// Exact type check, so a subclass of BasketballGameLastPossession would not switch camera.
		if(BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGameLastPossession))
		{
			BasketballGameLastPossession possesionGame = BasketballGame.GetCurrentGame() as BasketballGameLastPossession ;
			possesionGame.ActivateCamNear();
		}
	}
	//Button Events
	public void OnClickCamUpButton()
	{
		if(BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGameLastPossession))
		{
			BasketballGameLastPossession possesionGame = BasketballGame.GetCurrentGame() as BasketballGameLastPossession ;
			possesionGame.ActivateCamFar();
		}
	}
	//Button Events
	public void OnClickCamTVButton()
	{
		if(BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGameLastPossession))
		{
			BasketballGameLastPossession possesionGame = BasketballGame.GetCurrentGame() as BasketballGameLastPossession ;
			possesionGame.ActivateCamTV();
		}
	}
	public void refreshCameraSprites()
	{
		_camera1.MarkAsChanged();
		_camera2.MarkAsChanged();
		_camera3.MarkAsChanged();
		_camera1Icon.MarkAsChanged();
		_camera2Icon.MarkAsChanged();
		_camera3Icon.MarkAsChanged();
	}

	private void OnClickDribbling(GameObject go) {
		Debug.Log("Dribbling HUD");

		var game = BasketballGame.GetCurrentGame () as BasketballGameLastPossession;
		var playerAtk = game.GetActivePlayerLastPossession ();
		var playerDef = game.GetOppositePlayer (playerAtk);

		BasketballPlayerDesc pAtk = playerAtk.GetPlayerDesc (); 
		BasketballPlayerDesc pDef = playerDef.GetPlayerDesc (); 
		
		// Base difficulty is attacker Speed minus defender Defense, e.g. 70 − 55 = 15. This
		// handler expects a last-possession game with an active player.
		_dribblingMinigame.DifficultyBase = (int)(pAtk.Speed - pDef.Defense);
		// The defender's choice from the previous step, indexed by the active player's index.
		_dribblingMinigame.DifficultyDefAction = game.GetPreviousStepActions()._listDefensiveSelections[game.GetActivePlayerIdx()];
		_dribblingMinigame.DifficultyDefenseModifier = (int)pDef.Defense;

		_dribblingMinigame.transform.gameObject.SetActive(true);
		_passButton.SetActive(false);
		_dribblingButton.SetActive(false);
		_throwButton.SetActive(false);
	}
	
	private void OnDribblingGameEnd() {
		var game = BasketballGame.GetCurrentGame () as BasketballGameLastPossession;
		if(game != null) {
			game.OnDribblingGestureFinished(_dribblingMinigame.SwipeDirection, _dribblingMinigame.FinalSuccessPercent);
		}
	}
	
	private void OnClickPass(GameObject go) {

		var game = BasketballGame.GetCurrentGame () as BasketballGameLastPossession;
		// From the third action round on, the pass target is preset to index 1; earlier, -1 leaves
		// it unselected.
		if (game.GetCurrentActionsRound () >= 2) {
			_passMinigame.SelectedPlayerIdx = 1;
		} else {
			_passMinigame.SelectedPlayerIdx = -1;
		}
		_passMinigame.Player0 = game.GetPlayer (1).GetPlayerGameObject ().transform;
		_passMinigame.Player1 = game.GetPlayer (2).GetPlayerGameObject ().transform;

		var playerAtk = game.GetActivePlayerLastPossession ();
		var playerDef = game.GetOppositePlayer(playerAtk);

		BasketballPlayerDesc pAtk = playerAtk.GetPlayerDesc (); 
		BasketballPlayerDesc pDef = playerDef.GetPlayerDesc ();

		int defIndex = game.GetActivePlayerIdx ();

		// Attacker Shoot minus the mean of defender Speed and Defense, truncated, e.g. 80 − (60 +
		// 70) / 2 = 15.
		_passMinigame.DifficultyBase = (int)(pAtk.Shoot - (pDef.Speed + pDef.Defense) / 2.0f);
		_passMinigame.DifficultyDefAction = game.GetPreviousStepActions()._listDefensiveSelections[defIndex];

		_passMinigame.transform.gameObject.SetActive(true);
		_passButton.SetActive(false);
		_dribblingButton.SetActive(false);
		_throwButton.SetActive(false);
	}

	private void OnPassGameEnd() {
		var game = BasketballGame.GetCurrentGame () as BasketballGameLastPossession;
		if(game != null) {
			game.OnPassGestureFinished(_passMinigame.SelectedPlayerIdx, _passMinigame.FinalSuccessPercent);
		}
	}

	private void OnClickShoot(GameObject go) {
		
		BasketballGameLastPossession game = BasketballGame.GetCurrentGame() as BasketballGameLastPossession;
		_passButton.SetActive(false);
		_dribblingButton.SetActive(false);
		_throwButton.SetActive(false);
		// Shows the bar style chosen in persistence (0 floating, otherwise normal) before the game
		// enters shot mode.
		if(RalreVio.PersistenceManager.Instance.HUDBarType == 0)
		{
			_floatingHUD.SetActive(true);
			_normalHUD.SetActive(false);
		}
		else
		{
			_floatingHUD.SetActive(false);
			_normalHUD.SetActive(true);
		}

		game.EnableShotMode();
	}

	/// <summary>
	/// Skip is only shown in repetitions (see finishAction); it ends the game with true, the same
	/// flag OnExitToMainMenu treats as cancelled.
	/// </summary>
	private void OnClickSkip(GameObject go) {
		BasketballGameLastPossession game = BasketballGame.GetCurrentGame() as BasketballGameLastPossession;
		if(game != null) {
			game.ExitGame(true);
		}
	}
}
