/*
 * Runs a three-versus-three last-possession basketball mode. A PlayMaker state machine drives the
 * phases, and this component supplies each state's per-frame logic and the callbacks the graph and
 * the players call. GameReset builds both teams from the tactics screen's step data. Update then
 * dispatches on the active FSM state. In each round, user gestures or random CPU choices become
 * paired attack and defence action codes, or stored codes are replayed; DoPlayerAction plays them
 * out. Shot, pass and block callbacks meet in NotifyActionKeyMomentFinished, which awards points
 * and ends the game on failures, and ExitGame settles bonuses and credits and writes the step back
 * to the tactics screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Audio;
using Framework.PlatformNetwork;
using Framework.Stats;
using Framework.Utils;
using SimpleJSON;

using RalreVio;


/********************************************************************************/
public class BasketballGameLastPossession : BasketballGameShoot
{
	/********************************************************************************/
	/********************************************************************************/
	private void Awake()
	{
		// _ball caches the inspector Ball for the rest of the class. _stepActions starts empty and
		// is filled in GameReset, either with a fresh step or with a stored step for a replay.
		_ball = Ball;
		_stepActions = null;
	}

	/********************************************************************************/
	private void Start()
	{
	}

	/********************************************************************************/
	private void OnEnable()
	{
		// A game only starts once the screen manager exists and is initialised. _bInGame stops a
		// second GameStart when the object is re-enabled while a game is already running.
		if(SingletonComponent<GameScreenManager>.Instance != null && SingletonComponent<GameScreenManager>.Instance.IsInitialized())
		{
			if(!_bInGame)
			{
				NotifyCurrentGame(this);
				// Tutorial mode needs the tutorial flag at index 2 and single-player; multiplayer
				// always runs as a normal game whatever that flag says.
				GameStart(PersistenceManager.Instance.TutorialEnabled[2] && !PersistenceManager.Instance.Multiplayer ? GameMode.Tutorial : GameMode.Game);
			}
		}
	}

	/********************************************************************************/
	private void OnDisable()
	{
		// Disabling during a game tears it down through GameEnd and then switches the camera
		// manager off, the reverse of GameReset, which switches it on.
		if(SingletonComponent<GameScreenManager>.Instance != null && SingletonComponent<GameScreenManager>.Instance.IsInitialized())
		{
			if(_bInGame)
			{
				GameEnd();

				if(SingletonComponent<CameraManager>.Instance)
				{
					SingletonComponent<CameraManager>.Instance.SetEnabled(false);
				}
			}
		}
	}

	/********************************************************************************/
	private void FixedUpdate()
	{
		// Forwards physics-step updates to every player on both teams. The null checks cover
		// frames before GameReset has created the arrays.
		if(_aPlayers != null)
		{
			foreach(BasketballPlayerLastPossession player in _aPlayers)
			{
				player.OnPlayerFixedUpdate();
			}
		}

		if(_aPlayersIA != null)
		{
			foreach(BasketballPlayerLastPossession player in _aPlayersIA)
			{
				player.OnPlayerFixedUpdate();
			}
		}
	}

	/********************************************************************************/
	public const int ATTACKSELECTION_DRIBBLELEFT 	= 0;
	/// <summary>
	/// Attack selection codes stored in _nAttackSelection by the gesture callbacks, by shot
	/// detection in Update and by GetRandomAttackSelection. A value of -1 means no choice yet this
	/// round. ATTACKSELECTION_MAX has the same value as SHOOT.
	/// </summary>
	public const int ATTACKSELECTION_DRIBBLERIGHT 	= 1;
	public const int ATTACKSELECTION_PASS 			= 2;
	public const int ATTACKSELECTION_SHOOT			= 3;
	public const int ATTACKSELECTION_MAX 			= 3;

	/********************************************************************************/
	public enum eDefensiveSelect
	{
		/// <summary>
		/// Per-slot defensive choice read from StepActions._listDefensiveSelections. NONE (-1)
		/// produces no defence code. In attack mode, BuildPlayerActionsFromInput returns this value
		/// cast to int.
		/// </summary>
		NONE = -1,
		INTERCEPT,
		STEAL,
		BLOCK,
		_SIZE
	};

	/********************************************************************************/
	public const int ACTION_NOACTION = -1;
	/// <summary>
	/// Per-round action codes stored in the StepActions lists, one entry per team slot. Attack
	/// codes use 0-9 and defence codes use 20-29, each as a success/fail pair. ACTION_NOACTION (-1)
	/// fills the slots of players who do nothing in that round.
	/// </summary>
	public const int ACTION_ATTACK_DRIBBLELEFT_SUCCESS 		= 0;
	public const int ACTION_ATTACK_DRIBBLELEFT_FAIL 		= 1;
	public const int ACTION_ATTACK_DRIBBLERIGHT_SUCCESS 	= 2;
	public const int ACTION_ATTACK_DRIBBLERIGHT_FAIL 		= 3;
	public const int ACTION_ATTACK_PASSMEDIUM_SUCCESS 		= 4;
	public const int ACTION_ATTACK_PASSMEDIUM_FAIL 			= 5;
	public const int ACTION_ATTACK_PASSFORWARD_SUCCESS 		= 6;
	public const int ACTION_ATTACK_PASSFORWARD_FAIL 		= 7;
	public const int ACTION_ATTACK_SHOOT_SUCCESS 			= 8;
	public const int ACTION_ATTACK_SHOOT_FAIL 				= 9;
	/// <summary>
	/// For steals and intercepts, LEFT and RIGHT choose side index 0 or 1, which DoPlayerAction
	/// passes on to Steal and Intercept.
	/// </summary>
	public const int ACTION_DEFENSE_STEAL_LEFT_SUCCESS 		= 20;
	public const int ACTION_DEFENSE_STEAL_LEFT_FAIL 		= 21;
	public const int ACTION_DEFENSE_STEAL_RIGHT_SUCCESS 	= 22;
	public const int ACTION_DEFENSE_STEAL_RIGHT_FAIL 		= 23;
	public const int ACTION_DEFENSE_INTERCEPT_LEFT_SUCCESS 	= 24;
	public const int ACTION_DEFENSE_INTERCEPT_LEFT_FAIL 	= 25;
	public const int ACTION_DEFENSE_INTERCEPT_RIGHT_SUCCESS	= 26;
	public const int ACTION_DEFENSE_INTERCEPT_RIGHT_FAIL 	= 27;
	public const int ACTION_DEFENSE_BLOCK_SUCCESS 			= 28;
	public const int ACTION_DEFENSE_BLOCK_FAIL				= 29;

	/********************************************************************************/
	public const float POSSESSION_DURATION = 24f;

	/********************************************************************************/
	private const string LAYER_3DSTATIC		 = "3D Static";
	/// <summary>
	/// COMBO_TRAIL is compared with the consecutive-dribble count when the two-dribble combo bonus
	/// is awarded in NotifyActionKeyMomentFinished.
	/// </summary>
	private const int COMBO_TRAIL		 = 2;
	private const int COMBO_FIRE		 = 4;
	private const int COMBO_BLUEFIRE	 = 6;

	/********************************************************************************/
	private const string PLAYMAKER_STATE_INTROANDSETUP	 				= "Intro + Setup";
	/// <summary>
	/// State names must match the PlayMaker graph exactly, because IsCurrentGameState compares them
	/// by string with ActiveStateName.
	/// </summary>
	private const string PLAYMAKER_STATE_WALKIN							= "Walk In";
	private const string PLAYMAKER_STATE_INTROSKIP						= "Intro Skip";
	private const string PLAYMAKER_STATE_EXITGAME						= "Exit Game Last Possession";
	
	/// <summary>
	/// Sent as an FSM event by every path that ends the game: a shot result, a failed dribble or
	/// pass, a block, a finishing dribble, or the possession clock running out.
	/// </summary>
	private const string PLAYMAKER_STATE_GAMEFINISHED					= "Last Possession Game Finished";
	
	/// <summary>
	/// States whose per-frame work Update hands to UpdateGetActionsInput,
	/// UpdatePerformPlayerActions and UpdateDefenderReposition.
	/// </summary>
	private const string PLAYMAKER_STATE_GETACTIONSINPUT				= "Get Actions Input";
	private const string PLAYMAKER_STATE_PERFORMPLAYERACTIONS			= "Perform Player Actions";
	private const string PLAYMAKER_STATE_DEFENDERREPOSITION				= "Defender Reposition";

	/********************************************************************************/
	private const string PLAYMAKER_EVENT_GETACTIONSFINISHED 				= "Get Actions Finished";
	/// <summary>
	/// Raised from code to leave a state once its work is done, so the graph needs transitions with
	/// these exact names.
	/// </summary>
	private const string PLAYMAKER_EVENT_FINISHED			 				= "FINISHED";

	private const string PLAYMAKER_EVENT_SHOTFINISHED					= "Shot Finished";
	private const string PLAYMAKER_EVENT_PERFORMPLAYERACTIONSFINISHED	= "Perform Player Actions Finished";
	private const string PLAYMAKER_EVENT_DEFENDERREPOSITIONFINISHED		= "Defender Reposition Finished";

	/********************************************************************************/
	private const string PLAYMAKER_VAR_GAMEOBJECT_BALL						= "Ball";
	/// <summary>
	/// Names of FSM variables read and written here. "Player Attack" also decides which team
	/// GetActivePlayerLastPossession returns. "Action Index" holds the 1-based round number.
	/// </summary>
	private const string PLAYMAKER_VAR_GAMEOBJECT_PLAYERDEFENSE				= "Player Defense";
	private const string PLAYMAKER_VAR_GAMEOBJECT_PLAYERATTACK				= "Player Attack";
	private const string PLAYMAKER_VAR_BOOL_TUTORIALMODE					= "Tutorial Mode";
	private const string PLAYMAKER_VAR_INT_ACTIONINDEX						= "Action Index";
	private const string PLAYMAKER_VAR_BOOL_ISREPETITION					= "Is Repetition";

	// Camera behaviour names -------------------------------
	private const string CAMERABEHAVIOUR_NEAR	= "Near Camera";
	private const string CAMERABEHAVIOUR_FAR	= "Far Camera";
	private const string CAMERABEHAVIOUR_TV		= "TV Camera";

	// Others -----------------------------------------------
	private const float	TIME_SHOOTANIM_EXITHANDS				= 0.45f;

	/********************************************************************************/
	// Tutorial popups placement rect
	private const int TUTORIALPOPUP_X							= 0;
	private const int TUTORIALPOPUP_Y							= 0;
	private const int TUTORIALPOPUP_WIDTH						= 440;
	private const int TUTORIALPOPUP_HEIGHT						= 500;

	/********************************************************************************/
	private const int		NUMROUNDS 						= 3;
	/// <summary>
	/// GameEnd loops up to this count, while GameReset allocates arrays of three directly, so the
	/// two numbers must stay equal.
	/// </summary>
	private const int		PLAYERS_PER_TEAM						= 3;

	/// <summary>
	/// Team slot indices. A pass target is the chosen slot plus one: _nGoPlayer FIRST_PLAYER sends
	/// the ball to slot 1, and SECOND_PLAYER sends it to slot 2.
	/// </summary>
	private const int FIRST_PLAYER							= 0;
	private const int SECOND_PLAYER							= 1;
	private const int THIRD_PLAYER							= 2;

	/********************************************************************************/
	public InputShootController		InputShootControl;
	public RimBehaviour				Rim;
	public GameObject				CollidersThreePoint;

	/// <summary>
	/// The single ball shared by all six players. Awake copies it into _ball, and GameReset
	/// re-parents it and puts it back at InitialBallPosition.
	/// </summary>
	public BallBehaviour			Ball;
	public Transform				InitialBallPosition;
	public Camera					MainCamera;

	public string[]					CameraBehaviourNames;
	public string					NearCameraBehaviourName;

	public GameObject[]				CameraChangeButtons;
	public GameObject				CameraChangeOnOff;
	
	public GameObject[]				CameraNearSelections;
	public GameObject[]				CameraFarSelections;
	public GameObject[]				CameraTVSelections;

	public Transform				InstancesParent;

	public PlanarReflection			FloorReflection;

	public SpectatorsStadium		Spectators;
	public float					SpectatorsWaveEventDuration;

	public Transform				InitialCameraPos;

	public RuntimeAnimatorController PlayerController;
	public Transform				PlayerDummy;

	public GameObject				PlayerPrefab;
	public string					PlayerLayerName;

	/// <summary>
	/// GameReset indexes both spawn arrays by team slot 0-2, so each needs at least three entries.
	/// </summary>
	public Transform[]				PlayerSpawnLocations;
	public Transform[]              IASpawnLocations;

	public string					PlayerDummyBallHelperName;
	public string					Player3PointFootHelperName;

	public string					AnimShootStateName;

	public bool						UseHandsIKForPick;
	public string					HandLeftIKTargetName;
	public string					HandRightIKTargetName;
	public float					HandMatchAnimStart;
	public float					HandMatchAnimEnd;
	public float					HandMatchAnimEndBack;
	public float					PrepareArmsAnimLength;

	public Screen_LastPossessionHUDBehaviour	HudBehaviour;

	/// <summary>
	/// Display times for queued HUD feedback. The multi duration is used while more messages are
	/// still waiting, and the single duration for the last one.
	/// </summary>
	public float					PointsSingleMsgDuration;
	public float					PointsMultiMsgDuration;

	// Public editor modifier for shot (modifies difficulty)
	public float ShotEasyness;
	public float MinPlayerShotSkillMultiplier;
	public float MaxPlayerShotSkillMultiplier;

	/********************************************************************************/
	private GameObject							_Particle_Hoop_Fire;
	private GameObject							_Particle_Hoop_Blue;
	
	private Screen_LastPossessionTacticsBehaviour	_screenTactics;
	/// <summary>
	/// Actions for the step being played: a fresh object when playing live, or the stored step when
	/// replaying. BuildPlayerActionsFromInput appends one list per round, and ExitGame writes the
	/// object back to the tactics screen.
	/// </summary>
	private Screen_LastPossessionTacticsBehaviour.StepActions _stepActions;

	private PlayMakerFSM 						_fsmGame;

	/// <summary>
	/// _aPlayers holds the user's side and _aPlayersIA the other side, three each, indexed by team
	/// slot. A slot normally marks the same slot on the other team; GetOppositePlayer holds the
	/// exceptions for the active player.
	/// </summary>
	private BasketballPlayerLastPossession[]			_aPlayers;
	private BasketballPlayerLastPossession[] 		_aPlayersIA;

	/// <summary>
	/// Slot (0-2) of the ball handler on the attacking team. A successful pass moves it to slot 1
	/// or 2. GetActivePlayerLastPossession chooses the team through the FSM attack variable.
	/// </summary>
	private int									_nActivePlayerIndex;

	private CameraLastPossessionBehaviour			_camNearBehaviour;

	private bool 								_bGamePaused;
	private bool								_bGameStarted;
	private bool								_bGameFinished;

	private ShotDifficulty						_currentDifficulty;

	/// <summary>
	/// True from OnShotBegin until OnShotResult. UpdatePerformPlayerActions will not end the
	/// actions phase while the ball is in the air.
	/// </summary>
	private bool								_bBallInAir;

	private BallBehaviour						_ball;

	/// <summary>
	/// Stats for both sides in entries 0 and 1 (see _nPlayerResultIndex). They are carried from
	/// step to step through CopyFrom and handed to _stepActions on exit.
	/// </summary>
	private ResultStats							_resultStats;

	/// <summary>
	/// Holds both sides' stats as a two-element struct array. Because PlayerStats is a struct,
	/// every change must be written through _stats[i] in place, as the methods here do; changing a
	/// copy held in a local variable would leave the array unchanged.
	/// </summary>
	public class ResultStats
	{
		public PlayerStats[] _stats;
		public ResultStats()
		{
			// new leaves each struct zeroed with null strings. Reset then sets the display strings
			// to "0" so the HUD never reads null.
			_stats = new PlayerStats[2];
			_stats[0].Reset();
			_stats[1].Reset();
		}

		public void Reset()
		{
			_stats[0].Reset();
			_stats[1].Reset();
		}

		public void CopyFrom(ResultStats stats)
		{
			// Copies counters and final figures but sets _fTimePlayed to 0, so each step restarts
			// its 24-second clock while scores keep adding up. The display strings are rebuilt
			// from the copied numbers.
			for(int i = 0; i < 2; i++)
			{
				_stats[i]._nPoints = stats._stats[i]._nPoints;
				_stats[i]._nShots = stats._stats[i]._nShots;
				_stats[i]._nDribblings = stats._stats[i]._nDribblings;
				_stats[i]._nPasses = stats._stats[i]._nPasses;
				_stats[i]._nBlocks = stats._stats[i]._nBlocks;
				_stats[i]._nIntercepts = stats._stats[i]._nIntercepts;
				_stats[i]._nSteals = stats._stats[i]._nSteals;
				_stats[i]._nFinalScore = stats._stats[i]._nFinalScore;
				_stats[i]._nFinalCredits = stats._stats[i]._nFinalCredits;
				_stats[i]._fTimePlayed = 0f;
				_stats[i]._strFinalScore = _stats[i]._nFinalScore.ToString();
				_stats[i]._strFinalCredits = _stats[i]._nFinalCredits.ToString();
			}
		}

		public void deserialize(JSONClass obj)
		{
			// Expects a "ListResults" array with at least two objects, in the order serialize
			// writes them.
			JArray listResults = obj["ListResults"].AsArray;
			_stats[0].deserialize(listResults[0].AsObject);
			_stats[1].deserialize(listResults[1].AsObject);
		}

