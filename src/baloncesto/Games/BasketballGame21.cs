/*
 * Runs the "21" basketball minigame between the human player and a computer-controlled opponent
 * (IA), with game flow held by a PlayMaker state machine on the same GameObject. Each frame,
 * Update reads the FSM's active state name and calls the matching Update* method, which sends an
 * FSM event back once its step is complete; the private On* methods prepare each state. The shot
 * callbacks OnShotBegin and OnShotResult keep each player's streak of made shots, award game
 * points and bonus score into ResultStats, hand possession to the other player on a miss, and
 * finish the game when a player reaches exactly 21 or at least 31 points. Possession lives in two
 * FSM GameObject variables, which GetActivePlayer21 and GetInactivePlayer21 read back. GameStart
 * and GameReset build the players, ball, net and crowd, GameEnd tears them down, and ExitGame adds
 * end-of-game bonuses, credits and stats events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalreVio;
using Framework.Utils;
using HutongGames.PlayMaker;
using SimpleJSON;
using Framework.Audio;
using Framework.Stats;
using Framework.PlatformNetwork;

/// <summary>
/// Subclass of BasketballGameShoot that overrides the lifecycle (GameStart, GameReset, GameEnd,
/// ExitGame) and the shot callbacks. It needs a PlayMakerFSM on the same GameObject, which
/// GameReset fetches; most members read it without a null check, so GameReset must have run before
/// them.
/// </summary>
public class BasketballGame21 : BasketballGameShoot
{
	// Layers
	private const string LAYER_3DSTATIC = "3D Static";

	// Consecutive shot levels
	private const int COMBO_TRAIL = 2;
	/// <summary>
	/// Streak thresholds read by GetComboLevel: 2 or 3 consecutive makes give the trail level, 4 or
	/// 5 give fire, 6 or more give blue fire, and fewer than 2 is normal.
	/// </summary>
	private const int COMBO_FIRE = 4;
	private const int COMBO_BLUEFIRE = 6;

	// Combo levels
	private const int COMBO_LEVEL_NORMAL = 1;
	/// <summary>
	/// Level ids returned by GetComboLevel and compared in OnShotBegin (sound), OnShotResult (hoop
	/// particles) and AttachBallToHand (ball effect).
	/// </summary>
	private const int COMBO_LEVEL_TRAIL = 2;
	private const int COMBO_LEVEL_FIRE = 3;
	private const int COMBO_LEVEL_BLUEFIRE = 4;
	
	// Playmaker state names -- keep in sync with playmaker !
	private const string PLAYMAKER_STATE_INTROANDSETUP = "Intro + Setup";
	/// <summary>
	/// These are compared with _fsmGame.ActiveStateName through IsCurrentGameState. A name that
	/// differs from the FSM makes that check return false, so the matching branch in Update
	/// silently never runs.
	/// </summary>
	private const string PLAYMAKER_STATE_WALKIN = "Walk In";
	private const string PLAYMAKER_STATE_SPRINTSETUP = "Sprint Setup";
	private const string PLAYMAKER_STATE_SPRINT = "Sprint";
	private const string PLAYMAKER_STATE_WALKFREETHROWBOUNCE = "Walk Freethrow Bounce";
	private const string PLAYMAKER_STATE_WALKFREETHROWNOBOUNCE = "Walk Freethrow No Bounce";
	private const string PLAYMAKER_STATE_ATFREETHROW = "At Freethrow";
	private const string PLAYMAKER_STATE_FINDREBOUND = "Find Rebound";
	private const string PLAYMAKER_STATE_WALKTOOUTOFBOUNDS = "Walk To Out Of Bounds";
	private const string PLAYMAKER_STATE_PICKBALLOUTOFBOUNDS = "Pick Ball Out Of Bounds";
	private const string PLAYMAKER_STATE_PICKBALLFREETHROW = "Pick Ball Freethrow";
	private const string PLAYMAKER_STATE_OUTOFBOUNDSJUMP = "Out Of Bounds Jump";
	/// <summary>
	/// EXITGAME and GAMEFINISHED are also passed to SendEvent (OnExitToMenuClick, OnShotResult), so
	/// the FSM needs transitions under these same strings.
	/// </summary>
	private const string PLAYMAKER_STATE_EXITGAME = "Exit Game 21";
	private const string PLAYMAKER_STATE_GAMEFINISHED = "21 Game Finished";
	private const string PLAYMAKER_STATE_SHOOT = "Shoot";
	// Playmaker events
	private const string PLAYMAKER_EVENT_TIMEEXPIRED = "Time Expired";
	/// <summary>
	/// Sent through _fsmGame.SendEvent by the Update* polling methods and the shot callbacks once
	/// the step they watch has completed.
	/// </summary>
	private const string PLAYMAKER_EVENT_FINISHED = "FINISHED";
	private const string PLAYMAKER_EVENT_ATFREETHROWFINISHED = "At Freethrow Finished";
	private const string PLAYMAKER_EVENT_SHOTFINISHED = "Shot Finished";
	private const string PLAYMAKER_EVENT_SHOTMADE = "Shot Made";
	private const string PLAYMAKER_EVENT_SPRINTSETUPFINISHED = "Sprint Setup Finished";
	private const string PLAYMAKER_EVENT_INITIALSPRINTFINISHED = "Initial Sprint Finished";
	private const string PLAYMAKER_EVENT_BALLCAUGHT = "Ball Caught";
	private const string PLAYMAKER_EVENT_BALLOUTOFBOUNDS = "Ball Out Of Bounds";
	private const string PLAYMAKER_EVENT_WALKTOOUTOFBOUNDSFINISHED = "Walk To Out Of Bounds Finished";
	private const string PLAYMAKER_EVENT_PICKBALLOUTOFBOUNDSFINISHED = "Pick Ball Out Of Bounds Finished";
	private const string PLAYMAKER_EVENT_PICKBALLFREETHROWFINISHED = "Pick Ball Freethrow Finished";
	private const string PLAYMAKER_EVENT_OUTOFBOUNDSJUMPFINISHED = "Out Of Bounds Jump Finished";

	// Playmaker fsm variable names
	private const string PLAYMAKER_VAR_GAMEOBJECT_BALL = "Ball";
	/// <summary>
	/// Active Player and Inactive Player hold possession. They are written when the sprint is won
	/// and after every miss, and GetActivePlayer21 and GetInactivePlayer21 decide which
	/// BasketballPlayer21 they mean by comparing with the human's GameObject.
	/// </summary>
	private const string PLAYMAKER_VAR_GAMEOBJECT_PLAYER = "Player";
	private const string PLAYMAKER_VAR_GAMEOBJECT_IA = "IA";
	private const string PLAYMAKER_VAR_GAMEOBJECT_ACTIVEPLAYER = "Active Player";
	private const string PLAYMAKER_VAR_GAMEOBJECT_INACTIVEPLAYER = "Inactive Player";
	private const string PLAYMAKER_VAR_GAMEOBJECT_PLAYERSIDELEFT = "Player Side Left";
	private const string PLAYMAKER_VAR_GAMEOBJECT_PLAYERSIDERIGHT = "Player Side Right";
	private const string PLAYMAKER_VAR_VECTOR3_SHOTPOSITION = "Player Shot Position";
	private const string PLAYMAKER_VAR_VECTOR3_OUTOFBOUNDSPOSITION = "Out Of Bounds Position";
	private const string PLAYMAKER_VAR_BOOL_TUTORIALMODE = "Tutorial Mode";
	private const string PLAYMAKER_VAR_INT_CONSECUTIVESHOTS = "Consecutive Shots";
	private const string PLAYMAKER_VAR_BOOL_BALLSPAWNEDFREETHROW = "Ball Spawned Freethrow";
	private const string PLAYMAKER_VAR_BOOL_ATFREETHROW = "At Freethrow";

	// Camera behaviours
	private const string CAMERABEHAVIOUR_NEAR = "Near Camera";
	private const string CAMERABEHAVIOUR_FAR = "Far Camera";
	private const string CAMERABEHAVIOUR_TV = "TV Camera";

	// IA sprint speed
	private const float IA_SPRINT_SPEED = 0.4f;
	
	// Tutorial popup size
	private const int TUTORIALPOPUP_X = 0;
	private const int TUTORIALPOPUP_Y = 0;
	private const int TUTORIALPOPUP_WIDTH = 440;
	private const int TUTORIALPOPUP_HEIGHT = 500;
	
	// Player input
	public InputShootController				InputShootControl;
	
	// Court shared references (set by editor directly)
	public BoxCollider 						HalfCourtCollider;
	/// <summary>
	/// The rim is the distance origin for shot difficulty and for the fadeaway choice, the camera
	/// target after catches, and its cloth is turned off while time is frozen by a pause, a
	/// tutorial popup or camera-change mode.
	/// </summary>
	public RimBehaviour						Rim;
	public Transform						FreethrowLine;
	public GameObject						CollidersThreePoint;
	public Transform						SprintEnd;

	// Basketball ball
	public BallBehaviour					Ball;
	public Transform						InitialBallPosition;
	public Transform						BallSpawnFreethrow;
	/// <summary>
	/// BallRespawnTimeFreethrow is the delay in seconds after a make before UpdatePickBallFreethrow
	/// respawns the ball at BallSpawnFreethrow. BallRespawnTimeOutOfBounds is how long the ball
	/// must stay outside HalfCourtCollider, without a break, before UpdateFindRebound moves it
	/// back.
	/// </summary>
	public float							BallRespawnTimeFreethrow;
	public float							BallRespawnTimeOutOfBounds;

	// Cameras
	public Camera 							MainCamera;
	/// <summary>
	/// Only its length is checked here: an empty array makes OnCameraChangeClick return at once.
	/// </summary>
	public string[]							CameraBehaviourNames;
	public string							NearCameraBehaviourName;
	/// <summary>
	/// Hidden in GameReset, shown while camera-change mode is on, and hidden again with their
	/// rotation tweens reset when the mode closes.
	/// </summary>
	public GameObject[]						CameraChangeButtons;
	public GameObject						CameraChangeOnOff;
	public GameObject[] 					CameraNearSelections;
	public GameObject[]						CameraFarSelections;
	public GameObject[]						CameraTVSelections;
	
	// Instances parent
	public Transform						InstancesParent;

	// Floor Reflection
	public PlanarReflection					FloorReflection;

	// Spectators
	public SpectatorsStadium				Spectators;
	/// <summary>
	/// Passed to Spectators.StartWave when a player makes their seventh shot in a row.
	/// </summary>
	public float							SpectatorsWaveEventDuration;

	// Initial cam position (copied on prepare game)
	public Transform						InitialCameraPos;
	
	// Gizmos
	public Renderer							GizmoJumpDisc;
	/// <summary>
	/// Seconds the jump disc takes to grow from scale 1 to full size (2 × BoundsMaxJumpLong) or to
	/// shrink back. For example, 0.5 changes _fDiscGizmoTimer by 2 per second.
	/// </summary>
	public float							GizmoJumpDiscAnimDuration;

	// Player
	public RuntimeAnimatorController 		PlayerController;
	public Transform						PlayerDummy;
	public GameObject						PlayerPrefab;
	public string							PlayerLayerName;
	public Transform						PlayerSpawnLocation;		// player spawn for sprint setup
	public Transform						PlayerSprintStart;			// player sprint start
	public Transform						IASpawnLocation;			// IA spawn for spring setup
	public Transform						IASprintStart;				// IA sprint start
	public string							PlayerDummyBallHelperName;
	public string							Player3PointFootHelperName;
	public string							AnimShootStateName;
	public float							BoundsMaxJumpShort;			// for reference, not used
	/// <summary>
	/// BoundsMaxJumpMedium is how far forward the IA jumps in OnOutOfBoundsJump. BoundsMaxJumpLong
	/// is the human's maximum jump distance, the radius around the out-of-bounds spot where taps
	/// are refused, the base of the inactive player's walk-away distance, and half the disc gizmo's
	/// largest scale.
	/// </summary>
	public float							BoundsMaxJumpMedium;
	public float							BoundsMaxJumpLong;
	public bool								UseHandsIKForPick;
	public string							HandLeftIKTargetName;
	public string							HandRightIKTargetName;
	public float							HandMatchAnimStart;
	public float							HandMatchAnimEnd;
	public float							HandMatchAnimEndBack;
	public float							PrepareArmsAnimLength;
	
	// HUD
	public Screen_21HUDBehaviour			HudBehaviour;
	/// <summary>
	/// Display time of each queued feedback message. The multi duration is used while more messages
	/// wait behind the one being shown, and the single duration for the last one.
	/// </summary>
	public float							PointsSingleMsgDuration;
	public float							PointsMultiMsgDuration;

	// Shot params
	public float 							InitialShotEasyness;
	public float							EasynessShotDecrease;
	public float 							LowestEasyness;
	public float							MinPlayerShotSkillMultiplier;
	public float							MaxPlayerShotSkillMultiplier;
	public int								Multiplier1BarPoints;
	public int								Multiplier2BarPoints;
	public int								Multiplier3BarPoints;
	public int								Multiplier4BarPoints;
	public int								Multiplier1MissSubtract;
	public int								Multiplier2MissSubtract;
	public int								Multiplier3MissSubtract;
	public int								Multiplier4MissSubtract;
	public int								Multiplier1CleanAdd;
	public int								Multiplier2CleanAdd;
	public int								Multiplier3CleanAdd;
	public int								Multiplier4CleanAdd;
	public int								Multiplier1NotCleanAdd;
	public int								Multiplier2NotCleanAdd;
	public int								Multiplier3NotCleanAdd;
	public int								Multiplier4NotCleanAdd;
	public int								Multiplier1DescentRate;
	public int								Multiplier2DescentRate;
	public int								Multiplier3DescentRate;
	public int								Multiplier4DescentRate;

	// State
	GameObject _Particle_Hoop_Fire = null;
	/// <summary>
	/// Both hoop particle objects are looked up by scene name the first time a fire or blue-fire
	/// make needs them, then kept. They are toggled off and on to restart the effect.
	/// </summary>
	GameObject _Particle_Hoop_Blue = null;
	/// <summary>
	/// Fetched again with GetComponent in every GameReset. Of the members that read it, only
	/// IsCurrentGameState checks it for null.
	/// </summary>
	private PlayMakerFSM					_fsmGame;			// state machine
	/// <summary>
	/// Both players are created together in GameReset and set to null together in GameEnd. Update
	/// returns early while _player21 is null, so it never touches the IA alone.
	/// </summary>
	private BasketballPlayer21				_player21;			// player
	private BasketballPlayer21				_player21IA;		// IA
	private Camera21Behaviour				_camNearBehaviour;	// camera
	private bool							_bGamePaused;		// true if the game is paused
	/// <summary>
	/// Set in OnRoundsStart. It gates match-time counting and camera-change mode, and while it is
	/// false the distance penalty in GetShotDifficulty is skipped.
	/// </summary>
	private bool							_bGameStarted;		// true if the first round has already started
	private bool							_bGameFinished;		// true if the game is finished
	/// <summary>
	/// Counts shots by both players in this game. A freethrow made while it equals 1, the very
	/// first shot of the game, scores 2 instead of 1.
	/// </summary>
	private int								_nTotalShotsAttempted;	// total number of shooting attempts
	/// <summary>
	/// Incremented in OnShotBegin, where the shot result is already known. Both players' streaks go
	/// back to zero on any miss by either player.
	/// </summary>
	private int								_nConsecutiveSuccessBalls;		// consecutive shots made without a miss
	private int								_nConsecutiveSuccessBallsIA;	// consecutive shots made without a miss (by IA player)
	/// <summary>
	/// A value above zero at the 3rd, 5th, 7th or 9th make in a row raises that streak bonus (for
	/// example 2500 instead of 1000 at three).
	/// </summary>
	private int								_nCleanShotsInCurrentConsecutive; // number of clean shots in current consecutive
	private int								_nCleanShotsInCurrentConsecutiveIA;	// number of clean shots in current consecutive (by IA player)
	private ShotDifficulty					_currentDifficulty;
	private bool							_bBallInAir;				// is the ball shot (that is, the ball has left the player's hand)?
	/// <summary>
	/// OnShot sets it to false and OnShotBegin to true. The out-of-bounds check in
	/// UpdateFindRebound runs only while it is true and the ball has not been moved back yet.
	/// </summary>
	private bool							_bBallShot;					// true only once after shot (only used to detect when ball returns to ground after shot)
	private bool							_bLastShotSuccess;			// is the last shot a success?
	private BallBehaviour					_ball;
	/// <summary>
	/// Index 0 holds the human's stats and index 1 the IA's, both in Update and in ExitGame.
	/// </summary>
	private ResultStats						_resultStats;

	
	// Feedback messages
	private class PointsFeedbackMessage
	{
		/// <summary>
		/// Entries are built only in OnShotResult. When Update dequeues one, it copies the points,
		/// text and sprite to the HUD.
		/// </summary>
		public enum Type
		{
			Points,
			Bonus,
			ComboColoured,
			Message
		}
		public Type								_type;
		public int								_nPoints;
		public string							_strMessage;
		public int								_nComboLevel;
		public Screen_21HUDBehaviour.FeedbackSpriteImage _sprite;
		
		public PointsFeedbackMessage(Type type, int nPoints, string strMessage, int nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage sprite)
		{
			_type = type;
			_nPoints = nPoints;
			_strMessage = strMessage;
			_nComboLevel = nComboLevel;
			_sprite = sprite;
		}
	}
	
	// Points feedback
	private Queue<PointsFeedbackMessage>	_queuePointsFeedbackMessages;		// queue of hud messages
	/// <summary>
	/// Counts down in Update. While the queue has items, the next one is shown when it drops below
	/// zero. Once the queue is empty and it runs out, the HUD feedback is cleared and it is held at
	/// 0.
	/// </summary>
	private float							_fNextQueueFeedbackMessageTimer;
	
	// Tutorial blink
	private float							_fTutorialBlinkElementsTimer;
	
	// Sprint
	private float							_fPlayerSprintSpeed;
	/// <summary>
	/// True from GameStart until GameEnd. OnEnable and OnDisable check it so a screen toggle
	/// neither starts a running game twice nor ends a stopped one.
	/// </summary>
	private bool							_bInGame;
	/// <summary>
	/// Set when either runner reaches SprintEnd. Until then the shot bar alpha is forced to 0, and
	/// taps that would move the human are ignored.
	/// </summary>
	private bool							_bSprintFinished;
	
	// Out of bounds
	private float							_fOutOfBoundsTimer;
	/// <summary>
	/// _fOutOfBoundsTimer counts continuous seconds the ball spends outside the half court.
	/// _bBallOutOfBoundsRepositioned makes the ball move back only once per shot. The jump fields
	/// drive OnUserTap's jump and UpdateOutOfBoundsJump.
	/// </summary>
	private bool							_bBallOutOfBoundsRepositioned;
	private bool							_bOutOfBoundsJumpStarted;
	private Vector3							_v3OutOfBoundsJumpTarget;
	private float							_fJumpOutOfBoundsTimer;
	
	// Freethrow
	private float							_fBallFreethrowRespawnTimer;
	
	// Rebound
	private bool							_bReboundFollowedIA;
	/// <summary>
	/// Set when CheckCatchBall starts a catch or pick animation. UpdateFindRebound then waits at
	/// least 0.5 s, and for the animation to end, before sending Ball Caught.
	/// </summary>
	private bool							_bBallCaughtStarted;
	private float							_fBallCatchingTimer;
	
	// Last shooter
	private BasketballPlayer21				_playerLastShot;
	
	// Gizmo
	private float							_fDiscGizmoTimer;
	
	// HUD Change camera
	private bool							_bCameraChangeState;
	/// <summary>
	/// Rises 10 per second while the human can shoot and is pressing, capped at 1.5, and falls 1
	/// per second otherwise. The HUD clamps it to at most 1, so after release the bar stays fully
	/// visible for about half a second before fading.
	/// </summary>
	private float							_fShotStrengthBarAlphaTimer;
	/// <summary>
	/// Set to 2 on every miss. While it is above zero, Update does not re-enable the player
	/// colliders.
	/// </summary>
	private float							_fColliderOffTimer;
	
	// Setup timer
	private float							_fSprintSetupTimer;
	/// <summary>
	/// _fSprintSetupTimer drives the 3-2-1 countdown. _fSprintTimer keeps the "run" countdown
	/// visible during the first second of the sprint.
	/// </summary>
	private float							_fSprintTimer;
	
	// Tutorial expert mode features
	private bool							_bTutorialFirstReboundShown;
	/// <summary>
	/// One-time tutorial popups for the first human shot, the first rebound after an IA miss, and
	/// the first out-of-bounds pickup after an IA shot. All three are cleared in GameReset.
	/// </summary>
	private bool							_bTutorialFirstShotShown;
	private bool							_bTutorialOutOfBoundsShown;
	
	// Pausing
	private bool							_bCameraPauseInputEnabled;
	
	// Out of bounds when shooting
	private bool							_bHandlingOutOfBounds;

	// Sim value (to be reworked)
	private float							_fTimeScaleBeforeTutorialPopup;
	/// <summary>
	/// Static, so it outlives GameReset and GameEnd. GameStart increments it and
	/// GetSessionGamesPlayed returns it.
	/// </summary>
	static private int						_staticSessionGamesPlayed = 0;

	void Awake()
	{
		// Keeps the editor-assigned ball in a private field; the rest of the class uses _ball,
		// apart from AttachBallToHand(Ball.gameObject) in OnShot.
		_ball = Ball;	// we just need a shortcut to the playmaker global variable
	}

	// Use this for initialization
	void Start () 
	{	
	}
	
	/*
	 * React to activation/deactivation of the game screen.
	 * Disabled must stop the game, while enabling it must start it.
	 */
	private void OnEnable()
	{	
		// Starts only once the screen manager is initialized. The _bInGame check keeps an already
		// running game from restarting. Tutorial mode is chosen when the tutorial flag for game 21
		// is set and the match is not multiplayer.
		if (SingletonComponent<GameScreenManager>.Instance != null && SingletonComponent<GameScreenManager>.Instance.IsInitialized())
		{	
			if (_bInGame) return;
			
			BasketballGame.NotifyCurrentGame(this);
			GameStart(PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._21] && !PersistenceManager.Instance.Multiplayer ? GameMode.Tutorial : GameMode.Game);
		}
	}

	/*
	 * React to teleportation from one screen to another. 
	 */
	private void OnDisable()
	{	
		// there is no need to stop the game here. The game itself handles screen changes through teleportation.
		if (SingletonComponent<GameScreenManager>.Instance != null && SingletonComponent<GameScreenManager>.Instance.IsInitialized())
		{			
			if (!_bInGame) return;
			
			// GameEnd destroys both players and sets them to null, so Update and the other
			// per-frame methods stop at their null checks from now on.
			GameEnd();
			
			// temp fix: camera refuses to be deactivated when GameEnd is called, so explicitly sets camera to inactive by hand
			if (SingletonComponent<CameraManager>.Instance)
				SingletonComponent<CameraManager>.Instance.SetEnabled( false );
		}
	}

	// Physics update of both players
	private void FixedUpdate ()
	{
		// Each player object gets its physics step here, in its late update in LateUpdate, and its
		// frame update at the top of Update.
		if ( _player21 != null )
			_player21.OnPlayerFixedUpdate();

		if ( _player21IA != null )
			_player21IA.OnPlayerFixedUpdate();
	}

	// Update is called once per frame - pretty much all game related code is there
	void Update () 
	{		
		if (_player21 == null) {
				return;
		}
		
		// The IA is updated without its own null check, since GameReset and GameEnd always set or
		// clear both players together.
		_player21.OnPlayerUpdate();
		_player21IA.OnPlayerUpdate();
		
		// turn off player collider on spectacular shot
		if ( _fColliderOffTimer > 0.0f )
			_fColliderOffTimer -= Time.deltaTime;	
		
		// turn on player collider when collider off timer ends
		if ( _fColliderOffTimer <= 0.0f )
		{
			// Runs every frame once the timer is out, so the collider turned off on a miss comes
			// back 2 seconds later without any other bookkeeping.
			_player21.GetPlayerGameObject().collider.enabled = true;
			_player21IA.GetPlayerGameObject().collider.enabled = true;
		}
		
		// count match time
		if ( _bGameStarted && !_bGameFinished )
		{
			// Match time goes to whichever player currently holds possession, so each player's
			// _fTimePlayed is the time they held the ball.
			if ( GetActivePlayer21() == _player21 )
				_resultStats._stats[ 0 ]._fTimePlayed += Time.deltaTime;
			else
				_resultStats._stats[ 1 ]._fTimePlayed += Time.deltaTime;
		}
		
		
		// update tutorial blink elements
		if ( _fTutorialBlinkElementsTimer > 0f )
			_fTutorialBlinkElementsTimer -= Time.deltaTime;
		else
			_fTutorialBlinkElementsTimer = 0f;
		
		// update bar alpha
		bool bFlashBarAlpha = false;
		// Builds up the strength-bar alpha while the human aims; see _fShotStrengthBarAlphaTimer
		// for the rates.
		if ( _player21.GetController<BasketballPlayerController21>().CanShoot() && InputShootControl.IsPressed() )
		{	
			_fShotStrengthBarAlphaTimer += Time.deltaTime * 10f;
			if ( _fShotStrengthBarAlphaTimer > 1.5f )
				_fShotStrengthBarAlphaTimer = 1.5f;
			
			bFlashBarAlpha = true;
		}
		if ( !bFlashBarAlpha )
		{
			_fShotStrengthBarAlphaTimer -= Time.deltaTime;
			if ( _fShotStrengthBarAlphaTimer < 0f )
				_fShotStrengthBarAlphaTimer = 0f;
		}
		
		// disable/enable rim cloth while tutorial popup is enabled
		GameObject tutorialPopup = (GameObject)SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TutorialPopUp);
		// _fTimeScaleBeforeTutorialPopup is -1 while nothing is frozen. On the first frame the
		// popup is visible, the current time scale is saved and time stops. When the popup closes,
		// the saved scale is restored and the field goes back to -1. Update keeps running at time
		// scale 0, but Time.deltaTime is then 0, so all timers here pause.
		if ( tutorialPopup.activeSelf )
		{
			if (_fTimeScaleBeforeTutorialPopup < 0f)
			{
				// pause game & show popup
				_fTimeScaleBeforeTutorialPopup = Time.timeScale;
				Rim.EnableCloth( false );
				Time.timeScale = 0.0f;        		
			}
		}
		else
		{
			if (_fTimeScaleBeforeTutorialPopup > 0f)
			{			
				// resume game once popup is closed
				Time.timeScale = _fTimeScaleBeforeTutorialPopup;
				_fTimeScaleBeforeTutorialPopup = -1f;
				Rim.EnableCloth( true );
			}
		}
		
		
		
		// state/events update
		if ( IsCurrentGameState( PLAYMAKER_STATE_SPRINTSETUP ) ) 
		{
			// One state-specific update runs per frame, picked by the FSM's active state. States
			// with no branch here have no per-frame logic in this class.
			UpdateSprintSetup();
		}
		else if ( IsCurrentGameState( PLAYMAKER_STATE_SPRINT ) ) 
		{
			UpdateSprint();
		}
		else if ( IsCurrentGameState( PLAYMAKER_STATE_ATFREETHROW ) ) 
		{
			UpdateAtFreethrow();
		}
		else if ( IsCurrentGameState( PLAYMAKER_STATE_FINDREBOUND ) ) 
		{
			UpdateFindRebound();
		}
		else if ( IsCurrentGameState( PLAYMAKER_STATE_WALKTOOUTOFBOUNDS ) ) 
		{
			UpdateWalkToOutOfBounds();
		}
		else if ( IsCurrentGameState( PLAYMAKER_STATE_PICKBALLOUTOFBOUNDS ) ) 
		{
			UpdatePickBallOutOfBounds();
		}
		else if ( IsCurrentGameState( PLAYMAKER_STATE_PICKBALLFREETHROW ) ) 
		{
			UpdatePickBallFreethrow();
		}
		else if ( IsCurrentGameState( PLAYMAKER_STATE_OUTOFBOUNDSJUMP ) ) 
		{
			UpdateOutOfBoundsJump();
		}


		// update hud
		BasketballPlayerController21 playerController = _player21.GetController<BasketballPlayerController21>();
		
		// These HUD values are all pushed every frame. The difficulty bars always use the human
		// player's GetShotDifficulty, whoever holds the ball.
		HudBehaviour.Player1Name = SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.GetProfileName();
		// The shot bar is hidden (alpha 0) until the sprint has been won or lost, then never drops
		// below GlobalParams._fMinCenterShotBarAlpha.
		HudBehaviour.ShotBarAlpha = _bSprintFinished ? Mathf.Clamp(_fShotStrengthBarAlphaTimer, GlobalParams._fMinCenterShotBarAlpha, 1.0f) : 0.0f;
		HudBehaviour.Strength = playerController.GetCurrentStrengthInput();
		HudBehaviour.HorizontalBar = IsCurrentGameState( PLAYMAKER_STATE_SPRINT ) ? _fPlayerSprintSpeed : 0f;
		// A sine in the 0 to 1 range that flashes the tap hint 2.5 times per second (period 0.4 s)
		// while the sprint is running.
		HudBehaviour.TapAlpha = IsCurrentGameState( PLAYMAKER_STATE_SPRINT ) ? (Mathf.Sin(Time.time * Mathf.PI * 5)+1) * 0.5f : 0f;
		HudBehaviour.RunGame = IsCurrentGameState( PLAYMAKER_STATE_SPRINT ) ? true : false;
		HudBehaviour.BuryDifficulty = GetShotDifficulty(_player21)._fMaxInputNearFarCleanShot;
		HudBehaviour.ScoreDifficulty = GetShotDifficulty(_player21)._fMaxInputNearFarRimSuccess;
		HudBehaviour.CurrentDirection = playerController.GetCurrentDirectionInput();
		HudBehaviour.ChronometerTime = _resultStats._stats[0]._fTimePlayed;
		HudBehaviour.Score = _resultStats._stats[0]._nFinalScore;
		HudBehaviour.P1Score = _resultStats._stats[0]._nPoints;
		HudBehaviour.P2Score = _resultStats._stats[1]._nPoints;
		
		// hide the lateral strength bar during the sprint
		if ( (IsCurrentGameState( PLAYMAKER_STATE_SPRINT )||IsCurrentGameState( PLAYMAKER_STATE_SPRINTSETUP ))
		&& PersistenceManager.Instance.HUDBarType == 1 )
			HudBehaviour.LateralStrengthBar = false;
		// Only with HUD bar type 1: the lateral strength bar is hidden in the sprint-setup and
		// sprint states and shown in all other states.
		if ( (!IsCurrentGameState( PLAYMAKER_STATE_SPRINT )&&!IsCurrentGameState( PLAYMAKER_STATE_SPRINTSETUP ))
		&& PersistenceManager.Instance.HUDBarType == 1 )
			HudBehaviour.LateralStrengthBar = true;
		
		// Cosmetic fix
		if ( tutorialPopup.activeSelf == false && Mathf.Approximately( _fTutorialBlinkElementsTimer, 0f ) ) 
		{
			// Turns off both HUD blink effects once no popup is open and the blink timer has run
			// out.
			HudBehaviour.BlinkMultiplier = false;
			HudBehaviour.BlinkCamera = false;
		}
		
		// points feedback messages	
		if ( _queuePointsFeedbackMessages.Count > 0 )
		{
			// Example: with three queued messages, the first two are each shown for
			// PointsMultiMsgDuration (2 and 1 still waiting when dequeued would give Count above
			// 1), and the third for PointsSingleMsgDuration.
			_fNextQueueFeedbackMessageTimer -= Time.deltaTime;
			if ( _fNextQueueFeedbackMessageTimer < 0f )
			{
				_fNextQueueFeedbackMessageTimer = _queuePointsFeedbackMessages.Count > 1 ? PointsMultiMsgDuration : PointsSingleMsgDuration;	// duration
				
				PointsFeedbackMessage msg = _queuePointsFeedbackMessages.Dequeue();
				HudBehaviour.FeedbackPoints = msg._nPoints;
				HudBehaviour.FeedbackText = msg._strMessage;
				HudBehaviour.FeedbackSprite = msg._sprite;
			}
		}
		else if ( _fNextQueueFeedbackMessageTimer > 0f )
		{
			_fNextQueueFeedbackMessageTimer -= Time.deltaTime;
			if ( _fNextQueueFeedbackMessageTimer <= 0f )
			{
				// -1 points, empty text and the Empty sprite are the HUD's "no feedback" values,
				// also used by GameReset and the camera-change code.
				HudBehaviour.FeedbackPoints = -1;
				HudBehaviour.FeedbackText = string.Empty;
				HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.Empty;
				_fNextQueueFeedbackMessageTimer = 0f;
			}
		}
	}
	
	void LateUpdate()
	{
		if ( _player21 != null )
			_player21.OnPlayerLateUpdate();
		
		if ( _player21IA != null )
			_player21IA.OnPlayerLateUpdate();
	}
	
	private void UpdateSprintSetup()
	{
		// The countdown only advances outside tutorial mode, or in tutorial mode once the sprint
		// popup opened by OnSprintSetup has been closed. At 0 nothing is shown.
		Screen_PopUp popup = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TutorialPopUp).GetComponent<Screen_PopUp>();
		if ( GetGameMode() != GameMode.Tutorial || ( GetGameMode() == GameMode.Tutorial && popup.Closed ) )
		{
			// Trace: at 0.5 s the HUD shows 3, at 1.5 s it shows 2, at 2.5 s it shows 1, and after
			// 3 s it shows the run text and sends Sprint Setup Finished.
			_fSprintSetupTimer += Time.deltaTime;
		}
		
		if ( Mathf.Approximately( _fSprintSetupTimer, 0f ) )
		{
			HudBehaviour.FeedbackText = string.Empty;
			HudBehaviour.CountDown = -1;
		}
		else if ( _fSprintSetupTimer < 1f )
		{
			HudBehaviour.FeedbackText = Localization.Get("_GAME21_SPRINTSETUP_3");
			HudBehaviour.CountDown = 3;
		}
		else if ( _fSprintSetupTimer < 2f )
		{
			HudBehaviour.FeedbackText = Localization.Get("_GAME21_SPRINTSETUP_2");
			HudBehaviour.CountDown = 2;
		}
		else if ( _fSprintSetupTimer < 3f )
		{
			HudBehaviour.FeedbackText = Localization.Get("_GAME21_SPRINTSETUP_1");
			HudBehaviour.CountDown = 1;
		}
		else if ( _fSprintSetupTimer > 3f )
		{
			HudBehaviour.FeedbackText = Localization.Get("_GAME21_SPRINTSETUP_RUN");
			HudBehaviour.CountDown = 0;
			_fsmGame.SendEvent(PLAYMAKER_EVENT_SPRINTSETUPFINISHED);
		}
	}
	
	private void UpdateAtFreethrow()
	{
		// Sends the event only once the active player is bouncing the ball idly and the Animator's
		// base layer is not in the middle of a transition, so the next state starts from a settled
		// pose.
		if ( GetActivePlayer21().IsIdleBouncing() && !GetActivePlayer21().GetPlayerGameObject().GetComponent<Animator>().IsInTransition(0) )
			_fsmGame.SendEvent(PLAYMAKER_EVENT_ATFREETHROWFINISHED);
	}
	
	private void UpdateSprint()
	{
		// Speed decays by 0.3 per second and each tap in OnUserTap adds 0.1, so the human must tap
		// more than three times a second to speed up. For example, 5 taps a second gives a net
		// +0.2 per second, clamped to the 0 to 1 range.
		_fSprintTimer += Time.deltaTime;
		
		_fPlayerSprintSpeed -= Time.deltaTime * 0.3f;
		_fPlayerSprintSpeed = Mathf.Clamp01(_fPlayerSprintSpeed);
		_player21.SetPlayerSprint( 1f, _fPlayerSprintSpeed );
				
		if ( _fSprintTimer < 1f )
		{
			HudBehaviour.CountDown = 0;
		}
		else
		{
			HudBehaviour.CountDown = -1;
		}
		
		if ( _bSprintFinished == false )
		{
			// Runners move toward lower z. The first whose z passes SprintEnd.z plus the ball
			// radius picks up the ball and gets possession. The human is checked first, so a
			// finish in the same frame goes to the human.
			if ( _player21.GetPlayerGameObject().transform.position.z < SprintEnd.position.z + _ball.GetRadius() )
			{
				_player21.GetPlayerGameObject().transform.LookAt(_ball.transform.position, Vector3.up);
				_player21.PickBallFromGround(_ball.gameObject);
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_ACTIVEPLAYER).Value = _player21.GetPlayerGameObject();
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_INACTIVEPLAYER).Value = _player21IA.GetPlayerGameObject();
				
				_bSprintFinished = true;
				// The sprint bonus goes to _nFinalScore, which feeds credits, not to _nPoints,
				// which decides the 21-point race.
				_resultStats._stats[ 0 ]._nFinalScore += 1500;	// bonus for winning the initial sprint
			}
			else if ( _player21IA.GetPlayerGameObject().transform.position.z < SprintEnd.position.z + _ball.GetRadius() )
			{
				_player21IA.GetPlayerGameObject().transform.LookAt(_ball.transform.position, Vector3.up);
				_player21IA.PickBallFromGround(_ball.gameObject);
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_ACTIVEPLAYER).Value = _player21IA.GetPlayerGameObject();
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_INACTIVEPLAYER).Value = _player21.GetPlayerGameObject();
				
				_bSprintFinished = true;
				_resultStats._stats[ 1 ]._nFinalScore += 1500;	// bonus for winning the initial sprint
			}
		}
		else
		{
			// once one player reaches the ball position, reset sprint speeds
			_player21.SetPlayerSprint( 0f, 0f );
			_player21IA.SetPlayerSprint( 0f, IA_SPRINT_SPEED );
		
			// transition once the picking animation is over
			if ( GetActivePlayer21().IsPickingBallFromGround() == false )
			{
				// Waits for the winner's pickup animation to finish before leaving the sprint
				// state.
				HudBehaviour.FeedbackText = string.Empty;
				_fsmGame.SendEvent(PLAYMAKER_EVENT_INITIALSPRINTFINISHED);
			}
		}
	}
	
	private void UpdateFindRebound()
	{
		// Once a catch has started, the camera goes back to the rim and Ball Caught is sent. This
		// happens when the catch animation is done and at least 0.5 s have passed.
		if ( _bBallCaughtStarted )
		{
			_fBallCatchingTimer += Time.deltaTime;
			if ( GetActivePlayer21().IsPickingOrCatchingBall() == false && _fBallCatchingTimer > 0.5f )
			{
				_camNearBehaviour.SetLookAtHorizontal( false );
				_camNearBehaviour.GameObjectTarget = Rim.gameObject;
				
				_fsmGame.SendEvent(PLAYMAKER_EVENT_BALLCAUGHT);
			}
		}
		else
		{	
			// Checked only after a shot has left the hand, and only once per shot.
			if ( _bBallOutOfBoundsRepositioned == false && _bBallShot == true )
			{			
				if ( HalfCourtCollider.bounds.Contains( _ball.transform.position ) == false )
				{
					_fOutOfBoundsTimer += Time.deltaTime;
					
					// Vector3.zero means no spot has been recorded yet; OnShot resets it. The
					// first frame the ball is outside the court records its position projected to
					// the floor, and later frames keep that first spot even if the ball comes back
					// and leaves again.
					if ( _fsmGame.FsmVariables.GetFsmVector3(PLAYMAKER_VAR_VECTOR3_OUTOFBOUNDSPOSITION).Value == Vector3.zero )
					{
						Vector3 v3OutOfBoundsPos = _ball.transform.position;
						v3OutOfBoundsPos.y = 0f;
						_fsmGame.FsmVariables.GetFsmVector3(PLAYMAKER_VAR_VECTOR3_OUTOFBOUNDSPOSITION).Value = v3OutOfBoundsPos;
					}
				}
				else
				{
					_fOutOfBoundsTimer = 0f;
				}
				
				// After the ball has spent more than BallRespawnTimeOutOfBounds seconds outside
				// the court, it is put back on the recorded spot, raised by its radius so it rests
				// on the floor, and made kinematic. Both players' movement is then stopped.
				if ( _fOutOfBoundsTimer > BallRespawnTimeOutOfBounds )
				{
					_ball.transform.position = _fsmGame.FsmVariables.GetFsmVector3(PLAYMAKER_VAR_VECTOR3_OUTOFBOUNDSPOSITION).Value;
					_ball.transform.position += Vector3.up * _ball.GetRadius();
					_ball.rigidbody.isKinematic = true;
					
					_player21IA.StopFollowingObject();
					_player21.StopGoingTo();
					
					_camNearBehaviour.SetLookAtHorizontal( false );
					_camNearBehaviour.GameObjectTarget = Rim.gameObject;
					
					_fsmGame.SendEvent(PLAYMAKER_EVENT_BALLOUTOFBOUNDS);
					
					// When the human holds possession, this flag blocks tap-to-move in OnUserTap
					// so taps go to the out-of-bounds jump instead. OnShot clears it.
					if ( GetActivePlayer21() == _player21 && _bHandlingOutOfBounds == false )
						_bHandlingOutOfBounds = true;

					_bBallOutOfBoundsRepositioned = true;
				}
			}
		
			// make IA player follow the ball when it's flying near it
			if (GetActivePlayer21() == _player21IA && _playerLastShot != _player21IA)
			{
				if (!_player21IA.IsFollowingObject() && _bReboundFollowedIA == false)
				{
					_player21IA.FollowObject(_ball.transform);
					_bReboundFollowedIA = true;
				}

				if (_player21IA.IsFollowingObject())
				{
					// check if the ball is close enough to initiate the respective catching animation according to height
					if ( CheckCatchBall( _player21IA, _ball ) )
					{
						_bBallCaughtStarted = true;
					}


					// stop following if out of bounds 					
					Bounds temp = new Bounds(HalfCourtCollider.bounds.center, HalfCourtCollider.bounds.size);
					temp.Expand (1.5f);

					if (temp.Contains (_player21IA.GetPlayerGameObject().transform.position) == false 
					    && _fOutOfBoundsTimer > 0.01f)
					{
						_player21IA.StopFollowingObject();
					}
				}
			}


			// check if player is close enough to initiate the catching animation according to height
			if (GetActivePlayer21() == _player21 && _playerLastShot != _player21)
			{
				// check if the ball is close enough to initiate the respective catching animation according to height
				if ( CheckCatchBall( _player21, _ball ) )
				{
					_bBallCaughtStarted = true;
				}
			}
		}
	}
	
	private void UpdateWalkToOutOfBounds()
	{
	}
	
	private void UpdatePickBallOutOfBounds()
	{
		// Finishes the state as soon as the pickup animation triggered in OnPickBallOutOfBounds
		// has ended.
		if ( GetActivePlayer21().IsPickingBallFromGround() == false )
		{
			_fsmGame.SendEvent( PLAYMAKER_EVENT_PICKBALLOUTOFBOUNDSFINISHED );
		}
	}
	
	private void UpdatePickBallFreethrow()
	{
		// After a make, OnShotResult clears the spawned flag and the timer. Once
		// BallRespawnTimeFreethrow has passed, the ball appears at the freethrow spawn point and
		// the shooter, who kept possession, picks it up. A second branch then waits for that
		// pickup to end.
		if ( _fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_BALLSPAWNEDFREETHROW).Value == false )
		{
			_fBallFreethrowRespawnTimer += Time.deltaTime;
			if ( _fBallFreethrowRespawnTimer > BallRespawnTimeFreethrow )
			{
				_ball.transform.position = BallSpawnFreethrow.position;
				_ball.rigidbody.isKinematic = true;
				_fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_BALLSPAWNEDFREETHROW).Value = true;
				GetActivePlayer21().PickBallFromGround(_ball.gameObject);
				
				// Only the human controller's strength input is reset here, even when the IA is
				// the one picking up.
				BasketballPlayerController21 playerController = _player21.GetController<BasketballPlayerController21>();
				playerController.ResetCurrentStrengthValue();
			}
		}
		else
		{
			// transition once the picking animation is over
			if ( GetActivePlayer21().IsPickingBallFromGround() == false )
			{
				_fsmGame.SendEvent( PLAYMAKER_EVENT_PICKBALLFREETHROWFINISHED );
			}
		}
	}
	
	private void UpdateOutOfBoundsJump()
	{
		// The disc grows while the jump is pending and shrinks once it has started.
		// _fJumpOutOfBoundsTimer only advances after the jump has started.
		if ( _bOutOfBoundsJumpStarted )
		{
			_fDiscGizmoTimer -= Time.deltaTime * (1f / GizmoJumpDiscAnimDuration);	// shrink
			_fJumpOutOfBoundsTimer += Time.deltaTime;
		}
		else
		{
			_fDiscGizmoTimer += Time.deltaTime * (1f / GizmoJumpDiscAnimDuration);	// expand
		}
		_fDiscGizmoTimer = Mathf.Clamp01( _fDiscGizmoTimer );
		
		// Scale runs from 1 up to 2 × BoundsMaxJumpLong, so at full size the disc's diameter
		// matches the reach of a long jump.
		GizmoJumpDisc.transform.localScale = Vector3.Lerp( Vector3.one, Vector3.one * BoundsMaxJumpLong * 2f, _fDiscGizmoTimer );
		
		// The state ends more than 1 s after the jump started, once the active player is back to
		// idle bouncing. Until then the disc stays visible while its scale factor is above zero.
		if ( _fJumpOutOfBoundsTimer > 1 && GetActivePlayer21().IsIdleBouncing() )
		{
			GizmoJumpDisc.enabled = false;
			_fsmGame.SendEvent(PLAYMAKER_EVENT_OUTOFBOUNDSJUMPFINISHED);
		}
		else
		{
			GizmoJumpDisc.enabled = Mathf.Approximately( _fDiscGizmoTimer, 0f ) ? false : true;
		}
	}


	/* 
	 * Game initialization and clean up.
	 */
	public override void GameStart( GameMode eGameMode )
	{
		// Order matters: GameReset restarts the FSM and rebuilds everything, time scale 1 clears
		// any freeze left from a pause or popup, and only then is the mode flag written into the
		// restarted FSM.
		_staticSessionGamesPlayed++;

		GameReset();
		Time.timeScale = 1;
		
		// GetGameMode reads the mode back from this FSM variable, so this is the only place the
		// chosen mode is stored.
		_fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_TUTORIALMODE).Value = eGameMode == GameMode.Tutorial;
			
		// spectators background sound	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndSpectatorsLoop, GlobalParams._sndChannelSpectatorsBackground, false, null, true);
		
		// appspect "games started" stat
		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos comenzados", "Total", 1);
        SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos comenzados", "Usuario " + GetUserName(), 1);
		
		// Marks the game as running for OnEnable and OnDisable. The sprint flag starts false so
		// the shot bar stays hidden until the sprint is over.
		_bInGame = true;
		_bSprintFinished = false;
		
		// gizmos
		GizmoJumpDisc.enabled = false;
		_fDiscGizmoTimer = 0f;
	}
	
	public override void GameReset()
	{	
		// cameras behaviours update
		SingletonComponent<CameraManager>.Instance.SetEnabled(true);
		SingletonComponent<CameraManager>.Instance.EnumerateSceneCameras();
		
		
		// reset fsm
		_fsmGame = GetComponent<PlayMakerFSM>();
		// RestartOnEnable is saved before Stop and written back afterwards, so the stop and
		// restart leave that FSM setting as it was configured.
		bool bRestart = _fsmGame.Fsm.RestartOnEnable;
		_fsmGame.Fsm.Stop();
		_fsmGame.Fsm.RestartOnEnable = bRestart;
		_fsmGame.Fsm.Start();
			
		// player data
		BasketballPlayerDesc playerDesc = PersistenceManager.Instance.GetSelectedPlayerDesc();
		// Initialize player controllers
		BasketballPlayerController21 playerController = new BasketballPlayerController21();
		BasketballPlayerController21IA iaController = new BasketballPlayerController21IA();
		
		// player instantiation
		GameObject player = BasketballPlayer.InstantiatePlayer(
			playerDesc, TeamsData.Instance.getTeam(PersistenceManager.Instance.GetSelectedTeam()), PlayerSpawnLocation.position, PlayerSpawnLocation.rotation);
		player.transform.parent = InstancesParent;
		player.GetComponent<Animator>().runtimeAnimatorController = PlayerController;
		GameObjectUtils.SetLayerRecursively(player, LayerMask.NameToLayer(PlayerLayerName));

		// select the oponent and create game object for it
		Team oppTeam = PersistenceManager.Instance.Multiplayer ? PersistenceManager.Instance.oppTeam : PersistenceManager.Instance.RandomTeam;
        BasketballPlayerDesc iaDesc = PersistenceManager.Instance.Multiplayer ? PersistenceManager.Instance.OppPlayer : PersistenceManager.Instance.GetRandomPlayer(oppTeam);
        GameObject goIA = BasketballPlayer.InstantiatePlayer(
			iaDesc, oppTeam, IASpawnLocation.position, IASpawnLocation.rotation);
		goIA.transform.parent = InstancesParent;
		goIA.GetComponent<Animator>().runtimeAnimatorController = PlayerController;
		GameObjectUtils.SetLayerRecursively(goIA, LayerMask.NameToLayer(PlayerLayerName));

		// update state machine reference
		_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYER).Value = player;
		
		// create player instance and initialize the player controller
		_player21 = new BasketballPlayer21( player, playerController, playerDesc, this, BasketballTeamSide.Own );
		_player21.SetShotAnimationStateName( AnimShootStateName );
		_player21.SetAnimShotPrepareArmsDuration( PrepareArmsAnimLength );
		playerController.SetupInputDelegates( InputShootControl );
		_player21.OnPlayerStart();
		

		// update state machine reference
		_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_IA).Value = goIA;
		
		// create IA instance and initialize the player controller
		_player21IA = new BasketballPlayer21( goIA, iaController, iaDesc, this, BasketballTeamSide.Other );
		_player21IA.SetShotAnimationStateName( AnimShootStateName );
		_player21IA.SetAnimShotPrepareArmsDuration( PrepareArmsAnimLength );
		_player21IA.OnPlayerStart();
		
		// Paired with the matching unsubscribe in GameEnd. Every tap during the game goes through
		// OnUserTap.
		InputShootControl.OnShotDragStart += OnUserTap;
		
		// floor reflection
		FloorReflection.MainCamera = MainCamera;
		
		_camNearBehaviour = SingletonComponent<CameraManager>.Instance.GetCameraBehaviour(MainCamera, NearCameraBehaviourName) as Camera21Behaviour;
		
		// variables reset
		_bGameCancelled = false;
		_bGameStarted = false;
		_bGameFinished = false;
		_bGamePaused = false;
		_nTotalShotsAttempted = 0;
		_nConsecutiveSuccessBalls = 0;
		_nConsecutiveSuccessBallsIA = 0;
		_nCleanShotsInCurrentConsecutive = 0;
		_nCleanShotsInCurrentConsecutiveIA = 0;
		_bBallInAir = false;
		_bBallShot = false;
		_bLastShotSuccess = false;
		
		_fOutOfBoundsTimer = 0f;
		_bBallOutOfBoundsRepositioned = false;
		_bOutOfBoundsJumpStarted = false;
		_fJumpOutOfBoundsTimer = 0f;
		
		_queuePointsFeedbackMessages = new Queue<PointsFeedbackMessage>();
		_fNextQueueFeedbackMessageTimer = 0f;
		_playerLastShot = null;
		_fShotStrengthBarAlphaTimer = 0f;
		_bCameraChangeState = false;
		_bTutorialFirstReboundShown = false;
		_bTutorialFirstShotShown = false;
		_bTutorialOutOfBoundsShown = false;
		_bHandlingOutOfBounds = false;
		// -1 means "not frozen by the tutorial popup"; see the pause logic in Update.
		_fTimeScaleBeforeTutorialPopup = -1f;
		
		// hide the camera buttons
		for ( int i = 0; i < CameraChangeButtons.Length; ++i )
		{
			GameObject btnCameraGO = CameraChangeButtons[i];		
			btnCameraGO.SetActive(false);
		}
		
		// Each game starts at the initial easiness; OnShotResult lowers it on makes and restores
		// it on misses.
		_currentDifficulty = ShotDifficulty.Default * InitialShotEasyness;
		
		// create basket net
		Rim.CreateNet();
		
		// create spectators
		Spectators.LocalShirtIndex = TeamsData.Instance.getTeam( PersistenceManager.Instance.GetSelectedTeam() ).PublicType;
		Spectators.GenerateSpectatorObjects(true);
		Spectators.StopCameraFlashes();
		Spectators.StopWave();
		
		_player21.SetPlayerDummyBallEnabled(null, false);
		_player21IA.SetPlayerDummyBallEnabled(null, false);
		
		// reset ball
		_ball.ResetBall( InitialBallPosition.transform.position );
		_ball.transform.parent = InstancesParent;
		_ball.renderer.enabled = true;
		_ball.rigidbody.isKinematic = true;
		
		// hud messages
		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Game);
		}
		
		HudBehaviour.CountDown = -1;
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = string.Empty;
		HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.Empty;
		HudBehaviour.BlinkMultiplier = false;
		HudBehaviour.BlinkCamera = false;
		
		// sound FX enabled
		GlobalParams.EnableSoundFXChannels( true );
		GlobalParams.EnableMusicChannels( true );

		// A fresh ResultStats with both players' entries zeroed. OnPrepareGame resets it again
		// later.
		_resultStats = new ResultStats();

		// update name and photo
		
		if (PersistenceManager.Instance.Multiplayer && 
		    SingletonComponent<ApplicationNetwork>.Instance.itsMe( PersistenceManager.Instance.CurrentChallenge.Challenger ))
		{
			HudBehaviour.Player2Name = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
		}
		else if (PersistenceManager.Instance.Multiplayer && 
		    SingletonComponent<ApplicationNetwork>.Instance.itsMe( PersistenceManager.Instance.CurrentChallenge.Challenged ))
		{
			HudBehaviour.Player2Name = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
		}
		else
		{
			HudBehaviour.Player2Name = iaDesc.Name;
		}
	}

	public override void GameEnd()
	{
		// The FSM is stopped first so no state action runs while the players and props it
		// references are being destroyed.
		bool bRestart = _fsmGame.Fsm.RestartOnEnable;
		_fsmGame.Fsm.Stop();
		_fsmGame.Fsm.RestartOnEnable = bRestart;
		
		if ( _player21 != null )
		{
			// Each player's input delegates are removed, then its end hook runs and its GameObject
			// is destroyed. The fields are set to null so Update, FixedUpdate and LateUpdate stop
			// touching them.
			_player21.GetController<BasketballPlayerController21>().RemoveInputDelegates( InputShootControl );
			_player21.OnPlayerEnd();
			Object.Destroy( _player21.GetPlayerGameObject() );
			_player21 = null;
		}
		
		if ( _player21IA != null )
		{
			_player21IA.GetController<BasketballPlayerController21IA>().RemoveInputDelegates( InputShootControl );
			_player21IA.OnPlayerEnd();
			Object.Destroy( _player21IA.GetPlayerGameObject() );
			_player21IA = null;
		}
		
		RemovePlayers();
		
		// destroy basket net
		Rim.DestroyNet();
		
		// destroy spectators
		Spectators.DeleteSpectatorObjects();		

		// stop all sound channels
		GlobalParams.StopAllSoundChannels(false, true);

		// release the delegate binding
		InputShootControl.OnShotDragStart -= OnUserTap;
		
		// Cleared before the asset unload so IsGameRunning and OnEnable see the game as stopped.
		_bInGame = false;
		
		
		// clean up textures
		Resources.UnloadUnusedAssets();
	}
	
	public override BasketballGame.GameMode GetGameMode()
	{
		// The mode is read from the FSM's tutorial variable written in GameStart, not from the
		// persisted tutorial setting.
		return _fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_TUTORIALMODE).Value ? GameMode.Tutorial : GameMode.Game;
	}
	
	public override int GetSessionGamesPlayed()
	{
		return _staticSessionGamesPlayed;
	}

	/*
	 * Event listeners
	 */
	public override void OnShotBegin( BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult )
	{	   
		// The counter includes both players' shots. The shooter is stored so rebound logic can
		// tell who missed.
		_nTotalShotsAttempted++;
		_playerLastShot = player as BasketballPlayer21;
		
		// The launch sound is chosen from the streak before this shot is counted. For example, a
		// streak of 4 plays the fire sound and a streak of 6 plays the blue-fire sound.
		if ( GetComboLevel( GetActivePlayer21() == _player21 ? _nConsecutiveSuccessBalls : _nConsecutiveSuccessBallsIA ) == COMBO_LEVEL_TRAIL )
		{
            {
                SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndTrailNormal, GlobalParams._sndChannelGameFX, false, null);
            }
		}
		else if ( GetComboLevel( GetActivePlayer21() == _player21 ? _nConsecutiveSuccessBalls : _nConsecutiveSuccessBallsIA ) == COMBO_LEVEL_FIRE )
		{
            {
                SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndTrailFire, GlobalParams._sndChannelGameFX, false, null);
            }
		}
		else if ( GetComboLevel( GetActivePlayer21() == _player21 ? _nConsecutiveSuccessBalls : _nConsecutiveSuccessBallsIA ) == COMBO_LEVEL_BLUEFIRE )
		{
            {
                SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndTrailBlue, GlobalParams._sndChannelGameFX, false, null);
            }
		}
		
		// The shot result is already known at launch, so a make raises the streak now, before the
		// ball reaches the rim.
		if ( shotResult.IsSuccess() )
		{
			if ( GetActivePlayer21() == _player21 )
				_nConsecutiveSuccessBalls++;
			else
				_nConsecutiveSuccessBallsIA++;
		}

		// Ball-in-air is cleared again in OnShotResult. _bBallShot stays true until the next
		// OnShot so the rebound out-of-bounds check can run.
		_bBallInAir = true;
		_bBallShot = true;
		_bLastShotSuccess = false;

		// start cam flashes
		Spectators.StartCameraFlashes( SpectatorsStadium.FlashMode.LowFrequency );
	}
	
	public override void OnShotResult( BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult )
	{
		BasketballPlayer21 player21 = player as BasketballPlayer21;
		_bBallInAir = false;
		
		// make spectators stop flashing
		Spectators.StopCameraFlashes();
		
		// clear feedback message on shot end
		_fNextQueueFeedbackMessageTimer = 0f;
		// Pending messages from earlier shots are dropped so the HUD shows only this shot's
		// breakdown.
		_queuePointsFeedbackMessages.Clear();
		
		// stop ball trails effect
		BallEffect[] ballEffects = ball.GetComponents<BallEffect>();
		foreach (BallEffect effect in ballEffects)
		{
			if (effect.IsEffectEnabled()) 
				effect.StopEffect();
		}

		_bLastShotSuccess = shotResult.IsSuccess();
		
		// stop player moving if ball goes through basket during free movement
		// there was a problem where if the rebound succeeded before the catch animation finished the user couldn't catch the ball!
		if ( IsCurrentGameState( PLAYMAKER_STATE_FINDREBOUND ) && shotResult.IsSuccess() )
		{
			if (_player21.IsGoingTo())
				_player21.StopGoingTo();
		}
		
		if ( !shotResult.IsSuccess() )
		{
			// On a miss, possession goes to the player who did not shoot: if the human missed, the
			// IA becomes active, and the other way round. Any later GetActivePlayer21 call in this
			// method returns that new holder.
			_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_ACTIVEPLAYER).Value = player == _player21 ? 
				_player21IA.GetPlayerGameObject() : _player21.GetPlayerGameObject();
			_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_INACTIVEPLAYER).Value = player == _player21 ? 
				_player21.GetPlayerGameObject() : _player21IA.GetPlayerGameObject();
		}
		
		// restart player current strength value each time a shot happens
		BasketballPlayerController21 playerController = _player21.GetController<BasketballPlayerController21>();
		playerController.ResetCurrentStrengthValue();
		
		// record score
		if (shotResult.IsSuccess())	// ACIERTO !!!
		{
			// Clearing the spawned flag and timer restarts the freethrow respawn countdown in
			// UpdatePickBallFreethrow. On a make the shooter keeps possession.
			_fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_BALLSPAWNEDFREETHROW).Value = false;
			_fBallFreethrowRespawnTimer = 0f;
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(
				GlobalParams._asndSpectatorsCheer[Random.Range(0, GlobalParams._asndSpectatorsCheer.Length)], 
				GlobalParams._sndChannelSpectatorsReaction, false, null);
		
			// The streak already includes this make, so nComboLevel uses nCurrentConsec - 1, the
			// level the ball had in flight.
			int nCurrentConsec = GetActivePlayer21() == _player21 ? _nConsecutiveSuccessBalls : _nConsecutiveSuccessBallsIA;
			
			// combo level before this shot is the current combo level
			int nComboLevel = GetComboLevel( nCurrentConsec-1 );
			
			int nBasePoints = 0;
			int nExtraPoints = 0;
			bool bIsFreethrow = false;
			
			// Base points: a freethrow scores 1, except when it is the very first shot of the
			// game, which scores 2. Otherwise 3 if the shooter's feet are on the three-point
			// colliders, else 2.
			if ( _fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_ATFREETHROW).Value )
			{
				bIsFreethrow = true;
				if ( _nTotalShotsAttempted == 1 )
				{
					nBasePoints = 2;
					_queuePointsFeedbackMessages.Enqueue( 
						new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, 2, Localization.Get("_FEEDBACK_SHOT"), nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1) );
				}
				else
				{
					nBasePoints = 1;
					_queuePointsFeedbackMessages.Enqueue 
						(	new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, 1, Localization.Get("_FEEDBACK_SHOT"), nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1)	);
				}
			}
			else if ( GetActivePlayer21().CheckIfFeetPositionIs3Pointer( CollidersThreePoint ) )
			{
				nBasePoints = 3;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, 3, Localization.Get("_FEEDBACK_SHOT"), nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1) );
			}
			else
			{
				nBasePoints = 2;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, 2, Localization.Get("_FEEDBACK_SHOT"), nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1) );
			}
		
			// Board and rim makes add 300 to the bonus score. A clean make adds 500 and raises the
			// clean count that boosts streak bonuses.
			int nBoardPoints = 0;
			int nCleanPoints = 0;
			if ( shotResult._shotType == BallBehaviour.ShotType.Success_Board || shotResult._shotType == BallBehaviour.ShotType.Success_BoardRim )
			{
				nBoardPoints = 300;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, nBoardPoints, Localization.Get("_FEEDBACK_SHOT"), nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1) );
			}
			else if ( shotResult._shotType == BallBehaviour.ShotType.Success_Rim )
			{
				nBoardPoints = 300;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, nBoardPoints, Localization.Get("_FEEDBACK_SHOT"), nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1) );
			}
			else if ( shotResult._shotType == BallBehaviour.ShotType.Success_Clean )
			{
				// count consecutive clean shots
				if ( GetActivePlayer21() == _player21 )
					_nCleanShotsInCurrentConsecutive++;
				else
					_nCleanShotsInCurrentConsecutiveIA++;
				
				nCleanPoints = 500;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, nCleanPoints, Localization.Get("_FEEDBACK_CLEAN_SHOT"), nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1) );
			}

			int nCenturyPoints = 0;
			
			int nCleanInCurrentConsecutive = GetActivePlayer21() == _player21 ? _nCleanShotsInCurrentConsecutive : _nCleanShotsInCurrentConsecutiveIA;
			// Streak bonuses only at the 3rd, 5th, 7th and 9th make in a row. Each has a higher
			// value when the streak contains a clean shot. For example, at three makes with one
			// earlier clean shot the bonus is 2500, without one it is 1000, and the 4th, 6th or
			// 10th make gives no bonus.
			if ( nCurrentConsec == 3 )
			{
				nCenturyPoints += (nCleanInCurrentConsecutive > 0) ? 2500 : 1000;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Bonus, nCenturyPoints, Localization.Get("_SPELL") + ": " + nCurrentConsec + " " + Localization.Get("_BALLS") + "!", nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls3 ));
			}
			else if ( nCurrentConsec == 5)
			{
				nCenturyPoints += (nCleanInCurrentConsecutive > 0) ? 5500 : 2750;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Bonus, nCenturyPoints, Localization.Get("_SPELL") + ": " + nCurrentConsec + " " + Localization.Get("_BALLS") + "!", nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls5 ));
			}
			else if ( nCurrentConsec == 7 )
			{
				nCenturyPoints += (nCleanInCurrentConsecutive > 0) ? 11000 : 5750;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Bonus, nCenturyPoints, Localization.Get("_SPELL") + ": " + nCurrentConsec + " " + Localization.Get("_BALLS") + "!", nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls7 ));
				Spectators.StartWave( SpectatorsWaveEventDuration );
			}
			else if ( nCurrentConsec == 9 )
			{
				nCenturyPoints += (nCleanInCurrentConsecutive > 0) ? 22000 : 12000;
				_queuePointsFeedbackMessages.Enqueue( 
					new PointsFeedbackMessage(PointsFeedbackMessage.Type.Bonus, nCenturyPoints, Localization.Get("_SPELL") + ": " + nCurrentConsec + " " + Localization.Get("_BALLS") + "!", nComboLevel, Screen_21HUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls9 ));
			}

			// Crowd excitement plays on every make, whatever its value.
			Spectators.StartExcitement(2.0f, 3.0f, 2.0f);
			

			// shot easyness decrease
			float fPerc = Mathf.Max( LowestEasyness, InitialShotEasyness - nCurrentConsec * EasynessShotDecrease ); 
			_currentDifficulty = ShotDifficulty.Default * fPerc;

			// A make does not change possession, so the active player is the shooter here.
			int nPlayerIndex = ( GetActivePlayer21() == _player21 ) ? 0 : 1;
			int nCurrentConsecutive = GetActivePlayer21() == _player21 ? _nConsecutiveSuccessBalls : _nConsecutiveSuccessBallsIA;
			// _nFinalScore gathers bonus score for credits, while _nPoints holds the 1/2/3-point
			// totals that decide the race to 21.
			_resultStats._stats[ nPlayerIndex ]._nFinalScore += nBoardPoints + nCleanPoints + nCenturyPoints;
			_resultStats._stats[ nPlayerIndex ]._nPoints += nBasePoints;
			_resultStats._stats[ nPlayerIndex ]._nFreethrows += bIsFreethrow ? 1 : 0;
			_resultStats._stats[ nPlayerIndex ]._nShots3P += nBasePoints == 3 ? 1 : 0;
			// Counts non-freethrow two-point makes only.
			_resultStats._stats[ nPlayerIndex ]._nCrowdPoints  += nBasePoints == 2 && !bIsFreethrow ? 1 : 0;
			_resultStats._stats[ nPlayerIndex ]._nMaxConsecutive = Mathf.Max( nCurrentConsecutive, _resultStats._stats[ nPlayerIndex ]._nMaxConsecutive );
			_resultStats._stats[ nPlayerIndex ]._nShotsAttempted++;
			_resultStats._stats[ nPlayerIndex ]._nShotsSuccess++;
			_resultStats._stats[ nPlayerIndex ]._nShotsClean += shotResult._shotType == BallBehaviour.ShotType.Success_Clean ? 1 : 0;
			
			// fire effect
			if ( GetComboLevel( nCurrentConsecutive-1 ) == COMBO_LEVEL_FIRE )
			{
				if (_Particle_Hoop_Fire == null)
					_Particle_Hoop_Fire = GameObject.Find("FX_BasketFire");
				_Particle_Hoop_Fire.SetActive(false);
				_Particle_Hoop_Fire.SetActive(true);
				
                SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndFireShoot, GlobalParams._sndChannelGameFX, false, null);
			}
			else if ( GetComboLevel( nCurrentConsecutive-1 ) == COMBO_LEVEL_BLUEFIRE )
			{
				if (_Particle_Hoop_Blue == null)
					_Particle_Hoop_Blue = GameObject.Find("FX_BasketFireBlue");
				_Particle_Hoop_Blue.SetActive(false);
				_Particle_Hoop_Blue.SetActive(true);
				
                SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndFireShoot, GlobalParams._sndChannelGameFX, false, null);
			}
			
			// check game end condition
			int oldScore1 = _resultStats._stats[ 0 ]._nPoints;
			int oldScore2 = _resultStats._stats[ 1 ]._nPoints;
			// Checked after this make's points are added. Exactly 21 or anything from 31 up ends
			// the game. For example, 20 + 3 = 23 continues, and 29 + 2 = 31 ends it.
			if ( oldScore1 >= 31 || oldScore1 == 21 || oldScore2 >= 31 || oldScore2 == 21 )
			{
				_bGameFinished = true;
			}
			if ( _bGameFinished )
			{
				_fsmGame.SendEvent( PLAYMAKER_STATE_GAMEFINISHED );
			}
			else
			{
				_camNearBehaviour.SetLookAtHorizontal( false );
				_camNearBehaviour.GameObjectTarget = Rim.gameObject;

				// Sent right away rather than waiting for the ball to land, so the FSM moves on
				// straight after the make.
				_fsmGame.SendEvent(PLAYMAKER_EVENT_SHOTMADE); // gameplaytest fix ( make transition immediate )
			}
		}
		else	// FALLO !!! :( 
		{
			// Same FSM variable as PLAYMAKER_VAR_BOOL_ATFREETHROW. Clearing it ends the freethrow
			// scoring case, so later makes count as 2 or 3.
			_fsmGame.FsmVariables.GetFsmBool("At Freethrow").Value = false;
			
			// first rebound point
			if ( GetGameMode() == GameMode.Tutorial )
			{
				if ( _bTutorialFirstReboundShown == false && _playerLastShot == _player21IA )
				{
					_bTutorialFirstReboundShown = true;
					
					// one time tutorial popup (first rebound)
					ShowTutorialPopup( TUTORIALPOPUP_X, TUTORIALPOPUP_Y, TUTORIALPOPUP_WIDTH, TUTORIALPOPUP_HEIGHT, 
							"_TUTORIAL_21_FIRST_REBOUND_TITLE", "_TUTORIAL_21_FIRST_REBOUND" );
						
				}
			}
			
			// stop trail on ball on miss
			if ( player21.HasBallAttachedToHand() )
			{
				// Trail effects are stopped both on any ball still attached to the shooter's hand
				// and on the shared ball.
				BallEffect[] ballAttachedEffects = player21.GetBallAttachedToHand().GetComponents<BallEffect>();
				foreach (BallEffect effect in ballAttachedEffects)
				{
					if (effect.IsEffectEnabled())
						effect.StopEffect();
				}
			}

			// stop trail on last shot
			if ( _ball != null )
			{
				ballEffects = _ball.GetComponents<BallEffect>();
				foreach (BallEffect effect in ballEffects)
				{
					if (effect.IsEffectEnabled()) effect.StopEffect();
				}
			}
			
			// play miss sfx
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(
				GlobalParams._asndSpectatorsFail[Random.Range(0, GlobalParams._asndSpectatorsFail.Length)], 
				GlobalParams._sndChannelSpectatorsReaction, false, null);
						
			// reset combo counters
			_nConsecutiveSuccessBalls = 0;
			// A miss by either player clears both players' streaks and clean counts, not only the
			// shooter's.
			_nConsecutiveSuccessBallsIA = 0;
			_nCleanShotsInCurrentConsecutive = 0;
			_nCleanShotsInCurrentConsecutiveIA = 0;
			
			// directional fail
			if (Mathf.Abs(shotResult._v2Deviation.x) > GetShotDifficulty(_player21)._fMaxInputLateralRimSuccess 
			    && _playerLastShot == _player21)
				HudBehaviour.TriggerDirectionFailEffect();

			// restore the shot difficulty setting
			_currentDifficulty = ShotDifficulty.Default * InitialShotEasyness;			
			
			// record score
			int nPlayerIndex = ( player == _player21 ) ? 0 : 1;
			// The attempt is recorded for the shooter (the player argument), not the active
			// player, since possession has already changed.
			_resultStats._stats[ nPlayerIndex ]._nShotsAttempted++;
			
			// turn off player collider on spectacular shot
			_fColliderOffTimer = 2f;
			// Because the FSM variables were swapped above, this turns off the collider of the
			// player who did not shoot. Update turns it back on once the 2-second timer runs out.
			GetActivePlayer21().GetPlayerGameObject().collider.enabled = false;
			
			if ( _playerLastShot == _player21IA )
			{
				// After an IA miss the human chases the rebound, so the near camera follows the
				// ball horizontally instead of the rim.
				_camNearBehaviour.SetLookAtHorizontal( true );
				_camNearBehaviour.GameObjectTarget = _ball.gameObject;
			}
			
		}
		
		// handle shot result
		DefaultHandleShot( player, rim, ball, shotResult );	
	}
	
	public override ShotDifficulty GetShotDifficulty( BasketballPlayer player )
	{
		
		// simple formula
		float fBonusPerc = 1f;
		// Distance penalty: up to 5 units from the rim on the floor plane the factor is 1, and
		// past that it falls 0.2 per unit, clamped to [0.1, 1]. For example, 7 units gives 0.6,
		// and 10 units or more gives 0.1.
		Vector3 v3Dist = player.GetPlayerGameObject().transform.position - Rim.transform.position;
		v3Dist.y = 0f;
		float nDist = v3Dist.magnitude;		// dist between player and rim...
		if ( nDist > 5f )
		{
			fBonusPerc = 1f - (nDist - 5f) * 0.2f;
			fBonusPerc = Mathf.Clamp( fBonusPerc, 0.1f, 1f );
		}	
		
		// no players position modifier for the tutorial, free throw or game states !
		if ( _bGameStarted == false || _bGameFinished == true || ( IsCurrentGameState( PLAYMAKER_STATE_WALKFREETHROWBOUNCE ) || IsCurrentGameState( PLAYMAKER_STATE_WALKFREETHROWNOBOUNCE ) ) && (GetActivePlayer21() == _player21 ) )
			fBonusPerc = 1f;
		
		
		// The result is current easiness × shooter skill (0 to 1) × distance factor. For example,
		// easiness 0.7, skill 0.8 and factor 0.6 scale ShotDifficulty.Default by about 0.336.
		return _currentDifficulty * GetPlayerShotSkillModifier( player ) * fBonusPerc;
	}
	
	public override void OnShotBlocked()
	{
	}
	
	public override void OnPassIntercepted()
	{
	}
	
	public override void OnPassReceived()
	{
	}
	
	public override bool IsGameRunning()
	{
		return _bInGame;
	}
	
	public override bool IsGamePaused()
	{
		return _bGamePaused;
	}
	
	/*
	 * Public methods
	 */
	public override void TogglePauseGame()
	{
		// Camera-change mode also freezes time and disables input, so it is closed first and its
		// HUD message cleared before the pause flag flips.
		if( _bCameraChangeState)
		{
			OnCameraChangeClick();
			HudBehaviour.FeedbackPoints = -1;
			HudBehaviour.FeedbackText = string.Empty;
			HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.Empty;
		}
		_bGamePaused = !_bGamePaused;
		if (_bGamePaused)
		{
			GlobalParams.EnableSoundFXChannels( false );
			GlobalParams.EnableMusicChannels( false );
			Rim.EnableCloth( false );
			
			// appspect "games paused" stat
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos pausados", "Total", 1);
            SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos pausados", "Usuario " + GetUserName(), 1);
		}
		
		// Pausing stops the clock, the sound channels and the rim cloth; unpausing turns all three
		// back on.
		Time.timeScale = _bGamePaused ? 0.0f : 1.0f;
		
		if (!_bGamePaused)
		{
			GlobalParams.EnableSoundFXChannels( true );
			GlobalParams.EnableMusicChannels( true );
			Rim.EnableCloth( true );
		}
		
		if(SingletonComponent<CameraManager>.Instance != null)
		{ SingletonComponent<CameraManager>.Instance.SetGUIMode(_bGamePaused ? CameraManager.GUIMode.Paused : CameraManager.GUIMode.Game); }
	}

	public override void ExitGame( bool bCancelled )
	{
		_bGameCancelled = bCancelled;
		
		if ( _bGamePaused )
			TogglePauseGame();

		Time.timeScale = 1.0f;
		
		// The winner is judged from the human's points only. Index 0 wins on exactly 21 or 31 and
		// above; any other total makes index 1 the winner, whatever the IA actually scored.
		int nLeader = _resultStats._stats[0]._nPoints;
			
		// If the game is finished, the winner is the winning player;
		// otherwise, either the IA is the winner or nobody wins
		int nWinner = nLeader >= 31 || nLeader == 21 ? 0 : 1;
		
		for ( int i = 0; i < 2; ++i )
		{
			// calculate final score and credits
			// add end-game bonuses
			int nEndGamePoints = 0;
			// For the winner of a game that was not cancelled: fewer than 8 misses adds 12000 -
			// 1500 × misses (2 misses gives 9000), and finishing on exactly 21 adds 25000 more.
			int nMissedShots = _resultStats._stats[i]._nShotsAttempted - _resultStats._stats[i]._nShotsSuccess;
			if ( bCancelled == false && nWinner == i )
			{
				// if the player wins and misses < 8 shots add bonus for missed < 8 attempts
				if ( nMissedShots < 8 )
					nEndGamePoints = _resultStats._stats[i]._nPoints == 31 ? 12000 - (nMissedShots * 1500) : 12000 - (nMissedShots * 1500);
				
				if ( _resultStats._stats[i]._nPoints == 21 )
					nEndGamePoints += 25000;
			}
			_resultStats._stats[ i ]._nFinalScore += nEndGamePoints;
			// Credits are final score / 195 with integer division, so 9750 gives 50 credits. A
			// cancelled game gives 0.
			_resultStats._stats[i]._nFinalCredits = bCancelled ? 0 : _resultStats._stats[i]._nFinalScore / 195;
			
			_resultStats._stats[i]._strFinalCredits = _resultStats._stats[i]._nFinalCredits.ToString();
			_resultStats._stats[i]._strFinalScore = _resultStats._stats[i]._nFinalScore.ToString();
			
			// debug
			Debug.Log ("Final Score " + i + ": " + _resultStats._stats[i]._nFinalScore + " Credits: " + _resultStats._stats[i]._nFinalCredits + " Cancelled = " + bCancelled + " Credits string = " + _resultStats._stats[i]._strFinalCredits);

		}
		
		
		// appspect stats stuff
		if ( bCancelled )
		{
			// "games cancelled"
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos cancelados", "Total", 1);
            SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos cancelados", "Usuario " + GetUserName(), 1);
		}
		else
		{
			// "games finished"
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos no cancelados", "Total", 1);
            SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos no cancelados", "Usuario " + GetUserName(), 1);
			
			// event (1 per player) -- "final score" and "credits earnt"
			for ( int i = 0; i < 2; ++i )
			{
				// One set of stats events per player, tagged by a suffix and keyed by user name
				// and the persisted 21-game count.
				string strPlayer = i == 0 ? " (jugador)" : " (IA)";
				
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Puntuación final" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nFinalScore);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Créditos obtenidos" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nFinalCredits);
				// shots attempted
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Tiros realizados" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nShotsAttempted);
				// shots succeeded
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Tiros metidos" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nShotsSuccess);
				// clean shots
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Tiros limpios" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nShotsClean);
				// freethrows
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Tiros libres" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nFreethrows);
				// 3-pointers
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Tiros de 3" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nShots3P);
				// consecutive
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Máxima racha" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, _resultStats._stats[i]._nMaxConsecutive);
				// game time
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Tiempo partida" + strPlayer, "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGames21, Mathf.RoundToInt(_resultStats._stats[i]._fTimePlayed));
			}
			
			// "your game was a win"
			if ( bCancelled == false )
			{
				if ( nLeader == 21 || nLeader == 31 )
				{
					SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos ganados", "Total", 1);
            		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos ganados", "Usuario " + GetUserName(), 1);
				}
				else
				{
					SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos perdidos", "Total", 1);
            		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos perdidos", "Usuario " + GetUserName(), 1);
				}
			}			
		}
		
		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Disabled);
		}
		
		// In tutorial mode an open tutorial popup is closed so it does not stay on screen after
		// leaving the game.
		if ( GetGameMode() == GameMode.Tutorial )
		{
			GameObject tutorialScreen = (GameObject)SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TutorialPopUp);
			if ( tutorialScreen.activeSelf )
				SingletonComponent<GameScreenManager>.Instance.CloseScreen( tutorialScreen, 1 );
		}

		// Handing off to the HUD comes last, after scores, credits and stats are final.
		HudBehaviour.OnExitToMainMenu(bCancelled);

	}
	
	public override RimBehaviour GetRim()
	{
		return Rim;
	}

	public BasketballPlayer21 GetPlayer21()
	{
		return _player21;
	}	
	
	public BasketballPlayer21 GetPlayer21IA()
	{
		return _player21IA;
	}
	
	public override bool IsPlayerCurrentlyInShotMode( BasketballPlayerShoot player )
	{
		// True only for the active player while the FSM is in the Shoot state.
		if ( _fsmGame.ActiveStateName == PLAYMAKER_STATE_SHOOT && player == GetActivePlayer21() )
		{
			return true;
		}
		return false;
	}
	
	public float GetPlayerShotSkillModifier( BasketballPlayer player )
	{
		// Mathf.Lerp clamps its factor to [0, 1], so a Shoot rating of 80 gives 0.8, above 100
		// gives 1, and below 0 gives 0.
		return Mathf.Lerp( 0f, 1f, player.GetPlayerDesc().Shoot / 100f );
	}
	
	// get how many consecutive balls are held by the active player (either player or IA)
	public int GetActivePlayerConsecutiveShotsCount()
	{
		// Returns the streak of whoever holds the ball, not the last shooter.
		if ( GetActivePlayer21() == _player21 )
			return _nConsecutiveSuccessBalls;
		else
			return _nConsecutiveSuccessBallsIA;
	}
	
	/*
	 * Callbacks
	 */
	public void OnUserTap( InputShootController.TouchInputInfo info )
	{		
		// force tutorial to pass from intro to sprint setup
		if ( IsCurrentGameState( PLAYMAKER_STATE_INTROANDSETUP ) || IsCurrentGameState( PLAYMAKER_STATE_WALKIN ) )
		{
			// Taps during the intro and walk-in skip ahead by sending FINISHED, and the tap does
			// nothing else.
			_fsmGame.SendEvent( PLAYMAKER_EVENT_FINISHED );
			return;
		}
		
		// ignore taps during popup
		if ( IsCurrentGameState( PLAYMAKER_STATE_SPRINTSETUP ) )
		{
			return;
		}
		
		// update sprint
		if ( IsCurrentGameState( PLAYMAKER_STATE_SPRINT ) )
		{
			// Each tap adds 0.1 sprint speed; UpdateSprint takes 0.3 per second back off.
			_fPlayerSprintSpeed += 0.1f;
			_fPlayerSprintSpeed = Mathf.Clamp01( _fPlayerSprintSpeed );
			_player21.SetPlayerSprint( 1f, _fPlayerSprintSpeed );
			return;
		}
		
		
		// Intersect the ray with a plane situated in the position where our target is
		Plane plane = new Plane( new Vector3( 0.0f, 1.0f, 0.0f ), new Vector3( 0.0f, 0.0f, 0.0f ) );
		float fIntersect = 0f;
		// The tap's screen point is projected onto the floor plane y = 0. If the ray never meets
		// the plane, the tap is ignored.
		Ray r = MainCamera.ScreenPointToRay(info._v2Position);
		Vector3 v3InputPos3D = Vector3.zero;
		if (!plane.Raycast(r, out fIntersect)) return;
		v3InputPos3D = r.GetPoint( fIntersect );

		// player goes to desired position when they are idling or going somewhere
		// they can not go beyond the 3 point line
		// active player is IA and it is IA turn to do something, make IA go to the other side of the court
		// active player is human player and human player is idling and this is his first shot and it it not an out of bounds situation - make human player come over to tap position
		// active player is human player and this is not his first shot - make human player come over to tap position
		// active player is human player and we are picking out of bounds ball - make human player jump in direction of ball
		bool bThisIsHumanPlayerFirstShotAndHeIsIdling =
			_fsmGame.FsmVariables.GetFsmBool("At Freethrow").Value && GetActivePlayer21() == _player21;
		// The human may reposition only when idle or running, not in camera-change mode, with no
		// current streak (any make locks position until a miss), not waiting at the freethrow, and
		// not taking the ball in after an out-of-bounds.
		bool bCanUserControlHumanPlayerPosition = _player21.IsIdleOrRunning() && !_bCameraChangeState && 
			_nConsecutiveSuccessBalls == 0 && !bThisIsHumanPlayerFirstShotAndHeIsIdling && !_bHandlingOutOfBounds;

		// When the IA holds the ball, taps still move the human, so they can take a position while
		// the IA plays.
		if ( GetActivePlayer21() == _player21IA || 
			(GetActivePlayer21() == _player21 && bCanUserControlHumanPlayerPosition ) )
		{
			// check input validity first !
			if ( _bSprintFinished )
			{
				if ( _bBallCaughtStarted == false )
				{
				
					// A target is refused if it lies outside the half court (tested 1 unit up so
					// it falls inside the box), within BoundsMaxJumpLong of the out-of-bounds spot
					// during out-of-bounds states, or within 1 unit of the IA while the human
					// holds the ball.
					bool bInputValid = true;
					
					// if out of court
					if ( HalfCourtCollider.bounds.Contains( v3InputPos3D + Vector3.up ) == false )
					{
						bInputValid = false;
					}
					
					// if not near out of bounds position
					if ( IsCurrentGameState( PLAYMAKER_STATE_WALKTOOUTOFBOUNDS ) || IsCurrentGameState( PLAYMAKER_STATE_PICKBALLOUTOFBOUNDS ) || IsCurrentGameState( PLAYMAKER_STATE_OUTOFBOUNDSJUMP ) )
					{
						Vector3 outOfBoundsPos = _fsmGame.FsmVariables.GetFsmVector3(PLAYMAKER_VAR_VECTOR3_OUTOFBOUNDSPOSITION).Value;
						float dist = Vector3.Distance(outOfBoundsPos, v3InputPos3D);
						if ( dist < BoundsMaxJumpLong )
						{
							bInputValid = false;
						}
					}
					
					// if IA player near
					if ( GetActivePlayer21() == _player21 && Vector3.Distance(v3InputPos3D, _player21IA.GetPlayerGameObject().transform.position) < 1f )
					{
						bInputValid = false;
					}
					
					if ( bInputValid )
					{
						// go towards the new destination
						_player21.GoTo( v3InputPos3D );
						
						return;
					}
				}
				
				// Once the sprint is over, every tap that entered this branch ends here. The jump
				// code below is reached only when the branch condition fails, for example while
				// _bHandlingOutOfBounds is set for the human.
				return;
			}
		}

		if ( IsCurrentGameState( PLAYMAKER_STATE_OUTOFBOUNDSJUMP ) && GetActivePlayer21() == _player21 )
		{
			// make player jump - get default jump strength from the out of bounds ball position (set by the physics caster)
			_v3OutOfBoundsJumpTarget = v3InputPos3D;
			
			// The jump goes ahead only if the target lies inside the court and closer than
			// BoundsMaxJumpLong to the player. Otherwise the tap is used up with no jump.
			bool bInputValidForJump = true;
			if ( HalfCourtCollider.bounds.Contains( v3InputPos3D + Vector3.up ) == false )
			{
				bInputValidForJump = false;
			}
			
			// check if jump target if not too far aways
			float dist = Vector3.Distance(GetActivePlayer21().GetPlayerGameObject().transform.position, v3InputPos3D);
			if ( dist < BoundsMaxJumpLong && bInputValidForJump )
			{
				GetActivePlayer21().GetPlayerGameObject().transform.LookAt( v3InputPos3D, Vector3.up );
				GetActivePlayer21().JumpTo( _v3OutOfBoundsJumpTarget );
				_bOutOfBoundsJumpStarted = true;
			}
			return;
		}
	}
	
	private void OnPrepareGame()
	{
		// Puts the main camera at its starting pose and zeroes both players' stats before the
		// rounds begin.
		MainCamera.transform.position = InitialCameraPos.transform.position;
		MainCamera.transform.rotation = InitialCameraPos.transform.rotation;
		
		// reset result stats
		_resultStats.Reset();
	}
	
	private void OnSprintSetup()
	{
		// Restarts the countdown and places both runners on their start marks. In tutorial mode
		// the countdown waits for the sprint popup to close.
		_fSprintSetupTimer = 0f;
		
		// player position
		_player21.GetPlayerGameObject().transform.position = PlayerSprintStart.position;
		_player21IA.GetPlayerGameObject().transform.position = IASprintStart.position;
		
		if ( GetGameMode() == GameMode.Tutorial )
		{
			ShowTutorialPopup( TUTORIALPOPUP_X, TUTORIALPOPUP_Y, TUTORIALPOPUP_WIDTH, TUTORIALPOPUP_HEIGHT,
								"_TUTORIAL_21_SPRINT_TITLE", "_TUTORIAL_21_SPRINT" );
		}
		
		// dash setup
		_player21.SetPlayerSprint( 0f, 0f );
		_player21IA.SetPlayerSprint( 0f, IA_SPRINT_SPEED );
	}
	
	private void OnSprintStart()
	{
		// dash setup
		_fPlayerSprintSpeed = 0.0f;
		// The human starts from speed 0 and has to tap to speed up; the IA runs at the fixed
		// IA_SPRINT_SPEED.
		_fSprintTimer = 0f;
		_player21.SetPlayerSprint( 1f, _fPlayerSprintSpeed );
		_player21IA.SetPlayerSprint( 1f, IA_SPRINT_SPEED );
	}
	
	private void OnRoundsStart()
	{
		// From here, match time counts, camera change is allowed and distance affects difficulty.
		_bGameStarted = true;
		
		// Enable cameras
        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null);
		// The persisted camera choice picks the near behaviour for 0 and the far behaviour for 1
		// or 2.
		if ( PersistenceManager.Instance.Camera == 0 )
		{
			SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_NEAR, true);
		}
		else if ( PersistenceManager.Instance.Camera == 1 )
		{
			SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_FAR, true);
		}
		else if ( PersistenceManager.Instance.Camera == 2 )
		{
			SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_FAR, true);
		}
		
		// disable hud sprint elements
		HudBehaviour.CountDown = -1;
	}
	
	private void OnWalkFreethrow()
	{
		// When the IA is the one walking away, it goes to whichever side marker is nearer its
		// current position, facing the rim.
		_player21.GetController<BasketballPlayerController21>().ResetCurrentStrengthValue();
		if ( GetInactivePlayer21() == _player21IA )
		{
			// go to the player position that is furthest away from the basket
			Vector3 v3LeftPlayerPos = _fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYERSIDELEFT).Value.transform.position;
			Vector3 v3RightPlayerPos = _fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYERSIDERIGHT).Value.transform.position;
			Vector3 v3PlayerPos = _player21IA.GetPlayerGameObject().transform.position;
			if ( Vector3.Distance(v3PlayerPos, v3LeftPlayerPos) < Vector3.Distance(v3PlayerPos, v3RightPlayerPos) )
			{
				_player21IA.GoTo( v3LeftPlayerPos, GetRim().transform );
			}
			else
			{
				_player21IA.GoTo( v3RightPlayerPos, GetRim().transform );
			}
		}
		else
		{
			// move human player away in the direction of nearest rim edge
			Vector3 v3PlayerPos = _player21.GetPlayerGameObject().transform.position;
			Vector3 v3IAPlayerPos = _player21IA.GetPlayerGameObject().transform.position;
			// Builds a vertical plane through the IA whose horizontal normal is perpendicular to
			// the IA-to-human direction. If the human is closer than 4 units to that plane, it is
			// sent to the point where it meets the plane, pushed 4 units out along the normal on
			// the side picked by the sign of distToPlane.
			Vector3 v3Perpendicular = Vector3.Cross( (v3PlayerPos-v3IAPlayerPos).normalized, Vector3.up );
			Plane p = new Plane( v3Perpendicular, v3IAPlayerPos );
			float distToPlane = p.GetDistanceToPoint( v3PlayerPos );
			float distToCover = 4f;
			if ( Mathf.Abs(distToPlane) < distToCover )
			{
				float intersect;
				Vector3 v3Direction = distToPlane > 0 ? -v3Perpendicular : v3Perpendicular;
				if ( p.Raycast( new Ray( v3PlayerPos, v3Direction ), out intersect ) )
				{
					Vector3 v3Point = v3PlayerPos + (v3Direction*intersect);
					_player21.GoTo( v3Point + (v3Perpendicular*distToCover*(distToPlane>0?1f:-1f)) );
				}
			}
		}
	}

	private void OnAtFreethrow()
	{
		// If the shooter stands more than 0.02 units past the freethrow line in z, it steps back
		// behind it.
		if ( GetActivePlayer21().Position.z > FreethrowLine.transform.position.z + 0.02f )
		{
			GetActivePlayer21().StepBack();
		}
	}
	
	private void OnShoot()
	{	
		// detach dummy ball and attach shootable ball
		GetActivePlayer21().SetPlayerDummyBallEnabled( _ball.gameObject, false );
		// Swaps the dummy ball for the real one and starts the effect for the shooter's current
		// streak.
		AttachBallToHand( Ball.gameObject );
		
		// choose which shot animation: normal or fadeaway
		Vector3 v3Dist = Rim.transform.position - GetActivePlayer21().GetPlayerGameObject().transform.position;
		v3Dist.y = 0f;
		// Closer than 2 units to the rim on the floor plane, the shooter uses the fadeaway
		// animation; otherwise the normal shot.
		float fDist = v3Dist.magnitude;
		if ( fDist < 2f )
		{
			GetActivePlayer21().ChooseShotAnimation( BasketballPlayer21.ShotType.Fadeaway );
		}
		else
		{
			GetActivePlayer21().ChooseShotAnimation( BasketballPlayer21.ShotType.Normal );
		}

		// automatic shot
		if ( GetActivePlayer21() == _player21IA )
		{
			// The IA shoots on its own with a random aim error of up to ±0.3 on each axis.
			_player21IA.GetController<BasketballPlayerController21IA>().AutomaticShot( new Vector2( Random.Range(-0.3f,0.3f), Random.Range(-0.3f,0.3f) ) );
		}
		
		_bBallShot = false;			// we need this to be reset here and not in onshotresult because onshotresult
									// can be called from out of bounds as well.
		_bBallOutOfBoundsRepositioned = false;
		// Clears the out-of-bounds flags so the next shot's rebound can handle out-of-bounds again
		// and the human can tap-move.
		_bHandlingOutOfBounds = false;
		
		if ( GetGameMode() == GameMode.Tutorial )
		{
			if ( _bTutorialFirstShotShown == false && GetActivePlayer21() == _player21 )
			{
				_bTutorialFirstShotShown = true;
			
				// one time tutorial popup (first shot)
				ShowTutorialPopup(
					TUTORIALPOPUP_X, TUTORIALPOPUP_Y, TUTORIALPOPUP_WIDTH, TUTORIALPOPUP_HEIGHT, 
					"_TUTORIAL_21_FIRST_SHOT_TITLE", "_TUTORIAL_21_FIRST_SHOT" );
			}
		}
		
		// Zero marks "no out-of-bounds spot yet" for UpdateFindRebound.
		_fsmGame.FsmVariables.GetFsmVector3(PLAYMAKER_VAR_VECTOR3_OUTOFBOUNDSPOSITION).Value = Vector3.zero;

	}
	
	private void OnFindRebound()
	{
		// Resets the per-rebound IA chase, catch flag and catch timer each time the rebound state
		// is entered.
		_bReboundFollowedIA = false;
		_bBallCaughtStarted = false;
		_fBallCatchingTimer = 0f;
	}
	
	private void OnWalkToOutOfBounds()
	{
		// check if the tooutofbounds position is not too far away for the inactive player, and try
		// to reduce the distance to a valid position
		Vector3 v3OutOfBoundsPos = _fsmGame.FsmVariables.GetFsmVector3(PLAYMAKER_VAR_VECTOR3_OUTOFBOUNDSPOSITION).Value;
		// Makes the inactive player stand at least BoundsMaxJumpLong + 0.3 from the out-of-bounds
		// spot. For example, with a long jump of 3 and the player 1 unit away, it walks along the
		// same line to 3.3 units away. A player exactly on the spot gets a zero direction and is
		// sent to the spot itself.
		Vector3 v3Player = GetInactivePlayer21().GetPlayerGameObject().transform.position;
		Vector3 v3Delta = v3Player - v3OutOfBoundsPos;
		float eps = 0.3f;
		if ( v3Delta.magnitude < BoundsMaxJumpLong + eps)
		{
			Vector3 v3NewDest = v3OutOfBoundsPos + v3Delta.normalized * (BoundsMaxJumpLong + eps);
			GetInactivePlayer21().GoTo( v3NewDest );
		}
	}
	
	private void OnCheckScore()
	{
	}
	
	private void OnPickBallOutOfBounds()
	{
		// The active player picks up the repositioned ball. The jump state and both out-of-bounds
		// timers are cleared for the next out-of-bounds.
		GetActivePlayer21().PickBallFromGround(_ball.gameObject);
		_bOutOfBoundsJumpStarted = false;
		_fOutOfBoundsTimer = 0;
		_fJumpOutOfBoundsTimer = 0;
		
		if ( GetGameMode() == GameMode.Tutorial )
		{
			if ( _bTutorialOutOfBoundsShown == false && _playerLastShot == _player21IA )
			{
				_bTutorialOutOfBoundsShown = true;
				
				// one time tutorial popup (out of bounds)
				ShowTutorialPopup( TUTORIALPOPUP_X, TUTORIALPOPUP_Y, TUTORIALPOPUP_WIDTH, TUTORIALPOPUP_HEIGHT,
									"_TUTORIAL_21_THROW_TITLE", "_TUTORIAL_21_THROW" );
			}
		}

	}
	
	private void OnPickBallFreethrow()
	{
	}
	
	private void OnOutOfBoundsJump()
	{
		// IA player performs a bouncing jump
		if ( GetActivePlayer21() == _player21IA )
		{
			Transform playerTransform = _player21IA.GetPlayerGameObject().transform;
			// The IA does not wait for input: it jumps BoundsMaxJumpMedium straight ahead and
			// marks the jump as started.
			_player21IA.JumpTo( playerTransform.position + playerTransform.forward*BoundsMaxJumpMedium );
			_bOutOfBoundsJumpStarted = true;
		}
		
		// reset gizmo
		_fDiscGizmoTimer = 0f;
		GizmoJumpDisc.enabled = true;
		// The disc starts at size 0 on the ball's floor position, lifted 0.1 units, and grows in
		// UpdateOutOfBoundsJump.
		Vector3 v3Pos = _ball.transform.position;
		v3Pos.y = 0.1f;
		GizmoJumpDisc.transform.position = v3Pos;
	}
	
	private void OnGame21Finished()
	{
		// Picks the human's closing animation, victory or fail, from the two final point totals.
		// The IA's animation is not changed here.
		int nP1Points = _resultStats._stats[0]._nPoints;
		int nIAPoints = _resultStats._stats[1]._nPoints;
		if ( nP1Points == 31 || nP1Points == 21 || nIAPoints > 31 )
		{
			_player21.ChangeAnimationState(BasketballPlayer21.AnimationState21.Victory);
		}
		else
		{
			_player21.ChangeAnimationState(BasketballPlayer21.AnimationState21.Fail);
		}
	}
	
	/*
	 * HUD callbacks
	 */
	public void OnCameraChangeClick()
	{
		// Ignored with no camera names, before the rounds start, after the game ends or while
		// paused.
		if ( CameraBehaviourNames.Length <= 0 || _bGameStarted == false || _bGameFinished || _bGamePaused )
			return;
		
		_bCameraChangeState = !_bCameraChangeState;
				
		if ( _bCameraChangeState )
		{
			// entry
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Modo de cambio de cámara", "Total", 1);
        	SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Modo de cambio de cámara", "Usuario " + GetUserName(), 1);

			// The input collider's state is saved and it is turned off, so taps don't reach the
			// game while choosing a camera; leaving the mode restores the saved state.
			_bCameraPauseInputEnabled = InputShootControl.collider.enabled;
			InputShootControl.collider.enabled = false;
		}
		else
		{
			InputShootControl.collider.enabled = _bCameraPauseInputEnabled;
		}
		
		
			
		if ( _bCameraChangeState )
		{
			// entry
			Rim.EnableCloth( false );
			HudBehaviour.FeedbackPoints = -1;
			HudBehaviour.FeedbackText = Localization.Get("_CAMERAS_SELECTION");
			HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.Empty;
			
			bool bNear = false;
			bool bFar = false;
			bool bTV = false;
			// The feedback sprite and the selection markers show which behaviour is currently
			// active on the main camera.
			if ( SingletonComponent<CameraManager>.Instance.GetCurrentCameraBehaviour(MainCamera).CameraBehaviourName == CAMERABEHAVIOUR_NEAR )
			{
				HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.CamPOV;
				bNear = true;
			}
			else if ( SingletonComponent<CameraManager>.Instance.GetCurrentCameraBehaviour(MainCamera).CameraBehaviourName == CAMERABEHAVIOUR_FAR )
			{
				HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.CamUP;
				bFar = true;
			}
			else if ( SingletonComponent<CameraManager>.Instance.GetCurrentCameraBehaviour(MainCamera).CameraBehaviourName == CAMERABEHAVIOUR_TV )
			{
				HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.CamTV;
				bTV = true;
			}
			
			foreach ( GameObject go in CameraNearSelections )
			{
				go.SetActive( bNear );
			}
			foreach ( GameObject go in CameraFarSelections )
			{
				go.SetActive( bFar );
			}
			foreach ( GameObject go in CameraTVSelections )
			{
				go.SetActive( bTV );
			}
			CameraChangeOnOff.SetActive( true );
		}
		else
		{
			// exit
			HudBehaviour.FeedbackPoints = -1;
			HudBehaviour.FeedbackText = string.Empty;
			HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.Empty;
			CameraChangeOnOff.SetActive( false );
		}

		// Camera-change mode freezes time like a pause; the rim cloth is turned back on only when
		// the mode is left.
		Time.timeScale = _bCameraChangeState ? 0.0f : 1.0f;
		
		if ( !_bCameraChangeState )
		{
			Rim.EnableCloth( true );
		}
		
		for ( int i = 0; i < CameraChangeButtons.Length; ++i )
		{
			GameObject btnCameraGO = CameraChangeButtons[i];
			if ( _bCameraChangeState )
			{
				btnCameraGO.SetActive(true);
			}
			
			if ( !_bCameraChangeState )
			{
				// Ensure any tween that may be running have been reset and disabled
				TweenRotation[] tweens = btnCameraGO.GetComponentsInChildren<TweenRotation>();
				foreach (TweenRotation tween in tweens)
				{
					tween.ResetToBeginning();
					tween.enabled = true;
				}
				btnCameraGO.SetActive(false);
			}
		}
	}
	
	public void ActivateCamNear()
	{
		// The choice is stored as 0 in PersistenceManager.Camera, which OnRoundsStart reads at the
		// start of the next game.
		SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_NEAR, true);
		
		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Cambio de cámara (near)", "Total", 1);
		
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = Localization.Get("_POV");
		HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.CamPOV;
		
		PersistenceManager.Instance.Camera = 0;
		
		// Deactivate other cams' selections
		
		foreach ( GameObject go in CameraNearSelections )
		{
			go.SetActive( true );
		}
		foreach ( GameObject go in CameraFarSelections )
		{
			go.SetActive( false );
		}
		foreach ( GameObject go in CameraTVSelections )
		{
			go.SetActive( false );
		}
	}
	
	public void ActivateCamFar()
	{
		// Stored as 1, which OnRoundsStart maps back to the far behaviour.
		SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_FAR, true);
		
		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Cambio de cámara (far)", "Total", 1);
		
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = Localization.Get("_3PERSON_VIEW");
		HudBehaviour.FeedbackSprite = Screen_21HUDBehaviour.FeedbackSpriteImage.CamUP;
		
		PersistenceManager.Instance.Camera = 1;
		
		// Deactivate other cams' selections
		foreach ( GameObject go in CameraNearSelections )
		{
			go.SetActive( false );
		}
		foreach ( GameObject go in CameraFarSelections )
		{
			go.SetActive( true );
		}
		foreach ( GameObject go in CameraTVSelections )
		{
			go.SetActive( false );
		}
		
	}
	
	public void ActivateCamTV()
	{
	}
	
	public void OnExitToMenuClick()
	{
		// The exit-game state name is sent as an FSM event, so the FSM needs a transition with
		// that exact name.
		_fsmGame.SendEvent( PLAYMAKER_STATE_EXITGAME );
	}

	/*
	 * Utilities
	 */
	public void AttachBallToHand( GameObject ball )
	{
		// No -1 here, unlike OnShotResult: the ball has not been shot yet, so the current streak
		// already names its level. For example, a streak of 4 starts the fire effect and a streak
		// of 1 starts none.
		GetActivePlayer21().AttachBallToHand( ball );
		int nConsecutive = GetActivePlayer21() == _player21 ? _nConsecutiveSuccessBalls : _nConsecutiveSuccessBallsIA;
		
		// launch optimum effect
		BallEffect effect = null;
		if ( GetComboLevel( nConsecutive ) == COMBO_LEVEL_TRAIL )
		{
			effect = ball.GetComponent<BallTrailsEffect>();
		}
		else if ( GetComboLevel( nConsecutive ) == COMBO_LEVEL_FIRE )
		{
			effect = ball.GetComponent<BallFireEffect>();
		}
		else if ( GetComboLevel( nConsecutive ) == COMBO_LEVEL_BLUEFIRE )
		{
			effect = ball.GetComponent<BallBlueFireEffect>();
		}
		
		if ( effect != null )
		{
			effect.ResetEffect();
			effect.SetEffectEnabled(true);
			effect.StartEffect();
		}
		
		// restart player current strength value each time a new shot is attached to players hand
		if ( GetActivePlayer21() == _player21 )
		{
			BasketballPlayerController21 playerController = _player21.GetController<BasketballPlayerController21>();
			// The strength input is reset only when the human receives the ball.
			playerController.ResetCurrentStrengthValue();
		}
	}
	
	private void DetachBallAndShoot()
	{
		// Releases the ball from the active player and tells the FSM the shot is finished.
		GetActivePlayer21().DetachBallAndShoot();
		_fsmGame.SendEvent( PLAYMAKER_EVENT_SHOTFINISHED );
	}

	public BasketballPlayer21 GetActivePlayer21()
	{
		// Any value other than the human's GameObject, including null, maps to the IA.
		return 
			_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_ACTIVEPLAYER).Value == _player21.GetPlayerGameObject() 
			? _player21 : _player21IA;
	}
	
	public BasketballPlayer21 GetInactivePlayer21()
	{
		return _fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_INACTIVEPLAYER).Value == _player21.GetPlayerGameObject() ? _player21 : _player21IA;
	}
	
	public bool IsCurrentGameState( string strState )
	{
		// Returns false before the first GameReset assigns the FSM, so Update's state dispatch
		// does nothing then.
		if ( _fsmGame == null )
		{
			return false;
		}
		return _fsmGame.ActiveStateName == strState;
	}
	
	public bool IsBallInAir()
	{
		return _bBallInAir;
	}
	
	public BallBehaviour GetBall()
	{
		return _ball;
	}
	
	public Vector3 GetCurrentShotPosition()
	{
		return _fsmGame.FsmVariables.GetFsmVector3(PLAYMAKER_VAR_VECTOR3_SHOTPOSITION).Value;
	}

	public ResultStats GetFinalResultStats(float t, bool bIsFirstCall, bool bIsLastCall)
	{
		// Returns the live stats object, so changes made after this call are visible to the
		// caller.
		if(_resultStats != null)
			return _resultStats;
		else
			return null;
	}
	
	/// <summary>
	/// Holds two entries, index 0 the human and index 1 the IA, plus JSON round-tripping for
	/// results.
	/// </summary>
	public class ResultStats : IResultStats
	{
		/// <summary>
		/// A struct stored in an array: code changes it in place through _stats[i]. Copying an
		/// entry into a local would change only the copy.
		/// </summary>
		public struct PlayerStats
		{
			public string						_strFinalScore;
			public string						_strFinalCredits;
			public int 							_nPoints;					// total points scored this game
			public int 							_nFreethrows; 				// number of freethrows
			public int							_nShots3P;					// number of 3pt shots
			public int							_nCrowdPoints; 				// points gained thanks to spectators action
			public int 							_nMaxConsecutive;			// max consecutive aciertos
			public int 							_nFinalScore;
			public int							_nFinalCredits;
			public int							_nShotsAttempted;			// total shots attempted
			public int							_nShotsSuccess;				// total shots attempted that scored
			public int							_nShotsClean;				// total shots attempted that give a clean score (or 'injal')
			public float						_fTimePlayed;				// total match time
			
			public void Reset()
			{
				_strFinalScore = "0";
				_strFinalCredits = "0";
				_nPoints = 0;
				_nFreethrows = 0;
				_nShots3P = 0;
				_nCrowdPoints = 0;
				_nMaxConsecutive = 0;
				_nFinalScore = 0;
				_nFinalCredits = 0;
				_nShotsAttempted = 0;
				_nShotsSuccess = 0;
				_nShotsClean = 0;
				_fTimePlayed = 0f;
			}
			
			public JSONClass serialize()
			{
				JSONClass objPlayer1Results = new JSONClass();
				// Writes a subset of the fields. FinalScore is written from the string field,
				// which ExitGame fills. Shots attempted, clean shots and the integer final score
				// have no key of their own.
				objPlayer1Results.Add("Points",	new JSONData(this._nPoints.ToString()));
		      	objPlayer1Results.Add("FreeThrows",	new JSONData(this._nFreethrows.ToString()));
		      	objPlayer1Results.Add("Shots3P",	new JSONData(this._nShots3P.ToString()));
		      	objPlayer1Results.Add("FinalCredits",	new JSONData(this._nFinalCredits.ToString()));
				objPlayer1Results.Add("TimePlayed",	new JSONData(this._fTimePlayed.ToString()));
		      	objPlayer1Results.Add("MaxConsecutiveShots",	new JSONData(this._nMaxConsecutive.ToString()));
		      	objPlayer1Results.Add("ShotsSuccess",	new JSONData(this._nShotsSuccess.ToString()));
		      	objPlayer1Results.Add("CrowdPoints",	new JSONData(this._nCrowdPoints.ToString()));
		      	objPlayer1Results.Add("FinalScore",	new JSONData(this._strFinalScore.ToString()));
		      	
		      	return objPlayer1Results;
			}
			
			public void deserialize(JSONClass obj)
			{
		        this._nPoints = obj["Points"].AsInt;
		        this._nFreethrows = obj["FreeThrows"].AsInt;
		        this._nShots3P = obj["Shots3P"].AsInt;
		        this._nFinalCredits = obj["FinalCredits"].AsInt;
				this._fTimePlayed = obj["TimePlayed"].AsFloat;
		      	this._nMaxConsecutive = obj["MaxConsecutiveShots"].AsInt;
		        this._nShotsSuccess = obj["ShotsSuccess"].AsInt;
		        this._nCrowdPoints = obj["CrowdPoints"].AsInt;

		        // SimpleJSON nodes convert to both string and int, so FinalScore and FinalCredits
		        // fill the string and integer fields. Fields with no key keep their current
		        // values.
		        this._strFinalScore = obj["FinalScore"];
		        this._nFinalScore = obj["FinalScore"].AsInt;
		        this._strFinalCredits = obj["FinalCredits"];
		        this._nFinalCredits = obj["FinalCredits"].AsInt;
			}
		}
		
		public PlayerStats[]			_stats;
		public ResultStats()
		{
			_stats = new PlayerStats[2];
			_stats[0].Reset();
			_stats[1].Reset();
		}
		
		public JSONClass serialize()
		{
			JSONArray jsonArray = new JSONArray();
			jsonArray.Add(this._stats[0].serialize());
			jsonArray.Add(this._stats[1].serialize());
			
	      	JSONClass result = new JSONClass();
			result.Add("ListResults",	jsonArray);
	      	// The top level holds a two-item ListResults array, the human's final score string and
	      	// a fixed game id of "21".
	      	result.Add("FinalScore",	new JSONData(this._stats[0]._strFinalScore.ToString()));
	      	result.Add("Game",	new JSONData("21"));
			
			return result;
		}
		
		public void deserialize(JSONClass obj)
		{
			// Expects at least two items in ListResults, in human-then-IA order.
			JSONArray listResults = obj["ListResults"].AsArray;
			this._stats[0].deserialize(listResults[0].AsObject);
			this._stats[1].deserialize(listResults[1].AsObject);
		}
		
		public void Reset()
		{
			_stats[0].Reset();
			_stats[1].Reset();
		}
	}

	/* 
	 * Utility functions
	 */
	protected bool CheckCatchBall( BasketballPlayer21 player21, BallBehaviour ball )
	{
		float maxDist = 1.0f;
		float verticalHeight1 = 0.3f;	// maximum height to pick a ball from the ground
		float verticalHeight2 = 2.0f;	// maximum height to select CatchBall
		float verticalHeight3 = 3.5f;	// maximum height to select CatchBallHigh
		// Distance is measured on the floor plane and must be under 1 unit. The ball's height then
		// picks the animation: under 0.3 a ground pickup, under 2 a catch, under 3.5 a high catch.
		// Above that, or farther away, it returns false. For example, a ball 0.8 units away at
		// height 1.2 starts CatchBall.
		Vector3 toBall = ball.transform.position - player21.GetPlayerGameObject().transform.position;
		Vector3 distV = toBall;
		distV.y = 0f;
		// if the ball is close enough, initiate the catching animation according to height
		if ( distV.magnitude < maxDist )
		{
			if ( ball.transform.position.y < verticalHeight1 )
			{
				player21.StopFollowingObject();
				player21.StopGoingTo();
				player21.PickBallFromGround(_ball.gameObject);
				return true;
			}
			else if ( ball.transform.position.y < verticalHeight2 )
			{
				player21.StopFollowingObject();
				player21.StopGoingTo();
				player21.CatchBall(_ball.gameObject);
				return true;
			}
			else if ( ball.transform.position.y < verticalHeight3 )
			{
				player21.StopFollowingObject();
				player21.StopGoingTo();
				player21.CatchBallHigh(_ball.gameObject);
				return true;
			}
		}
		
		return false;
	}
	
	private void ShowTutorialPopup( int x, int y, int width, int height, string strTitleLabel, string strTextLabel )
	{
		// Opens the popup first, then sets its position and size on the popup instance.
		Screen_PopUp.ShowTutorialPopup( strTitleLabel, strTextLabel );
		Screen_PopUp.Instance.PopUpXPosition = x;
		Screen_PopUp.Instance.PopUpYPosition = y;
		Screen_PopUp.Instance.PopUpWidth = width;
		Screen_PopUp.Instance.PopUpHeight = height;
	}
	
	private int GetComboLevel(int nConsecutiveShots)
	{
		// Checked from the highest level down. For example, 5 gives the fire level 3, 6 gives blue
		// fire 4, and 0 or 1 gives normal 1.
		if (nConsecutiveShots >= COMBO_BLUEFIRE)
			return COMBO_LEVEL_BLUEFIRE;	// blue fire
		if (nConsecutiveShots >= COMBO_FIRE)
			return COMBO_LEVEL_FIRE;	// fire
		if (nConsecutiveShots >= COMBO_TRAIL)
			return COMBO_LEVEL_TRAIL;	// trail
		
		return COMBO_LEVEL_NORMAL;	// normal
	}
	
	private string GetStatsManagerGameName()
	{
		// Picks the stats category. Multiplayer counts as a tournament when the current challenge
		// has a game event, otherwise as plain multiplayer. The tutorial category follows the
		// persisted tutorial flag, not the FSM mode.
		if ( PersistenceManager.Instance.Multiplayer )
		{
			// challenge game
			if ( PersistenceManager.Instance.CurrentChallenge != null && string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent) == false )
			{
				return "Juego 21 torneo";
			}
			else
			{
				return "Juego 21 multiplayer";
			}
		}
		else if ( PersistenceManager.Instance.TutorialEnabled[ (int)GameManager.eGameType._21 ] )
		{
			return "Juego 21 tutorial";
		}
		else
		{
			return "Juego 21";
		}
	}
	
	private string GetUserName()
	{
		string userName = SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.GetUserName();
		// Null or empty user names are reported as "Anonymous", so stats event labels always have
		// a name.
		return string.IsNullOrEmpty(userName) ? "Anonymous" : userName;
	}

}
