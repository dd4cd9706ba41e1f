/*
 * Runs a three-dunk contest minigame. A PlayMaker state machine sequences the dunks and turns and
 * calls back into this component, while the acting player's Animator state marks which of three
 * segments is running: the run, the jump with its gesture minigame, or the dunk. Human turns are
 * scored live into ResultStats slot 0, phase by phase. Opponent and replay turns instead play out
 * results stored in a second ResultStats. Time scale is shared global state that SetBulletTime
 * changes for slow motion, pause and tutorial popups, and nothing runs in Update until GameStart
 * has finished GameReset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Framework.Utils;
using Framework.Audio;
using Framework.Stats;
using Framework.PlatformNetwork;
using System.Xml.Serialization;

using RalreVio;

public class BasketballGameDunkContest : BasketballGame
{
	// ********************************************************************
	// Constants
	// ********************************************************************
	public const int NUM_DUNKS = 3;

	/// <summary>
	/// Seconds Update counts down after OnDunkEnd before reporting the end of the dunk to the state
	/// machine. Update measures it with unscaled time, so slow motion does not stretch the wait,
	/// but a time scale of zero freezes it.
	/// </summary>
	private const float AFTERDUNK_WAIT = 2.5f;
	/// <summary>
	/// Time scale a repetition uses from the jump segment (OnDunkEndA), and the next constant from
	/// the dunk segment (OnDunkEndB); both replay at 0.30 speed.
	/// </summary>
	private const float BULLETTIME_REPETITION_SEGMENT2 = 0.30f;
	private const float BULLETTIME_REPETITION_SEGMENT3 = 0.30f;
	
	/// <summary>
	/// State names compared with the FSM's ActiveStateName in IsCurrentGameState; each must match
	/// the PlayMaker asset text exactly, spaces and symbols included.
	/// </summary>
	private const string PLAYMAKER_STATE_INTROANDSETUP = "Intro + Setup";
	private const string PLAYMAKER_STATE_WALKIN = "Walk In";
	/// <summary>
	/// Passed to SendEvent as an event by OnExitToMenuClick, not compared as a state.
	/// </summary>
	private const string PLAYMAKER_STATE_EXITGAME = "Exit Game Dunk Contest";
	private const string PLAYMAKER_STATE_GAMEFINISHED = "Dunk Contest Game Finished";
	/// <summary>
	/// Event names sent to the FSM. DUNKENDWITHOPPONENT replaces DUNKEND when the local player
	/// finishes a dunk in a game with an opponent, and REPETITIONEND replaces both during replays.
	/// </summary>
	private const string PLAYMAKER_EVENT_TIMEEXPIRED = "Time Expired";
	private const string PLAYMAKER_EVENT_DUNKEND = "Dunk End";
	private const string PLAYMAKER_EVENT_DUNKENDWITHOPPONENT = "Dunk End With Opponent";
	private const string PLAYMAKER_EVENT_REPETITIONEND = "Repetition End";
	private const string PLAYMAKER_EVENT_FINISHED = "FINISHED";
	
	/// <summary>
	/// PlayMaker variable names. "Tutorial Mode" is written in GameStart and read back by
	/// GetGameMode. "Is Opponent Turn Dunk" is set by the FSM and only read here, through
	/// IsOpponentTurn.
	/// </summary>
	private const string PLAYMAKER_VAR_GAMEOBJECT_BALL = "Ball"; //GameObject
	private const string PLAYMAKER_VAR_GAMEOBJECT_PLAYER = "Player"; //GameObject
	private const string PLAYMAKER_VAR_GAMEOBJECT_ACTIVEPLAYER = "Active Player"; //GameObject	
	private const string PLAYMAKER_VAR_BOOL_TUTORIALMODE = "Tutorial Mode"; //Bool
	private const string PLAYMAKER_VAR_BOOL_ISOPPONENTTURNDUNK = "Is Opponent Turn Dunk";
	/// <summary>
	/// FSM integer with the current dunk index. ForceDunkReset receives it, and the HUD dunk
	/// navigation methods rewrite it before sending the dunk-end event.
	/// </summary>
	private const string PLAYMAKER_VAR_INT_DUNKINDEX = "Dunk Index";
	
	private const int TUTORIALPOPUP_X = 0;
	private const int TUTORIALPOPUP_Y = 0;
	private const int TUTORIALPOPUP_WIDTH = 440;
	private const int TUTORIALPOPUP_HEIGHT = 500;

	/// <summary>
	/// Static, so the count is shared by all instances for the life of the process. Every GameStart
	/// increments it, repetitions included.
	/// </summary>
	private static int _staticSessionGamesPlayed = 0;

	// ********************************************************************
	// Member variables
	// ********************************************************************
	public RimBehaviour Rim;
	public BallBehaviour Ball;
	public Camera MainCamera;
	public Camera GestureCamera;
	/// <summary>
	/// Each name is searched as a child transform of a spawned player rig. The resulting arrays are
	/// indexed by _nCurrentCamera.
	/// </summary>
	public string[] CameraNames; //List of camera dummy names
	public GameObject BasketDynamic; //Malla
	/// <summary>
	/// Animator states on the base layer that HandleDunkSegments maps to segments 0, 1 and 2.
	/// Renaming a state in a controller without changing these fields stops the segment callbacks
	/// from firing.
	/// </summary>
	public string DunkSegment1StateName; //Idle
	public string DunkSegment2StateName; //Palmando
	public string DunkSegment3StateName; //Mate
	public GameObject BasketFracture;
	public Transform InstancesParent;
	public Transform GesturesParent;
	public PlanarReflection FloorReflection;
	public SpectatorsStadium Spectators;
	public float SpectatorsWaveEventDuration;
	public Transform InitialCameraPos;
	/// <summary>
	/// Indexed by the numeric dunk id, parsed with int.Parse from DunkDef.Id or from a stored dunk
	/// name. A dunk with id "4" therefore needs at least five entries here.
	/// </summary>
	public RuntimeAnimatorController[] DunkControllers;
	public Transform PlayerDummy;
	public GameObject PlayerPrefab;
	public string PlayerLayerName;
	public Transform PlayerSpawnLocation;
	public string PlayerDummyBallHelperName;
	public Screen_DunkContestHUDBehaviour HudBehaviour;
	/// <summary>
	/// How long a points message stays up. The multi value applies while more messages wait in the
	/// queue, and the single value applies to the last one.
	/// </summary>
	public float PointsSingleMsgDuration;
	public float PointsMultiMsgDuration;
	public AnimTransformations ChangePhaseshoot;
	public GameObject PerfectDunkParticle;
	public GameObject OkDunkParticle;
	public UILabel MsgLbl;
	public UILabel DunkNameLBL;
	public GameObject DunkResultsMsg;
	public Animation Fade;
	public GameObject BulletTimePaticles;
	public GameObject DunkCage;
	/// <summary>
	/// Fetched and restarted in GameReset. It is null until then, which is why IsCurrentGameState
	/// checks it.
	/// </summary>
	private PlayMakerFSM _fsmGame;
	private BasketballPlayerDunkContest _playerDunk;
	private bool _bGamePaused;
	private bool _bGameStarted;
	private bool _bGameFinished;
	private BallBehaviour _ball;
	/// <summary>
	/// Slot 0 holds the local player's scores. Slot 1 accumulates the opponent's running total
	/// during its turns and receives the opponent's full record in ExitGame. The object is
	/// recreated in GameReset except during repetitions.
	/// </summary>
	private ResultStats _resultStats;
	private Queue<PointsFeedbackMessage> _queuePointsFeedbackMessages;
	/// <summary>
	/// Countdown for the feedback queue. A negative value shows the next queued message on the next
	/// Update, which is why callers set it to -1 after clearing the queue.
	/// </summary>
	private float _fNextQueueFeedbackMessageTimer;
	private float _fTutorialBlinkElementsTimer;
	/// <summary>
	/// True from the end of GameStart until GameEnd. Update does nothing while it is false, and
	/// OnEnable does not start a second game while it is true.
	/// </summary>
	private bool _bInGame;
	private RuntimeAnimatorController _dunkAnimationController;
	/// <summary>
	/// Forced failure of the run phase (A) and of the gesture phase (B). The debug keys set them
	/// for the human player; StartDunk sets them from the stored stats for automatic turns.
	/// </summary>
	private bool _bFailA;
	private bool _bFailB;
	/// <summary>
	/// Let OnDunkEndA and OnDunkEndB run once per dunk even if HandleDunkSegments sees the same
	/// segment state again. StartDunk clears both.
	/// </summary>
	private bool _bEndAProcessed;
	private bool _bEndBProcessed;
	/// <summary>
	/// Decides whether OnDunkEndC breaks the board. It is set by EndGestureMinigame from the
	/// gesture bar, by StartDunk from the stored stats, or by the C debug key.
	/// </summary>
	private bool _bBoardFracture;
	/// <summary>
	/// Base value every SetBulletTime call scales from, so repeated slow-downs do not compound on
	/// an already scaled step.
	/// </summary>
	private float _fInitialFixedDeltaTime;
	private bool _bBulletTime;
	/// <summary>
	/// Last multiplier passed to SetBulletTime. The next two fields save it across a pause and
	/// across a tutorial popup; -1 in the popup field means nothing is saved.
	/// </summary>
	private float _fBulletTime;
	private float _fBulletTimeBeforePause;
	private float _fBulletTimeBeforeTutorialPopup;
	/// <summary>
	/// Camera dummies found under the local rig. Update places MainCamera on the entry at
	/// _nCurrentCamera.
	/// </summary>
	private Transform[] _aCameraTransforms;
	private int _nCurrentCamera;
	/// <summary>
	/// -1 after StartDunk until the Animator first reaches a segment state. After that: 0 for the
	/// run, 1 for the jump with gestures, 2 for the dunk itself.
	/// </summary>
	private int _nCurrentDunkSegment;
	/// <summary>
	/// One DunkDef and one list of instantiated gestures per selected dunk, both indexed by
	/// _nCurrentDunk.
	/// </summary>
	private List<DunkDef> _listDunkDefs;
	private List<List<Gesture> > _listlistDunkGestures;
	private int _nCurrentGestureIndex;
	private int _nCurrentDunk;
	private float _fGestureGameTimer;
	private bool _bGestureGameStarted;
	private bool _bGestureGameFinished;
	/// <summary>
	/// Preview transform values captured in Awake. SetupGesture starts from them each time, so the
	/// flips and rotations of earlier previews do not accumulate.
	/// </summary>
	private Vector3 _v3GesturePreviewStartScale;
	private Vector3 _v3GesturePreviewStartRot;
	/// <summary>
	/// The run timer counts unscaled seconds up to DunkDef.RunGameDuration while _bRunStarted is
	/// set and _bRunFinished is not.
	/// </summary>
	private float _fRunGameTimer;
	private bool _bRunStarted;
	private bool _bRunFinished;
	/// <summary>
	/// OnDunkEnd sets the timer to AFTERDUNK_WAIT and raises the flag. Update counts the timer
	/// down, notifies the FSM, then clears the flag.
	/// </summary>
	private float _fAfterDunkTimer;
	private bool _bDunkFinished;
	/// <summary>
	/// Set by the Setup methods before a game starts. An opponent makes GameReset spawn a second
	/// player that the FSM alternates with. A repetition replays one stored dunk with no input.
	/// </summary>
	private bool _bHasOpponent;
	private bool _bIsRepetition;
	/// <summary>
	/// Dunk and player slot chosen for a repetition. The slot decides which record SetupRepetition
	/// copies into _resultStatsIA slot 0.
	/// </summary>
	private int _nRepetitionDunk;
	private int _nRepetitionPlayer;
	/// <summary>
	/// The opponent character, its team, its 1-based star rating and its precomputed results. In
	/// repetitions the team, stars and results describe the replayed player instead, and that
	/// player is spawned into _playerDunk.
	/// </summary>
	private BasketballPlayerDunkContest _playerDunkIA;
	private string _strTeamIA;
	private int _nStarsPlayerIA;
	private ResultStats _resultStatsIA;
	/// <summary>
	/// Camera dummies under the opponent rig, built only when an opponent exists.
	/// </summary>
	private Transform[] _aCameraTransformsIA;
	
	// ********************************************************************
	// Unity messages
	// ********************************************************************
	void Awake()
	{
		//Unity seems to change the fixed delta time value from time to time... why???
		_ball = Ball;
		// SetBulletTime multiplies this base. It is captured here, before any slow motion, so
		// every scaled value stays relative to the normal physics step.
		_fInitialFixedDeltaTime = Time.fixedDeltaTime;
		_v3GesturePreviewStartScale = HudBehaviour.GesturePreviewObject.transform.localScale;
		_v3GesturePreviewStartRot = HudBehaviour.GesturePreviewObject.transform.rotation.eulerAngles;
	}
	
	/// <summary>
	/// Rebuilds the dunk definitions and gesture objects for a new game. Previous gestures are
	/// destroyed first. Random is then reseeded from the real time since startup, so gesture picks
	/// vary between runs: 2.0 s gives seed 15554. For each of the three selected dunks, GestureNb
	/// gestures are drawn from that dunk's pool. Each is instantiated inactive and subscribed to
	/// the events that drive scoring.
	/// </summary>
	void LoadGesturesAndDunks()
	{
		// ---				Liberamos los mates y gestos cargados anteriormente.
		FreeGesturesAndDunks();
		// ---------------------------------------------
		// ---				Load dunks.
		UnityEngine.Random.seed = Mathf.RoundToInt(Time.realtimeSinceStartup*7777.0f);
		_listDunkDefs = new List<DunkDef>();
		_listDunkDefs.Add(DunkData.Instance.GetDunkDef(PersistenceManager.Instance.SelectedDunks[0]));
		_listDunkDefs.Add(DunkData.Instance.GetDunkDef(PersistenceManager.Instance.SelectedDunks[1]));
		_listDunkDefs.Add(DunkData.Instance.GetDunkDef(PersistenceManager.Instance.SelectedDunks[2]));
		// ----------------------------------------------
		// ---				Load gestures.
		_listlistDunkGestures = new List<List<Gesture>>();
		// Gesture lists line up with _listDunkDefs by index, so _listlistDunkGestures[d] belongs
		// to _listDunkDefs[d].
		for(int nDunks = 0 ; nDunks < _listDunkDefs.Count ; nDunks++ )
		{
			_listlistDunkGestures.Add(new List<Gesture>());
			for(int nDunkGestures = 0 ; nDunkGestures < _listDunkDefs[nDunks].GestureNb ; nDunkGestures++ )
			{
				// Random.Range with int arguments excludes the upper bound, so any pool entry can
				// be picked. The same gesture can also appear more than once in one dunk.
				string gestureID = _listDunkDefs[nDunks].GesturePool[UnityEngine.Random.Range(0, _listDunkDefs[nDunks].GesturePool.Count)];
				// Prefabs are loaded by name from a Resources folder, so each id in a gesture pool
				// needs a matching "Prefabs/Gestures/Gesture<id>" asset.
				GameObject gestureGO = Instantiate(Resources.Load("Prefabs/Gestures/Gesture" + gestureID)) as GameObject;
				// Stays inactive until SetupGesture makes it the current gesture.
				gestureGO.SetActive(false);
				Gesture gesture = gestureGO.GetComponent<Gesture>();
				gesture.Camera2D = GestureCamera;
                gesture.Def = GestureData.Instance.GetGestureDef(gestureID);
				gesture.InputGestures = HudBehaviour.InputGestures;
				gestureGO.transform.parent = GesturesParent;
				gesture.LoadData();
				// These handlers link a gesture back to the game: OnGestureEndEffect scores it and
				// OnGestureFinished moves on to the next one.
				gesture.OnGestureEndEffect += OnGestureEndEffect;
				gesture.OnGestureFinished += OnGestureFinished;
				_listlistDunkGestures[nDunks].Add(gesture);
			}
		}
	}
	
	// ---	Antes de cargar una nueva tanda de gestos y mates...
	void FreeGesturesAndDunks()
	{
		// Clears the definitions, then releases each gesture's data before destroying its
		// GameObject. The outer gesture list keeps its destroyed entries until
		// LoadGesturesAndDunks replaces it.
		if(_listDunkDefs != null)
		{
			_listDunkDefs.Clear();
		}
		if(_listlistDunkGestures != null)
		{
			for(int nDunks = 0 ; nDunks < _listlistDunkGestures.Count ; nDunks++ )
			{
				for(int nDunkGestures = 0 ; nDunkGestures < _listlistDunkGestures[nDunks].Count ; nDunkGestures++ )
				{
					if(_listlistDunkGestures[nDunks][nDunkGestures] != null)
					{
						_listlistDunkGestures[nDunks][nDunkGestures].FreeData();	
					}
					// Unity's overloaded null check also treats destroyed objects as null, so a
					// gesture already destroyed elsewhere is skipped.
					if(_listlistDunkGestures[nDunks][nDunkGestures] != null && _listlistDunkGestures[nDunks][nDunkGestures].gameObject!=null)
					{
						GameObject.Destroy(_listlistDunkGestures[nDunks][nDunkGestures].gameObject);	
					}
				}
			}
		}
	}
	
	void Start()
	{
	
	}
	
	/// <summary>
	/// Starts a game on enable, but only once the screen manager is initialized and no game is
	/// running. Tutorial mode needs tutorial flag 3 set and a single-player game; otherwise the
	/// normal mode is used.
	/// </summary>
	void OnEnable()
	{
		if(SingletonComponent<GameScreenManager>.Instance != null && SingletonComponent<GameScreenManager>.Instance.IsInitialized() && !_bInGame)
		{
			NotifyCurrentGame(this);
			GameStart(PersistenceManager.Instance.TutorialEnabled[3] && !PersistenceManager.Instance.Multiplayer ? BasketballGame.GameMode.Tutorial : BasketballGame.GameMode.Game);
		}
	}
	
	/// <summary>
	/// Only switches the camera manager off. Players and stats are torn down through ExitGame and
	/// GameEnd.
	/// </summary>
	void OnDisable()
	{
		if(SingletonComponent<GameScreenManager>.Instance != null && 
		   SingletonComponent<GameScreenManager>.Instance.IsInitialized() &&
		   SingletonComponent<CameraManager>.Instance)
		{
			SingletonComponent<CameraManager>.Instance.SetEnabled(false);
		}
	}
	
	/// <summary>
	/// Forwards physics steps to both players; the opponent's hook runs even on turns where its
	/// object is inactive.
	/// </summary>
	void FixedUpdate()
	{
		if(_playerDunk != null)
		{
			_playerDunk.OnPlayerFixedUpdate();
		}
		if(_playerDunkIA != null)
		{
			_playerDunkIA.OnPlayerFixedUpdate();
		}
	}
	
	/// <summary>
	/// Per-frame driver. After early exits while the game is not set up, it does the following in
	/// order: freeze time under a tutorial popup, read debug keys, place the camera, run the
	/// after-dunk countdown, track animation segments, update players, advance the run and gesture
	/// timers, refresh the HUD and step the feedback queue.
	/// </summary>
	void Update()
	{
		// Timers use unscaled time, so slow motion does not lengthen the run or gesture windows. A
		// zero time scale (pause or popup) yields zero, which freezes every timer.
		float deltaTime = Mathf.Approximately(Time.timeScale, 0.0f) ? 0.0f : RealTime.deltaTime;
		
		if(!_bInGame)
		{
			return;
		}
		
		if(_playerDunk == null)
		{
			return;
		}
		
		// In a game with an opponent, nothing runs until the opponent player exists.
		if(_playerDunkIA == null && _bHasOpponent)
		{
			return;
		}
		
		// Time played counts only between the first StartDunk and the end of the last dunk, and
		// never during a replay.
		if(_bGameStarted && !_bGameFinished && !IsRepetition())
		{
			_resultStats._stats[0]._fTimePlayed += deltaTime;
		}
		
		
		GameObject tutorialPopup = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TutorialPopUp);
		if(tutorialPopup.activeSelf)
		{
			// On the first frame the popup is visible, the current time scale is saved, the net
			// cloth stops and time freezes. The -1 sentinel makes this happen once per popup.
			if(_fBulletTimeBeforeTutorialPopup < 0.0f)
			{
				_fBulletTimeBeforeTutorialPopup = _fBulletTime;
				Rim.EnableCloth(false);
				SetBulletTime(0.0f);
			}
		}
		else
		{
			// Once the popup has closed, the saved scale (for example the 0.3 of a gesture phase)
			// is restored and the sentinel reset, so the next popup saves again.
			if(_fBulletTimeBeforeTutorialPopup > 0.0f)
			{
				SetBulletTime(_fBulletTimeBeforeTutorialPopup);
				_fBulletTimeBeforeTutorialPopup = -1.0f;
				Rim.EnableCloth(true);
			}		
		}
		
		// Developer keys: keypad plus and minus switch cameras, Backspace and Return move between
		// dunks, and A, B and C force a run failure, a gesture failure or a board fracture.
		if(Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			HUDCameraPrevious();
		}
		else if(Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			HUDCameraNext();
		}			
		else if(Input.GetKeyDown(KeyCode.Backspace))
		{
			HUDDunkPrevious();
		}
		else if(Input.GetKeyDown(KeyCode.Return))
		{
			HUDDunkNext();
		}
		
		if(Input.GetKeyDown(KeyCode.A))
		{
			_bFailA = true;
		}
		else if(Input.GetKeyDown(KeyCode.B))
		{
			_bFailB = true;
		}
		else if(Input.GetKeyDown(KeyCode.C))
		{
			_bBoardFracture = true;
		}
		
		// The camera follows a dummy on whichever player is acting. The index is clamped again
		// against the array in use, because the local and opponent arrays share _nCurrentCamera.
		if(!IsOpponentTurn())
		{
			_nCurrentCamera = Mathf.Clamp(_nCurrentCamera, 0, _aCameraTransforms.Length-1);	
			if(_nCurrentCamera >= 0 && _nCurrentCamera < _aCameraTransforms.Length && _aCameraTransforms[_nCurrentCamera] != null)
			{
				MainCamera.transform.position = _aCameraTransforms[_nCurrentCamera].position;
				MainCamera.transform.rotation = _aCameraTransforms[_nCurrentCamera].rotation;
				// An extra -90 degree yaw in local space turns the dummy's orientation into the
				// camera's viewing direction.
				MainCamera.transform.Rotate(0,-90,0, Space.Self);
			}
		}
		else
		{
			_nCurrentCamera = Mathf.Clamp(_nCurrentCamera, 0, _aCameraTransformsIA.Length-1);	
			if(_nCurrentCamera >= 0 && _nCurrentCamera < _aCameraTransformsIA.Length && _aCameraTransformsIA[_nCurrentCamera] != null)
			{
				MainCamera.transform.position = _aCameraTransformsIA[_nCurrentCamera].position;
				MainCamera.transform.rotation = _aCameraTransformsIA[_nCurrentCamera].rotation;
				MainCamera.transform.Rotate(0,-90,0, Space.Self);
			}		
		}

		// When the after-dunk wait expires, a normal dunk is reset using the FSM dunk index, and
		// the FSM is told which kind of end occurred. DUNKENDWITHOPPONENT is sent only when the
		// local player has just finished and an opponent exists.
		if(_bDunkFinished && !_bGamePaused)
		{
			_fAfterDunkTimer -= deltaTime;
			if(_fAfterDunkTimer < 0.0f)
			{				
				if(!_bIsRepetition)
				{
					ForceDunkReset(_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value);
					if(!IsOpponentTurn() && _bHasOpponent)
					{
						_fsmGame.SendEvent(PLAYMAKER_EVENT_DUNKENDWITHOPPONENT);
					}
					else
					{
						_fsmGame.SendEvent(PLAYMAKER_EVENT_DUNKEND);
					}
				}
				else
				{
					_fsmGame.SendEvent(PLAYMAKER_EVENT_REPETITIONEND);
				}
				// Cleared so the event above is sent once per dunk.
				_bDunkFinished = false;
			}
		}
		
		if(_playerDunk == null)
		{
			return;
		}
		
		if(_playerDunk.GetPlayerGameObject() == null)
		{
			return;
		}
		
		// Segment tracking follows the acting player's Animator. Without an Animator, the rest of
		// the frame is skipped.
		if(!_bHasOpponent || !IsOpponentTurn())
		{
			if(!HandleDunkSegments(_playerDunk))
			{
				return;
			}
			// Segment 1 is the jump, where the gesture minigame runs for the human player.
			if(_nCurrentDunkSegment == 1)
			{
				OnUpdateGestureMinigame();
			}
		}
		else
		{
			if(!HandleDunkSegments(_playerDunkIA))
			{
				return;
			}
		}


		if(_playerDunk != null)
		{
			_playerDunk.OnPlayerUpdate();
		}
		
		if(_playerDunkIA != null)
		{
			_playerDunkIA.OnPlayerUpdate();
		}
		
		if(_fTutorialBlinkElementsTimer > 0.0f)
		{
			_fTutorialBlinkElementsTimer -= deltaTime;	
		}
		else
		{
			_fTutorialBlinkElementsTimer = 0.0f;
		}
		
		// The run ends when its time runs out or the tap bar reaches its maximum, and finishing
		// early earns a bonus per unused second. Example: RunGameDuration 5, bar maxed at 3.2 s
		// and RunTimeBonus 10 give RoundToInt(10 × 1.8) = 18 points, added to both the total and
		// the run score.
		if(_bRunStarted && !_bRunFinished && !_bGamePaused && !IsRepetition())
		{
			_fRunGameTimer += deltaTime;
			if((_fRunGameTimer > _listDunkDefs[_nCurrentDunk].RunGameDuration) || HudBehaviour.InputRunBar.ReachedMax)
			{
				// OnRunGameFinished comes first because it sets the run score and adds it to the
				// total; the bonus below goes on top.
				OnRunGameFinished();
				float runTimeBonusSeconds = _listDunkDefs[_nCurrentDunk].RunGameDuration - _fRunGameTimer;
				if(runTimeBonusSeconds > 0.0f)
				{
					int runTimeBonus = Mathf.RoundToInt(_listDunkDefs[_nCurrentDunk].RunTimeBonus*runTimeBonusSeconds);
					_resultStats._stats[0]._nFinalScore += runTimeBonus;
					_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1 += runTimeBonus;
				}
			}
		}

		// Timeout of the gesture phase. Reaching GestureTotalTime closes the minigame even if
		// gestures remain.
		if(_bGestureGameStarted && !_bGestureGameFinished && !_bGamePaused && !IsRepetition())
		{
			_fGestureGameTimer += deltaTime;
			if(_fGestureGameTimer > _listDunkDefs[_nCurrentDunk].GestureTotalTime)
			{
				EndGestureMinigame();
			}
		}
		
		BasketballPlayerControllerDunkContest playerControllerDunk = _playerDunk.GetController<BasketballPlayerControllerDunkContest>();
		HudBehaviour.PlayerName = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
		// -1 is passed for both totals during a replay; otherwise the HUD mirrors stats slots 0
		// and 1.
		HudBehaviour.GlobalScore = IsRepetition() ? -1 : _resultStats._stats[0]._nFinalScore;
		HudBehaviour.GlobalScore2 = IsRepetition() ? -1 : _resultStats._stats[1]._nFinalScore;
		if(!IsRepetition())
		{
			HudBehaviour.DifficultyBarScore = _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase2.ToString();
		}
		HudBehaviour.ChronometerTime = 0.0f;
		HudBehaviour.ChronometerFill = 0.0f;
		HudBehaviour.RunPercent = HudBehaviour.InputRunBar.SpeedPercentage;
		HudBehaviour.RepetitionMode = _bIsRepetition;
		
		// On human turns the chronometer shows the time left and the fill shows the fraction
		// elapsed. Example: RunGameDuration 5 with 2 s elapsed gives a time of 3 and a fill of
		// 0.4.
		if(!IsAutomaticTurn())
		{
			if(_nCurrentDunkSegment == 0 && _bRunStarted && !_bRunFinished)
			{
				HudBehaviour.ChronometerTime = Mathf.Clamp(_listDunkDefs[_nCurrentDunk].RunGameDuration - _fRunGameTimer, 0.0f, _listDunkDefs[_nCurrentDunk].RunGameDuration);
				HudBehaviour.ChronometerFill = 1.0f/_listDunkDefs[_nCurrentDunk].RunGameDuration*_fRunGameTimer;
			}
			else if(_nCurrentDunkSegment == 1 && _bGestureGameStarted && !_bGestureGameFinished)
			{
				HudBehaviour.ChronometerTime = Mathf.Clamp(_listDunkDefs[_nCurrentDunk].GestureTotalTime - _fGestureGameTimer, 0.0f, _listDunkDefs[_nCurrentDunk].GestureTotalTime);
				HudBehaviour.ChronometerFill = 1.0f/_listDunkDefs[_nCurrentDunk].GestureTotalTime*_fGestureGameTimer;
			}
			else
			{
				HudBehaviour.ChronometerTime = 0.0f;
				HudBehaviour.ChronometerFill = 0.0f;
			}
		}
		
		// Once the countdown goes negative, the next message is shown. Its display time depends on
		// whether others are still waiting, which is why Count is tested before the Dequeue.
		if(_queuePointsFeedbackMessages.Count > 0)
		{
			_fNextQueueFeedbackMessageTimer -= deltaTime;
			if(_fNextQueueFeedbackMessageTimer < 0.0f)
			{
				_fNextQueueFeedbackMessageTimer = _queuePointsFeedbackMessages.Count > 1 ? PointsMultiMsgDuration : PointsSingleMsgDuration;
			
				PointsFeedbackMessage message = _queuePointsFeedbackMessages.Dequeue();
				HudBehaviour.FeedbackPoints = message._nPoints;
				HudBehaviour.FeedbackText = message._strMessage;
				HudBehaviour.IconFeedback = message._sprite;
			}
		}
		else if(_fNextQueueFeedbackMessageTimer > 0.0f)
		{
			// With the queue empty, the last message times out. The HUD feedback is then cleared
			// and the timer parked at 0 so this branch stops.
			_fNextQueueFeedbackMessageTimer -= deltaTime;
			if(_fNextQueueFeedbackMessageTimer <= 0.0f)
			{
				HudBehaviour.FeedbackPoints = -1;
				HudBehaviour.FeedbackText = string.Empty;
				HudBehaviour.IconFeedback = Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_EMPTY;
				_fNextQueueFeedbackMessageTimer = 0.0f;
			}
		}
		
		// --- Para test: seleccionar un nuevo controlador de animacones con las teclas 1-9
		for(int i=0; i<9; i++)
		{
			// KeyCode.Alpha1 + i walks through keys 1 to 9; keys beyond the number of controllers
			// are ignored.
			if(Input.GetKeyDown(KeyCode.Alpha1 + i)) 
			{
				if(i < DunkControllers.Length)
				{
					_dunkAnimationController = DunkControllers[i];
				}
			}
		}
	}
	
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so the players see this frame's segment and
	/// timer changes.
	/// </summary>
	void LateUpdate()
	{
		if(_playerDunk != null)
		{
			_playerDunk.OnPlayerLateUpdate();
		}
		if(_playerDunkIA != null)
		{
			_playerDunkIA.OnPlayerLateUpdate();
		}
	}

	// ********************************************************************
	// BasketballGame interface
	// ********************************************************************
	public override void GameStart(GameMode eGameMode)
	{	
		++_staticSessionGamesPlayed;
	
		// GameReset restarts the FSM, so the tutorial variable is written afterwards.
		GameReset();
		
		SetBulletTime(1.0f);
		
		_fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_TUTORIALMODE).Value = eGameMode == GameMode.Tutorial;
		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndSpectatorsLoop, GlobalParams._sndChannelSpectatorsBackground, false, null, true);
		
		// Repetitions are logged under a separate stats event from real games.
		if(IsRepetition())
		{
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Repetitiones comenzadas", "Total", 1);
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Repetitiones comenzadas", "Usuario " + GetUserName(), 1);
		}
		else
		{
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos comenzados", "Total", 1);
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos comenzados", "Usuario " + GetUserName(), 1);
		}
		
		// Set last, so Update and OnEnable never act on a half-built game.
		_bInGame = true;
		Fade.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Builds a fresh game. It restarts the state machine, then spawns and wires the local player,
	/// or the replayed player in a repetition. With an opponent it also spawns a hidden second
	/// player. It then finds the camera dummies and resets flags, net, spectators, ball and HUD,
	/// and loads gestures unless replaying. The Setup methods must have set the opponent and
	/// repetition fields beforehand.
	/// </summary>
	public override void GameReset()
	{
		if(!IsRepetition())
		{
			// A repetition keeps the existing stats object, so a replay never overwrites the
			// scores of the game it comes from.
			_resultStats = new ResultStats();
		}
		
		SingletonComponent<CameraManager>.Instance.SetEnabled(true);
		SingletonComponent<CameraManager>.Instance.EnumerateSceneCameras();
		
		// Stopping and starting sends the FSM back to its initial state. RestartOnEnable is saved
		// and written back around Stop, so the setting is left as it was.
		_fsmGame = GetComponent<PlayMakerFSM>();
		bool bRestartOnEnable = _fsmGame.Fsm.RestartOnEnable;
		_fsmGame.Fsm.Stop();
		_fsmGame.Fsm.RestartOnEnable = bRestartOnEnable;
		_fsmGame.Fsm.Start();
		
		string selectedTeam = PersistenceManager.Instance.GetSelectedTeam();
		BasketballPlayerDesc selectedPlayerDesc = PersistenceManager.Instance.GetSelectedPlayerDesc();
		BasketballPlayerControllerDunkContest selectedPlayerController = new BasketballPlayerControllerDunkContest();
		// Star ratings are 1-based, so a 3-star player is Players[2]. In a repetition, the team
		// and stars from SetupRepetition replace the local selection.
		if(_bIsRepetition)
		{
			selectedTeam = _strTeamIA;
			selectedPlayerDesc = TeamsData.Instance.getTeam(_strTeamIA).Players[_nStarsPlayerIA-1];
		}
		else
		{
			_resultStats._stats[0]._strTeamPlayer = selectedTeam;
			// Stored 1-based, matching the Players[stars-1] lookups.
			_resultStats._stats[0]._nStarsPlayer = TeamsData.Instance.getTeam(selectedTeam).GetPlayerIndex(selectedPlayerDesc)+1;
		}
		GameObject playerGO = BasketballPlayer.InstantiatePlayer(selectedPlayerDesc, TeamsData.Instance.getTeam(selectedTeam), PlayerSpawnLocation.position, PlayerSpawnLocation.rotation);
		playerGO.transform.parent = InstancesParent;
		playerGO.SetLayerRecursively(LayerMask.NameToLayer(PlayerLayerName));
		_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYER).Value = playerGO;
		// The local player always lives in _playerDunk, including in a repetition, where it is the
		// replayed character.
		_playerDunk = new BasketballPlayerDunkContest(playerGO, PlayerDummyBallHelperName, selectedPlayerController, selectedPlayerDesc, this, BasketballTeamSide.Own);
		_dunkAnimationController = DunkControllers[0];
		_playerDunk.GetPlayerGameObject().GetComponent<Animator>().runtimeAnimatorController = _dunkAnimationController;
		// The added component receives this game, the basket mesh to animate and the dunk cage.
		// Each spawned player gets one.
		PlayerDunkEvents playerDunkEvents = playerGO.AddComponent<PlayerDunkEvents>();
		playerDunkEvents.DunkGameLogic = this;
		playerDunkEvents.BasketToAnimate = BasketDynamic; //Malla
		playerDunkEvents.DunkCage = DunkCage;
		_playerDunk.OnPlayerStart();
		
		// Añadimos las partículas de Bullet Time al jugador.
		GameObject aux = Instantiate(BulletTimePaticles, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		// Six bullet-time particle instances are attached to rig bones by path. If a path is not
		// found, Find returns null: the instance stays at the scene root and the zero local
		// offsets become world coordinates.
		aux.transform.parent = playerGO.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1");
		aux.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		aux.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		
		aux = Instantiate(BulletTimePaticles, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		aux.transform.parent = playerGO.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head");
		aux.transform.localPosition = new Vector3 (-0.18f, 0.0f, 0.0f);
		aux.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		
		aux = Instantiate(BulletTimePaticles, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		aux.transform.parent = playerGO.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 R Thigh/Bip001 R Calf");
		aux.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		aux.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		
		aux = Instantiate(BulletTimePaticles, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		aux.transform.parent = playerGO.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 L Thigh/Bip001 L Calf");
		aux.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		aux.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

		aux = Instantiate(BulletTimePaticles, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		aux.transform.parent = playerGO.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm");
		aux.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		aux.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		
		aux = Instantiate(BulletTimePaticles, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		aux.transform.parent = playerGO.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm");
		aux.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		aux.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		
		// Opponent setup mirrors the local one. It records the opponent's team and stars in both
		// stats objects and spawns the character inactive; StartDunk swaps which of the two is
		// active each turn.
		if(_bHasOpponent)
		{
			selectedTeam = _strTeamIA;
            selectedPlayerDesc = TeamsData.Instance.getTeam(_strTeamIA).Players[_nStarsPlayerIA - 1];
			selectedPlayerController = new BasketballPlayerControllerDunkContest();
			_resultStats._stats[1]._strTeamPlayer = selectedTeam;
			_resultStats._stats[1]._nStarsPlayer = TeamsData.Instance.getTeam(selectedTeam).GetPlayerIndex(selectedPlayerDesc)+1;
			_resultStatsIA._stats[0]._strTeamPlayer = _resultStats._stats[1]._strTeamPlayer;
			_resultStatsIA._stats[0]._nStarsPlayer = _resultStats._stats[1]._nStarsPlayer;
			playerGO = BasketballPlayer.InstantiatePlayer(selectedPlayerDesc, TeamsData.Instance.getTeam(selectedTeam), PlayerSpawnLocation.position, PlayerSpawnLocation.rotation);
			playerGO.transform.parent = InstancesParent;

			// In multiplayer, player 2's HUD name is the other side of the challenge. Outside
			// multiplayer it is the generated character's own name.
			if(PersistenceManager.Instance.Multiplayer && SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
			{
				HudBehaviour.Player2Name = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
			}
			else if(PersistenceManager.Instance.Multiplayer && SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenged))
			{
				HudBehaviour.Player2Name = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
			}
            else
            {
                HudBehaviour.Player2Name = selectedPlayerDesc.Name;
            }

			playerGO.SetLayerRecursively(LayerMask.NameToLayer(PlayerLayerName));
			_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYER).Value = playerGO;
			_playerDunkIA = new BasketballPlayerDunkContest(playerGO, PlayerDummyBallHelperName, selectedPlayerController, selectedPlayerDesc, this, BasketballTeamSide.Other);
			_dunkAnimationController = DunkControllers[0];
			_playerDunkIA.GetPlayerGameObject().GetComponent<Animator>().runtimeAnimatorController = _dunkAnimationController;
			playerDunkEvents = playerGO.AddComponent<PlayerDunkEvents>();
			playerDunkEvents.DunkGameLogic = this;
			playerDunkEvents.BasketToAnimate = BasketDynamic; //Malla
			playerDunkEvents.DunkCage = DunkCage;
			_playerDunkIA.OnPlayerStart();
			_playerDunkIA.GetPlayerGameObject().SetActive(false);
		}
		
		FloorReflection.MainCamera = MainCamera;
		
		// Missing dummies are logged and left null; Update skips null entries when placing the
		// camera.
		_aCameraTransforms = new Transform[CameraNames.Length];
		_nCurrentCamera = 0;
		for(int i = 0 ; i < CameraNames.Length ; i++)
		{
			_aCameraTransforms[i] = _playerDunk.GetPlayerGameObject().transform.SearchForChildByTransform(CameraNames[i]);
			if(_aCameraTransforms[i] == null)
			{
				Debug.LogError("Camera dummy \""+CameraNames[i]+"\" not found");
			}
		}
		if(_playerDunkIA != null)
		{
			_aCameraTransformsIA = new Transform[CameraNames.Length];
			for(int i = 0 ; i < CameraNames.Length ; i++)
			{
				_aCameraTransformsIA[i] = _playerDunkIA.GetPlayerGameObject().transform.SearchForChildByTransform(CameraNames[i]);
				if(_aCameraTransformsIA[i] == null)
				{
					Debug.LogError("Camera dummy \""+CameraNames[i]+"\" not found");
				}
			}
		}
		
		_bGameCancelled = false;
		
		_bGameStarted = false;
		_bGameFinished = false;
		_bGamePaused = false;
		_bGestureGameStarted = false;
		_bGestureGameFinished = false;
		_bBulletTime = false;
		_fBulletTime = 1.0f;
		_fBulletTimeBeforePause = 1.0f;
		// -1 marks that no time scale is saved for a tutorial popup.
		_fBulletTimeBeforeTutorialPopup = -1.0f;
		// Queue and timer are recreated, which drops any message left over from the previous game.
		_queuePointsFeedbackMessages = new Queue<PointsFeedbackMessage>();
		_fNextQueueFeedbackMessageTimer = 0.0f;

		Rim.CreateNet();
		
		// Crowd shirts follow the local selected team, even in a repetition.
		Spectators.LocalShirtIndex = TeamsData.Instance.getTeam(PersistenceManager.Instance.GetSelectedTeam()).PublicType;
		Spectators.GenerateSpectatorObjects(true);
		Spectators.StopCameraFlashes();
		Spectators.StopWave();
		
		_playerDunk.SetPlayerDummyBallEnabled(false);
		// The physics ball starts at the origin, visible and kinematic, so physics does not move
		// it.
		_ball.ResetBall(Vector3.zero);
		_ball.transform.parent = InstancesParent;
		_ball.renderer.enabled = true;
		_ball.rigidbody.isKinematic = true;
		
		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Game);
		}
		
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = string.Empty;
		HudBehaviour.IconFeedback = Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_EMPTY;
		HudBehaviour.SetPhaseIcon(0, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
		HudBehaviour.SetPhaseIcon(1, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
		HudBehaviour.SetPhaseIcon(2, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
		HudBehaviour.DifficultyBarRoot.SetActive(false);
		HudBehaviour.GesturePreviewWindowRoot.SetActive(false);
		HudBehaviour.RunBarRoot.SetActive(false);
		HudBehaviour.GameBarPercent = 0.0f;
		HudBehaviour.RunPercent = 0.0f;
		HudBehaviour.InputRunBar.SpeedPercentage = 0.0f;
		// Every result slot for players 1 and 2 and dunks 1 to 3 starts at 3. The dunk handlers
		// later write 0 for bad, 1 for good and 2 for perfect.
		HudBehaviour.SetDunkResult(1,1, 3);
		HudBehaviour.SetDunkResult(1,2, 3);
		HudBehaviour.SetDunkResult(1,3, 3);
		HudBehaviour.SetDunkResult(2,1, 3);
		HudBehaviour.SetDunkResult(2,2, 3);
		HudBehaviour.SetDunkResult(2,3, 3);
		HudBehaviour.GlobalScore = IsRepetition() ? -1 : 0;
		HudBehaviour.GlobalScore2 = IsRepetition() ? -1 : 0;
	
		GlobalParams.EnableSoundFXChannels(true);
		GlobalParams.EnableMusicChannels(true);

		SetBulletTime(1.0f);
		
		// The automatic branches never set up gestures, so a repetition skips loading them and
		// leaves the lists of the game it replays untouched.
		if(!IsRepetition())
		{
			LoadGesturesAndDunks();		
		}
	}
	
	/// <summary>
	/// Stops the FSM without restarting it and destroys both players. It then removes the net and
	/// spectators, stops sound and marks the game as not running. ExitGame calls it after the stats
	/// have been recorded.
	/// </summary>
	public override void GameEnd()
	{
		bool bRestartOnEnable = _fsmGame.Fsm.RestartOnEnable;
		_fsmGame.Fsm.Stop();
		_fsmGame.Fsm.RestartOnEnable = bRestartOnEnable;
		
		if(_playerDunk != null)
		{
			_playerDunk.OnPlayerEnd();
			GameObject playerGO = _playerDunk.GetPlayerGameObject();
			Destroy(playerGO);
			_playerDunk = null;
		}
		
		if(_playerDunkIA != null)
		{
			_playerDunkIA.OnPlayerEnd();
			GameObject playerGO = _playerDunkIA.GetPlayerGameObject();
			Destroy(playerGO);
			_playerDunkIA = null;
		}
		
		RemovePlayers();
		
		Rim.DestroyNet();
		Spectators.DeleteSpectatorObjects();
		
		GlobalParams.StopAllSoundChannels(false, true);

		_bInGame = false;

		SetBulletTime(1.0f);
		
		// The players were destroyed above, so assets only they referenced can now be unloaded.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Needs a prior GameReset, since it reads the FSM variable directly.
	/// </summary>
	public override GameMode GetGameMode()
	{
		return _fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_TUTORIALMODE).Value ? BasketballGame.GameMode.Tutorial : BasketballGame.GameMode.Game;
	}
	
	public override int GetSessionGamesPlayed()
	{
		return _staticSessionGamesPlayed;
	}
	
	//Implementable por los derivados
	public override void OnShotBegin(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult)
	{
	}
	
	public override void OnShotResult(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult)
	{
	}
	
	//Override this method if needed.
	public override ShotDifficulty GetShotDifficulty(BasketballPlayer player)
	{
		return ShotDifficulty.Default;
	}
	
	//Implementable por los derivados
	public override void OnShotBlocked()
	{
	}
	
	//Implementable por los derivados
	public override void OnPassIntercepted()
	{
	}
	
	//Implementable por los derivados
	public override void OnPassReceived()
	{
	}
	
	//Implementable por los derivados
	public override bool IsGameRunning()
	{
		return _bInGame;
	}
	
	//Implementable por los derivados
	public override bool IsGamePaused()
	{
		return _bGamePaused;
	}
	
	/// <summary>
	/// Pausing saves the current time scale and sets it to zero, and resuming restores it.
	/// _bGamePaused flips before SetBulletTime runs, so the real-time debug override is skipped on
	/// pause and the scale does reach zero.
	/// </summary>
	public override void TogglePauseGame()
	{
		_bGamePaused = !_bGamePaused;
		
		if(_bGamePaused)
		{
			GlobalParams.EnableSoundFXChannels(false);
			GlobalParams.EnableMusicChannels(false);
			
			Rim.EnableCloth(false);
			
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos pausados", "Total", 1);
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos pausados", "Usuario " + GetUserName(), 1);
			
			// A pause during the gesture phase at 0.3 therefore resumes at 0.3, not at normal
			// speed.
			_fBulletTimeBeforePause = _fBulletTime;
		}
	
		SetBulletTime(_bGamePaused ? 0.0f : _fBulletTimeBeforePause);

		if(!_bGamePaused)
		{
			GlobalParams.EnableSoundFXChannels(true);
			GlobalParams.EnableMusicChannels(true);
		
			Rim.EnableCloth(true);
		}
		
		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(_bGamePaused ? CameraManager.GUIMode.Paused : CameraManager.GUIMode.Game);
		}
	}
	
	/// <summary>
	/// Leaves the game. It unpauses, records the final stats unless replaying, closes a tutorial
	/// popup, frees gestures and calls GameEnd; the HUD is notified last. The stats are computed
	/// before GameEnd destroys the players.
	/// </summary>
	public override void ExitGame(bool bCancelled)
	{
		_bGameCancelled = bCancelled;
		
		//Aseguramos que siempre la tabla esta por defecto al regresar al menu
		BasketFracture.SendMessage("Reiniciar");
		
		// Unpausing first turns back on the sound channels and net cloth that the pause switched
		// off.
		if(_bGamePaused)
		{
			TogglePauseGame();
		}
		
		SetBulletTime(1.0f);
		
		// ---			Hay que volcar y/o mandar las estadisticas si no estas en repeticion.
		if(!IsRepetition())
		{
			// Credits are the final score divided by 95 with integer division, so 1000 points give
			// 10 credits. A cancelled game earns none.
			_resultStats._stats[0]._nFinalCredits = bCancelled ? 0 : _resultStats._stats[0]._nFinalScore/95;
			_resultStats._stats[0]._strFinalCredits = _resultStats._stats[0]._nFinalCredits.ToString();
			_resultStats._stats[0]._strFinalScore = _resultStats._stats[0]._nFinalScore.ToString();
			if(_bHasOpponent)
			{
				// The opponent record is copied in, then its total is rebuilt from the three phase
				// scores of each dunk instead of taken from the copy.
				_resultStats._stats[1].CopyFrom(_resultStatsIA._stats[0]);
				_resultStats._stats[1]._nFinalScore = 0;
				for(int i=0;i<3;i++)
				{
					_resultStats._stats[1]._nFinalScore += _resultStatsIA._stats[0]._aDunkStats[i]._nScorePhase1;
					_resultStats._stats[1]._nFinalScore += _resultStatsIA._stats[0]._aDunkStats[i]._nScorePhase2;
					_resultStats._stats[1]._nFinalScore += _resultStatsIA._stats[0]._aDunkStats[i]._nScorePhase3;
				}
				_resultStats._stats[1]._nFinalCredits = _resultStats._stats[1]._nFinalScore/95;
			}
			else
			{
				// -1 marks a game without an opponent.
				_resultStats._stats[1]._nFinalScore = -1;
			}
			// Counts for the stats events. A perfect dunk needs both run and gesture phases
			// Perfect, a completed dunk needs no failed phase, and an attempted dunk needs a
			// stored dunk name.
			int nPerfectDunkCount = 0;
			int nEnumerateDunkCount = 0;
			int nInDunkCount = 0;
			for(int i=0;i<3;i++)
			{
				if(_resultStats._stats[0]._aDunkStats[i]._resultPhase1 == ResultStats.DunkStats.PhaseResult.Perfect &&
				   _resultStats._stats[0]._aDunkStats[i]._resultPhase2 == ResultStats.DunkStats.PhaseResult.Perfect)
				{
					++nPerfectDunkCount;
				}
				if(_resultStats._stats[0]._aDunkStats[i]._resultPhase1 != ResultStats.DunkStats.PhaseResult.Fail &&
				   _resultStats._stats[0]._aDunkStats[i]._resultPhase2 != ResultStats.DunkStats.PhaseResult.Fail &&
				   _resultStats._stats[0]._aDunkStats[i]._resultPhase3 != ResultStats.DunkStats.PhaseResult.Fail)
				{
					++nInDunkCount;
				}
				if(!string.IsNullOrEmpty(_resultStats._stats[0]._aDunkStats[i]._strDunk))
				{
					++nEnumerateDunkCount;
				}
			}
			if(bCancelled)
			{
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos cancelados", "Total", 1);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos cancelados", "Usuario " + GetUserName(), 1);
			}
			else
			{
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos no cancelados", "Total", 1);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos no cancelados", "Usuario " + GetUserName(), 1);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Puntuación final " , "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGamesDunkContest, _resultStats._stats[0]._nFinalScore);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Créditos obtenidos " , "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGamesDunkContest, _resultStats._stats[0]._nFinalCredits);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Mates intentados" , "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGamesDunkContest, nEnumerateDunkCount);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Mates metidos " , "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGamesDunkContest, nInDunkCount);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Mates perfectos" , "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGamesDunkContest, nPerfectDunkCount);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Tiempo partida " , "Usuario " + GetUserName() + " Partida " + PersistenceManager.Instance.TotalGamesDunkContest, Mathf.RoundToInt(_resultStats._stats[0]._fTimePlayed));
			}
		}
		
		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Disabled);
		}
		
		if(GetGameMode() == GameMode.Tutorial)
		{
			GameObject tutorialPopup = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TutorialPopUp);
			if(tutorialPopup.activeSelf)
			{
				SingletonComponent<GameScreenManager>.Instance.CloseScreen(tutorialPopup, 1);
			}
		}
		// --- La repeticion y el IA no lo descargan.
		if(!IsRepetition())
		{
			// Repetitions reuse the gesture lists of the game they replay, so only real games free
			// them.
			FreeGesturesAndDunks();
		}
		
		// GameEnd stops the FSM and destroys the players, so it comes after everything above that
		// reads them.
		GameEnd();
		HudBehaviour.OnExitToMainMenu(bCancelled);
	}
	// ********************************************************************
	// External API
	// ********************************************************************	
	
	//New challenge, we are creating one.
	public void SetupGameMultiplayerStartChallenge()
	{
		// A fresh challenge is played alone; no opponent record exists yet.
		_bHasOpponent = false;
		_bIsRepetition = false;
		_nRepetitionDunk = -1;
		_strTeamIA = string.Empty;
		_nStarsPlayerIA = -1;
		_resultStatsIA = null;
	}
	
	//We are already in a challenge that someone started (or we have started and we coninue it).
	public void SetupGameMultiplayerContinueChallenge(string strTeamOpponent, int nStarsOpponent, ResultStats resultStats)
	{
		// Continuing a challenge replays the opponent's stored results as automatic turns.
		_bHasOpponent = true;
		_bIsRepetition = false;
		_nRepetitionDunk = -1;
		_strTeamIA = strTeamOpponent;
		_nStarsPlayerIA = nStarsOpponent;
		_resultStatsIA = resultStats;
	}
	
	// ---				Generamos el oponente aleatoriamente.
	public void SetupGameVersusIA()
	{
		// Generates an AI opponent: a random team, 1 to 3 stars and three distinct random dunks.
		// Each dunk's phase results and scores are rolled here in advance from the player's
		// attributes. The results are later played out as automatic turns, so nothing is decided
		// during play.
		UnityEngine.Random.seed = Mathf.RoundToInt(Time.realtimeSinceStartup*7777.0f);
		_bHasOpponent = true;
		_bIsRepetition = false;
		_nRepetitionDunk = -1;
		_strTeamIA = TeamsData.Instance.Teams[UnityEngine.Random.Range(0, TeamsData.Instance.Teams.Length)].TeamName;
		// Random.Range(0, 3) yields 0, 1 or 2, so stars run from 1 to 3.
		_nStarsPlayerIA = UnityEngine.Random.Range(0, 3)+1;			//From 1 to 3 stars.
		_resultStatsIA = new ResultStats();
		BasketballPlayerDesc playerIADesc = TeamsData.Instance.getTeam(_strTeamIA).Players[_nStarsPlayerIA-1];
		
		// All dunk keys are copied so each pick can be removed, which keeps the three dunks
		// distinct. This needs at least three keys in DunkDic.
		List<string> listDunkSelectable = new List<string>();
		for(int i = 0 ; i < DunkData.Instance.DunkDic.Keys.Count ; ++i)
		{
			listDunkSelectable.Add(DunkData.Instance.DunkDic.Keys.ElementAt(i));
		}

		for(uint nDunk = 0 ; nDunk < 3 ; nDunk++)
		{
			int randomDunkIndex = UnityEngine.Random.Range(0, listDunkSelectable.Count);
			_resultStatsIA._stats[0]._aDunkStats[nDunk]._strDunk = listDunkSelectable[randomDunkIndex];
			listDunkSelectable.RemoveAt(randomDunkIndex);
			DunkDef dunkDef = DunkData.Instance.GetDunkDef(_resultStatsIA._stats[0]._aDunkStats[nDunk]._strDunk);
			
			// Phases default to Fail and the dunk phase is always OK. _bBreakBoard stays false, so
			// a generated opponent never breaks the board.
			ResultStats.DunkStats.PhaseResult phase1Result = ResultStats.DunkStats.PhaseResult.Fail; 
			ResultStats.DunkStats.PhaseResult phase2Result = ResultStats.DunkStats.PhaseResult.Fail;
			ResultStats.DunkStats.PhaseResult phase3Result = ResultStats.DunkStats.PhaseResult.OK;

			// Thresholds come from the speed attribute. With Speed 130 the offset is (130-80)/200
			// = 0.25, so the success threshold is Clamp01(0.2-0.25) = 0 and the perfect threshold
			// is 0.55. A roll above 0.55 is Perfect, a roll between the two is OK, and a roll at
			// or below the success threshold fails.
			float fThresholdHalfSuccess = GetRunProbabilityValue(playerIADesc, 0.2f);
			float fThresholdHalfPerfect = GetRunProbabilityValue(playerIADesc, 0.8f);
			
			//Fase 1		
			float fRdm = UnityEngine.Random.Range(0.0f, 1.0f);
			if(fRdm > fThresholdHalfSuccess)
			{
				if(fRdm > fThresholdHalfPerfect)
				{
					phase1Result = ResultStats.DunkStats.PhaseResult.Perfect;
					_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase1 = dunkDef.RunPerfectPoints;
				}
				else
				{
					phase1Result = ResultStats.DunkStats.PhaseResult.OK;
					float fRdmValue = UnityEngine.Random.value;
					// An OK run score interpolates between the success and perfect percentages.
					// RunSuccessPoints 200 with 40% and 80% and a value of 0.5 gives
					// RoundToInt(200 × 0.6) = 120.
					_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase1 = Mathf.RoundToInt(dunkDef.RunSuccessPoints*Mathf.Lerp(dunkDef.RunSuccessPercent/100.0f, dunkDef.RunPerfectPercent/100.0f, fRdmValue));
				}
			
				//... Fase 2
				fThresholdHalfSuccess = GetGesturesProbabilityValue(playerIADesc, 0.2f);
				// Gesture thresholds use the jump attribute the same way. This block runs only
				// after a non-failed run; otherwise the gesture phase stays Fail with zero points.
				fThresholdHalfPerfect = GetGesturesProbabilityValue(playerIADesc, 0.8f);					
				float fRdmPoints = UnityEngine.Random.Range(0.0f, 1.0f);
				if(fRdmPoints > fThresholdHalfPerfect)
				{
					phase2Result = ResultStats.DunkStats.PhaseResult.Perfect;
					_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase2 = 0;
					// A perfect gesture phase sums PerfectScore over GestureNb random gestures
					// from the pool.
					for(int nGestures = 0 ; nGestures < dunkDef.GestureNb ; nGestures++ )
					{
						string szGesture = dunkDef.GesturePool[UnityEngine.Random.Range(0, dunkDef.GesturePool.Count)];
                        RalreVio.GestureDef gestureDef = GestureData.Instance.GetGestureDef(szGesture);
						_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase2 += gestureDef.PerfectScore;
					}
					// The chain bonus index is 2 plus a roll from 0 to the star rating, clamped to
					// the last entry. A 2-star opponent gets index 2, 3 or 4.
					int nBonusScore = 2 + UnityEngine.Random.Range(0, _nStarsPlayerIA+1);
					if(nBonusScore >= dunkDef.GestureChainBonus.Count)
					{
						nBonusScore = dunkDef.GestureChainBonus.Count - 1;
					}
					int bonusPoints = dunkDef.GestureChainBonus[nBonusScore];			
					_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase2 += bonusPoints;
				}
				else if(fRdmPoints > fThresholdHalfSuccess)
				{
					phase2Result = ResultStats.DunkStats.PhaseResult.OK;
					
					// One completion fraction between the success and perfect levels is rolled for
					// the whole phase and applied to each gesture's MaxScore. The chain bonus
					// index here runs from 0 to the star rating.
					float fPerfectPercent = Mathf.Lerp(dunkDef.GestureSuccessPercent/100.0f, dunkDef.GesturePerfectPercent/100.0f, UnityEngine.Random.value);
					for(int nGestures = 0 ; nGestures < dunkDef.GestureNb ; nGestures++ )
					{
						string szGesture = dunkDef.GesturePool[UnityEngine.Random.Range(0, dunkDef.GesturePool.Count)];
                        RalreVio.GestureDef gestureDef = GestureData.Instance.GetGestureDef(szGesture);
						_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase2 += Mathf.RoundToInt(gestureDef.MaxScore*fPerfectPercent);
					}

					
					int nBonusScore = UnityEngine.Random.Range(0, _nStarsPlayerIA+1);
					if(nBonusScore >= dunkDef.GestureChainBonus.Count)
					{
						nBonusScore = dunkDef.GestureChainBonus.Count - 1;
					}
					int bonusPoints = dunkDef.GestureChainBonus[nBonusScore];
					_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase2 += bonusPoints;
				}
				else
				{
					// A failed gesture phase scores each gesture between 0 and the success level
					// of its MaxScore, with no chain bonus.
					float fPerfectPercent = Mathf.Lerp(0.0f, dunkDef.GestureSuccessPercent/100.0f, UnityEngine.Random.value);
					for(int nGestures = 0 ; nGestures < dunkDef.GestureNb ; nGestures++ )
					{
						string szGesture = dunkDef.GesturePool[UnityEngine.Random.Range(0, dunkDef.GesturePool.Count)];
                        RalreVio.GestureDef gestureDef = GestureData.Instance.GetGestureDef(szGesture);
						_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase2 += Mathf.RoundToInt(gestureDef.MaxScore*fPerfectPercent);
					}
				}	
			}
			else
			{
				// A failed run still earns a fraction of RunSuccessPoints, between 0 and the
				// success percentage.
				float fRdmValue = UnityEngine.Random.value;
				_resultStatsIA._stats[0]._aDunkStats[nDunk]._nScorePhase1 = Mathf.RoundToInt(dunkDef.RunSuccessPoints*Mathf.Lerp(0.0f, dunkDef.RunSuccessPercent/100.0f, fRdmValue));
			}
			
			_resultStatsIA._stats[0]._aDunkStats[nDunk]._resultPhase1 = phase1Result;
			_resultStatsIA._stats[0]._aDunkStats[nDunk]._resultPhase2 = phase2Result;
			_resultStatsIA._stats[0]._aDunkStats[nDunk]._resultPhase3 = phase3Result;
		}
	}
	
	/// <summary>
	/// Prepares a replay of one dunk of a stored game. The chosen player's record is copied into
	/// slot 0 of _resultStatsIA, because automatic-turn code reads slot 0. No opponent is spawned;
	/// GameReset spawns the replayed character as the local player.
	/// </summary>
	public void SetupRepetition(string strTeamPlayer, int nStarsPlayer, ResultStats resultStats, int nPlayer, int nDunk)
	{
		_bHasOpponent = false;
		_bIsRepetition = true;
		_nRepetitionDunk = nDunk;
		_nRepetitionPlayer = nPlayer;
		_strTeamIA = strTeamPlayer;
		_nStarsPlayerIA = nStarsPlayer;
		_resultStatsIA = new ResultStats();
		_resultStatsIA.CopyFrom(resultStats);
		if(nPlayer == 1)
		{
			_resultStatsIA._stats[0].CopyFrom(resultStats._stats[1]);
		}
	}
	
	public bool IsRepetition()
	{
		return _bIsRepetition;
	}

	//Called from playmaker
	private void StartDunk(int nIndex)
	{
        // Compared with the stored _bBreakBoard below.
        const bool kBreakBoard = true;

        // The first dunk marks the game as started, which starts the time-played counter in
        // Update.
        if (!_bGameStarted)
		{
			_bGameStarted = true;
		}
		
		//Aseguramos que siempre la tabla esta por defecto al empezar el mate
		BasketFracture.SendMessage("Reiniciar");
		
		Spectators.StopCameraFlashes();

		PerfectDunkParticle.SetActive(false);
		OkDunkParticle.SetActive(false);
		DunkResultsMsg.SetActive(false);
		
		// Only the acting player is active; this is where the turns swap.
		if(!IsOpponentTurn())
		{
			_playerDunk.GetPlayerGameObject().SetActive(true);
			if(_playerDunkIA != null)
			{
				_playerDunkIA.GetPlayerGameObject().SetActive(false);
			}
		}
		else
		{
			_playerDunk.GetPlayerGameObject().SetActive(false);
			_playerDunkIA.GetPlayerGameObject().SetActive(true);
		}
		
		// -1 until HandleDunkSegments sees the Animator enter the first segment state.
		_nCurrentDunkSegment = -1;
		// A repetition ignores the FSM index and replays the dunk chosen in SetupRepetition.
		_nCurrentDunk = _bIsRepetition ? _nRepetitionDunk : nIndex;
		_bFailA = false;
		_bFailB = false;
		_bBoardFracture = false;
		// Automatic turns take their outcome from the stored results: the fail flags and the board
		// fracture are fixed here and the animation plays them out. The camera starts on dummy 0;
		// in replays OnDunkEndA and OnDunkEndB move it to 1 and 2.
		if(IsAutomaticTurn())
		{
			_bFailA = _resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase1 == ResultStats.DunkStats.PhaseResult.Fail;
			_bFailB = _resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase2 == ResultStats.DunkStats.PhaseResult.Fail;
			_bBoardFracture = _resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._bBreakBoard == kBreakBoard;
			_nCurrentCamera = 0;
		}
		else
		{
			// The human's dunk name is recorded here; OnDunkEnd and the counts in ExitGame read
			// it.
			_resultStats._stats[0]._aDunkStats[nIndex]._strDunk = PersistenceManager.Instance.SelectedDunks[nIndex];
		}
		_bEndAProcessed = false;
		_bEndBProcessed = false;
		
		BasketballPlayerDunkContest playerDunk = GetActivePlayerDunkContest();
		if(playerDunk != null)
		{

            playerDunk.GetPlayerGameObject().GetComponent<Animator>().runtimeAnimatorController = null;
			playerDunk.Position = PlayerSpawnLocation.position;
			
			if(!IsAutomaticTurn())
			{
				// The controller is picked by numeric dunk id, so ids must parse as integers
				// within the DunkControllers range.
				playerDunk.GetPlayerGameObject().GetComponent<Animator>().runtimeAnimatorController = DunkControllers[int.Parse(_listDunkDefs[nIndex].Id)];
			}
			else if(_resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk] != null && !string.IsNullOrEmpty(_resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._strDunk))
			{
				playerDunk.GetPlayerGameObject().GetComponent<Animator>().runtimeAnimatorController = DunkControllers[int.Parse(_resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._strDunk)];
			}
            else
            {
                // An automatic turn with no stored dunk name ends at once. The FSM gets the
                // dunk-end event and the HUD and run setup below is skipped.
                _fsmGame.SendEvent(PLAYMAKER_EVENT_DUNKEND);
                return;
            }

            playerDunk.PlayDunk();
		}

        if (IsAutomaticTurn())
		{
		}
		else
		{
            // The HUD marks where OK and Perfect begin on each bar, in percent after the attribute
            // offset. GestureSuccessPercent 40 with Jump 110 gives an offset of (110-70)/200 =
            // 0.2, so the OK mark sits at (0.4-0.2) × 100 = 20.
            HudBehaviour.DifficultyBarPercentOK = GetGesturesProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[nIndex].GestureSuccessPercent / 100.0f) * 100.0f;
            HudBehaviour.DifficultyBarPercentPerfect = GetGesturesProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[nIndex].GesturePerfectPercent / 100.0f) * 100.0f;
			HudBehaviour.GameBarPercent = 0.0f;
			HudBehaviour.SetPhaseIcon(0, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
			HudBehaviour.SetPhaseIcon(1, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
			HudBehaviour.SetPhaseIcon(2, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
			HudBehaviour.OKRunPercent = GetRunProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[nIndex].RunSuccessPercent / 100.0f) * 100.0f;
			HudBehaviour.PerfectRunPercent = GetRunProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[nIndex].RunPerfectPercent / 100.0f) * 100.0f;
			HudBehaviour.GameBarPercent = 0.0f;
			HudBehaviour.RunPercent = 0.0f;
			HudBehaviour.InputRunBar.SpeedIncreasePerTap = _listDunkDefs[nIndex].RunSpeedIncreasePerTap;
			HudBehaviour.InputRunBar.SpeedDecreasePerSecond =  _listDunkDefs[nIndex].RunSpeedDecreasePerSecond;
			HudBehaviour.InputRunBar.Reset();
		}
		
		// The run state is reset on every turn, automatic ones included.
		_bRunStarted = false;
		_bRunFinished = false;
		_fRunGameTimer = 0.0f;
		_nCurrentGestureIndex = 0;
	}
	
	/// <summary>
	/// Begins the dunk on the acting player. Human turns get the run-phase message queued, the
	/// player is reset and started, and normal time is restored.
	/// </summary>
	public void OnDunkStart()
	{
		if(!IsAutomaticTurn())
		{
			// With the timer at -1 and the queue cleared, Update shows the new message on its next
			// frame.
			_fNextQueueFeedbackMessageTimer = -1.0f; //Das pie a reiniciar la cola de mensajes
			_queuePointsFeedbackMessages.Clear();
			_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Message, -1, Localization.Get("_DUNK_RUN_PHASE"), -1, Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_RUN));
		}

		GetActivePlayerDunkContest().OnDunkReset();
		GetActivePlayerDunkContest().OnDunkStart();
		
		_bDunkFinished = false;
		
		SetBulletTime(1.0f);
	}
	
	/// <summary>
	/// For human turns only: shows the tutorial and slows time to the dunk's RunBulletTime. It also
	/// resets the tap bar and starts the run timer that Update checks. The phase banner is switched
	/// on or, if already visible, has its animation reset.
	/// </summary>
	public void OnRunStart()
	{
		if(!IsAutomaticTurn())
		{
			TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_DUNK_RUN_PHASE_TITLE", "_TUTORIAL_DUNK_RUN_PHASE", GameManager.eGameType._SlamDunks);
			SetBulletTime(_listDunkDefs[_nCurrentDunk].RunBulletTime);
			HudBehaviour.RunPercent = 0.0f;
			HudBehaviour.RunBarRoot.SetActive(true);
			HudBehaviour.InputRunBar.Reset();
			if(!ChangePhaseshoot.gameObject.activeSelf)
			{
				ChangePhaseshoot.gameObject.SetActive(true);
				ChangePhaseshoot.PhaseLabel = Localization.Get("_DUNK_RUN_PHASE");
			}
			else
			{
				ChangePhaseshoot.PhaseLabel = Localization.Get("_DUNK_RUN_PHASE");
				ChangePhaseshoot.gameObject.SendMessage("ResetTransformations");
			}
			_bRunStarted = true;
			_bRunFinished = false;
			_fRunGameTimer = 0.0f;
		}
	}
	
	/// <summary>
	/// Shows the dunk name and the result screen and starts the after-dunk wait. The name key uses
	/// the numeric id padded to two digits, so dunk "7" reads "_DUNK_NAME_07".
	/// </summary>
	public void OnDunkEnd()
	{
		string strDunk = null;
		if(IsOpponentTurn() || _bIsRepetition)
		{
			strDunk = _resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._strDunk;
		}
		else
		{
			strDunk = _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._strDunk;
		}
		int dunkName = int.Parse(strDunk);
		DunkNameLBL.text = Localization.Get("_DUNK_NAME_"+dunkName.ToString("00"));

		Fade.gameObject.SetActive(true);
		Fade.Play();
		DunkResultsMsg.SetActive(true);
		_bDunkFinished = true;
		_fAfterDunkTimer = AFTERDUNK_WAIT;
		
		Spectators.StopCameraFlashes();
		
		// The game finishes after dunk index 2. With an opponent, it finishes only when that dunk
		// is the opponent's turn.
		if(_bHasOpponent)
		{
			_bGameFinished = GetCurrentDunkIndex() == 2 && IsOpponentTurn();
		}
		else
		{
			_bGameFinished = GetCurrentDunkIndex() == 2;
		}
	}
	
	/// <summary>
	/// Scores the run on human turns. It is reached from Update when the time or the bar runs out,
	/// or from OnDunkEndA when the jump begins first.
	/// </summary>
	public void OnRunGameFinished()
	{
		_bRunFinished = true;

		if(!IsAutomaticTurn())
		{
			float fFinalPercent = HudBehaviour.InputRunBar.SpeedPercentage;
			HudBehaviour.RunPercent = fFinalPercent;
			// The base run score scales RunSuccessPoints by the final bar percent, so 75% of 200
			// gives 150.
			_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1 = Mathf.RoundToInt((fFinalPercent/100.0f) * _listDunkDefs[_nCurrentDunk].RunSuccessPoints);
			
			// Thresholds are percentages after subtracting the speed offset. RunSuccessPercent 60
			// with Speed 180 gives (0.6-0.5) × 100 = 10, so any bar of at least 10% passes.
			bool bFail = _bFailA || fFinalPercent < GetRunProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[_nCurrentDunk].RunSuccessPercent / 100.0f) * 100.0f;
			// Debug perfect mode cancels the failure, including one forced with the A key.
			if(HudBehaviour.DebugDunkPerfectEnabled)
			{
				bFail = false;
			}
			HudBehaviour.InputRunBar.AllowInput = false;
			if(bFail)
			{			
				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Message, _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1, Localization.Get("_BAD"), -1, Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_RUN));
				HudBehaviour.SetPhaseIcon(0, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_FAILED);
				_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase1 = ResultStats.DunkStats.PhaseResult.Fail;
			}
			else
			{
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndGestureSuccess, GlobalParams._sndChannelGameFX);
				// Reaching the perfect threshold rescores the same percentage with
				// RunPerfectPoints.
				if(fFinalPercent >= GetRunProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[_nCurrentDunk].RunPerfectPercent / 100.0f) * 100.0f)
				{
					_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1 = Mathf.RoundToInt((fFinalPercent/100.0f) * _listDunkDefs[_nCurrentDunk].RunPerfectPoints);
					_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase1 = ResultStats.DunkStats.PhaseResult.Perfect;
					_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Message, _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1, Localization.Get("_PERFECT"), -1, Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_JUMP));
				}
				else
				{
					_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase1 = ResultStats.DunkStats.PhaseResult.OK;
					_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Message, _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1, Localization.Get("_GOOD"), -1, Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_JUMP));
				}
				HudBehaviour.SetPhaseIcon(0, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_SUCCESS);
			}
			// The run score is added to the total here; Update adds the early-finish bonus
			// separately.
			_resultStats._stats[0]._nFinalScore += _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1;
			
			SetBulletTime(1.0f);
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Entry into the jump segment, called once per dunk by HandleDunkSegments. Human turns close
	/// the run if needed and start the gesture minigame only after a successful run. Automatic
	/// turns add the stored run score to the opponent's total and play out a stored failure.
	/// </summary>
	public void OnDunkEndA()
	{	
		//Incializo la cola de mensajes
		_fNextQueueFeedbackMessageTimer = -1.0f; 
		_queuePointsFeedbackMessages.Clear();
	
		if(!IsAutomaticTurn())
		{		
			// The animation can reach the jump before the run timer ends; finishing the run here
			// makes sure it is scored.
			if(!_bRunFinished)
			{
				OnRunGameFinished();	//Si he parado antes de que llege a su letargo, obligo a que se calculen los puntos.
			}
			
			if(!ChangePhaseshoot.gameObject.activeSelf)
			{
				ChangePhaseshoot.gameObject.SetActive(true);
				ChangePhaseshoot.PhaseLabel = Localization.Get("_DUNK_JUMP_PHASE");
			}
			else
			{
				ChangePhaseshoot.PhaseLabel = Localization.Get("_DUNK_JUMP_PHASE");
				ChangePhaseshoot.ResetTransformations();
			}
			
			if(_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase1 != ResultStats.DunkStats.PhaseResult.Fail)
			{
				TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_DUNK_JUMP_PHASE_TITLE", "_TUTORIAL_DUNK_JUMP_PHASE", GameManager.eGameType._SlamDunks);
				_nCurrentGestureIndex = 0;
				// The first gesture is activated with its successor in the preview, and the
				// phase-2 score and timer restart from zero.
				SetupGesture(_nCurrentDunk, _nCurrentGestureIndex);			
				HudBehaviour.DifficultyBarRoot.SetActive(true);
				HudBehaviour.GesturePreviewWindowRoot.SetActive(true);
				SetBulletTime(_listDunkDefs[_nCurrentDunk].GestureBulletTime);
				_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase2 = 0;
				_fGestureGameTimer = 0.0f;		
				_bGestureGameStarted = true;
				_bGestureGameFinished = false;
			}
			else
			{
				// A failed run skips the gesture phase, and player 1's result is shown as 0.
				SetBulletTime(1.0f);
				GetActivePlayerDunkContest().OnDunkFailA();
				MsgLbl.text = Localization.Get("_BAD");
				HudBehaviour.SetDunkResult(1,GetCurrentDunkIndex()+1, 0);
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndSpectatorsBoo, GlobalParams._sndChannelSpectatorsReaction, false);
			}
			
			HudBehaviour.RunBarRoot.SetActive(false);
		}
		else
		{
			if(!_bIsRepetition)
			{
				// Stats slot 1 accumulates the opponent's score phase by phase, so the HUD's
				// second total grows during its turn; replays add nothing.
				_resultStats._stats[1]._nFinalScore += _resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase1;
			}
			if(_resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase1 != ResultStats.DunkStats.PhaseResult.Fail)
			{					
				if(_bIsRepetition)
				{
					// Replays move the camera to dummy 1 for the jump.
					_nCurrentCamera = 1;	
				}
			}
			else
			{
				GetActivePlayerDunkContest().OnDunkFailA();
				MsgLbl.text = Localization.Get("_BAD");
				if(!IsRepetition())
				{
					HudBehaviour.SetDunkResult(2,GetCurrentDunkIndex()+1, 0);
				}
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndSpectatorsBoo, GlobalParams._sndChannelSpectatorsReaction, false);
			}
			if(_bIsRepetition)
			{
				SetBulletTime(BULLETTIME_REPETITION_SEGMENT2);
			}
		}
		
		Spectators.StartCameraFlashes(SpectatorsStadium.FlashMode.LowFrequency);
		
		// Stops HandleDunkSegments from calling this again for the same dunk.
		_bEndAProcessed = true;
	}
	
	/// <summary>
	/// Entry into the dunk segment. Human turns close the gesture minigame and grade the gesture
	/// bar. Automatic turns add the stored gesture score to the opponent's total and play out the
	/// stored result.
	/// </summary>
	public void OnDunkEndB()
	{
		//Incializo la cola de mensajes
		_fNextQueueFeedbackMessageTimer = -1.0f; 
		_queuePointsFeedbackMessages.Clear();
		
		if(!IsAutomaticTurn())
		{
			// EndGestureMinigame runs first because it also sets _bBoardFracture from the same
			// bar.
			EndGestureMinigame();
			// Despite its name, this value is the success threshold from GestureSuccessPercent; a
			// bar below it fails the phase.
			float fPerfectPorcentage = GetGesturesProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[_nCurrentDunk].GestureSuccessPercent / 100.0f ) * 100.0f;
			bool bFail = _bFailB || HudBehaviour.GameBarPercent < fPerfectPorcentage;
			if(HudBehaviour.DebugDunkPerfectEnabled)
			{
				bFail = false;
			}
			if(bFail)
			{
				HudBehaviour.SetPhaseIcon(1, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_FAILED);
				_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase2 = ResultStats.DunkStats.PhaseResult.Fail;
				GetActivePlayerDunkContest().OnDunkFailB();
				SetBulletTime(1.0f);
				Spectators.StartCameraFlashes(SpectatorsStadium.FlashMode.LowFrequency);
				MsgLbl.text = Localization.Get("_BAD");
				HudBehaviour.SetDunkResult(1,GetCurrentDunkIndex()+1, 0);
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndSpectatorsBoo, GlobalParams._sndChannelSpectatorsReaction, false);
			}
			else
			{
				float fPerfectScore = GetGesturesProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[_nCurrentDunk].GesturePerfectPercent / 100.0f) * 100.0f;
				// Perfect uses >= here, while EndGestureMinigame needs a strictly greater bar to
				// break the board. With a threshold of 70 and the bar at exactly 70, the phase is
				// Perfect but the board stays whole.
				if(HudBehaviour.GameBarPercent >= fPerfectScore)
				{
					_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase2 = ResultStats.DunkStats.PhaseResult.Perfect;
				}
				else
				{
					_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase2 = ResultStats.DunkStats.PhaseResult.OK;
				}
				HudBehaviour.SetPhaseIcon(1, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_SUCCESS);
				// A passed gesture phase keeps slow motion, at the dunk's DunkBulletTime, for the
				// final segment.
				SetBulletTime(_listDunkDefs[_nCurrentDunk].DunkBulletTime);

				Spectators.StartCameraFlashes(SpectatorsStadium.FlashMode.HiFrequency);
			}
		}
		else
		{
			if(!_bIsRepetition)
			{
				_resultStats._stats[1]._nFinalScore += _resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase2;
			}
			if(_resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase2 != ResultStats.DunkStats.PhaseResult.Fail)
			{
				if(_bIsRepetition)
				{
					// Replays move the camera to dummy 2.
					_nCurrentCamera = 2;
				}
				Spectators.StartCameraFlashes(SpectatorsStadium.FlashMode.HiFrequency);
			}
			else
			{
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndSpectatorsBoo, GlobalParams._sndChannelSpectatorsReaction, false);
				
				GetActivePlayerDunkContest().OnDunkFailB();
				Spectators.StartCameraFlashes(SpectatorsStadium.FlashMode.LowFrequency);
				MsgLbl.text = Localization.Get("_BAD");
				if(!IsRepetition())
				{
					HudBehaviour.SetDunkResult(2,GetCurrentDunkIndex()+1, 0);
				}
			}
			
			if(_bIsRepetition)
			{
				SetBulletTime(BULLETTIME_REPETITION_SEGMENT3);
			}
		}
	
		_bEndBProcessed = true;
	}
	
	/// <summary>
	/// Final segment; bSuccess comes from the caller and says whether the dunk went in. Human turns
	/// are graded from bSuccess and _bBoardFracture. Automatic turns use the stored phase-3 result
	/// and _bBreakBoard. Sounds, crowd reaction and normal time follow for both.
	/// </summary>
	public void OnDunkEndC(bool bSuccess)
	{
		//Incializo la cola de mensajes
		_fNextQueueFeedbackMessageTimer = -1.0f; 
		_queuePointsFeedbackMessages.Clear();	
		
		if(!IsAutomaticTurn())
		{
			if(bSuccess)
			{
				_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase3 = ResultStats.DunkStats.PhaseResult.OK;
				HudBehaviour.SetPhaseIcon(2, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_SUCCESS);
				GetActivePlayerDunkContest().OnDunkSuccess();
			}
			else
			{
				HudBehaviour.SetPhaseIcon(2, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_FAILED);
				GetActivePlayerDunkContest().OnDunkFailC();
				MsgLbl.text = Localization.Get("_BAD");
				HudBehaviour.SetDunkResult(1,GetCurrentDunkIndex()+1, 0);
			}
			
			// A board fracture, or debug perfect mode, gives the perfect result 2 with its
			// particles and sound. _bBoardFracture comes from EndGestureMinigame or the C key.
			if(_bBoardFracture || HudBehaviour.DebugDunkPerfectEnabled)
			{
				BasketFracture.SendMessage("Fracture");
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndBoardFracture, GlobalParams._sndChannelGameFX, false);
				PerfectDunkParticle.SetActive(true);
				MsgLbl.text = Localization.Get("_PERFECT");
				HudBehaviour.SetDunkResult(1,GetCurrentDunkIndex()+1, 2);
			}
			else if(bSuccess && !_bBoardFracture && !HudBehaviour.DebugDunkPerfectEnabled)
			{
				// A plain success without a fracture gets result 1.
				OkDunkParticle.SetActive(true);
				MsgLbl.text = Localization.Get("_GOOD");
				HudBehaviour.SetDunkResult(1,GetCurrentDunkIndex()+1, 1);
			}
		}
		else
		{		
			if(!_bIsRepetition)
			{
				// Adds the stored phase-3 score to the opponent's running total.
				_resultStats._stats[1]._nFinalScore += _resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase3;
			}
			if(_resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._resultPhase3 != ResultStats.DunkStats.PhaseResult.Fail)
			{
				if(_resultStatsIA._stats[0]._aDunkStats[_nCurrentDunk]._bBreakBoard)
				{
					BasketFracture.SendMessage("Fracture");
					SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndBoardFracture, GlobalParams._sndChannelGameFX, false);
					PerfectDunkParticle.SetActive(true);
					MsgLbl.text = Localization.Get("_PERFECT");
					if(!IsRepetition())
					{
						HudBehaviour.SetDunkResult(2,GetCurrentDunkIndex()+1, 2);
					}
				}
				else
				{
					OkDunkParticle.SetActive(true);
					MsgLbl.text = Localization.Get("_GOOD");
					if(!IsRepetition())
					{
						HudBehaviour.SetDunkResult(2,GetCurrentDunkIndex()+1, 1);
					}
				}
				GetActivePlayerDunkContest().OnDunkSuccess();
			}
			else
			{
				MsgLbl.text = Localization.Get("_BAD");
				if(!IsRepetition())
				{
					HudBehaviour.SetDunkResult(2,GetCurrentDunkIndex()+1, 0);
				}
				GetActivePlayerDunkContest().OnDunkFailC();
			}
		}
		
		// Sounds follow bSuccess, not the stored automatic result.
		if(bSuccess)
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndResultSplash, GlobalParams._sndChannelSpectatorsReaction, false);
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallRim[UnityEngine.Random.Range(0, GlobalParams._asndBallRim.Length)], GlobalParams._sndChannelBall, false);
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._asndBallNet[UnityEngine.Random.Range(0, GlobalParams._asndBallNet.Length)], GlobalParams._sndChannelBall, false);
			
			Spectators.StartExcitement(2.0f, 3.0f, 2.0f);
		}
		else
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndSpectatorsBoo, GlobalParams._sndChannelSpectatorsReaction, false);
		}
		
		// Every dunk ends at normal speed.
		SetBulletTime(1.0f);
	}
	
	public void OnDunkBallFail()
	{
		GetActivePlayerDunkContest().OnDunkBallFail();
	}
	
	/// <summary>
	/// Scores one gesture. The HUD bar grows by the gesture's share, so with 4 gestures and
	/// completion 0.8 it gains 20. A non-perfect gesture earns completion × MaxScore and breaks the
	/// chain. A perfect one earns PerfectScore plus a chain bonus indexed by the current streak.
	/// </summary>
	public void OnGestureEndEffect(Gesture gesture)
	{
		HudBehaviour.GameBarPercent += (gesture.CompletionValue() / _listlistDunkGestures[_nCurrentDunk].Count) * 100.0f;
		
		if(gesture.GetGestureResult() == Gesture.GestureResult.Perfect || gesture.GetGestureResult() == Gesture.GestureResult.Ok)
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndGestureSuccess, GlobalParams._sndChannelGameFX, false);
		}
		else if(gesture.GetGestureResult() == Gesture.GestureResult.Fail)
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndGestureFail, GlobalParams._sndChannelGameFX, false);
		}
		
		// Non-perfect messages replace whatever is queued so they show at once.
		if(gesture.GetGestureResult() != Gesture.GestureResult.Perfect)
		{
			int points = Mathf.RoundToInt(gesture.CompletionValue() * gesture.Def.MaxScore);
			_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase2 += points;
			_resultStats._stats[0]._nFinalScore += points;
			_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nConsecutiveGestures = 0;
			
			if(gesture.GetGestureResult() == Gesture.GestureResult.Fail)
			{
				_fNextQueueFeedbackMessageTimer = -1.0f; //Das pie a reiniciar la cola de mensajes
				_queuePointsFeedbackMessages.Clear();
				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, points, Localization.Get("_BAD") + " (" + Mathf.RoundToInt(gesture.CompletionValue()*100.0f) + "%)", -1, Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_JUMP));
			}
			else
			{
				_fNextQueueFeedbackMessageTimer = -1.0f; //Das pie a reiniciar la cola de mensajes
				_queuePointsFeedbackMessages.Clear();
				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, points, Localization.Get("_GOOD") + " (" + Mathf.RoundToInt(gesture.CompletionValue()*100.0f) + "%)", -1, Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_JUMP));
			}
		}
		else
		{
			_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase2 += gesture.Def.PerfectScore;
			_resultStats._stats[0]._nFinalScore += gesture.Def.PerfectScore;
			// Perfect messages are appended without clearing, so a streak of perfects is shown one
			// after another.
			_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, gesture.Def.PerfectScore, Localization.Get("_PERFECT"), -1, Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_JUMP));

			_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nConsecutiveGestures++;
			if(_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nConsecutiveGestures > _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nMaxConsecutiveGestures)
			{
				_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nMaxConsecutiveGestures = _resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nConsecutiveGestures;
			}
			
			// The first perfect reads GestureChainBonus[1], the second in a row [2], and so on; an
			// entry is read for each streak length reached, up to GestureNb.
			int chainBonus = _listDunkDefs[_nCurrentDunk].GestureChainBonus[_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nConsecutiveGestures];
			_resultStats._stats[0]._nFinalScore += chainBonus;
			_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase2 += chainBonus;
		}
	}
	
	/// <summary>
	/// Hides the finished gesture and either sets up the next one or, after the last, ends slow
	/// motion and grants the time bonus.
	/// </summary>
	public void OnGestureFinished(Gesture gesture)
	{
		gesture.gameObject.SetActive(false);		
		_nCurrentGestureIndex++;
		if(_nCurrentGestureIndex < _listlistDunkGestures[_nCurrentDunk].Count)
		{
			SetupGesture(_nCurrentDunk, _nCurrentGestureIndex);
		}
		else
		{
			SetBulletTime(1.0f);
			
			float timeBonusSeconds = _listDunkDefs[_nCurrentDunk].GestureTotalTime - _fGestureGameTimer;
			if(timeBonusSeconds > 0.0f)
			{
				// Unused time gives a bonus: GestureTotalTime 8, the timer at 5 and
				// GestureTimeBonus 20 give 60 points.
				int timeBonus = Mathf.RoundToInt(_listDunkDefs[_nCurrentDunk].GestureTimeBonus*timeBonusSeconds);
				_resultStats._stats[0]._nFinalScore += timeBonus;
				_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._nScorePhase2 += timeBonus;
			}
		}
	}
	
	public void OnUpdateGestureMinigame()
	{
	}
	
	/// <summary>
	/// In a repetition the replayed character sits in _playerDunk, so it is returned whatever the
	/// FSM turn flag says.
	/// </summary>
	public BasketballPlayerDunkContest GetActivePlayerDunkContest()
	{
		if(_bIsRepetition || !IsOpponentTurn())
		{
			return _playerDunk;
		}
		return _playerDunkIA;
	}
	
	public void OnUserTap(InputShootController.TouchInputInfo info)
	{
		// A tap during the intro or walk-in skips ahead with the FINISHED event; taps in other
		// states do nothing here.
		if(IsCurrentGameState(PLAYMAKER_STATE_INTROANDSETUP) || IsCurrentGameState(PLAYMAKER_STATE_WALKIN))
		{
			_fsmGame.SendEvent(PLAYMAKER_EVENT_FINISHED);
			return;
		}
	}

	// ********************************************************************
	// Playmaker callbacks
	// ********************************************************************
	private void OnPrepareGame()
	{
		// Puts the camera at the fixed starting view, before any player dummy takes over in
		// Update.
		MainCamera.transform.position = InitialCameraPos.position;
		MainCamera.transform.rotation = InitialCameraPos.rotation;
	}
	
	/// <summary>
	/// Plays the victory animation for the local player.
	/// </summary>
	private void OnGameDunkContestFinished()
	{
		_playerDunk.ChangeAnimationState(BasketballPlayerDunkContest.AnimationState.VictoryHi);
	}
	
	//Called from GUI
	public void OnExitToMenuClick()
	{
		_fsmGame.SendEvent(PLAYMAKER_STATE_EXITGAME);
	}
	
	//From playmaker,called periodically to get the current game state
	public bool IsCurrentGameState(string strState)
	{
		// Returns false before GameReset has fetched the FSM.
		if(_fsmGame == null)
		{
			return false;
		}
		return _fsmGame.ActiveStateName == strState;
	}
	
	//Game interface for BasketballPlayer
	public BallBehaviour GetBall()
	{
		return _ball;
	}
	
	//Game interface for BasketballPlayer
	public ResultStats GetFinalResultStats(float t, bool bIsFirstCall, bool bIsLastCall)
	{
		// The parameters are ignored and the live stats object is returned.
		return _resultStats;
	}
	
	public ResultStats GetIAOrRepetitionStats()
	{
		return _resultStatsIA;
	}
	
	// ---	Cambia a la siguiente camara.
	public void HUDCameraNext()
	{
		// Clamped against the local array; Update clamps again against the opponent array on its
		// turns.
		_nCurrentCamera++;
		_nCurrentCamera = Mathf.Clamp(_nCurrentCamera, 0, _aCameraTransforms.Length-1);
	}
	// ---	Cambia a la anterior camara.
	public void HUDCameraPrevious()
	{
		_nCurrentCamera--;
		_nCurrentCamera = Mathf.Clamp(_nCurrentCamera, 0, _aCameraTransforms.Length-1);
	}
	// ---	Reinicia el mate
	public void HUDDunkReset()
	{
		// Writes the FSM dunk index as current - 1 clamped to [-1, 1], then sends the dunk-end
		// event. Index 1 becomes 0, and index 0 becomes -1.
		ForceDunkReset(_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value);
		int nIndexDunkLogic = -1;	// -1, indica que no se mueva(-3, 0 o 3 si nos queremos mover)
		int nClampedIndexDunkLogic = Mathf.Clamp(_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value + nIndexDunkLogic, -1, 1);
		_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value = nClampedIndexDunkLogic;
		_fsmGame.SendEvent(PLAYMAKER_EVENT_DUNKEND);
	}
	
	// ---	Cambia al suguiente mate.
	public void HUDDunkNext()
	{
		// Dunk navigation zeroes the total score. Here the index keeps its value clamped to [0,
		// 1], so index 2 becomes 1.
		_resultStats._stats[0]._nFinalScore = 0;
		ForceDunkReset(_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value);
		int nIndexDunkLogic = 0;		//0 indica que el siguiente mate sea el siguiente.
		int nClampedIndexDunkLogic = Mathf.Clamp(_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value + nIndexDunkLogic, 0, 1);
		_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value = nClampedIndexDunkLogic;
		_fsmGame.SendEvent(PLAYMAKER_EVENT_DUNKEND);
	}
		
	// ---	Cambia al mate anterior.
	public void HUDDunkPrevious()
	{
		_resultStats._stats[0]._nFinalScore = 0;
		ForceDunkReset(_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value);
		int nIndexDunkLogic = -2;	// -2 indica, desde al actual, el siguiente anterior.
		// Current minus 2, clamped to [-1, 1]: index 2 becomes 0, and index 1 becomes -1.
		int nClampedIndexDunkLogic = Mathf.Clamp(_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value + nIndexDunkLogic, -1, 1);
		_fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value = nClampedIndexDunkLogic;
		_fsmGame.SendEvent(PLAYMAKER_EVENT_DUNKEND);
	}
	
	// ---	Obtener el índice de la camara actual.
	public int GetCameraIndex()
	{
		return _nCurrentCamera;
	} 
	
	/// <summary>
	/// Reads the FSM variable, so it needs a prior GameReset.
	/// </summary>
	public int GetDunkIndex()
	{
		return _fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_DUNKINDEX).Value;
	}

	/// <summary>
	/// Shows the tutorial popup, then sets its position and size on the popup singleton.
	/// </summary>
	private void ShowTutorialPopup(int x, int y, int width, int height, string strTitleLabel, string strTextLabel)
	{
		Screen_PopUp.ShowTutorialPopup(strTitleLabel, strTextLabel);
		Screen_PopUp.Instance.PopUpXPosition = x;
		Screen_PopUp.Instance.PopUpYPosition = y;
		Screen_PopUp.Instance.PopUpWidth = width;
		Screen_PopUp.Instance.PopUpHeight = height;
	}

	// ---	Maneja el comportamiento del juego en funcion del segmento en el que este.
	private bool HandleDunkSegments(BasketballPlayerDunkContest playerDunk)
	{
		// Maps the Animator's current base-layer state to a segment and fires the matching
		// transition once. Entering the jump state calls OnDunkEndA and entering the dunk state
		// calls OnDunkEndB. Each call is guarded by the segment number and by its processed flag.
		// Returns false only when there is no Animator.
		Animator animator = playerDunk.GetPlayerGameObject().GetComponent<Animator>();
		if(animator == null)
		{
			return false;
		}
		
		// nameHash hashes the full path, so the "Base Layer." prefix must be part of the hashed
		// string.
		if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer." + DunkSegment1StateName) && _nCurrentDunkSegment != 0)
		{
			_nCurrentDunkSegment = 0;
		}
		else if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer." + DunkSegment2StateName) && _nCurrentDunkSegment != 1)
		{
			_nCurrentDunkSegment = 1;
			if(!_bEndAProcessed)
			{
				OnDunkEndA();
			}
		}
		else if(animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer." + DunkSegment3StateName) && _nCurrentDunkSegment != 2)
		{
			_nCurrentDunkSegment = 2;
			if(!_bEndBProcessed)
			{
				OnDunkEndB();
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Cleans up the given dunk before the FSM moves on. It hides that dunk's gestures, clears the
	/// HUD feedback, phase icons and bars, and disables run input. It then restores normal time and
	/// ends the acting player's dunk. The index comes from the FSM variable.
	/// </summary>
	private void ForceDunkReset(int nDunkReseted)
	{
		if(_listlistDunkGestures != null)
		{
			for(int i=0;i<_listlistDunkGestures[nDunkReseted].Count;i++)
			{
				_listlistDunkGestures[nDunkReseted][i].gameObject.SetActive(false);
			}
		}
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = string.Empty;
		HudBehaviour.IconFeedback = Screen_DunkContestHUDBehaviour.FeedbackIcon.ICON_EMPTY;
		HudBehaviour.SetPhaseIcon(0, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
		HudBehaviour.SetPhaseIcon(1, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
		HudBehaviour.SetPhaseIcon(2, Screen_DunkContestHUDBehaviour.PhaseIcon.ICON_DISABLED);
		
		HudBehaviour.DifficultyBarRoot.SetActive(false);
		HudBehaviour.GesturePreviewWindowRoot.SetActive(false);
		HudBehaviour.RunBarRoot.SetActive(false);
		HudBehaviour.GameBarPercent = 0.0f;
		HudBehaviour.RunPercent = 0.0f;
		HudBehaviour.InputRunBar.SpeedPercentage = 0.0f;
		HudBehaviour.InputRunBar.AllowInput = false;
		
		SetBulletTime(1.0f);
		
		GetActivePlayerDunkContest().OnDunkEnd();
	}
	
	/// <summary>
	/// Closes the gesture phase. It hides all gestures of the current dunk, decides the board
	/// fracture from the bar and stores it in the dunk stats. It then hides the gesture HUD and
	/// restores normal time. Update calls it on timeout and OnDunkEndB calls it on segment change.
	/// </summary>
	private void EndGestureMinigame()
	{
		for(int i=0;i<_listlistDunkGestures[_nCurrentDunk].Count;i++)
		{
			_listlistDunkGestures[_nCurrentDunk][i].gameObject.SetActive(false);
		}

		float fPerfectPercent = GetGesturesProbabilityValue(_playerDunk.GetPlayerDesc(), _listDunkDefs[_nCurrentDunk].GesturePerfectPercent / 100.0f) * 100.0f;
		// The board breaks only when the bar is strictly above the perfect threshold. The stored
		// flag is what a replay later reads in StartDunk.
		_bBoardFracture = HudBehaviour.GameBarPercent > fPerfectPercent;
		_resultStats._stats[0]._aDunkStats[_nCurrentDunk]._bBreakBoard = _bBoardFracture;
		
		HudBehaviour.DifficultyBarRoot.SetActive(false);
		HudBehaviour.GesturePreviewWindowRoot.SetActive(false);
		
		_bGestureGameFinished = true;
		SetBulletTime(1.0f);		
	}
	
	/// <summary>
	/// Activates gesture nGesture of dunk nDunk and shows the next gesture of the same dunk in the
	/// preview window. The last gesture leaves the preview empty.
	/// </summary>
	private void SetupGesture(int nDunk, int nGesture)
	{
		MeshFilter preview_filter1 = HudBehaviour.GesturePreviewFrame.GetComponent<MeshFilter>();
		MeshFilter preview_filter2 = HudBehaviour.GesturePreviewObject.GetComponent<MeshFilter>();
	
		if(nDunk == -1 || nGesture == -1)
		{
			preview_filter1.sharedMesh = null;
			preview_filter2.sharedMesh = null;
		}
	
		Gesture gesture = _listlistDunkGestures[nDunk][nGesture];
		gesture.gameObject.SetActive(true);
		if(nGesture < _listlistDunkGestures[nDunk].Count-1)
		{
			Gesture preview_gesture = _listlistDunkGestures[nDunk][nGesture+1];
			preview_filter1.sharedMesh = preview_gesture.MeshFilterFrame.sharedMesh;
			preview_filter2.sharedMesh = preview_gesture.MeshFilterObject.sharedMesh;
			Vector3 new_scale = _v3GesturePreviewStartScale;
			Vector3 new_rot = _v3GesturePreviewStartRot;
			// Flips force the axis negative, starting from the captured scale, so a flipped
			// preview stays flipped however often it is set up.
			if(preview_gesture.FlipH)
			{
				new_scale.x = new_scale.x>0.0f?-new_scale.x:new_scale.x; 
			}
			if(preview_gesture.FlipV)
			{
				new_scale.y = new_scale.y>0.0f?-new_scale.y:new_scale.y; 
			}
			HudBehaviour.GesturePreviewObject.transform.localScale = new Vector3(new_scale.x,new_scale.y,new_scale.z);
			// Only the z angle changes; x and y come from the rotation captured in Awake.
			new_rot.z = preview_gesture.Rot;
			HudBehaviour.GesturePreviewObject.transform.rotation = Quaternion.Euler(new_rot);
		}
		else
		{
			preview_filter1.sharedMesh = null;
			preview_filter2.sharedMesh = null;
		}
	}
	
	/// <summary>
	/// Sets slow motion. The debug real-time switch forces a multiplier of 1 unless the game is
	/// paused.
	/// </summary>
	private void SetBulletTime(float fMultiplier)
	{       	
		if(HudBehaviour.DebugDunkRealTimeEnabled && !_bGamePaused)
		{
			fMultiplier = 1.0f;
		}
	    Time.timeScale = fMultiplier;
        // The physics step shrinks with the time scale, so the number of physics steps per real
        // second stays the same. A base of 0.02 at a multiplier of 0.3 becomes 0.006, and 0.3 /
        // 0.006 = 50 steps per second, as before.
        Time.fixedDeltaTime = _fInitialFixedDeltaTime * fMultiplier;
	    
	    // Any multiplier other than 1 counts as bullet time.
	    _bBulletTime = !Mathf.Approximately(fMultiplier, 1.0f);
		_fBulletTime = fMultiplier;
	}
	
	// --- Obtiene el índice del mate que está en curso.
	private int GetCurrentDunkIndex()
	{
		return _nCurrentDunk;	//Corro el melon del bucle y me ahorro cambiar el codigo.
	}
	
	// --- Devuelve si es turno automatico o no basandose en si hay oponente o repetición.
	private bool IsAutomaticTurn()
	{
		// Automatic turns play stored results: every opponent turn and every replay.
		return IsOpponentTurn() || _bIsRepetition;
	}
	
	// --- Devuelve si es el turno del oponente.
	private bool IsOpponentTurn()
	{
		// The FSM decides whose turn it is; this class only reads the flag.
		return _fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_ISOPPONENTTURNDUNK).Value;
	}
	
	//Returns the name of the game used in statistics
	private string GetStatsManagerGameName()
	{
		// Picks the stats category: tournament when the challenge carries a game event, otherwise
		// multiplayer, then tutorial, then the plain game.
		if(PersistenceManager.Instance.Multiplayer)
		{
			if(PersistenceManager.Instance.CurrentChallenge != null && !string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))					//Por ser torneo ...
			{
				return "Juego mates torneo";
			}
			else
			{
				return "Juego mates multiplayer";
			}
		}
		else if(PersistenceManager.Instance.TutorialEnabled[3])
		{
			return "Juego mates tutorial";
		}
		else
		{
			return "Juego mates";
		}
	}		
	
	private string GetUserName()
	{
		// Null or empty names are logged as "Anonymous".
		string szUserName = SingletonComponent<ApplicationNetwork>.Instance.GetUserName();
		if(String.IsNullOrEmpty(szUserName))
		{
			szUserName = "Anonymous";
		}
		return szUserName;
	}

	private float GetRunProbabilityValue(BasketballPlayerDesc playerDesc, float fBaseProbability)
	{
		//Velocity == 80			=>	      0%
		//Velocity in [80, 180]		=> [0%, 50%]
		//Velocity == 180			=>    50% 
		
		float fValue = (playerDesc.Speed - 80.0f) / 200.0f;
		// The offset is subtracted from the base and clamped. A base of 0.8 with Speed 130 gives
		// 0.8 - 0.25 = 0.55; speeds below 80 raise the threshold, up to 1.
		return Mathf.Clamp01(fBaseProbability - fValue);
	}
	
	private float GetGesturesProbabilityValue(BasketballPlayerDesc playerDesc, float fBaseProbability)
	{
		// Same scheme from the jump attribute around 70. Jump 170 gives an offset of 0.5, so a
		// base of 0.2 clamps to 0.
		float fValue = (playerDesc.Jump - 70.0f) / 200.0f;
		return Mathf.Clamp01(fBaseProbability - fValue);
	}
	// ********************************************************************
	// Stat calculation class
	// ********************************************************************
	public class ResultStats : IResultStats
	{
		/// <summary>
		/// Two player records serialized together: slot 0 for the local player, slot 1 for the
		/// opponent.
		/// </summary>
		public PlayerStats[] _stats;
		
		public ResultStats()
		{	
			_stats = new PlayerStats[2]; //2 stats, 2 players, since we need to save the statistics that goes ubmitted to the server and the ones used to the repetition
			for(int i=0;i<_stats.Length;++i)
			{
				_stats[i] = new PlayerStats();
			}
			_stats[0].Reset();
			_stats[1].Reset();
		}
		
		/// <summary>
		/// Expects a "ListResults" array with two objects, in the order serialize writes them.
		/// </summary>
		public void deserialize(SimpleJSON.JSONClass obj)
		{
			SimpleJSON.JArray listResults = obj["ListResults"].AsArray;
			_stats[0].deserialize(listResults[0].AsObject);
			_stats[1].deserialize(listResults[1].AsObject);
		}
		public SimpleJSON.JSONClass serialize()
		{
			SimpleJSON.JArray listResults = new SimpleJSON.JArray();
			listResults.Add(_stats[0].serialize());
			listResults.Add(_stats[1].serialize());

			SimpleJSON.JSONClass result = new SimpleJSON.JSONClass();
			result.Add("ListResults", listResults);
			// The top-level FinalScore is the string form of slot 0's score, which ExitGame sets
			// before the game ends.
			result.Add("FinalScore", _stats[0]._strFinalScore);
			result.Add("Game", "mates");
			return result;
		}	
		
		public void Reset()
		{
			_stats[0].Reset();
			_stats[1].Reset();
		}
		
		/// <summary>
		/// Copies value by value into this object's existing records, so source and target do not
		/// share DunkStats objects afterwards.
		/// </summary>
		public void CopyFrom(ResultStats stats)
		{
			_stats[0].CopyFrom(stats._stats[0]);
			_stats[1].CopyFrom(stats._stats[1]);
		}
	
		/// <summary>
		/// Per-dunk results. PhaseResult is serialized as its integer value, so the order Fail, OK,
		/// Perfect (0, 1, 2) is part of the stored format.
		/// </summary>
		public class DunkStats
		{
			public enum PhaseResult
			{
				Fail,
				OK,
				Perfect
			}
			
			public string _strDunk;
			public PhaseResult _resultPhase1;
			public PhaseResult _resultPhase2;
			public PhaseResult _resultPhase3;
			/// <summary>
			/// Set from the gesture bar in EndGestureMinigame; replays read it to decide the
			/// fracture.
			/// </summary>
			public bool	_bBreakBoard;
			public int _nScorePhase1;
			public int _nScorePhase2;
			public int _nScorePhase3;
			public int _nMaxConsecutiveGestures;
			/// <summary>
			/// The current perfect streak during play. It is not serialized; only the maximum is.
			/// </summary>
			public int _nConsecutiveGestures;
			
			public DunkStats()
			{
				_strDunk = string.Empty;
				_resultPhase1 = PhaseResult.Fail;
				_resultPhase2 = PhaseResult.Fail;
				_resultPhase3 = PhaseResult.Fail;
				_bBreakBoard = false;
				_nScorePhase1 = 0;
				_nScorePhase2 = 0;
				_nScorePhase3 = 0;
				_nMaxConsecutiveGestures = 0;
				_nConsecutiveGestures = 0;
			}
			
			public void CopyFrom(DunkStats dunkStats)
			{
				_strDunk = string.Copy(dunkStats._strDunk);
				_resultPhase1 = dunkStats._resultPhase1;
				_resultPhase2 = dunkStats._resultPhase2;
				_resultPhase3 = dunkStats._resultPhase3;
				_bBreakBoard = dunkStats._bBreakBoard;
				_nScorePhase1 = dunkStats._nScorePhase1;
				_nScorePhase2 = dunkStats._nScorePhase2;
				_nScorePhase3 = dunkStats._nScorePhase3;
				_nMaxConsecutiveGestures = dunkStats._nMaxConsecutiveGestures;
				_nConsecutiveGestures = dunkStats._nConsecutiveGestures;
			}
			
			/// <summary>
			/// Numbers, enums and the flag are written as strings; deserialize reads them back with
			/// AsInt and AsBool.
			/// </summary>
			public SimpleJSON.JSONClass serialize()
			{
				SimpleJSON.JSONClass result = new SimpleJSON.JSONClass();
				result.Add("Dunk", _strDunk);
				result.Add("ResultPhase1", ((int)_resultPhase1).ToString());
				result.Add("ResultPhase2", ((int)_resultPhase2).ToString());
				result.Add("ResultPhase3", ((int)_resultPhase3).ToString());
				result.Add("BreakBoard", _bBreakBoard.ToString());
				result.Add("ScorePhase1", _nScorePhase1.ToString());
				result.Add("ScorePhase2", _nScorePhase2.ToString());
				result.Add("ScorePhase3", _nScorePhase3.ToString());
				result.Add("MaxConsecutiveGestures", _nMaxConsecutiveGestures.ToString());
				return result;
			}
			public void deserialize(SimpleJSON.JSONClass obj)
			{
				_strDunk = obj["Dunk"].Value;
				_resultPhase1 = (PhaseResult) obj["ResultPhase1"].AsInt;
				_resultPhase2 = (PhaseResult) obj["ResultPhase2"].AsInt;
				_resultPhase3 = (PhaseResult) obj["ResultPhase3"].AsInt;
				_bBreakBoard = obj["BreakBoard"].AsBool;
				_nScorePhase1 = obj["ScorePhase1"].AsInt;
				_nScorePhase2 = obj["ScorePhase2"].AsInt;
				_nScorePhase3 = obj["ScorePhase3"].AsInt;
				_nMaxConsecutiveGestures = obj["MaxConsecutiveGestures"].AsInt;
			}
		}
		
		/// <summary>
		/// One player's totals plus NUM_DUNKS DunkStats.
		/// </summary>
		public class PlayerStats
		{
			/// <summary>
			/// String forms of the totals are what serialize writes; deserialize rebuilds them from
			/// the parsed integers.
			/// </summary>
			public string _strFinalScore;
			public string _strFinalCredits;
			public DunkStats[] _aDunkStats;
			public int _nFinalScore;
			public int _nFinalCredits;
			public string _strTeamPlayer;
			/// <summary>
			/// 1-based star rating, or -1 when unset.
			/// </summary>
			public int _nStarsPlayer;
			public float _fTimePlayed;
			
			public PlayerStats()
			{
				Reset();
			}
			
			/// <summary>
			/// Allocates new DunkStats objects, so references taken to the old ones no longer
			/// follow this record.
			/// </summary>
			public void Reset()
			{
				_strFinalScore = "0";
				_strFinalCredits = "0";
				_aDunkStats = new DunkStats[NUM_DUNKS];
				for(int i=0;i<NUM_DUNKS;i++)
				{
					_aDunkStats[i] = new DunkStats();
				}
				_nFinalScore = 0;
				_nFinalCredits = 0;
				_strTeamPlayer = string.Empty;
				_nStarsPlayer = -1;
				_fTimePlayed = 0.0f;
			}

			/// <summary>
			/// Copies element by element into the existing DunkStats array; both records hold
			/// NUM_DUNKS entries from Reset.
			/// </summary>
			public void CopyFrom(PlayerStats stats)
			{
				_strFinalScore = string.Copy(stats._strFinalScore);
				_strFinalCredits = string.Copy(stats._strFinalCredits);
				for(int i=0;i<NUM_DUNKS;i++)
				{
					_aDunkStats[i].CopyFrom(stats._aDunkStats[i]);
				}
				_nFinalScore = stats._nFinalScore;
				_nFinalCredits = stats._nFinalCredits;
				_strTeamPlayer = string.Copy(stats._strTeamPlayer);
				_nStarsPlayer = stats._nStarsPlayer;
				_fTimePlayed = stats._fTimePlayed;
			}
			
			public SimpleJSON.JSONClass serialize()
			{
				SimpleJSON.JSONClass result = new SimpleJSON.JSONClass();
				result.Add("FinalScore", _strFinalScore);
				result.Add("FinalCredits", _strFinalCredits);
				SimpleJSON.JArray listObject = new SimpleJSON.JArray();
				for(int i=0;i<NUM_DUNKS;++i)
				{
					listObject.Add(_aDunkStats[i].serialize());
				}
				result.Add("ListDunks", listObject);
				result.Add("TeamPlayer", _strTeamPlayer);
				result.Add("StarsPlayer", _nStarsPlayer.ToString());
				result.Add("TimePlayed", _fTimePlayed.ToString());
				return result;
			}
			
			/// <summary>
			/// The totals are parsed as integers, and their string forms are regenerated from them.
			/// </summary>
			public void deserialize(SimpleJSON.JSONClass obj)
			{
				SimpleJSON.JSONClass dunkStats = new SimpleJSON.JSONClass();
				_nFinalScore = obj["FinalScore"].AsInt;
				_nFinalCredits = obj["FinalCredits"].AsInt;
				SimpleJSON.JArray listObject = obj["ListDunks"].AsArray;
				for(int i=0;i<NUM_DUNKS;++i)
				{
					_aDunkStats[i].deserialize(listObject[i].AsObject);
				}
				_strFinalScore = _nFinalScore.ToString();
				_strFinalCredits = _nFinalCredits.ToString();
				_strTeamPlayer = obj["TeamPlayer"].Value;
				_nStarsPlayer = obj["StarsPlayer"].AsInt;
				_fTimePlayed = obj["TimePlayed"].AsFloat;
			}
		}
	}
	
	// ********************************************************************
	// Points feedback message class
	// ********************************************************************
	class PointsFeedbackMessage
	{
		/// <summary>
		/// Update displays a message from _nPoints, _strMessage and _sprite only; the type and
		/// combo level are stored alongside them.
		/// </summary>
		public enum Type
		{
			Points,
			Bonus,
			ComboColoured,
			Message
		}
		
		public PointsFeedbackMessage(Type type, int nPoints, string strMessage, int nComboLevel, Screen_DunkContestHUDBehaviour.FeedbackIcon sprite)
		{
			_type = type;
			_nPoints = nPoints;
			_strMessage = strMessage;
			_nComboLevel = nComboLevel;
			_sprite = sprite;
		}
		
		public Type _type;
		public int _nPoints;
		public string _strMessage;
		public int _nComboLevel;
		public Screen_DunkContestHUDBehaviour.FeedbackIcon _sprite;
	}
}