		public JSONClass serialize()
		{
			// Writes both entries in index order under "ListResults", the shape deserialize reads
			// back.
			JArray jsonList = new JArray();

			jsonList.Add(_stats[0].serialize());
			jsonList.Add(_stats[1].serialize());
			
			JSONClass json = new JSONClass();
			json.Add("ListResults", jsonList);
			return json;
		}

		/// <summary>
		/// _nPoints counts game points (2 or 3 per basket) and is shown as the P1/P2 score.
		/// _nFinalScore is the larger reward score that ExitGame turns into credits.
		/// </summary>
		public struct PlayerStats
		{
			public void Reset()
			{
				_strFinalScore = "0";
				_strFinalCredits = "0";
				
				_nPoints = 0;
				_nShots = 0;
				_nDribblings = 0;
				_nPasses = 0;
				_nBlocks = 0;
				_nIntercepts = 0;
				_nSteals = 0;
				_fTimePlayed = 0;
			}
			
			public string _strFinalScore;
			public string _strFinalCredits;
				
			public int _nPoints;
			public int _nShots;
			public int _nDribblings;
			public int _nPasses;
			public int _nBlocks;
			public int _nIntercepts;
			public int _nSteals;
			public int _nFinalScore;
			public int _nFinalCredits;
			public float _fTimePlayed;
			public JSONClass serialize()
			{
				JSONClass json = new JSONClass();

				// Every value is written as a string and read back with AsInt or AsFloat in
				// deserialize. The two display strings are not stored; they are rebuilt from the
				// numbers on load.
				json.Add("Points", _nPoints.ToString());
				json.Add("Shots", _nShots.ToString());
				json.Add("Dribblings", _nDribblings.ToString());
				json.Add("Passes", _nPasses.ToString());
				json.Add("Blocks", _nBlocks.ToString());
				json.Add("Intercepts", _nIntercepts.ToString());
				json.Add("Steals", _nSteals.ToString());
				json.Add("FinalCredits", _nFinalCredits.ToString());
				json.Add("FinalScore", _nFinalScore.ToString());
				json.Add("TimePlayed", _fTimePlayed.ToString());
				return json;
			}
			public void deserialize(JSONClass obj)
			{
				// Restores every counter, then rebuilds the two display strings from the loaded
				// numbers so they match.
				_nPoints = obj["Points"].AsInt;
				_nShots = obj["Shots"].AsInt;
				_nDribblings = obj["Dribblings"].AsInt;
				_nPasses = obj["Passes"].AsInt;
				_nBlocks = obj["Blocks"].AsInt;
				_nIntercepts = obj["Intercepts"].AsInt;
				_nSteals = obj["Steals"].AsInt;
				_nFinalCredits = obj["FinalCredits"].AsInt;
				_nFinalScore = obj["FinalScore"].AsInt;
				_fTimePlayed = obj["TimePlayed"].AsFloat;
				_strFinalScore = _nFinalScore.ToString();
				_strFinalCredits = _nFinalCredits.ToString();
			}
		}
	}
	
	/// <summary>
	/// One queued HUD message. _nPoints of -1 marks a text-only message. Update shows only the
	/// points, text and sprite.
	/// </summary>
	private class PointsFeedbackMessage
	{
		public enum Type
		{
			Points,
			Bonus,
			ComboColoured,
			Message,
		};

		/**********************************************/
		public PointsFeedbackMessage(PointsFeedbackMessage.Type type, int nPoints, string strMessage, int nComboLevel, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage sprite)
		{
			_type = type;
			_nPoints = nPoints;
			_strMessage = strMessage;
			_nComboLevel = nComboLevel;
			_sprite = sprite;
		}

		/**********************************************/
		public PointsFeedbackMessage.Type _type = PointsFeedbackMessage.Type.Points;
		public int _nPoints;
		public string _strMessage;
		public int _nComboLevel = 0;
		public Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage _sprite;
	};
	/// <summary>
	/// The queue is cleared at each shot result, so the shot's own message shows at once. The timer
	/// is how long the current message stays before the next one is dequeued or the HUD is cleared.
	/// </summary>
	private Queue<PointsFeedbackMessage>		_queuePointsFeedbackMessages;
	private float								_fNextQueueFeedbackMessageTimer;
	/// <summary>
	/// Counts down in Update and is held at zero. When it is zero and the tutorial screen is
	/// hidden, the HUD blink flags are switched off.
	/// </summary>
	private float 								_fTutorialBlinkElementsTimer;
	
	/// <summary>
	/// Set by GameStart and cleared by GameEnd. OnEnable and OnDisable check it to avoid a double
	/// start or end, and IsGameRunning reports it.
	/// </summary>
	private bool								_bInGame;

	private BasketballPlayerLastPossession						_playerLastShot;

	private bool								_bCameraChangeState;

	/// <summary>
	/// Rises while shot input is held, capped at 1.5, and falls after release. The HUD clamps it to
	/// at most 1, so the extra headroom keeps the bar fully opaque for a moment after release.
	/// </summary>
	private float								_fShotStrengthBarAlphaTimer = 0f;

	/// <summary>
	/// Seconds left with player colliders switched off after a missed shot. Update switches them
	/// back on once it reaches zero.
	/// </summary>
	private float								_fColliderOffTimer;

	/// <summary>
	/// The input collider's state, saved when camera selection opens and restored when it closes.
	/// </summary>
	private bool								_bCameraPauseInputEnabled = false;

	/// <summary>
	/// _bActionSelected stops OnGetActionsInput from building a round's actions twice.
	/// _bActionProcessed false marks a round whose shot still has to be played before the input
	/// state finishes.
	/// </summary>
	private bool								_bActionSelected;
	private bool								_bActionProcessed;
	/// <summary>
	/// Set by EnableShotMode while the user may shoot. Update clears it when the active player
	/// reaches the shot state before ball release.
	/// </summary>
	private bool 								_bWaitingForShotInput;
	
	/// <summary>
	/// Attack choice for the round, -1 until a gesture callback or shot detection sets it.
	/// _fAttackPrecision is the success chance for dribbles and passes, and _nGoPlayer is the pass
	/// target.
	/// </summary>
	private int									_nAttackSelection;
	private float								_fAttackPrecision;
	private int									_nGoPlayer;

	/// <summary>
	/// Defender to move after a successful dribble that does not end the possession. Null means
	/// nobody moves, and the FSM is told to continue straight away.
	/// </summary>
	private BasketballPlayerLastPossession										_defenderToReposition;

	/// <summary>
	/// Static, so the count covers every instance and every game in the running session.
	/// </summary>
	private static int _staticSessionGamesPlayed = 0;

	/// <summary>
	/// Which ResultStats entry the local side writes to: 0 for a multiplayer challenger or a
	/// single-player attack, otherwise 1. The opponent's steals, intercepts and blocks go to the
	/// other entry.
	/// </summary>
	private int _nPlayerResultIndex;

	/// <summary>
	/// Seconds spent in the perform-actions state. The state cannot finish before more than one
	/// second has passed.
	/// </summary>
	private float								_fTimerCurrentActions;
	/// <summary>
	/// Streak of successful dribbles, and its highest value this game. Any other key moment resets
	/// the streak.
	/// </summary>
	private int									_nMaxConsecutiveDribblings;
	private int									_nConsecutiveDribblings;
	/// <summary>
	/// _nRoundMainAction is the attack code DoPlayerAction last ran this round, or -1 at round
	/// start. NotifyActionKeyMomentFinished scores and ends the game from it, and
	/// _bRoundMainActionSuccess decides which team gets victory animations.
	/// </summary>
	private int									_nRoundMainAction;
	private bool								_bRoundMainActionSuccess;
	/// <summary>
	/// _bLastActionStarted stops the possession clock from ending the game once the third round's
	/// actions are under way. _bBallBlocked ends the game at the next key moment.
	/// </summary>
	private bool								_bLastActionStarted;
	private bool								_bBallBlocked;
	/********************************************************************************/
	public override void GameStart(GameMode eGameMode)
	{
		// Counted before the reset, so GetSessionGamesPlayed already includes the game being
		// started.
		_staticSessionGamesPlayed++;
		
		// GameReset must come first: it fetches _fsmGame, which the next lines write to.
		GameReset();
		
		// Restores normal speed in case a pause or camera-selection mode left the time scale at
		// zero.
		Time.timeScale = 1;
		// Tutorial mode is stored in the FSM, and GetGameMode reads it back from there rather than
		// from a field.
		_fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_TUTORIALMODE).Value = (eGameMode == GameMode.Tutorial);
		_fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_ISREPETITION).Value = IsRepetition();
		
		// SoundFX ------------------------------------
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndSpectatorsLoop,GlobalParams._sndChannelSpectatorsBackground, false, null, true );
		
		// AppStatsManager ---------------------------- 
		if(IsRepetition())
		{
			// Analytics counts replays and new games separately, each as a total and per user.
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Repetitiones comenzadas", "Total", 1);
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Repetitiones comenzadas", "Usuario " + GetUserName(), 1);
		}
		else
		{
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos comenzados", "Total", 1);
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos comenzados", "Usuario " + GetUserName(), 1);
		}
		
		_bInGame = true;
	}
	
	/********************************************************************************/
	public override void GameReset()
	{
		// The camera manager must be switched on and must rescan the scene cameras before
		// GetCameraBehaviour is asked for the near behaviour further down.
		SingletonComponent<CameraManager>.Instance.SetEnabled(true);
		SingletonComponent<CameraManager>.Instance.EnumerateSceneCameras();
		
		_fsmGame = GetComponent<PlayMakerFSM>();

		// Stop then Start restarts the FSM from its start state. RestartOnEnable is saved around
		// Stop and put back, so the restart leaves that setting as it was.
		bool bPrevRestartOnEnable = _fsmGame.Fsm.RestartOnEnable;
		//ported to fsm 1.9
		_fsmGame.Fsm.Stop();
		_fsmGame.Fsm.RestartOnEnable = bPrevRestartOnEnable;
		_fsmGame.Fsm.Start();

		// The tactics screen holds every step's actions, team slots and results; this class reads
		// and writes them through it.
		_screenTactics = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.TacticsLastPossession).GetComponent<Screen_LastPossessionTacticsBehaviour>();

		// Single-player always plays as the challenger side. In multiplayer, the side depends on
		// whether the local user is the challenge's challenger.
		bool bIsChallenge = true;
		if(PersistenceManager.Instance.Multiplayer)
		{
			bIsChallenge = SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger);
		}

		Debug.Log("Game Reset with step = " + _screenTactics.GetSelectedStep() + ": " + _screenTactics.GetSelectedMode());
		if(!IsRepetition())
		{
			_stepActions = new Screen_LastPossessionTacticsBehaviour.StepActions();
			// Even step numbers are credited to the challenger: step 2 gives true, and steps 1 and
			// 3 give false.
			_stepActions._bSourceIsChallenger = (_screenTactics.GetCurrentStep() & 1) == 0;
			_stepActions._nStep = _screenTactics.GetCurrentStep();

			if(PersistenceManager.Instance.Multiplayer)
			{
				// Team slots are filled only on step 1; later steps take team names and stars from
				// the stored step 0.
				if(_stepActions._nStep == 1)
				{
					_screenTactics.FillSlots(bIsChallenge, _stepActions);
				}

				_screenTactics.FillAttackPositions(bIsChallenge, _stepActions);
				_screenTactics.FillSlotIndices(bIsChallenge, _stepActions);
				
				// Copies the opponent's slot indices from the most recently stored step, so each
				// side keeps the lineup the other side chose.
				Screen_LastPossessionTacticsBehaviour.StepActions stepConverseActions = _screenTactics.GetStepActions(_screenTactics.GetNumStepActions() - 1);
				if(bIsChallenge)
				{
					_stepActions._listChallengedSlotIndices = stepConverseActions._listChallengedSlotIndices;
				}
				else
				{
					_stepActions._listChallengerSlotIndices = stepConverseActions._listChallengerSlotIndices;
				}
			}
			else
			{
				if(_stepActions._nStep == 1)
				{
					// Single-player: CPU slots are created on step 1, then a random CPU round for
					// the current mode. Attack positions are filled when the user attacks;
					// otherwise defensive selections are written into the latest stored step
					// rather than into _stepActions.
					_screenTactics.GenerateRandomCPUSlots(_stepActions);
				}

				_screenTactics.GenerateRandomCPURound(_stepActions, _screenTactics.GetCurrentMode());
				_screenTactics.FillSlotIndices(bIsChallenge, _stepActions);

				if(_screenTactics.GetCurrentMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
				{
					_screenTactics.FillAttackPositions(bIsChallenge, _stepActions);
				}
				else
				{
					_screenTactics.FillDefensiveSelections(bIsChallenge, _screenTactics.GetStepActions(_screenTactics.GetNumStepActions() - 1));
				}
			}
		}
		else
		{
			// A replay reuses the stored step unchanged, so its action lists already hold every
			// round and no new entries are added.
			_stepActions = _screenTactics.GetStepActions(_screenTactics.GetSelectedStep());
			Debug.Log("Playing replay step " + _screenTactics.GetSelectedStep());
		}

		_aPlayers = new BasketballPlayerLastPossession[3];
		// Team names and stars come from step 0 for the challenger side and from step 1 for the
		// challenged side, or from the current actions when only one step is stored so far.
		Screen_LastPossessionTacticsBehaviour.StepActions challengedActions = _screenTactics.GetNumStepActions() == 1 ? _stepActions : _screenTactics.GetStepActions(1);

		// Teams
		List<string> teamNames = bIsChallenge ? _screenTactics.GetStepActions(0)._listChallengerSlotsTeamNames : challengedActions._listChallengedSlotsTeamNames;
		List<int> teamStars = bIsChallenge ? _screenTactics.GetStepActions(0)._listChallengerSlotsStars : challengedActions._listChallengedSlotsStars;

		List<int> playerIndices = bIsChallenge ? _stepActions._listChallengerSlotIndices : _stepActions._listChallengedSlotIndices;

		for(int nPlayerIdx = 0; nPlayerIdx < 3; ++nPlayerIdx)
		{
			// Slot indices choose which of the team's slots take the court. Stars are 1-based, so
			// a star value of 1 selects Players[0].
			BasketballPlayerDesc playerDesc = TeamsData.Instance.getTeam(teamNames[playerIndices[nPlayerIdx]]).Players[teamStars[playerIndices[nPlayerIdx]] - 1];

			// Create Controller -----------------------------------------------------
			BasketballPlayerControllerLastPossession controller = new BasketballPlayerControllerLastPossession();

			// Create Player Game Object ---------------------------------------------
			string teamName = teamNames[playerIndices[nPlayerIdx]];

			GameObject playerGo = BasketballPlayer.InstantiatePlayer(
				TeamsData.Instance.getTeam(teamName).Players[teamStars[playerIndices[nPlayerIdx]] - 1],
				TeamsData.Instance.getTeam(teamName),
				PlayerSpawnLocations[nPlayerIdx].position,
				PlayerSpawnLocations[nPlayerIdx].rotation);

			playerGo.transform.parent = InstancesParent;
			playerGo.GetComponent<Animator>().runtimeAnimatorController = PlayerController;

			GameObjectUtils.SetLayerRecursively(playerGo, LayerMask.NameToLayer(PlayerLayerName));

			// Slot 0 of the user's team is registered as the FSM's attacker or defender, depending
			// on the selected mode.
			if(nPlayerIdx == 0)
			{
				_fsmGame.FsmVariables.GetFsmGameObject(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack ? PLAYMAKER_VAR_GAMEOBJECT_PLAYERATTACK : PLAYMAKER_VAR_GAMEOBJECT_PLAYERDEFENSE).Value = playerGo;
			}

			// Own-side players are created as BasketballTeamSide.Own and get the user input
			// delegates; the other side gets no input delegates.
			_aPlayers[nPlayerIdx] = new BasketballPlayerLastPossession(playerGo, controller, playerDesc, this, BasketballTeamSide.Own, nPlayerIdx);
			_aPlayers[nPlayerIdx].SetShotAnimationStateName(AnimShootStateName);
			_aPlayers[nPlayerIdx].SetAnimShotPrepareArmsDuration(PrepareArmsAnimLength);

			controller.SetupInputDelegates(InputShootControl);
			_aPlayers[nPlayerIdx].OnPlayerStart();
			// Players start without the dummy ball. OnWalkIn gives the real ball to slot 0 of the
			// attacking team.
			_aPlayers[nPlayerIdx].SetPlayerDummyBallEnabled(null, false);

			_aPlayers[nPlayerIdx].SetShotTriggerMode(true);
		}

		_aPlayersIA = new BasketballPlayerLastPossession[3];

		// The opponent uses the mirrored lists: the challenged lists when the user is challenger,
		// and the challenger lists otherwise.
		teamNames = bIsChallenge ? challengedActions._listChallengedSlotsTeamNames : _screenTactics.GetStepActions(0)._listChallengerSlotsTeamNames;
		teamStars = bIsChallenge ? challengedActions._listChallengedSlotsStars : _screenTactics.GetStepActions(0)._listChallengerSlotsStars;

		playerIndices = bIsChallenge ? _stepActions._listChallengedSlotIndices : _stepActions._listChallengerSlotIndices;
		
		for(int nPlayerIdx = 0; nPlayerIdx < 3; ++nPlayerIdx)
		{
			BasketballPlayerDesc playerDesc = TeamsData.Instance.getTeam(teamNames[playerIndices[nPlayerIdx]]).Players[teamStars[playerIndices[nPlayerIdx]] - 1];
			
			// Create Controller -----------------------------------------------------
			BasketballPlayerControllerLastPossession controller = new BasketballPlayerControllerLastPossession();
			
			// Create Player Game Object ---------------------------------------------
			string teamName = teamNames[playerIndices[nPlayerIdx]];

			GameObject playerGo = BasketballPlayer.InstantiatePlayer(
				TeamsData.Instance.getTeam(teamName).Players[teamStars[playerIndices[nPlayerIdx]] - 1], 
				TeamsData.Instance.getTeam(teamName), 
				IASpawnLocations[nPlayerIdx].position,
				IASpawnLocations[nPlayerIdx].rotation);

			playerGo.transform.parent = InstancesParent;
			playerGo.GetComponent<Animator>().runtimeAnimatorController = PlayerController;

			GameObjectUtils.SetLayerRecursively(playerGo, LayerMask.NameToLayer(PlayerLayerName));

			_fsmGame.FsmVariables.GetFsmGameObject(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack ? PLAYMAKER_VAR_GAMEOBJECT_PLAYERDEFENSE : PLAYMAKER_VAR_GAMEOBJECT_PLAYERATTACK).Value = playerGo;

			_aPlayersIA[nPlayerIdx] = new BasketballPlayerLastPossession(playerGo, controller, playerDesc, this, BasketballTeamSide.Other, nPlayerIdx);
			_aPlayersIA[nPlayerIdx].SetShotAnimationStateName(AnimShootStateName);
			_aPlayersIA[nPlayerIdx].SetAnimShotPrepareArmsDuration(PrepareArmsAnimLength);
			_aPlayersIA[nPlayerIdx].OnPlayerStart();
			_aPlayersIA[nPlayerIdx].SetPlayerDummyBallEnabled(null, false);

			_aPlayersIA[nPlayerIdx].SetShotTriggerMode(true);
		}

		// Subscribed on every reset and removed once in GameEnd, so each reset must be followed by
		// GameEnd before the next one, or the handler runs twice.
		InputShootControl.OnShotDragStart += OnUserTap;
		
		// Set reflection cubeMap camera
		FloorReflection.MainCamera = MainCamera;
		
		// Get camera behaviour instance
		_camNearBehaviour = SingletonComponent<CameraManager>.Instance.GetCameraBehaviour(MainCamera, NearCameraBehaviourName) as CameraLastPossessionBehaviour;
		
		// The ball always starts at slot 0, and the flags below clear any state left from an
		// earlier possession.
		_nActivePlayerIndex = 0;

		_bGameCancelled = false;
		_bGameStarted = false;
		_bGameFinished = false;
		_bGamePaused = false;

		_bBallInAir = false;
		
		_bWaitingForShotInput = false;

		_nMaxConsecutiveDribblings = 0;
		_nConsecutiveDribblings = 0;
		_bLastActionStarted = false;
		_bBallBlocked = false;
		
		// HUD --------------------------------
		_queuePointsFeedbackMessages = new Queue<PointsFeedbackMessage>();
		_fNextQueueFeedbackMessageTimer = 0.0f;
		
		// HUD --------------------------------
		_playerLastShot = null;

		// HUD --------------------------------
		_fShotStrengthBarAlphaTimer = 0;

		// HUD --------------------------------
		_bCameraChangeState = false;
		// Camera buttons stay hidden until OnCameraChangeClick opens selection mode.
		for(int i = 0; i < CameraChangeButtons.Length; ++i)
		{
			GameObject go = CameraChangeButtons[i];
			go.SetActive(false);
		}

		// HoopDifficulty ---------------------
		_currentDifficulty = ShotDifficulty.Default * ShotEasyness;
		
		// Rim --------------------------------
		Rim.CreateNet();
		
		// Spectators -------------------------
		Spectators.LocalShirtIndex = TeamsData.Instance.getTeam(PersistenceManager.Instance.Team).PublicType;
		// Spectators wear the shirt type of the team stored in persistence and are rebuilt with
		// flashes and the wave stopped.
		Spectators.GenerateSpectatorObjects(true);
		Spectators.StopCameraFlashes();
		Spectators.StopWave();

		// Ball ---------------------------------
		_ball.ResetBall(InitialBallPosition.transform.position);
		_ball.transform.parent = InstancesParent;
		_ball.renderer.enabled = true;
		_ball.rigidbody.isKinematic = true;
		
		// Set GUI Mode
		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Game);
		}
		
		// Reset Screen values
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = string.Empty;
		HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty;
		HudBehaviour.BlinkMultiplier = false;
		HudBehaviour.BlinkCamera = false;
		
		GlobalParams.EnableSoundFXChannels(true);
		GlobalParams.EnableMusicChannels(true);
		
		// Fresh stats on each reset. Outside replays they are seeded from the previous step's
		// stored results, so step 1 starts from step 0's entry.
		_resultStats = new ResultStats();

		if(!IsRepetition())
		{
			_resultStats.CopyFrom(_screenTactics.GetStepActions(_screenTactics.GetCurrentStep() - 1)._resultStats);
		}

		// Decide which PlayerStats instance to store due to results for each player.
		if(PersistenceManager.Instance.Multiplayer)
		{
			// Multiplayer writes to entry 0 for the challenger and 1 for the challenged.
			// Single-player writes to 0 when attacking and 1 when defending.
			_nPlayerResultIndex = SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger) ? 0 : 1;
		}
		else
		{
			_nPlayerResultIndex = _screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack ? 0 : 1;
		}
	}

	/********************************************************************************/
	public override void GameEnd()
	{
		// ported to fsm 1.9
		bool bPrevRestartOnEnable = _fsmGame.Fsm.RestartOnEnable;
		// Stops the FSM with the same RestartOnEnable save and restore used in GameReset.
		_fsmGame.Fsm.Stop();
		_fsmGame.Fsm.RestartOnEnable = bPrevRestartOnEnable;

		// Each player gives up its input delegates, ends, and has its object destroyed. Slots are
		// then nulled, so a second GameEnd skips them.
		if(_aPlayers != null)
		{
			for(int i = 0; i < PLAYERS_PER_TEAM; ++i)
			{
				if(_aPlayers[i] != null)
				{
					_aPlayers[i].GetController<BasketballPlayerControllerLastPossession>().RemoveInputDelegates(InputShootControl);
					_aPlayers[i].OnPlayerEnd();
					UnityEngine.Object.Destroy(_aPlayers[i].GetPlayerGameObject());
					_aPlayers[i] = null;
				}
			}
		}

		if(_aPlayersIA != null)
		{
			for(int i = 0; i < PLAYERS_PER_TEAM; ++i)
			{
				if(_aPlayersIA[i] != null)
				{
					_aPlayersIA[i].GetController<BasketballPlayerControllerLastPossession>().RemoveInputDelegates(InputShootControl);
					_aPlayersIA[i].OnPlayerEnd();
					UnityEngine.Object.Destroy(_aPlayersIA[i].GetPlayerGameObject());
					_aPlayersIA[i] = null;
				}
			}
		}
		
		RemovePlayers();

		Rim.DestroyNet();
		Spectators.DeleteSpectatorObjects();

		GlobalParams.StopAllSoundChannels(false, true);
		
		// Removes the handler added in GameReset.
		InputShootControl.OnShotDragStart -= OnUserTap;
		
		_bInGame = false;
		
		// Unload references in unused asset bundles
		Resources.UnloadUnusedAssets();
	}

	/********************************************************************************/
	public override GameMode GetGameMode()
	{
		// Reads the tutorial flag GameStart stored in the FSM. It needs _fsmGame, so it is only
		// valid after GameReset.
		return _fsmGame.FsmVariables.GetFsmBool(PLAYMAKER_VAR_BOOL_TUTORIALMODE).Value ? GameMode.Tutorial : GameMode.Game;
	}

	/********************************************************************************/
	public override int     GetSessionGamesPlayed()
	{
		return _staticSessionGamesPlayed;
	}

	/********************************************************************************/
	public override void OnShotBegin(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult)
	{
		// Remembers the shooter for GetShotDifficulty in OnShotResult and marks the ball as in the
		// air, which keeps the actions phase open. Shot input is no longer awaited.
		_playerLastShot = player as BasketballPlayerLastPossession;
		
		_bBallInAir = true;
		
		_bWaitingForShotInput = false;
		
		Debug.Log("OnShotBegin " + shotResult.IsSuccess() + " " + shotResult._shotType);
		
		Spectators.StartCameraFlashes(SpectatorsStadium.FlashMode.LowFrequency);
	}
	
	/********************************************************************************/
	public override void OnShotResult(BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult)
	{
		Debug.Log("OnShotResult");
		
		BasketballPlayerLastPossession playerShoot = player as BasketballPlayerLastPossession;
		
		// Once the ball has landed, UpdatePerformPlayerActions can end the actions phase.
		_bBallInAir = false;
		
		Spectators.StopCameraFlashes();

		// Reset points and HUD feedback queue ---------------------------------------------------------
		_fNextQueueFeedbackMessageTimer = 0;
		// Pending feedback is dropped and the timer zeroed, so the shot's message replaces it at
		// once.
		_queuePointsFeedbackMessages.Clear();

		if(shotResult.IsSuccess())
		{
			// For a shot, the key-moment handler only plays ending animations; this method does
			// the shot scoring.
			NotifyActionKeyMomentFinished();

			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndSpectatorsCheer[UnityEngine.Random.Range(0, GlobalParams._asndSpectatorsCheer.Length) ], GlobalParams._sndChannelSpectatorsReaction, false, null );

			int nShotPoints = 0;
			// Three points when the active player's feet are on the three-point colliders,
			// otherwise two.
			if(GetActivePlayerLastPossession().CheckIfFeetPositionIs3Pointer(CollidersThreePoint))
			{
				nShotPoints = 3;
			}
			else
			{
				nShotPoints = 2;
			}

			// Calculate shot points
			int nFirePoints = 0;
			int points = 0;

			// Reward score by shot type, two-pointer/three-pointer: board 1500/2500, rim
			// 3500/5500, clean 8000/10000. A clean three adds 10000 to _nFinalScore and 3 to
			// _nPoints; any other success type adds game points but no reward score.
			if(shotResult._shotType == BallBehaviour.ShotType.Success_Board || shotResult._shotType == BallBehaviour.ShotType.Success_BoardRim)
			{
				points = (nShotPoints == 3) ? 2500 : 1500;
				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, points, Localization.Get("_FEEDBACK_SHOT"), 0, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1 ));
			}
			else if(shotResult._shotType == BallBehaviour.ShotType.Success_Rim)
			{
				points = ((nShotPoints == 3) ? 5500 : 3500);
				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, points, Localization.Get("_FEEDBACK_SHOT"), 0, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1 ));
			}
			else if(shotResult._shotType == BallBehaviour.ShotType.Success_Clean)
			{
				points = ((nShotPoints == 3) ? 10000 : 8000);
				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, points, Localization.Get("_FEEDBACK_CLEAN_SHOT"), 0, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.ConsecutiveBalls1 ));
			}

			// To the scoreboard, directly on score
			Spectators.StartExcitement(2, 3, 2);

			_resultStats._stats[_nPlayerResultIndex]._nFinalScore += points + nFirePoints;
			_resultStats._stats[_nPlayerResultIndex]._nPoints += nShotPoints;
			_resultStats._stats[_nPlayerResultIndex]._nShots++;
			
			// Two-pointers restart the orange hoop fire and three-pointers the blue one, each with
			// the fire sound.
			if(nShotPoints == 2)
			{
				if(_Particle_Hoop_Fire == null)
				{
					_Particle_Hoop_Fire = GameObject.Find("FX_BasketFire");
				}

				_Particle_Hoop_Fire.SetActive(false);
				_Particle_Hoop_Fire.SetActive(true);

				// Play FX on sndChannelGameFX overlapping
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndFireShoot, GlobalParams._sndChannelGameFX, false, null );
			}
			else if(nShotPoints == 3)
			{
				if(_Particle_Hoop_Blue == null)
				{
					_Particle_Hoop_Blue = GameObject.Find("FX_BasketFireBlue");
				}
				
				_Particle_Hoop_Blue.SetActive(false);
				_Particle_Hoop_Blue.SetActive(true);

				// Play FX on GameFX channel overlapping
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndFireShoot, GlobalParams._sndChannelGameFX, false, null );
			}
			// A made shot ends the game just as a miss does below; there is no further round after
			// a shot.
			_bGameFinished = true;

			_fsmGame.SendEvent(PLAYMAKER_STATE_GAMEFINISHED);
			// Play FX on GameFX channel overlapping
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null );
		}
		else
		{
			NotifyActionKeyMomentFinished();

			// Disable fire effects in hands and in basketball
			if(playerShoot.HasBallAttachedToHand())
			{
				BallEffect[] effects = playerShoot.GetBallAttachedToHand().GetComponents<BallEffect>();
				foreach(BallEffect effect in effects)
				{
					if(effect.IsEffectEnabled())
					{
						effect.StopEffect();
					}
				}
			}

			BallEffect[] ballEffects = _ball.GetComponents<BallEffect>();
			foreach(BallEffect effect in ballEffects)
			{
				if(effect.IsEffectEnabled())
				{
					effect.StopEffect();
				}
			}
			
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndSpectatorsFail[UnityEngine.Random.Range(0, GlobalParams._asndSpectatorsFail.Length) ], GlobalParams._sndChannelSpectatorsReaction, false, null );

			// Game has finished, fail!
			_bGameFinished = true;
			
			_fsmGame.SendEvent(PLAYMAKER_STATE_GAMEFINISHED);
			
			// A lateral miss wider than the difficulty's lateral limit for a rim success shows the
			// HUD direction-fail effect. For example, a deviation x of -0.3 against a limit of 0.2
			// triggers it.
			if(Mathf.Abs(shotResult._v2Deviation.x) > GetShotDifficulty(_playerLastShot)._fMaxInputLateralRimSuccess)
			{
				HudBehaviour.TriggerDirectionFailEffect();
			}
			
			// Play FX on GameFX channel overlapping
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null );

			// Player colliders stay off for two seconds; Update's countdown switches them back on.
			_fColliderOffTimer = 2f;
			EnablePlayerColliders(false);
		}
		
		// Call default implementation in class
		DefaultHandleShot(player, rim, ball, shotResult);
	}

	/********************************************************************************/
	public override ShotDifficulty GetShotDifficulty(BasketballPlayer player)
	{
		// Only horizontal distance counts; the height difference to the rim is dropped.
		Vector3 v3Distance = player.GetPlayerGameObject().transform.position - Rim.transform.position;
		v3Distance.y = 0f;
		float fDistanceToHoop = v3Distance.magnitude;
	
		float fDistanceModifier = 1f;
		// Beyond 6 units the factor falls by 0.2 per unit past 5 and is clamped to 0.1-1: 7 units
		// gives 0.6. At 6 or less it is 0.8 plus up to 5: 6 units gives 0.8, and 3 units gives
		// 3.3. Both branches meet at 0.8 at 6 units.
		if(fDistanceToHoop > 6f)
		{
			fDistanceModifier = (1f - (fDistanceToHoop - 5f) * 0.2f);
			fDistanceModifier = Mathf.Clamp(fDistanceModifier, 0.1f, 1f);
		}
		else
		{
			fDistanceModifier = 0.8f + (1f - (fDistanceToHoop / 6f)) * 5f;
		}

		// Before the first round starts or after the game has ended, distance has no effect.
		if(!_bGameStarted || _bGameFinished)
		{
			fDistanceModifier = 1f;
		}
			
		// The result is the base difficulty times the shooter's skill factor (0-1) times the
		// distance factor.
		return _currentDifficulty * GetPlayerShotSkillModifier(player) * fDistanceModifier;
	}
	
	/********************************************************************************/
	public override void OnShotBlocked()
	{
		// A block is a key moment; the code ends the game there through _bBallBlocked.
		NotifyActionKeyMomentFinished();
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndPassCath[0], GlobalParams._sndChannelGameFX, false, null );
		// The crowd cheers only when the user is defending, since the block then goes the user's
		// way.
		if(_screenTactics.GetSelectedMode() != Screen_LastPossessionTacticsBehaviour.Mode.Attack)
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndSpectatorsCheer[UnityEngine.Random.Range(0, GlobalParams._asndSpectatorsCheer.Length) ], GlobalParams._sndChannelSpectatorsReaction, false, null );
		}
	}

	/********************************************************************************/
	public override void OnPassIntercepted()
	{
		NotifyActionKeyMomentFinished();
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndPassCath[0], GlobalParams._sndChannelGameFX, false, null );
		// When the user defends, an interception is cheered; when the user attacks, it is booed.
		if(_screenTactics.GetSelectedMode() != Screen_LastPossessionTacticsBehaviour.Mode.Attack)
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndSpectatorsCheer[UnityEngine.Random.Range(0, GlobalParams._asndSpectatorsCheer.Length) ], GlobalParams._sndChannelSpectatorsReaction, false, null );
		}
		else
		{
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndSpectatorsFail[UnityEngine.Random.Range(0, GlobalParams._asndSpectatorsFail.Length) ], GlobalParams._sndChannelSpectatorsReaction, false, null );
		}
	}
	
	/********************************************************************************/
	public override void OnPassReceived()
	{
		// A caught pass is a key moment and scores the pass through NotifyActionKeyMomentFinished.
		NotifyActionKeyMomentFinished();
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndPassCath[0], GlobalParams._sndChannelGameFX, false, null );
	}

	/********************************************************************************/
	public override bool IsGameRunning()
	{
		return _bInGame;
	}

	/********************************************************************************/
	public override bool IsGamePaused()
	{
		return _bGamePaused;
	}

	/********************************************************************************/
	public override void TogglePauseGame()
	{
		_bGamePaused = !_bGamePaused;

		if(_bGamePaused)
		{
			// Audio and cloth are stopped before time freezes, and restarted only after the time
			// scale is back to 1.
			GlobalParams.EnableSoundFXChannels(false);
			GlobalParams.EnableMusicChannels(false);
			Rim.EnableCloth(false);

			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos pausados", "Total", 1);
			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos pausados", "Usuario " + GetUserName(), 1);
		}

		Time.timeScale = (_bGamePaused ? 0.0f : 1.0f);

		if(!_bGamePaused)
		{
			GlobalParams.EnableSoundFXChannels(true);
			GlobalParams.EnableMusicChannels(true);
			Rim.EnableCloth(true);
		}

		if(SingletonComponent<CameraManager>.Instance != null)
		{
			// The camera manager's GUI mode follows the pause state.
			SingletonComponent<CameraManager>.Instance.SetGUIMode(_bGamePaused ? CameraManager.GUIMode.Paused : CameraManager.GUIMode.Game);
		}
	}

	/********************************************************************************/
	public override void ExitGame(bool bCancelled)
	{
		_bGameCancelled = bCancelled;

		// A paused game is unpaused first, so audio, cloth and GUI mode are back to normal before
		// the exit work.
		if(_bGamePaused)
		{
			TogglePauseGame();
		}

		// Replays change no results, bonuses or stored actions.
		if(!IsRepetition())
		{
			// Cancelling gives the 25000 bonus to the other side and makes this the last step.
			if(bCancelled)
			{
				// The opponent gets the bonus when the game is cancelled
				_resultStats._stats[_nPlayerResultIndex == 0 ? 1 : 0]._nFinalScore += 25000;
				_stepActions._bIsLastStep = true;
			}
			else if(_screenTactics.GetCurrentStep() == 2)
			{
				// After step 2, a lead in game points ends the match with a 25000 bonus for the
				// leader. A tie leaves the match running into later steps.
				if(_resultStats._stats[0]._nPoints > _resultStats._stats[1]._nPoints)
				{
					_resultStats._stats[0]._nFinalScore += 25000;
					_stepActions._bIsLastStep = true;
				}
				else if(_resultStats._stats[0]._nPoints < _resultStats._stats[1]._nPoints)
				{
					_resultStats._stats[1]._nFinalScore += 25000;
					_stepActions._bIsLastStep = true;
				}
			}
			else if(_screenTactics.GetCurrentStep() == 4)
			{
				// Step 4 always ends the match. The bonus goes to the higher reward score, and
				// nobody gets it on a tie.
				_stepActions._bIsLastStep = true;

				if(_resultStats._stats[0]._nFinalScore > _resultStats._stats[1]._nFinalScore)
				{
					_resultStats._stats[0]._nFinalScore += 25000;
				}
				else if(_resultStats._stats[0]._nFinalScore < _resultStats._stats[1]._nFinalScore)
				{
					_resultStats._stats[1]._nFinalScore += 25000;
				}
			}

			// This stores the same object, not a copy, so the credit and string updates below also
			// reach _stepActions.
			_stepActions._resultStats = _resultStats;

			int nPoints = _resultStats._stats[_nPlayerResultIndex]._nPoints;

			for(int i = 0; i < 2; ++i)
			{
				// Credits are the reward score divided by 173, rounded down: 35000 gives 202. A
				// cancelled game gives neither side any credits.
				_resultStats._stats[i]._nFinalCredits = bCancelled ? 0 : _resultStats._stats[i]._nFinalScore / 173;
				_resultStats._stats[i]._strFinalCredits = _resultStats._stats[i]._nFinalCredits.ToString();
				_resultStats._stats[i]._strFinalScore = _resultStats._stats[i]._nFinalScore.ToString();

				Debug.Log("Final Score " + i + ": " + _resultStats._stats[i]._nFinalScore);
			}

			// AppStatsManager ----------------------------
			if(bCancelled)
			{
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos cancelados", "Total", 1);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos cancelados", "Usuario " + GetUserName(), 1);
			}
			else
			{
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos no cancelados", "Total", 1);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos no cancelados", "Usuario " + GetUserName(), 1);

				// Only a local point total of exactly 21 or 31 is logged as a won game; any other
				// total is logged as lost.
				if(nPoints == 21 || nPoints == 31)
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

		Time.timeScale = 1.0f;

		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Disabled);
		}

		if(GetGameMode() == GameMode.Tutorial)
		{
			GameObject screenTutorial = SingletonComponent<GameScreenManager>.Instance.GetScreen(ACTION_DEFENSE_INTERCEPT_RIGHT_SUCCESS);
			if(screenTutorial.activeSelf)
			{
				SingletonComponent<GameScreenManager>.Instance.CloseScreen(screenTutorial, 1);
			}
		}

		if(!IsRepetition())
		{
			// Results are stored unless the game was cancelled before the match ended. A cancel
			// that makes this the last step still stores them.
			if(!bCancelled || _stepActions._bIsLastStep)
			{
				_screenTactics.SetStepActions(_screenTactics.GetCurrentStep(), _stepActions);
			}

			if(!bCancelled)
			{
				// Only games that were not cancelled are reported to the tactics screen as played.
				_screenTactics.NotifyGamePlayed();
			}

			// In multiplayer, the actions are sent only once the match has reached its last step.
			if(_stepActions._bIsLastStep && PersistenceManager.Instance.Multiplayer)
			{
				_screenTactics.SendLastMultiplayerStepActions(_stepActions._nStep);
			}
		}

		// The HUD handles the return to the menu and is told whether the game was cancelled.
		HudBehaviour.OnExitToMainMenu(bCancelled);
	}

	/********************************************************************************/
	void Update()
	{
		// Nothing runs until GameReset has built both teams.
		if(_aPlayers == null || _aPlayersIA == null)
		{
			return;
		}

		if(_aPlayers != null)
		{
			foreach(BasketballPlayerLastPossession player in _aPlayers)
			{
				player.OnPlayerUpdate();
			}
		}

		if(_aPlayersIA != null)
		{
			foreach(BasketballPlayerLastPossession player in _aPlayersIA)
			{
				player.OnPlayerUpdate();
			}
		}

		if(_bWaitingForShotInput)
		{
			BasketballPlayerLastPossession playerInput = GetActivePlayerLastPossession();
			// While shot input is awaited, reaching the shot state before release counts as
			// choosing to shoot. The input collider is closed so no second shot can start.
			if(playerInput.IsInShotStateBeforeBallRelease())
			{
				_nAttackSelection = ATTACKSELECTION_SHOOT;
				_bWaitingForShotInput = false;
				InputShootControl.collider.enabled = false;
			}
		}

		// The timer only counts down while positive. Colliders are switched on on every frame
		// where it is zero or less, which includes normal play.
		if(_fColliderOffTimer > 0)
		{
			_fColliderOffTimer -= Time.deltaTime;
		}

		if(_fColliderOffTimer <= 0)
		{
			EnablePlayerColliders(true);
		}

		// Timer logic, update Play Time only if still playing, not paused, not finished and not in tutorial popups
		if(_bGameStarted && !_bGameFinished && !TutorialManager.IsTutorialPopupVisible())
		{
			// Only the local side's entry accumulates time, and only while a round is in play and
			// no tutorial popup is showing.
			_resultStats._stats[_nPlayerResultIndex]._fTimePlayed += Time.deltaTime;
			// Past 24 seconds the time is clamped. The clock ends the game only if the third
			// round's actions have not started, so a round-3 shot already under way still plays
			// out to its result.
			if(_resultStats._stats[_nPlayerResultIndex]._fTimePlayed > POSSESSION_DURATION)
			{
				_resultStats._stats[_nPlayerResultIndex]._fTimePlayed = POSSESSION_DURATION;

				if(!_bLastActionStarted)
				{
					// Finish game because Play Time has arrived to the ending
					_bGameFinished = true;

					_fsmGame.SendEvent(PLAYMAKER_STATE_GAMEFINISHED);
					// Play FX on GameFX channel overlapping
					SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null );
				}
			}
		}
		
		// Tutorial blink logic
		if(_fTutorialBlinkElementsTimer > 0)
		{
			_fTutorialBlinkElementsTimer -= Time.deltaTime;
		}
		else
		{
			_fTutorialBlinkElementsTimer = 0;
		}
		
		// Update shot strength bar alpha using input or returning to normal alpha
		bool bShootPressed = false;
		// Holding adds 10 per second, so 0.15 s of holding reaches the 1.5 cap. After release it
		// falls 1 per second, so from the cap the HUD value stays at 1 for 0.5 s before fading.
		if(_aPlayers[_nActivePlayerIndex].GetController<BasketballPlayerControllerLastPossession>().CanShoot() && InputShootControl.IsPressed())
		{
			_fShotStrengthBarAlphaTimer += Time.deltaTime * 10.0f;
			
			if(_fShotStrengthBarAlphaTimer > 1.5f)
			{
				_fShotStrengthBarAlphaTimer = 1.5f;
			}
			
			bShootPressed = true;
		}
		
		if(!bShootPressed)
		{
			_fShotStrengthBarAlphaTimer -= Time.deltaTime;
			
			if(_fShotStrengthBarAlphaTimer < 0)
			{
				_fShotStrengthBarAlphaTimer = 0;
			}
		}
		
		// Per-state work is chosen from the FSM's active state name each frame; the other states
		// need nothing here.
		if(IsCurrentGameState(PLAYMAKER_STATE_WALKIN))
		{
			UpdateWalkIn();
		}
		else if(IsCurrentGameState(PLAYMAKER_STATE_GETACTIONSINPUT))
		{
			UpdateGetActionsInput();
		}
		else if(IsCurrentGameState(PLAYMAKER_STATE_PERFORMPLAYERACTIONS))
		{
			UpdatePerformPlayerActions();
		}
		else if(IsCurrentGameState(PLAYMAKER_STATE_DEFENDERREPOSITION))
		{
			UpdateDefenderReposition();
		}

		// HUD update --------------------------------------------
		GameObject s = SingletonComponent<GameScreenManager>.Instance.GetScreen(ACTION_DEFENSE_INTERCEPT_RIGHT_SUCCESS);
				
		RalreVio.BasketballPlayerLastPossession playerLastPossession = _aPlayers[_nActivePlayerIndex];
		RalreVio.BasketballPlayerControllerLastPossession playerControllerLastPossession = playerLastPossession.GetController<RalreVio.BasketballPlayerControllerLastPossession>();
		
		// The challenger is always shown as Player1 and the challenged as Player2. Single-player
		// pairs the profile name with "CPU".
		if(PersistenceManager.Instance.Multiplayer && SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenger))
		{
			HudBehaviour.Player1Name = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
			HudBehaviour.Player2Name = PersistenceManager.Instance.CurrentChallenge.ChallengedName;
		}
		else if(PersistenceManager.Instance.Multiplayer && SingletonComponent<ApplicationNetwork>.Instance.itsMe(PersistenceManager.Instance.CurrentChallenge.Challenged))
		{
			HudBehaviour.Player1Name = PersistenceManager.Instance.CurrentChallenge.ChallengerName;
			HudBehaviour.Player2Name = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();	
		}
		else
		{
			HudBehaviour.Player1Name = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
			HudBehaviour.Player2Name = "CPU";
		}
		// Never fully transparent: the alpha is clamped between the global minimum and 1.
		HudBehaviour.ShotBarAlpha = Mathf.Clamp(_fShotStrengthBarAlphaTimer, GlobalParams._fMinCenterShotBarAlpha, 1.0f);
		HudBehaviour.Strength = playerControllerLastPossession.GetCurrentStrengthInput();
		HudBehaviour.BuryDifficulty = GetShotDifficulty(playerLastPossession)._fMaxInputNearFarCleanShot;
		HudBehaviour.ScoreDifficulty = GetShotDifficulty(playerLastPossession)._fMaxInputNearFarRimSuccess;
		HudBehaviour.CurrentDirection = playerControllerLastPossession.GetCurrentDirectionInput();
		// Time left on the clock: 10.5 s played shows 13.5.
		HudBehaviour.ChronometerTime = POSSESSION_DURATION - _resultStats._stats[_nPlayerResultIndex]._fTimePlayed;
		// P1/P2 show the game points of entries 0 and 1, while Score shows entry 0's reward score.
		HudBehaviour.P1Score = _resultStats._stats[0]._nPoints;
		HudBehaviour.P2Score = _resultStats._stats[1]._nPoints;
		HudBehaviour.Score = _resultStats._stats[0]._nFinalScore;
			
		// Blinking stops only when the tutorial blink timer has run out and the tutorial screen is
		// hidden.
		if(!s.activeSelf && Mathf.Approximately(_fTutorialBlinkElementsTimer, 0f))
		{
			HudBehaviour.BlinkMultiplier = false;
			HudBehaviour.BlinkCamera = false;
		}
		
		// Update and show Feedback messages -------------------
		if(_queuePointsFeedbackMessages.Count > 0)
		{
			// While messages wait, each new one shows once the timer drops below zero. The
			// duration is chosen before dequeuing, so three queued messages show for the multi,
			// multi, then single duration.
			_fNextQueueFeedbackMessageTimer -= Time.deltaTime;
			if(_fNextQueueFeedbackMessageTimer < 0)
			{
				_fNextQueueFeedbackMessageTimer = (_queuePointsFeedbackMessages.Count > 1) ? PointsMultiMsgDuration : PointsSingleMsgDuration;

				PointsFeedbackMessage pointsMessage = _queuePointsFeedbackMessages.Dequeue();
				HudBehaviour.FeedbackPoints = pointsMessage._nPoints;
				HudBehaviour.FeedbackText = pointsMessage._strMessage;
				HudBehaviour.FeedbackSprite = pointsMessage._sprite;

			}
		}
		else if (_fNextQueueFeedbackMessageTimer > 0)
		{
			// Once the queue is empty, the last message stays until the timer runs out, and then
			// the HUD feedback is cleared.
			_fNextQueueFeedbackMessageTimer -= Time.deltaTime;
			if(_fNextQueueFeedbackMessageTimer <= 0)
			{
				HudBehaviour.FeedbackPoints = -1;
				HudBehaviour.FeedbackText = string.Empty;
				HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty;
				_fNextQueueFeedbackMessageTimer = 0.0f;
			}
		}
	}
	
	/********************************************************************************/
	private void LateUpdate()
	{
		// Late updates are forwarded to every player on both teams after all Update work.
		if(_aPlayers != null)
		{
			foreach(BasketballPlayerLastPossession player in _aPlayers)
			{
				player.OnPlayerLateUpdate();
			}
		}

		if(_aPlayersIA != null)
		{
			foreach(BasketballPlayerLastPossession player in _aPlayersIA)
			{
				player.OnPlayerLateUpdate();
			}
		}
	}

	/********************************************************************************/
	private void UpdateWalkIn()
	{
		// During walk-in, players face the ball carrier or the rim as they arrive.
		MakePlayersLookAtCorrectDirections(false);
	}
	
	/********************************************************************************/
	private void UpdateGetActionsInput()
	{
		MakePlayersLookAtCorrectDirections(false);
		// While actions are chosen, the finish event is sent on every frame this state is active.
		if(_bActionSelected)
		{
			_fsmGame.SendEvent(PLAYMAKER_EVENT_GETACTIONSFINISHED);
		}
	}
	
	/********************************************************************************/
	private void UpdatePerformPlayerActions()
	{
		// The elapsed time feeds the one-second minimum checked at the end.
		_fTimerCurrentActions += Time.deltaTime;
		MakePlayersLookAtCorrectDirections(false);
		bool bAllIdle = true;
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			// A player whose shot animation is in the ball-release window lets the ball go here.
			// If the opponent's recorded action this round is a successful block, the ball goes to
			// the blocker's block position instead and the round counts as failed.
			if(_aPlayers[nPlayerIdx].NeedsToShootBall(0, TIME_SHOOTANIM_EXITHANDS))
			{
				int oppositeAction = GetOppositePlayerAction(_aPlayers[nPlayerIdx], GetCurrentActionsRound());
				if(oppositeAction == ACTION_DEFENSE_BLOCK_SUCCESS)
				{
					_aPlayers[nPlayerIdx].DetachBallAndShootBlocked(GetOppositePlayer(_aPlayers[nPlayerIdx]).GetWorldBlockPosition(), 0.1f);
					_bBallBlocked = true;
					_bRoundMainActionSuccess = false;
				}
				else
				{
					_aPlayers[nPlayerIdx].DetachBallAndShoot();
				}
				_bActionProcessed = true;
			}
		}

		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			// Same release handling for the other side, so CPU and replayed shots are blocked the
			// same way.
			if(_aPlayersIA[nPlayerIdx].NeedsToShootBall(0, TIME_SHOOTANIM_EXITHANDS))
			{
				int oppositeAction = GetOppositePlayerAction(_aPlayersIA[nPlayerIdx], GetCurrentActionsRound());
				if(oppositeAction == ACTION_DEFENSE_BLOCK_SUCCESS)
				{
					_aPlayersIA[nPlayerIdx].DetachBallAndShootBlocked(GetOppositePlayer(_aPlayersIA[nPlayerIdx]).GetWorldBlockPosition(), 0.1f);
					_bBallBlocked = true;
					_bRoundMainActionSuccess = false;
				}
				else
				{
					_aPlayersIA[nPlayerIdx].DetachBallAndShoot();
				}
				_bActionProcessed = true;
			}
		}

		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			if(!_aPlayers[nPlayerIdx].IsIdle())
			{
				bAllIdle = false;
			}
		}

		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			if(!_aPlayersIA[nPlayerIdx].IsIdle())
			{
				bAllIdle = false;
			}
		}

		// Needs all six players idle, no ball in flight and more than one second in the state, so
		// the phase cannot end on the frame the actions start.
		if(bAllIdle && !_bBallInAir && _fTimerCurrentActions > 1f)	// Perform actions can end once no player shoots the ball and no ball is in the air
		{
			_fsmGame.SendEvent(PLAYMAKER_EVENT_PERFORMPLAYERACTIONSFINISHED);
		}
	}
	
	/********************************************************************************/
	private void UpdateDefenderReposition()
	{
		// Ends once the chosen defender has stopped moving. With no defender, OnDefenderReposition
		// has already sent the event.
		if(_defenderToReposition != null && !_defenderToReposition.IsGoingTo())
		{
			_fsmGame.SendEvent(PLAYMAKER_EVENT_DEFENDERREPOSITIONFINISHED);
		}
	}
	
	/********************************************************************************/
	private void OnPrepareGame()
	{
		// Prepare camera
		MainCamera.transform.position = InitialCameraPos.position;
		// The camera is placed at InitialCameraPos and turned to face world forward before the
		// near behaviour is switched on.
		MainCamera.transform.rotation = InitialCameraPos.rotation;
		MainCamera.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_NEAR, true);
	}

	/********************************************************************************/
	private void OnWalkIn()
	{
		// Position players
		for(int i = 0; i < _aPlayers.Length; ++i)
		{
			// The user's side defends or attacks according to the selected mode, and in attack
			// slot 0 takes the ball. The CPU side below takes the opposite role.
			if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Defense)
			{
				_aPlayers[i].EnableDefenseMode(true);
			}
			else
			{
				_aPlayers[i].EnableDefenseMode(false);
				if(i == 0)
				{
					_aPlayers[i].SetAsAttackingPlayerWithBall(_ball.gameObject);
				}
			}

			// Target spots come from the tactics screen for this mode and step, placed relative to
			// the rim; players walk there with GoTo.
			Vector3 v3Position = _screenTactics.GetPlayerFieldPosition(_screenTactics.GetSelectedMode(), _stepActions, i, Rim.transform.position);
			_aPlayers[i].GoTo(v3Position, null);
		}

		
		// The CPU side always uses the opposite mode for its positions.
		Screen_LastPossessionTacticsBehaviour.Mode IAMode = _screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack ? Screen_LastPossessionTacticsBehaviour.Mode.Defense : Screen_LastPossessionTacticsBehaviour.Mode.Attack;
		for(int i = 0; i < _aPlayersIA.Length; ++i)
		{
			if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Defense)
			{
				_aPlayersIA[i].EnableDefenseMode(false);
				if(i == 0)
				{
					_aPlayersIA[i].SetAsAttackingPlayerWithBall(_ball.gameObject);
				}
			}
			else
			{
				_aPlayersIA[i].EnableDefenseMode(true);
			}

			Vector3 v3Position = _screenTactics.GetPlayerFieldPosition(IAMode, _stepActions, i, Rim.transform.position);
			_aPlayersIA[i].GoTo(v3Position, null);
		}

		// Switches to the near camera behaviour as the walk-in starts.
		SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_NEAR, false);

	}

	/********************************************************************************/
	private void OnForceInitialPlayerPositions()
	{
		// Position players
		for(int i = 0; i < _aPlayers.Length; ++i)
		{
			// Same roles as OnWalkIn, but positions are set directly instead of walked to. Facing
			// is then forced with bInitial true.
			if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Defense)
			{
				_aPlayers[i].EnableDefenseMode(true);
			}
			else
			{
				_aPlayers[i].EnableDefenseMode(false);

				if(i == 0)
				{
					_aPlayers[i].SetAsAttackingPlayerWithBall(_ball.gameObject);
				}
			}
			_aPlayers[i].Position = _screenTactics.GetPlayerFieldPosition(_screenTactics.GetSelectedMode(), _stepActions, i, Rim.transform.position);
		}
		
		Screen_LastPossessionTacticsBehaviour.Mode IAMode = _screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack ? Screen_LastPossessionTacticsBehaviour.Mode.Defense : Screen_LastPossessionTacticsBehaviour.Mode.Attack;
		for(int i = 0; i < _aPlayersIA.Length; ++i)
		{
			if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Defense)
			{
				_aPlayersIA[i].EnableDefenseMode(false);
				if(i == 0)
				{
					_aPlayersIA[i].SetAsAttackingPlayerWithBall(_ball.gameObject);
				}
			}
			else
			{
				_aPlayersIA[i].EnableDefenseMode(true);
			}
			_aPlayersIA[i].Position = _screenTactics.GetPlayerFieldPosition(IAMode, _stepActions, i, Rim.transform.position);
		}
		
		MakePlayersLookAtCorrectDirections(true);
	}

	/********************************************************************************/
	private void OnActionsRoundStart()
	{
		// Marks play as started, which the clock, camera changes and shot difficulty depend on,
		// and clears the per-round choices; -1 means no attack choice and no main action yet.
		_bGameStarted = true;
		_bActionSelected = false;
		_bActionProcessed = false;
		_defenderToReposition = null;
		_bRoundMainActionSuccess = false;
		_nAttackSelection = -1;
		_nRoundMainAction = -1;
		HudBehaviour.finishAction();
	}

	/********************************************************************************/
	private int GetRandomAttackSelection(int nActionsRound)
	{
		// CPU attack choice when the user defends. Random.Range(0,3) gives 0, 1 or 2: 0 is a
		// dribble, 1 a pass when one is possible, and 2 a shot or dribble. In round 1 this comes
		// to dribble 1/2, pass 1/3 and shot 1/6.
		if(nActionsRound < 3)
		{
			int nSelection = UnityEngine.Random.Range(0, 3);
			if(nSelection == ATTACKSELECTION_DRIBBLELEFT)
			{
				// Left and right dribbles are equally likely.
				return (UnityEngine.Random.value < 0.5f) ? ATTACKSELECTION_DRIBBLELEFT : ATTACKSELECTION_DRIBBLERIGHT; // Choose one of the two dribbles
			}
			else if(nSelection == 1)
			{

				// Round 1 passes to slot 1 or slot 2 (_nGoPlayer 0 or 1) with equal chance. Round
				// 2 passes to slot 2 unless the ball is already there.
				if(nActionsRound == 1)
				{
					_nGoPlayer = (UnityEngine.Random.value < 0.5f) ? FIRST_PLAYER : SECOND_PLAYER; // Choose pass to one of the first two
					return ATTACKSELECTION_PASS;
				}
				else if(nActionsRound == 2 && _nActivePlayerIndex != THIRD_PLAYER)
				{ // The player is not the last one
					_nGoPlayer = SECOND_PLAYER;
					return ATTACKSELECTION_PASS;
				}
				else
				{ // The player is the last, it can't pass
					// No pass target remains: half the time a shot, otherwise a dribble to either
					// side.
					return (UnityEngine.Random.value < 0.5f) ? (UnityEngine.Random.value < 0.5f) ? ATTACKSELECTION_DRIBBLELEFT : ATTACKSELECTION_DRIBBLERIGHT : ATTACKSELECTION_SHOOT; // Choose one of the two dribbles or a direct shoot
				}
			}
			else
			{
				return (UnityEngine.Random.value < 0.5f) ? (UnityEngine.Random.value < 0.5f) ? ATTACKSELECTION_DRIBBLELEFT : ATTACKSELECTION_DRIBBLERIGHT : ATTACKSELECTION_SHOOT; // Choose one of the two dribbles or a direct shoot
			}
		}
		else
		{
			// From round 3 on there is never a pass.
			return (UnityEngine.Random.value < 0.5f) ? (UnityEngine.Random.value < 0.5f) ? ATTACKSELECTION_DRIBBLELEFT : ATTACKSELECTION_DRIBBLERIGHT : ATTACKSELECTION_SHOOT; // Choose one of the two dribbles or a direct shoot
		}
	}

	/********************************************************************************/
	private int BuildPlayerActionsFromInput(int nPlayerAttackSelection)
	{
		// Build player actions ---------------------------------
		List<int> playerActions = new List<int>();
		// One entry per slot, all NOACTION except the active slot, which gets the attack code in
		// one list and the defence code in the other.
		List<int> playerActionsAttack = new List<int>();
		playerActions.Add(ACTION_NOACTION);
		playerActions.Add(ACTION_NOACTION);
		playerActions.Add(ACTION_NOACTION);

		playerActionsAttack.Add(ACTION_NOACTION);
		playerActionsAttack.Add(ACTION_NOACTION);
		playerActionsAttack.Add(ACTION_NOACTION);
		
		// Defensive choices are read from the previous step's stored actions, at the active slot.
		Screen_LastPossessionTacticsBehaviour.StepActions stepAttack = _screenTactics.GetStepActions(_screenTactics.GetSelectedStep() - 1);
		
		bool bIsSuccess = true;
		
		eDefensiveSelect eDefType = eDefensiveSelect.NONE;
		int nAttackSelection = nPlayerAttackSelection;
		if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
		{
			if(PersistenceManager.Instance.Multiplayer)
			{
				eDefType = stepAttack._listDefensiveSelections[_nActivePlayerIndex];
			}
			else
			{
				eDefType = stepAttack._listDefensiveSelections[_nActivePlayerIndex];
			}
		}
		else
		{
			// In defence mode the CPU's attack is generated here, with precision drawn from 0.5-1.
			// Multiplayer defence is expected only as a replay, and any other case logs an error.
			eDefType = stepAttack._listDefensiveSelections[_nActivePlayerIndex];
			if(PersistenceManager.Instance.Multiplayer)
			{
				Debug.LogError("Defense visualization mode should only be repetition");
			}
			else
			{
				nAttackSelection = GetRandomAttackSelection(GetCurrentActionsRound());
				_fAttackPrecision = UnityEngine.Random.Range(0.5f, 1f);

			}
		}

		int nAttackAction = -1;
		int nDefenseAction = -1;
		if(nAttackSelection == ATTACKSELECTION_DRIBBLELEFT)
		{
			// A steal defence halves the attacker's precision before the success roll: 0.8 becomes
			// 0.4.
			if(eDefType == eDefensiveSelect.STEAL)
			{	// Steal action success probability
				_fAttackPrecision *= 0.5f;
			}

			// The dribble succeeds when a uniform 0-1 roll is at or below the precision.
			bIsSuccess = (UnityEngine.Random.value <= _fAttackPrecision);
			nAttackAction = bIsSuccess ? ACTION_ATTACK_DRIBBLELEFT_SUCCESS : ACTION_ATTACK_DRIBBLELEFT_FAIL;
		}
		else if(nAttackSelection == ATTACKSELECTION_DRIBBLERIGHT)
		{	
			if(eDefType == eDefensiveSelect.STEAL)
			{	// Steal action success probability
				_fAttackPrecision *= 0.5f;
			}
			
			bIsSuccess = (UnityEngine.Random.value <= _fAttackPrecision);
			nAttackAction = bIsSuccess ? ACTION_ATTACK_DRIBBLERIGHT_SUCCESS : ACTION_ATTACK_DRIBBLERIGHT_FAIL;
		}
		else if(nAttackSelection == ATTACKSELECTION_PASS)
		{
			if(eDefType == eDefensiveSelect.STEAL)
			{	// Steal action success probability
				_fAttackPrecision *= 0.5f;
			}

			bIsSuccess = (UnityEngine.Random.value <= _fAttackPrecision);
			// _nGoPlayer FIRST_PLAYER is the medium pass to slot 1; any other target uses the
			// forward codes for slot 2.
			if(_nGoPlayer == FIRST_PLAYER)
			{	// Playing to player 1
				nAttackAction = bIsSuccess ? ACTION_ATTACK_PASSMEDIUM_SUCCESS : ACTION_ATTACK_PASSMEDIUM_FAIL;
			}
			else
			{
				if(GetCurrentActionsRound() == 2 || _nGoPlayer == SECOND_PLAYER)
				{			// Playing to player 2
					nAttackAction = bIsSuccess ? ACTION_ATTACK_PASSFORWARD_SUCCESS : ACTION_ATTACK_PASSFORWARD_FAIL;
				}
				else { Debug.LogError("Can't pass in round 3!"); }					// Can't play to a third player cause in round 3 there is not
			}
		}
		else if(nAttackSelection == ATTACKSELECTION_SHOOT)
		{
			Debug.Log(string.Empty + GetActivePlayerLastPossession().CurrentShotResult.IsSuccess() + "  " + GetActivePlayerLastPossession().CurrentShotResult._v2Deviation);

			// Shots do not roll here; they take their outcome from the active player's already
			// computed CurrentShotResult.
			bIsSuccess = GetActivePlayerLastPossession().CurrentShotResult.IsSuccess();
			nAttackAction = bIsSuccess ? ACTION_ATTACK_SHOOT_SUCCESS : ACTION_ATTACK_SHOOT_FAIL;
		}
		
		Debug.Log("Defense selection: " + eDefType + " Attack selection: " + nAttackSelection);

		// Defence codes mirror the attack outcome: a successful attack makes the defence fail, and
		// a failed attack makes it succeed.
		if(eDefType == eDefensiveSelect.INTERCEPT)
		{
			if(nAttackSelection == ATTACKSELECTION_PASS)
			{
				BasketballPlayerLastPossession ownPlayer = GetActivePlayerLastPossession();
				BasketballPlayerLastPossession destPlayer = IsMyPlayer(ownPlayer) ? this._aPlayers[_nGoPlayer + 1] : this._aPlayersIA[_nGoPlayer + 1];
				BasketballPlayerLastPossession defPlayer = GetOppositePlayer(ownPlayer);
				
				// The intercept side comes from where the defender stands against the pass line.
				// The plane contains the pass direction and world up, and a positive signed
				// distance selects the LEFT codes.
				Vector3 v3Direction = (destPlayer.Position - ownPlayer.Position).normalized;
				Vector3 v3NormalPassLine = Vector3.Cross(v3Direction, Vector3.up);
				Plane passLine = new Plane(v3NormalPassLine, ownPlayer.Position);
					
				float fSignedDistance = passLine.GetDistanceToPoint(defPlayer.Position);

				if(fSignedDistance > 0)
				{
					nDefenseAction = bIsSuccess ? ACTION_DEFENSE_INTERCEPT_LEFT_FAIL : ACTION_DEFENSE_INTERCEPT_LEFT_SUCCESS;
				}
				else
				{
					nDefenseAction = bIsSuccess ? ACTION_DEFENSE_INTERCEPT_RIGHT_FAIL : ACTION_DEFENSE_INTERCEPT_RIGHT_SUCCESS;
				}
			}
			else
			{
				// Against anything but a pass, an intercept always fails, on a random side.
				nDefenseAction = (UnityEngine.Random.value < 0.5f) ? ACTION_DEFENSE_INTERCEPT_LEFT_FAIL : ACTION_DEFENSE_INTERCEPT_RIGHT_FAIL;
			}
		}
		else if(eDefType == eDefensiveSelect.STEAL)
		{
			if(nAttackSelection == ATTACKSELECTION_DRIBBLELEFT)
			{
				// A left dribble is met by the right-side steal, and a right dribble by the
				// left-side steal.
				nDefenseAction = bIsSuccess ? ACTION_DEFENSE_STEAL_RIGHT_FAIL : ACTION_DEFENSE_STEAL_RIGHT_SUCCESS;
			}
			else if(nAttackSelection == ATTACKSELECTION_DRIBBLERIGHT)
			{
				nDefenseAction = bIsSuccess ? ACTION_DEFENSE_STEAL_LEFT_FAIL : ACTION_DEFENSE_STEAL_LEFT_SUCCESS;
			}
			else
			{
				nDefenseAction = (UnityEngine.Random.value < 0.5f) ? ACTION_DEFENSE_INTERCEPT_LEFT_FAIL : ACTION_DEFENSE_INTERCEPT_RIGHT_FAIL;
			}
		}
		else if(eDefType == eDefensiveSelect.BLOCK)
		{
			// A made shot is blocked half the time, which turns it into a miss. A missed shot
			// always counts as blocked, and any non-shot gets a failed block.
			if(nAttackAction == ACTION_ATTACK_SHOOT_SUCCESS)
			{
				bool bBlockSuccess = UnityEngine.Random.value < 0.5f;
				if(bBlockSuccess)
				{
					nAttackAction = ACTION_ATTACK_SHOOT_FAIL;	// Change action to fail because it's a block
					nDefenseAction = ACTION_DEFENSE_BLOCK_SUCCESS;
				}
				else
				{
					nAttackAction = ACTION_ATTACK_SHOOT_SUCCESS;
					nDefenseAction = ACTION_DEFENSE_BLOCK_FAIL;
				}
			}
			else if(nAttackAction == ACTION_ATTACK_SHOOT_FAIL)
			{
				nDefenseAction = ACTION_DEFENSE_BLOCK_SUCCESS;
			}
			else
			{
				nDefenseAction = ACTION_DEFENSE_BLOCK_FAIL;
			}
		}
		
		playerActionsAttack[_nActivePlayerIndex] = nAttackAction;
		playerActions[_nActivePlayerIndex] = nDefenseAction;

		// One list pair per round, so round r is read later at index r-1. Replays depend on this
		// order.
		_stepActions._listActionsAttackPlayers.Add(playerActionsAttack);	// Always add both actions
		_stepActions._listActionsDefPlayers.Add(playerActions);

		// The value goes back to OnGetActionsInput, which in defence mode compares it with
		// ATTACKSELECTION_SHOOT.
		if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
		{
			return (int)eDefType;	// Return defense action
		}
		else
		{
			return nAttackSelection;	// Return attack action
		}
	}
	
	/********************************************************************************/
	private void OnGetActionsInput()
	{
		// Guards against building a second set of actions if this is entered again in the same
		// round.
		if(_bActionSelected)	// Actions were already chosen
		{
			return;
		}
		
		if(IsRepetition())
		{
			// Check if we should allow player 0 to shoot here and skip OnPerformPlayerActions
			bool bCanPerformShootInAttackerFirst = false;
			// In a replay, a shoot code anywhere in this round's attack list means the shot must
			// be played before the input state ends.
			for(int nActionIdx = 0; nActionIdx < _stepActions._listActionsAttackPlayers[GetCurrentActionsRound() - 1].Count; ++nActionIdx)
			{
				int nActionInRound = _stepActions._listActionsAttackPlayers[GetCurrentActionsRound() - 1][nActionIdx];
				if(nActionInRound == ACTION_ATTACK_SHOOT_FAIL || nActionInRound == ACTION_ATTACK_SHOOT_SUCCESS)
				{
					bCanPerformShootInAttackerFirst = true;
				}
			}


			_bActionSelected = true;			// Action selection will return actions already chosen
			_bActionProcessed = bCanPerformShootInAttackerFirst ? false : true;	// Skip attacker first shoot if there is any
			if(_bActionProcessed)
			{
				_fsmGame.SendEvent(PLAYMAKER_EVENT_GETACTIONSFINISHED);
			}
			else
			{
				// bShots true and bNotShots false: only the round's shoot action runs now; every
				// other action waits for OnPerformPlayerActions.
				PerformPlayerActions(true, false);	// Process all but shooting actions for player 0
			}
		}
		else
		{
			// Wait for player attack input
			if(_screenTactics.GetCurrentMode() == Screen_LastPossessionTacticsBehaviour.Mode.Defense)
			{
				// The -1 is a placeholder, because in defence mode the attack is generated inside.
				int nAttackSelection = BuildPlayerActionsFromInput(-1);
				
				_bActionSelected = true;
				_bActionProcessed = (nAttackSelection == ATTACKSELECTION_SHOOT) ? false : true;	// Choose actions will return actions already chosen
				if(_bActionProcessed)
				{
					_fsmGame.SendEvent(PLAYMAKER_EVENT_GETACTIONSFINISHED);
				}
			}
			else
			{
				// In attack mode nothing is built until a gesture callback or the shot detection
				// in Update sets a selection; until then the round stays unselected.
				if(_nAttackSelection != -1)
				{
					BuildPlayerActionsFromInput(_nAttackSelection);
					if(_nAttackSelection == ATTACKSELECTION_SHOOT)
					{
						_bActionSelected = true;
						_bActionProcessed = false;
					}
					else
					{
						_bActionSelected = true;			// Choose actions will return actions already chosen
						_bActionProcessed = true;
						_fsmGame.SendEvent(PLAYMAKER_EVENT_GETACTIONSFINISHED);
					}
				}
				else
				{
					return;
				}
			}
		
			// As in the replay branch, only shoot codes run here; a round without a shot runs
			// nothing at this point.
			PerformPlayerActions(true, false);	// Process all but shooting actions for player 0
			return;
		}
	}

	/********************************************************************************/
	private const int FAIL_LOW		= 0;
	/// <summary>
	/// These are draw values for the ending animation lists, not animator states.
	/// </summary>
	private const int FAIL_MID		= 1;
	private const int FAIL_HI		= 2;
	private const int VICTORY_LOW	= 0;
	private const int VICTORY_MID	= 1;
	private const int VICTORY_HI	= 2;
	/********************************************************************************/
	private void PlayEndingAnimations()
	{
		// The winning team draws from the victory list and the losing team from the fail list,
		// without putting entries back, so each list needs one entry per player. The fail list
		// holds LOW, MID and one extra random pick of the two.
		List<int> listFailAnimations = new List<int>();
		List<int> listVictoryAnimations = new List<int>();
		
		listVictoryAnimations.Add(VICTORY_LOW);
		listVictoryAnimations.Add(VICTORY_MID);
		listVictoryAnimations.Add(VICTORY_HI);

		listFailAnimations.Add(FAIL_LOW);
		listFailAnimations.Add(FAIL_MID);
		listFailAnimations.Add(UnityEngine.Random.value < 0.5f ? FAIL_LOW : FAIL_MID);
		
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			// The winning side depends on whether the active player belongs to the user and
			// whether the round's main action succeeded.
			if(IsMyPlayer(GetActivePlayerLastPossession()))
			{
				if(_bRoundMainActionSuccess)
				{
					PlayVictoryAnimation(_aPlayers[nPlayerIdx], ref listVictoryAnimations);
				}
				else
				{
					PlayFailAnimation(_aPlayers[nPlayerIdx], ref listFailAnimations);
				}
			}
			else
			{
				if(_bRoundMainActionSuccess)
				{
					PlayFailAnimation(_aPlayers[nPlayerIdx], ref listFailAnimations);
				}
				else
				{
					PlayVictoryAnimation(_aPlayers[nPlayerIdx], ref listVictoryAnimations);
				}
			}
			
		}
		
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			// Mirror of the loop above: the CPU side wins exactly when the user's side loses.
			if(!IsMyPlayer(GetActivePlayerLastPossession()))
			{
				if(_bRoundMainActionSuccess)
				{
					PlayVictoryAnimation(_aPlayersIA[nPlayerIdx], ref listVictoryAnimations);
				}
				else
				{
					PlayFailAnimation(_aPlayersIA[nPlayerIdx], ref listFailAnimations);
				}
			}
			else
			{
				if(_bRoundMainActionSuccess)
				{
					PlayFailAnimation(_aPlayersIA[nPlayerIdx], ref listFailAnimations);
				}
				else
				{
					PlayVictoryAnimation(_aPlayersIA[nPlayerIdx], ref listVictoryAnimations);
				}
			}
			
		}
	}

	/********************************************************************************/
	private void PlayVictoryAnimation(BasketballPlayerLastPossession player, ref List<int> listRandomAnimations)
	{
		// A busy player keeps its current animation and does not use up a list entry.
		if(!player.IsIdle())
		{
			return;
		}
		// Draws a random entry and removes it, so teammates get different poses.
		int nIndex = UnityEngine.Random.Range(0, listRandomAnimations.Count);
		int nVictoryAnim = listRandomAnimations[nIndex];
		listRandomAnimations.RemoveAt(nIndex);
		if(nVictoryAnim == VICTORY_LOW)
		{
			player.ChangeAnimationState(BasketballPlayerLastPossession.AnimationStateLastPossession.VictoryLow);
		}
		else if(nVictoryAnim == VICTORY_MID)
		{
			player.ChangeAnimationState(BasketballPlayerLastPossession.AnimationStateLastPossession.VictoryMid);
		}
		else if(nVictoryAnim == VICTORY_HI)
		{
			player.ChangeAnimationState(BasketballPlayerLastPossession.AnimationStateLastPossession.VictoryHi);
		}
	}

	/********************************************************************************/
	private void PlayFailAnimation(BasketballPlayerLastPossession player, ref List<int> listRandomAnimations)
	{
		// Unlike the victory draw, there is no idle check here, so every losing player takes an
		// entry.
		int nIndex = UnityEngine.Random.Range(0, listRandomAnimations.Count);
		int nFailAnim = listRandomAnimations[nIndex];
		listRandomAnimations.RemoveAt(nIndex);
		if(nFailAnim == FAIL_LOW)
		{
			player.ChangeAnimationState(BasketballPlayerLastPossession.AnimationStateLastPossession.Fail);
		}
		else if(nFailAnim == FAIL_MID)
		{
			player.ChangeAnimationState(BasketballPlayerLastPossession.AnimationStateLastPossession.Fail2);
		}
	}

	/********************************************************************************/
	private bool IsMyPlayer(BasketballPlayerLastPossession player)
	{
		// Matches by reference against the user's array.
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			if(player == _aPlayers[nPlayerIdx])
			{
				return true;
			}
		}
		return false;
	}

	/********************************************************************************/
	private void DoPlayerAction(bool bShots, bool bNotShots, BasketballPlayerLastPossession player, int nAction)
	{
		// The flags split a round into two passes: bShots lets only shoot codes through, and
		// bNotShots lets every other code through. A code the flags do not allow does nothing.
		if(nAction == ACTION_NOACTION)
		{	// Do nothing
		}
		else if(nAction == ACTION_ATTACK_DRIBBLELEFT_SUCCESS && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex]._nDribblings++;
			// A dribble from slot 0 or 1 before round 3 beats the defender and marks the next
			// round's defender for repositioning, using the round number as the slot: round 1
			// moves slot 1. From slot 2, or in round 3, the dribble ends in a dunk.
			if(_nActivePlayerIndex < THIRD_PLAYER && GetCurrentActionsRound() != NUMROUNDS)
			{
				player.Dribble(_ball.gameObject, true, 0f);	// Success
				_defenderToReposition = (_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack) ? _aPlayersIA[GetCurrentActionsRound()] : _aPlayers[GetCurrentActionsRound()];
			}
			else
			{		
				player.DribbleAndDunk(_ball.gameObject, true, 0f);	// Dribble for realistic animation, then dunk for clean shot
			}

			// The key moment later scores this as a success; OnDefenderReposition triggers it.
			_bRoundMainActionSuccess = true;			// Main action success!
			_nRoundMainAction = nAction;

			// Play random sndFeetDribble -------------
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndFeetDribble[ UnityEngine.Random.Range(0, GlobalParams._asndFeetDribble.Length) ], GlobalParams._sndChannelGameFX, false, null );
		}
		else if(nAction == ACTION_ATTACK_DRIBBLELEFT_FAIL && bNotShots)
		{
			// A failed dribble ends the game at the next key moment.
			player.Dribble(_ball.gameObject, false, 0f);	// Fail

			_nRoundMainAction = nAction;
			_bRoundMainActionSuccess = false;

			// Play sndFeetDribble -------------
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndFeetDribble[ UnityEngine.Random.Range(0, 4) ], GlobalParams._sndChannelGameFX, false, null );
		}
		else if(nAction == ACTION_ATTACK_DRIBBLERIGHT_SUCCESS && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex]._nDribblings++;
			if(_nActivePlayerIndex < THIRD_PLAYER && GetCurrentActionsRound() != NUMROUNDS)
			{
				player.Dribble(_ball.gameObject, true, 1);	// Success
				_defenderToReposition = (_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack) ? _aPlayersIA[GetCurrentActionsRound()] : _aPlayers[GetCurrentActionsRound()];
			}
			else
			{
				player.DribbleAndDunk(_ball.gameObject, true, 1);	// Dribble for realistic animation, then dunk for clean shot
			}

			_bRoundMainActionSuccess = true;	// Main action success!
			_nRoundMainAction = nAction;
			
			// Play random sndFeetDribble -------------
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndFeetDribble[ UnityEngine.Random.Range(0, 4) ], GlobalParams._sndChannelGameFX, false, null );
		}
		else if(nAction == ACTION_ATTACK_DRIBBLERIGHT_FAIL && bNotShots)
		{
			player.Dribble(_ball.gameObject, false, 1);	// Fail
				
			_bRoundMainActionSuccess = false;
			_nRoundMainAction = nAction;

			// Play random sndFeetDribble -------------
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._asndFeetDribble[ UnityEngine.Random.Range(0, 4) ], GlobalParams._sndChannelGameFX, false, null );
		}
		else if((nAction == ACTION_ATTACK_PASSMEDIUM_SUCCESS || nAction == ACTION_ATTACK_PASSMEDIUM_FAIL) && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex]._nPasses += (nAction == ACTION_ATTACK_PASSMEDIUM_SUCCESS ? 1 : 0);
			// The medium pass always targets slot 1 of the passer's own team.
			BasketballPlayerLastPossession destPlayer = IsMyPlayer(player) ? _aPlayers[FIRST_PLAYER + 1] : _aPlayersIA[FIRST_PLAYER + 1];
			BasketballPlayerLastPossession defPlayer = GetOppositePlayer(player);
			BasketballPlayerLastPossession.PassResult ePassResult = (nAction == ACTION_ATTACK_PASSMEDIUM_SUCCESS ? BasketballPlayerLastPossession.PassResult.Success : BasketballPlayerLastPossession.PassResult.Fail);
			var oppositeActions = GetOppositePlayerAction(player, GetCurrentActionsRound());
			// The lateral position is 0 for a left-side intercept and 1 otherwise. A successful
			// intercept by the opponent overrides the pass result.
			float fPassLateralPosition = (oppositeActions == ACTION_DEFENSE_INTERCEPT_LEFT_SUCCESS ? 0f : 1f);
			if(oppositeActions == ACTION_DEFENSE_INTERCEPT_LEFT_SUCCESS || oppositeActions == ACTION_DEFENSE_INTERCEPT_RIGHT_SUCCESS)
			{
				ePassResult = BasketballPlayerLastPossession.PassResult.Intercept;
			}
			player.Pass(_ball, destPlayer, defPlayer, fPassLateralPosition, ePassResult);

			// Only a completed pass hands the active slot to the receiver and points the FSM's
			// attacker and defender variables at the new pair.
			_nActivePlayerIndex = (nAction == ACTION_ATTACK_PASSMEDIUM_SUCCESS) ? FIRST_PLAYER + 1 : _nActivePlayerIndex;

			if(nAction == ACTION_ATTACK_PASSMEDIUM_SUCCESS)
			{
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYERATTACK).Value = destPlayer.GetPlayerGameObject();
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYERDEFENSE).Value = GetOppositePlayer(destPlayer).GetPlayerGameObject();
			}

			_bRoundMainActionSuccess = (nAction == ACTION_ATTACK_PASSMEDIUM_SUCCESS);
			_nRoundMainAction = nAction;
		}
		else if((nAction == ACTION_ATTACK_PASSFORWARD_SUCCESS || nAction == ACTION_ATTACK_PASSFORWARD_FAIL) && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex]._nPasses += (nAction == ACTION_ATTACK_PASSFORWARD_SUCCESS ? 1 : 0);
			// The forward pass always targets slot 2 of the passer's own team.
			BasketballPlayerLastPossession destPlayer = IsMyPlayer(player) ? _aPlayers[SECOND_PLAYER + 1] : _aPlayersIA[SECOND_PLAYER + 1];
			BasketballPlayerLastPossession defPlayer = GetOppositePlayer(player);
			BasketballPlayerLastPossession.PassResult ePassResult = (nAction == ACTION_ATTACK_PASSFORWARD_SUCCESS ? BasketballPlayerLastPossession.PassResult.Success : BasketballPlayerLastPossession.PassResult.Fail);
			var oppositeActions = GetOppositePlayerAction(player, GetCurrentActionsRound());
			float fPassLateralPosition = oppositeActions == ACTION_DEFENSE_INTERCEPT_LEFT_SUCCESS ? 0 : 1;
			if(oppositeActions == ACTION_DEFENSE_INTERCEPT_LEFT_SUCCESS || oppositeActions == ACTION_DEFENSE_INTERCEPT_RIGHT_SUCCESS)
			{
				ePassResult = BasketballPlayerLastPossession.PassResult.Intercept;
			}
			player.Pass(_ball, destPlayer, defPlayer, fPassLateralPosition, ePassResult);

			_nActivePlayerIndex = (nAction == ACTION_ATTACK_PASSFORWARD_SUCCESS) ? SECOND_PLAYER + 1 : _nActivePlayerIndex;

			if(nAction == ACTION_ATTACK_PASSFORWARD_SUCCESS)
			{
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYERATTACK).Value = destPlayer.GetPlayerGameObject();
				_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYERDEFENSE).Value = GetOppositePlayer(destPlayer).GetPlayerGameObject();
			}

			_bRoundMainActionSuccess = (nAction == ACTION_ATTACK_PASSFORWARD_SUCCESS);
			_nRoundMainAction = nAction;
		}
		else if((nAction == ACTION_ATTACK_SHOOT_SUCCESS || nAction == ACTION_ATTACK_SHOOT_FAIL) && bShots)
		{
			// Shooting just executes ball animation and then the ball will shoot due to shotResult (below)
			if(!IsPlayerUser(player) || IsRepetition())
			{
				// Ball is instantiated on the player hands -------------------
				_ball.transform.position = player.GetDummyBallTransform().position;
				player.SetPlayerDummyBallEnabled(_ball.gameObject, false);
				player.AttachBallToHand(_ball.gameObject);
				
				player.ChooseShotAnimation(BasketballPlayerLastPossession.ShotType.Normal);
				
				// CPU shots and replays create a random made or missed shot at the current
				// difficulty. A live CPU shot also records its deviation in the step actions.
				BallBehaviour.ShotResult shotResult = nAction == ACTION_ATTACK_SHOOT_SUCCESS ? BasketballPlayerControllerShoot.GetRandomShotSuccess(player, GetShotDifficulty(player), Rim.transform) : BasketballPlayerControllerShoot.GetRandomShotFail(player, GetShotDifficulty(player), Rim.transform);

				if(!IsRepetition())
				{
					_stepActions._fShotLeftRight = shotResult._v2Deviation.x;
					_stepActions._fShotStrength = shotResult._v2Deviation.y;
				}

				// The ball goes from the dummy to the hand first, so Shoot starts from the
				// player's hands.
				player.Shoot(shotResult);
			}
			else
			{
				// A live user shot is played by the user's own input; only its deviation is
				// recorded here.
				_stepActions._fShotLeftRight = GetActivePlayerLastPossession().CurrentShotResult._v2Deviation.x;
				_stepActions._fShotStrength = GetActivePlayerLastPossession().CurrentShotResult._v2Deviation.y;
			}

			_bRoundMainActionSuccess = (nAction == ACTION_ATTACK_SHOOT_SUCCESS);
			_nRoundMainAction = nAction;
		}
		else if(nAction == ACTION_DEFENSE_STEAL_LEFT_SUCCESS && bNotShots)
		{
			// Defensive successes are credited to the entry opposite the local one.
			_resultStats._stats[_nPlayerResultIndex == 0 ? 1 : 0]._nSteals++;
			player.Steal(true, 0);
		}
		else if(nAction == ACTION_DEFENSE_STEAL_LEFT_FAIL && bNotShots)
		{
			player.Steal(false, 0);
		}
		else if(nAction == ACTION_DEFENSE_STEAL_RIGHT_SUCCESS && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex == 0 ? 1 : 0]._nSteals++;
			player.Steal(true, 1);
		}
		else if(nAction == ACTION_DEFENSE_STEAL_RIGHT_FAIL && bNotShots)
		{
			player.Steal(false, 1);
		}
		else if(nAction == ACTION_DEFENSE_INTERCEPT_LEFT_SUCCESS && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex == 0 ? 1 : 0]._nIntercepts++;
			player.Intercept(true, 0);
		}
		else if(nAction == ACTION_DEFENSE_INTERCEPT_LEFT_FAIL && bNotShots)
		{
			player.Intercept(false, 0);
		}
		else if(nAction == ACTION_DEFENSE_INTERCEPT_RIGHT_SUCCESS && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex == 0 ? 1 : 0]._nIntercepts++;
			player.Intercept(true, 1);
		}
		else if(nAction == ACTION_DEFENSE_INTERCEPT_RIGHT_FAIL && bNotShots)
		{
			player.Intercept(false, 1);
		}
		else if(nAction == ACTION_DEFENSE_BLOCK_SUCCESS && bNotShots)
		{
			_resultStats._stats[_nPlayerResultIndex == 0 ? 1 : 0]._nBlocks++;
			player.Block(true, _ball.gameObject);
		}
		else if(nAction == ACTION_DEFENSE_BLOCK_FAIL && bNotShots)
		{	
			player.Block(false, _ball.gameObject);
		}
	}

	/********************************************************************************/
	private void OnPerformPlayerActions()
	{
		// The timer restarts for the one-second minimum, and only non-shot actions run here, since
		// shots were started during action input.
		_fTimerCurrentActions = 0;
		PerformPlayerActions(false, true);
		if(GetCurrentActionsRound() == NUMROUNDS)
		{
			// In round 3, this stops the possession clock from ending the game while the last
			// actions play out.
			_bLastActionStarted = true;
		}
	}

	/********************************************************************************/
	private void OnDefenderReposition()
	{
		// After a successful dribble, the key moment comes when repositioning starts, which awards
		// the dribble's points.
		if(_nRoundMainAction == ACTION_ATTACK_DRIBBLELEFT_SUCCESS || _nRoundMainAction == ACTION_ATTACK_DRIBBLERIGHT_SUCCESS)
		{
			NotifyActionKeyMomentFinished();
		}

		// Reposition ofensive player to attack position and deffensive player to previous opposite player position
		if(_defenderToReposition != null)
		{
			// The marked defender goes to a point 1.5 units from the active player toward the rim,
			// with the rim's height flattened, and then follows the active player's transform.
			float radious = 1.5f;
			Transform playerDefenseTransform = this.GetActivePlayerLastPossession().GetPlayerGameObject().transform;

			Vector3 v3RimPosition = Rim.transform.position;
			v3RimPosition.y = 0;

			Vector3 v3DefenderPosition = playerDefenseTransform.position;
			Vector3 v3Target = v3DefenderPosition + ((v3RimPosition - v3DefenderPosition).normalized * radious);
			_defenderToReposition.GoTo(v3Target, playerDefenseTransform);

			// Move opposite defender position if defender has enough width to exist 
			BasketballPlayerLastPossession ownerPlayerToReposition = GetOppositePlayer(_defenderToReposition);
			Vector3 v3OffenderPosition = ownerPlayerToReposition.Position;

			// The attacker opposite that defender is kept at least 6 units from the plane facing
			// sideways through the active player. At 4 units away, it is moved 2 units along world
			// X, away from the active player's side.
			float fMinDist = (6.0f);	// Min distance twice race radious
			float fDist = Mathf.Abs( new Plane(playerDefenseTransform.right, playerDefenseTransform.position).GetDistanceToPoint(v3OffenderPosition) );
			Debug.Log("Opposite to defender distance " + fDist);
			if(fDist < fMinDist)
			{
				if(v3OffenderPosition.x < v3DefenderPosition.x)
				{
					ownerPlayerToReposition.GoTo(v3OffenderPosition - Vector3.right * (fMinDist - fDist), playerDefenseTransform);
				}
				else
				{
					ownerPlayerToReposition.GoTo(v3OffenderPosition + Vector3.right * (fMinDist - fDist), playerDefenseTransform);
				}
			}
		}
		else
		{
			// With nobody to move, the state finishes straight away.
			_fsmGame.SendEvent(PLAYMAKER_EVENT_DEFENDERREPOSITIONFINISHED);
		}
	}
		
	/********************************************************************************/
	private void PerformPlayerActions(bool bShots, bool bNotShots)
	{
		// In attack mode the user's side plays attack codes and the CPU side defence codes; in
		// defence mode it is the reverse. Both read the current round at index round-1.
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
			{
				DoPlayerAction(bShots, bNotShots, _aPlayers[nPlayerIdx], _stepActions._listActionsAttackPlayers[GetCurrentActionsRound() - 1][nPlayerIdx]);
			}
			else if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Defense)
			{
				DoPlayerAction(bShots, bNotShots, _aPlayers[nPlayerIdx], _stepActions._listActionsDefPlayers[GetCurrentActionsRound() - 1][nPlayerIdx]);
			}
		}
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
			{
				DoPlayerAction(bShots, bNotShots, _aPlayersIA[nPlayerIdx], _stepActions._listActionsDefPlayers[GetCurrentActionsRound() - 1][nPlayerIdx]);
			}
			else if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Defense)
			{
				DoPlayerAction(bShots, bNotShots, _aPlayersIA[nPlayerIdx], _stepActions._listActionsAttackPlayers[GetCurrentActionsRound() - 1][nPlayerIdx]);
			}
		}
	}

	/********************************************************************************/
	private void OnGameLastPossessionFinished()
	{
	}

	/********************************************************************************/
	public void OnCameraChangeClick()
	{
		// Only while a round is in play, the game is not paused, and camera behaviours are
		// configured.
		if(CameraBehaviourNames.Length > 0 && _bGameStarted && !_bGameFinished && !_bGamePaused)
		{
			_bCameraChangeState = !_bCameraChangeState;

			// Stop time and show camera selection
			if(_bCameraChangeState)
			{
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Modo de cambio de cámara", "Total", 1);
				SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Modo de cambio de cámara", "Usuario " + GetUserName(), 1);

				// Save InputShootControl.collider.enabled to fix feedback messages verified true when pausing
				_bCameraPauseInputEnabled = InputShootControl.collider.enabled;
				// Input is closed while selecting, so no touch starts a shot during the frozen
				// time.
				InputShootControl.collider.enabled = false;
			}
			else
			{
				InputShootControl.collider.enabled = _bCameraPauseInputEnabled;
			}

			// Stop time and show or hide pause popup
			if(_bCameraChangeState)
			{
				Rim.EnableCloth(false);
				
				HudBehaviour.FeedbackPoints = -1;
				HudBehaviour.FeedbackText = Localization.Get("_CAMERAS_SELECTION");
				HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty;
				
				bool near = false, far = false, tv = false;

				// The current behaviour decides the HUD sprite and which selection markers light
				// up.
				if(SingletonComponent<CameraManager>.Instance.GetCurrentCameraBehaviour(MainCamera).CameraBehaviourName == CAMERABEHAVIOUR_NEAR)
				{
					HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.CamPOV;
					near = true;
				}
				else if(SingletonComponent<CameraManager>.Instance.GetCurrentCameraBehaviour(MainCamera).CameraBehaviourName == CAMERABEHAVIOUR_FAR)
				{
					HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.CamUP;
					far = true;
				}
				else if(SingletonComponent<CameraManager>.Instance.GetCurrentCameraBehaviour(MainCamera).CameraBehaviourName == CAMERABEHAVIOUR_TV)
				{
					HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.CamTV;
					tv = true;
				}
				
				// Activate the selection markers of the current camera
				foreach(GameObject go in CameraNearSelections)
				{
					go.SetActive(near);
				}
				foreach(GameObject go in CameraFarSelections)
				{
					go.SetActive(far);
				}
				foreach(GameObject go in CameraTVSelections)
				{
					go.SetActive(tv);
				}
				
				CameraChangeOnOff.SetActive(true);
			}
			else
			{
				HudBehaviour.FeedbackPoints = -1;
				HudBehaviour.FeedbackText = string.Empty;
				HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty;
				
				CameraChangeOnOff.SetActive(false);
			}
			
			// Selection mode freezes time like a pause, but does not change _bGamePaused.
			Time.timeScale = (_bCameraChangeState ? 0.0f : 1.0f);
			
			if(!_bCameraChangeState)
			{
				Rim.EnableCloth(true);
			}

			for(int i = 0; i < CameraChangeButtons.Length; ++i)
			{
				GameObject go = CameraChangeButtons[i];

				if(_bCameraChangeState)
				{
					go.SetActive(true);
				}

				if(!_bCameraChangeState)
				{
					// On close, the buttons' rotation tweens are reset and switched on before the
					// buttons are hidden, so they play from the start next time.
					TweenRotation[] tweens = go.GetComponentsInChildren<TweenRotation>();
					foreach(TweenRotation tween in tweens)
					{
						tween.ResetToBeginning();
						tween.enabled = true;
					}
					go.SetActive(false);
				}
			}
		}
	}
		
	/********************************************************************************/
	public void ActivateCamNear()
	{
		SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_NEAR, true);
		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Cambio de cámara (near)", "Total", 1);
		
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = Localization.Get("_POV");
		HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.CamPOV;
		
		// The camera choice is saved to persistence: 0 for near, 1 for far.
		PersistenceManager.Instance.Camera = 0;
		
		foreach(GameObject go in CameraNearSelections)
		{
			go.SetActive(true);
		}
		foreach(GameObject go in CameraFarSelections)
		{
			go.SetActive(false);
		}
		foreach(GameObject go in CameraTVSelections)
		{
			go.SetActive(false);
		}
	}
	
	/********************************************************************************/
	public void ActivateCamFar()
	{
		SingletonComponent<CameraManager>.Instance.ActivateCameraBehaviour(MainCamera, CAMERABEHAVIOUR_FAR, true);
		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Cambio de cámara (far)", "Total", 1);
		
		HudBehaviour.FeedbackPoints = -1;
		HudBehaviour.FeedbackText = Localization.Get("_3PERSON_VIEW");
		HudBehaviour.FeedbackSprite = Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.CamUP;
		
		// Far camera saved as 1, alongside near's 0.
		PersistenceManager.Instance.Camera = 1;
		
		foreach(GameObject go in CameraNearSelections)
		{
			go.SetActive(false);
		}
		foreach(GameObject go in CameraFarSelections)
		{
			go.SetActive(true);
		}
		foreach(GameObject go in CameraTVSelections)
		{
			go.SetActive(false);
		}
	}
	
	/********************************************************************************/
	public void ActivateCamTV()
	{
	}
	
	/********************************************************************************/
	public void OnExitToMenuClick()
	{
		// Warn FSM to jump to exit
		_fsmGame.SendEvent(PLAYMAKER_STATE_EXITGAME);
	}


	/********************************************************************************/
	public int GetCurrentActionsRound()
	{
		// Round number from the FSM, 1-based. Callers index the per-round lists at round-1 and
		// compare it with NUMROUNDS (3).
		return _fsmGame.FsmVariables.GetFsmInt(PLAYMAKER_VAR_INT_ACTIONINDEX).Value;
	}

	public bool IsRepetition()
	{
		// Whether this is a replay is decided by the tactics screen, not stored here.
		return _screenTactics.IsRepetition();
	}
	/********************************************************************************/
	// PRIVATE
	/********************************************************************************/
	private BasketballPlayerLastPossession GetPlayerWithBall()
	{
		// The ball carrier is whoever shows the dummy ball, searched on the user's side first.
		// Returns null while the ball is loose or held in a hand.
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			if(_aPlayers[nPlayerIdx].IsPlayerDummyBallEnabled())
			{
				return _aPlayers[nPlayerIdx];
			}
		}
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			if(_aPlayersIA[nPlayerIdx].IsPlayerDummyBallEnabled())
			{
				return _aPlayersIA[nPlayerIdx];
			}
		}
		return null;
	}

	private void MakePlayersLookAtCorrectDirections(bool bInitial)
	{
		BasketballPlayerLastPossession playerBall = GetPlayerWithBall();
		// With no visible carrier, nobody is turned this frame.
		if(playerBall == null) { return; }

		Vector3 v3PlayerPosition = playerBall.Position;

		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			// Only players standing idle are turned, unless bInitial forces everyone.
			if((!_aPlayers[nPlayerIdx].IsGoingTo() && _aPlayers[nPlayerIdx].IsIdle()) || bInitial)
			{	// Save some bandwith
				Vector3 v3LookAt = v3PlayerPosition;
				// The attacking carrier faces the rim and everyone else faces the carrier. The
				// height is taken from the turning player, so turns stay horizontal.
				if(_screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack && _aPlayers[nPlayerIdx] == playerBall)
				{
					v3LookAt = Rim.transform.position;
				}
				v3LookAt.y = _aPlayers[nPlayerIdx].Position.y;
				// Turning also waits for the active player to be idle, except during walk-in or
				// initial placement.
				if(GetActivePlayerLastPossession().IsIdle() || IsCurrentGameState(PLAYMAKER_STATE_WALKIN) || bInitial)
				{
					_aPlayers[nPlayerIdx].GetPlayerGameObject().transform.LookAt(v3LookAt, Vector3.up);
				}
			}
		}

		// The CPU side attacks exactly when the user defends.
		Screen_LastPossessionTacticsBehaviour.Mode IAMode = _screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack ? Screen_LastPossessionTacticsBehaviour.Mode.Defense : Screen_LastPossessionTacticsBehaviour.Mode.Attack;
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			if((!_aPlayersIA[nPlayerIdx].IsGoingTo() && _aPlayersIA[nPlayerIdx].IsIdle()) || bInitial)
			{	// Save some bandwith
				Vector3 v3LookAt = v3PlayerPosition;
				if(IAMode == Screen_LastPossessionTacticsBehaviour.Mode.Attack && _aPlayersIA[nPlayerIdx] == playerBall)
				{
					v3LookAt = Rim.transform.position;
				}
				v3LookAt.y = _aPlayersIA[nPlayerIdx].Position.y;
				if(GetActivePlayerLastPossession().IsIdle() || IsCurrentGameState(PLAYMAKER_STATE_WALKIN) || bInitial)
				{
					_aPlayersIA[nPlayerIdx].GetPlayerGameObject().transform.LookAt(v3LookAt, Vector3.up);
				}
			}
		}
	}

	public bool IsPlayerUser(BasketballPlayerLastPossession playerLastPossession)
	{
		// Same reference test as IsMyPlayer.
		foreach(BasketballPlayerLastPossession p in _aPlayers)
		{
			if(p == playerLastPossession)
				return true;
		}
		return false;
	}

	/********************************************************************************/
	// GETTERS
	/********************************************************************************/
	public BasketballPlayerLastPossession GetActivePlayerLastPossession()
	{ 
		// An out-of-range slot logs an error and falls back to the CPU side's slot 0.
		if(_nActivePlayerIndex < 0 || _nActivePlayerIndex >= _aPlayers.Length)
		{
			Debug.LogError(" Invalid _nActivePlayerIndex value: " + _nActivePlayerIndex);
			return _aPlayersIA[0];
		}

		// The team at the active slot is the one whose object the FSM's "Player Attack" variable
		// points to.
		if(_fsmGame.FsmVariables.GetFsmGameObject(PLAYMAKER_VAR_GAMEOBJECT_PLAYERATTACK).Value == _aPlayers[_nActivePlayerIndex].GetPlayerGameObject())
		{
			return _aPlayers[_nActivePlayerIndex];
		}
		else
		{
			return _aPlayersIA[_nActivePlayerIndex];
		}
	}

	/********************************************************************************/
	public int GetActivePlayerIdx()  
	{ 
		return _nActivePlayerIndex; 
	}

	/********************************************************************************/
	public BasketballPlayerLastPossession GetOppositePlayer(BasketballPlayerLastPossession player)
	{ 
		// Non-active players mark the same slot on the other team. The active player is matched to
		// the same slot when its slot equals round-1; otherwise slot 1 in round 2 with the ball at
		// slot 0, else slot 2. So round 2 with the ball at slot 0 gives slot 1, and round 3 with
		// the ball at slot 1 gives slot 2.
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			if(_aPlayers[nPlayerIdx] == player)
			{
				if(player == GetActivePlayerLastPossession())
				{
					if(nPlayerIdx == GetCurrentActionsRound() - 1) 
					{ 
						return _aPlayersIA[nPlayerIdx]; 
					}
					else 
					{ 
						if(GetCurrentActionsRound() == 2 && _nActivePlayerIndex == 0)
						{
							return _aPlayersIA[SECOND_PLAYER];	// First deffended player died in round 0
						}
						return _aPlayersIA[THIRD_PLAYER]; 
					}	// For second and third
				}
				else
				{
					return _aPlayersIA[nPlayerIdx];
				}
			}
		}
		
		// The same rule, applied from the CPU side.
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			if(_aPlayersIA[nPlayerIdx] == player)
			{
				if(player == GetActivePlayerLastPossession())
				{
					if(nPlayerIdx == GetCurrentActionsRound() - 1) 
					{ 
						return _aPlayers[nPlayerIdx]; 
					}
					else 
					{ 
						if(GetCurrentActionsRound() == 2 && _nActivePlayerIndex == 0)
						{
							return _aPlayers[SECOND_PLAYER];	// First deffended player died in round 0
						}
						return _aPlayers[THIRD_PLAYER]; 
					}	// For second and third
				}
				else
				{
					return _aPlayers[nPlayerIdx];
				}
			}
		}

		// Null when the player is on neither team.
		return null;
	}

	/********************************************************************************/
	public int GetOppositePlayerIndex(BasketballPlayerLastPossession player)
	{ 
		// Same rule as GetOppositePlayer, but returns the slot number; -1 when the player is on
		// neither team.
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayers.Length; ++nPlayerIdx)
		{
			if(_aPlayers[nPlayerIdx] == player)
			{
				if(player == GetActivePlayerLastPossession())
				{
					if(nPlayerIdx == GetCurrentActionsRound() - 1) 
					{ 
						return nPlayerIdx; 
					}
					else 
					{ 
						if(GetCurrentActionsRound() == 2 && _nActivePlayerIndex == 0)
						{
							return SECOND_PLAYER;	// First deffended player died in round 0
						}
						return THIRD_PLAYER; 
					}	// For second and third
				}
				else
				{
					return nPlayerIdx;
				}
			}
		}
		
		for(int nPlayerIdx = 0; nPlayerIdx < _aPlayersIA.Length; ++nPlayerIdx)
		{
			if(_aPlayersIA[nPlayerIdx] == player)
			{
				if(player == GetActivePlayerLastPossession())
				{
					if(nPlayerIdx == GetCurrentActionsRound() - 1) 
					{ 
						return nPlayerIdx; 
					}
					else 
					{ 
						if(GetCurrentActionsRound() == 2 && _nActivePlayerIndex == 0)
						{
							return SECOND_PLAYER;	// First deffended player died in round 0
						}
						return THIRD_PLAYER; 
					}	// For second and third
				}
				else
				{
					return nPlayerIdx;
				}
			}
		}

		return -1;
	}

	/********************************************************************************/
	private int GetOppositePlayerAction(BasketballPlayerLastPossession player, int nRound)
	{
		// Looks up the other team's code for the round. When the user attacks, the user's
		// opponents hold defence codes; when the user defends, they hold attack codes. For CPU
		// players it is the reverse.
		if(IsPlayerUser(player))
		{
			if(this._screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
			{
				return _stepActions._listActionsDefPlayers[nRound - 1][GetOppositePlayerIndex(player)];
			}
			else
			{
				return _stepActions._listActionsAttackPlayers[nRound - 1][GetOppositePlayerIndex(player)];
			}
		}
		else
		{
			if(this._screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
			{
				return _stepActions._listActionsAttackPlayers[nRound - 1][GetOppositePlayerIndex(player)];
			}
			else
			{
				return _stepActions._listActionsDefPlayers[nRound - 1][GetOppositePlayerIndex(player)];
			}
		}
	}

	/********************************************************************************/
	public int GetPlayerLength()
	{ 
		// The size of the user's array, which GameReset sets to three.
		return _aPlayers.Length; 
	}

	/********************************************************************************/
	public BasketballPlayerLastPossession GetPlayer(int playerIdx) { return _aPlayers[playerIdx]; }

	/********************************************************************************/
	public BasketballPlayerLastPossession GetPlayerIA(int playerIdx) { return _aPlayersIA[playerIdx]; }

	/********************************************************************************/
	public BasketballPlayerLastPossession GetPlayerLastPossessionAttack() 
	{
		// Picks the team by the selected mode, not by who has the ball.
		if(this._screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
		{
			return _aPlayers[_nActivePlayerIndex];
		}
		else
		{
			return _aPlayersIA[_nActivePlayerIndex];
		}
	}
	
	/********************************************************************************/
	public BasketballPlayerLastPossession GetPlayerLastPossessionDefense() 
	{
		if(this._screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
		{
			return _aPlayersIA[_nActivePlayerIndex];
		}
		else
		{
			return _aPlayers[_nActivePlayerIndex];
		}
	}

	/********************************************************************************/
	public BasketballPlayerLastPossession GetPlayerLastPossessionDefense(GameObject go) 
	{
		if(this._screenTactics.GetSelectedMode() == Screen_LastPossessionTacticsBehaviour.Mode.Attack)
		{
			return _aPlayersIA[_nActivePlayerIndex];
		}
		else
		{
			return _aPlayers[_nActivePlayerIndex];
		}
	}

	/********************************************************************************/
	public CameraLastPossessionBehaviour GetCamera() { return _camNearBehaviour; }

	/********************************************************************************/
	public bool IsCurrentGameState(string strState) 
	{ 
		// Returns false before GameReset has fetched the FSM, so Update and tap handling are safe
		// to call early.
		if(_fsmGame == null)
		{
			return false;
		}

		return _fsmGame.ActiveStateName == strState; 
	}

	/********************************************************************************/
	public bool IsBallInAir() { return _bBallInAir; }

	/********************************************************************************/
	public BallBehaviour GetBall()  { return _ball; }

	/********************************************************************************/
	public ResultStats GetFinalResultStats(float t, bool bIsFirstCall, bool bIsLastCall)  
	{ 
		// Null before the first GameReset; otherwise the live stats object that ExitGame also
		// hands to _stepActions.
		if(_resultStats == null)
		{
			return null;
		}

		return _resultStats;
	}

	/********************************************************************************/
	public Screen_LastPossessionTacticsBehaviour.StepActions GetPreviousStepActions()
	{
		// The step before the one selected on the tactics screen; BuildPlayerActionsFromInput
		// reads defensive choices from that same step.
		return _screenTactics.GetStepActions(_screenTactics.GetSelectedStep() - 1);
	}

	/********************************************************************************/
	public Screen_LastPossessionTacticsBehaviour.StepActions GetStepActions()
	{
		return _stepActions;
	}

	/********************************************************************************/
	public Screen_LastPossessionTacticsBehaviour.Mode GetCurrentMode()
	{
		return _screenTactics.GetCurrentMode();
	}

	public override RimBehaviour GetRim() { return Rim; }

	/********************************************************************************/
	public override bool IsPlayerCurrentlyInShotMode(BasketballPlayerShoot player)
	{
		// Gives the same answer for every player: whether shot input is currently awaited.
		return _bWaitingForShotInput;
	}

	/********************************************************************************/
	public float GetPlayerShotSkillModifier(BasketballPlayer player)
	{
		// Maps a shoot skill of 0-100 to 0-1. Mathf.Lerp clamps, so 75 gives 0.75 and 120 gives 1.
		return Mathf.Lerp(0f, 1f, player.GetPlayerDesc().Shoot / 100f);
	}

	/********************************************************************************/
	public void OnUserTap(InputShootController.TouchInputInfo info)
	{
		// A tap during walk-in skips the intro; taps in other states do nothing here.
		if(IsCurrentGameState(PLAYMAKER_STATE_WALKIN))
		{
			_fsmGame.SendEvent(PLAYMAKER_STATE_INTROSKIP);
			return;
		}
	}

	/********************************************************************************/
	public void OnDribblingGestureFinished(float fDirection, float fPrecision)
	{		
		Debug.Log("Dribbling game");

		// A negative direction selects left; zero or positive selects right. OnGetActionsInput
		// then uses the selection.
		this._nAttackSelection = (fDirection < 0 ? ATTACKSELECTION_DRIBBLELEFT : ATTACKSELECTION_DRIBBLERIGHT);
		this._fAttackPrecision = fPrecision;
	}

	/********************************************************************************/
	public void OnPassGestureFinished(int goPlayer, float fPrecision)
	{
		this._nAttackSelection = ATTACKSELECTION_PASS;
		this._fAttackPrecision = fPrecision;
		// goPlayer 0 passes to slot 1, and 1 passes to slot 2.
		this._nGoPlayer = goPlayer;
	}

	public void EnableShotMode()
	{
		// Opens shot input and moves the real ball from the dummy into the active player's hand
		// with the normal shot animation. Update then turns reaching the shot state into the SHOOT
		// selection.
		_bWaitingForShotInput = true;
		InputShootControl.collider.enabled = true;

		BasketballPlayerLastPossession player = GetActivePlayerLastPossession();
		_ball.transform.position = player.GetDummyBallTransform().position;
		player.SetPlayerDummyBallEnabled(_ball.gameObject, false);
		player.AttachBallToHand(_ball.gameObject);
		player.ChooseShotAnimation(BasketballPlayerLastPossession.ShotType.Normal);
	}

	public void NotifyActionKeyMomentFinished()
	{
		Debug.Log("ACTION KEY MOMENT FINISHED ------------------");

		Debug.Log("Main Action = " + _nRoundMainAction + " success " + _bRoundMainActionSuccess);
		// Runs at each round's decisive moment: defender reposition, pass caught or intercepted,
		// shot result or block. It scores, ends the game and updates the dribble streak from
		// _nRoundMainAction.
		int nPoints = 0;
		bool bIsDribbling = false;
		// A successful dribble is worth 2000. When it finishes the possession (slot 2 or round 3),
		// it also scores 2 game points, shows the blue fire and ends the game.
		if(_nRoundMainAction == ACTION_ATTACK_DRIBBLELEFT_SUCCESS || _nRoundMainAction == ACTION_ATTACK_DRIBBLERIGHT_SUCCESS)	// Success dribbling - 2000
		{	
			nPoints = 2000;

			_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, nPoints, Localization.Get("_DRIBLING_SUCCESS_MSG"), -1, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty));
			
			if(_nActivePlayerIndex < THIRD_PLAYER && GetCurrentActionsRound() != NUMROUNDS)
			{
				// Do nothing
			}
			else
			{
				_resultStats._stats[_nPlayerResultIndex]._nPoints += 2;

				_bGameFinished = true;
				_fsmGame.SendEvent(PLAYMAKER_STATE_GAMEFINISHED);
				PlayEndingAnimations();

				if(_Particle_Hoop_Blue == null)
				{
					_Particle_Hoop_Blue = GameObject.Find("FX_BasketFireBlue");
				}
				
				_Particle_Hoop_Blue.SetActive(false);
				_Particle_Hoop_Blue.SetActive(true);
				// Play FX on GameFX channel overlapping
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null );
			}

			bIsDribbling = true;
		}
		else if(_nRoundMainAction == ACTION_ATTACK_DRIBBLELEFT_FAIL || _nRoundMainAction == ACTION_ATTACK_DRIBBLERIGHT_FAIL)	// Failed dribbling, end of game
		{	
			// A failed dribble ends the game with a text-only message, so it scores no points.
			_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Message, -1, Localization.Get("_DRIBLING_FAIL_MSG"), -1, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty));
			
			_bGameFinished = true;
			_fsmGame.SendEvent(PLAYMAKER_STATE_GAMEFINISHED);
			
			PlayEndingAnimations();

			// Play FX on GameFX channel overlapping
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null );
		}
		else if(_nRoundMainAction == ACTION_ATTACK_PASSMEDIUM_SUCCESS || _nRoundMainAction == ACTION_ATTACK_PASSFORWARD_SUCCESS)		// Success passing - 2000
		{
			// Completed passes also score 2000, but reset the dribble streak.
			nPoints = 2000;

			_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, nPoints, Localization.Get("_PASS_SUCCESS_MSG"), -1, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty));
		}
		else if(_nRoundMainAction == ACTION_ATTACK_PASSMEDIUM_FAIL || _nRoundMainAction == ACTION_ATTACK_PASSFORWARD_FAIL)			// Failed passing, end of game
		{	
			_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Message, -1, Localization.Get("_PASS_FAIL_MSG"), -1, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty));
			
			_bGameFinished = true;
			_fsmGame.SendEvent(PLAYMAKER_STATE_GAMEFINISHED);
			
			PlayEndingAnimations();

			// Play FX on GameFX channel overlapping
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null );
		}
		else if(_nRoundMainAction == ACTION_ATTACK_SHOOT_SUCCESS)	// Shot points are done in OnShotResult
		{
			PlayEndingAnimations();
		}
		else if(_nRoundMainAction == ACTION_ATTACK_SHOOT_FAIL)	// Failed shot, done in OnShotResult
		{
			PlayEndingAnimations();
		}

		// Checked after the main action, so a blocked round ends the game whatever the main action
		// was.
		if(_bBallBlocked)
		{
			_bGameFinished = true;
			_fsmGame.SendEvent(PLAYMAKER_STATE_GAMEFINISHED);
			
			PlayEndingAnimations();
			
			// Play FX on GameFX channel overlapping
			SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay( GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null );
		}

		// The streak counts successful dribbles in a row; any other key moment resets it to zero.
		if(bIsDribbling)
		{
			_nConsecutiveDribblings++;
			if(_nConsecutiveDribblings > _nMaxConsecutiveDribblings)
				_nMaxConsecutiveDribblings = _nConsecutiveDribblings;
		}
		else
		{
			_nConsecutiveDribblings = 0;
		}

		// Only scoring moments add reward score and can trigger a combo. Two dribbles in a row
		// give 2000 plus 9500 on the second, and a third in a row gives 2000 plus 9500 again.
		if(nPoints > 0)
		{
			_resultStats._stats[_nPlayerResultIndex]._nFinalScore += nPoints;

			// Consecutive dribbling combos
			if(_nConsecutiveDribblings == COMBO_TRAIL)
			{
				nPoints = 9500;
				_resultStats._stats[_nPlayerResultIndex]._nFinalScore += nPoints;

				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, nPoints, Localization.Get("_DRIBLING_COMBOX2_MSG"), -1, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty));
			}
			else if(_nConsecutiveDribblings == 3)
			{
				nPoints = 9500;
				_resultStats._stats[_nPlayerResultIndex]._nFinalScore += nPoints;
				
				_queuePointsFeedbackMessages.Enqueue(new PointsFeedbackMessage(PointsFeedbackMessage.Type.Points, nPoints, Localization.Get("_DRIBLING_COMBOX3_MSG"), -1, Screen_LastPossessionHUDBehaviour.FeedbackSpriteImage.Empty));
			}
		}
	}

	/********************************************************************************/
	private void ShowTutorialPopup(int x, int y, int width, int height, string strTitleLabel, string strTextLabel)
	{
		// The popup is shown first, and its position and size are then set on the shared instance.
		Screen_PopUp.ShowTutorialPopup(strTitleLabel, strTextLabel);
		Screen_PopUp.Instance.PopUpXPosition = x;
		Screen_PopUp.Instance.PopUpYPosition = y;
		Screen_PopUp.Instance.PopUpWidth = width;
		Screen_PopUp.Instance.PopUpHeight = height;
	}

	private void EnablePlayerColliders(bool bEnabled)
	{
		// Switches the root collider of every player on both teams; both arrays must be filled.
		foreach(BasketballPlayerLastPossession playerGo in _aPlayers)
		{
			playerGo.GetPlayerGameObject().collider.enabled = bEnabled;
		}

		foreach(BasketballPlayerLastPossession playerGo in _aPlayersIA)
		{
			playerGo.GetPlayerGameObject().collider.enabled = bEnabled;
		}
	}

	/********************************************************************************/
	private string GetStatsManagerGameName()
	{
		// Category name for analytics events: challenges with a game event, other multiplayer, the
		// tutorial flag at index 2, or plain play. Multiplayer is checked before the tutorial
		// flag.
		if(PersistenceManager.Instance.Multiplayer)
		{
			if(PersistenceManager.Instance.CurrentChallenge != null && !string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
			{
				return "Juego última posesión torneo";
			}
			else
			{
				return "Juego última posesión multiplayer";
			}
		}

		if(PersistenceManager.Instance.TutorialEnabled[2])
		{
			return "Juego última posesión tutorial";
		}

		return "Juego última posesión";
	}

	/********************************************************************************/
	private string GetUserName()
	{
		// Falls back to "Anonymous" when the network layer has no user name, so the per-user
		// analytics keys are never empty.
		string nameProfile = SingletonComponent<ApplicationNetwork>.Instance.GetUserName();
		if (string.IsNullOrEmpty(nameProfile))
		{
			return "Anonymous";
		}

		return nameProfile;
	}
}
