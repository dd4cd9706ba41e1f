/*
 * Runs a timed three-point round in which the player shoots every ball from a row of carts in
 * order. OnEnable marks a start as pending, and Update calls GameStart once IsReadyToStart allows
 * it. GameReset builds the player, net and balls and hands over the first ball. After that, Update
 * runs the timer, a single shot-rule check per shot, the ball release and the delayed pick of the
 * next ball. OnShotBegin and OnShotResult count the balls in flight and score each shot into
 * ResultStats, which the HUD reads every frame. Once the round is finished and no ball is in the
 * air, ExitGame works out the score and credits, and GotoResults hands over to the HUD. The
 * virtual hooks let a subclass change readiness, the player and the results.
 */
using UnityEngine;
using SimpleJSON;
using Framework.Utils;
using Framework.Audio;
using Framework.Stats;

namespace RalreVio
{
public class BasketballGame3PShootout : BasketballGameShoot
{
	// Carts
	public const int TOTAL_CARTS = 5;
	public const int TOTAL_BALLS_BY_CART = 5;		// the last ball of each cart is the money ball

	// Points
	private const int POINTS_NORMAL_BALL = 1;
	/// <summary>
	/// GetPoints maps a made money ball to 2 points and any other made ball to 1.
	/// </summary>
	private const int POINTS_MONEY_BALL = 2;
	/// <summary>
	/// ExitGame turns points and whole seconds left into the final score, then into credits.
	/// </summary>
	private const int SCORE_BY_POINT = 1000;
	private const int SCORE_BY_SECOND_LEFT = 100;
	private const int SCORE_BY_CREDIT = 195;

	// Shot animation time when the ball leaves the hands
	private const float TIME_SHOOTANIM_EXITHANDS = 0.45f;
	// Time from a ball's release until the player holds the next one
	private const float TIME_PICKNEXTBALL = 0.5f;
	// Time left when the timer starts to tick
	private const float TIME_TIMER_TICK = 5f;

	// Player input
	public InputShootController				InputShootControl;

	// Court shared references (set by editor directly)
	public RimBehaviour						Rim;
	/// <summary>
	/// Indexed from 0 in the same order as CartShotPositions; the balls' CartID is 1-based and
	/// indexes the result table as CartID - 1.
	/// </summary>
	public Cart3PShootoutBehaviour[]		Carts;				// in shooting order, CartID 1 to 5
	public Transform[]						CartShotPositions;	// where the player shoots from, one by cart

	// Instances parent
	public Transform						InstancesParent;

	// Player
	public RuntimeAnimatorController 		PlayerController;
	public Transform						PlayerDummy;
	public string							PlayerLayerName;
	public string							PlayerDummyBallHelperName;
	public string							AnimShootStateName;
	public float							PrepareArmsAnimLength;
	public float							PickBallAnimSpeed;

	// HUD
	public Screen_HUDBehaviour				HudBehaviour;

	// Round params
	public float							RoundDuration;
	/// <summary>
	/// Scales the default difficulty once, in GameReset.
	/// </summary>
	public float							ShotEasyness;

	// State
	protected BasketballPlayerShoot			_player;
	private BasketballPlayerController3PShootout _playerController;
	private ShotDifficulty					_currentDifficulty;
	private ResultStats						_resultStats;
	private GameMode						_eGameMode;
	private bool							_bInGame;
	protected bool							_bStartPending;		// the round starts on an update once the screen is shown
	private bool							_bGamePaused;
	private bool							_bGameFinished;		// no more balls are shot
	private bool							_bGameExited;
	private bool							_bShotChecked;		// the cart rule has been applied to the current shot
	private float							_fPickBallTimer;
	/// <summary>
	/// -1 until the first ball is picked; after that it indexes Carts, and reaching Carts.Length
	/// ends the round.
	/// </summary>
	private int								_nCurrentCart;
	/// <summary>
	/// Incremented in OnShotBegin and decremented in OnShotResult; after the round ends, Update
	/// waits for it to reach 0 before exiting.
	/// </summary>
	private int								_nBallsInAir;
	/// <summary>
	/// The current streak, which any missed shot resets to 0.
	/// </summary>
	private int								_nConsecutive;
	private float							_fTimeLeft;
	/// <summary>
	/// Static, so it counts GameStart calls across every instance during the app session.
	/// </summary>
	static private int						_staticSessionGamesPlayed = 0;

	/*
	 * React to activation/deactivation of the game screen.
	 */
	private void OnEnable()
	{
		// If the screen manager is missing or not initialized, enabling the object schedules no
		// start.
		if (SingletonComponent<GameScreenManager>.Instance != null && SingletonComponent<GameScreenManager>.Instance.IsInitialized())
		{
			// Re-enabling during a running game does not restart it.
			if (_bInGame) return;

			BasketballGame.NotifyCurrentGame(this);
			_bStartPending = true;
		}
	}

	private void OnDisable()
	{
		_bStartPending = false;
		// Disabling the object tears down a running round through GameEnd.
		if (_bInGame)
			GameEnd();
	}

	private void FixedUpdate()
	{
		if ( _player != null )
			_player.OnPlayerFixedUpdate();
	}

	void Update()
	{
		if ( _bStartPending && IsReadyToStart() )
		{
			_bStartPending = false;
			if ( _bInGame )
				GameEnd();
			// Tutorial mode applies only when the tutorial flag for this game type is on and the
			// game is not multiplayer.
			GameStart(PersistenceManager.Instance.TutorialEnabled[(int)GameManager.eGameType._3PShoot] && !PersistenceManager.Instance.Multiplayer ? GameMode.Tutorial : GameMode.Game);
		}

		// There is no player before the first start or after GameEnd, so nothing below runs, the
		// HUD included.
		if ( _player == null )
			return;

		_player.OnPlayerUpdate();

		if ( !_bGameFinished )
		{
			float fTimeLeftBefore = _fTimeLeft;
			_fTimeLeft = Mathf.Max(0f, _fTimeLeft - Time.deltaTime);
			// Adds the time actually removed, so the last frame counts only what was left: with
			// 0.01 s left and a 0.016 s frame, it adds 0.01.
			_resultStats._fTimePlayed += fTimeLeftBefore - _fTimeLeft;

			// Ticks once for each whole second crossed below 5 s: going from 4.02 to 3.99 changes
			// the ceiling from 5 to 4 and plays one tick.
			if ( _fTimeLeft < TIME_TIMER_TICK && Mathf.CeilToInt(_fTimeLeft) != Mathf.CeilToInt(fTimeLeftBefore) )
				SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndTimerTick, GlobalParams._sndChannelGameFX, false, null);

			if ( _fTimeLeft <= 0f )
			{
				// time expired: the ball in hand is not shot
				_playerController.SetCanShoot(false);
				// Only marks the round as finished; the exit comes on a later frame, once every
				// ball still in the air has resolved.
				FinishRound();
			}
			else if ( !_bShotChecked && _player.IsInShotStateBeforeBallRelease() )
			{
				// the corner carts can't bank
				_bShotChecked = true;
				// Recomputes the shot once, before release, with the cart-specific rule; the shot
				// is reissued only if that changes the shot type.
				BallBehaviour.ShotResult shotResult = BasketballPlayerController3PShootout.GetShotResult(_player, GetShotDifficulty(_player), Rim.transform, _player.CurrentShotResult._v2Deviation);
				if ( shotResult._shotType != _player.CurrentShotResult._shotType )
					_player.Shoot(shotResult);
			}
			else if ( _bShotChecked && _player.NeedsToShootBall(0, TIME_SHOOTANIM_EXITHANDS) )
			{
				// Releases the ball TIME_SHOOTANIM_EXITHANDS into the shot animation, re-arms the
				// check for the next shot and starts the pick delay.
				_player.DetachBallAndShoot();
				_bShotChecked = false;
				_fPickBallTimer = TIME_PICKNEXTBALL;
			}
			else if ( _fPickBallTimer > 0f )
			{
				// The next ball is handed over once the delay counts down through zero.
				_fPickBallTimer -= Time.deltaTime;
				if ( _fPickBallTimer <= 0f )
					PickNextBall();
			}
		}
		else if ( !_bGameExited && _nBallsInAir == 0 )
		{
			// Waiting for _nBallsInAir to reach 0 lets the last shots score before the results;
			// _bGameExited keeps the exit from repeating.
			ExitGame(false);
		}

		if ( HudBehaviour != null )
		{
			// The HUD is refreshed on each frame, including while the round waits for balls in
			// flight.
			HudBehaviour.ChronometerTime = _fTimeLeft;
			HudBehaviour.Points = _resultStats._nFinalPoints;
			HudBehaviour.Strength = _playerController.GetCurrentStrengthInput();
			HudBehaviour.updateBalls(_resultStats._listCartResults);
		}
	}

	void LateUpdate()
	{
		if ( _player != null )
			_player.OnPlayerLateUpdate();
	}

	/*
	 * Game initialization and clean up.
	 */
	public override void GameStart( GameMode eGameMode )
	{
		// Counted before the reset, so GetSessionGamesPlayed already includes this game.
		_staticSessionGamesPlayed++;
		_eGameMode = eGameMode;

		GameReset();
		// Restores normal time, since TogglePauseGame sets the scale to 0 while paused.
		Time.timeScale = 1;

		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos comenzados", "Total", 1);

		// Set only after the reset, so OnEnable and OnDisable see a running game only once it is
		// fully built.
		_bInGame = true;
	}

	public override void GameReset()
	{
		// player instantiation
		_playerController = new BasketballPlayerController3PShootout();
		// The player starts at the first cart's spot; PickNextBall positions it again for each
		// cart.
		GameObject player = BasketballPlayer.InstantiatePlayer(GetPlayerDesc(), GetPlayerTeam(), CartShotPositions[0].position, CartShotPositions[0].rotation);
		player.transform.parent = InstancesParent;
		player.GetComponent<Animator>().runtimeAnimatorController = PlayerController;
		GameObjectUtils.SetLayerRecursively(player, LayerMask.NameToLayer(PlayerLayerName));

		_player = CreatePlayer(player, _playerController, GetPlayerDesc());
		_player.SetShotAnimationStateName( AnimShootStateName );
		_player.SetAnimShotPrepareArmsDuration( PrepareArmsAnimLength );
		// Registered here and removed in GameEnd.
		_playerController.SetupInputDelegates( InputShootControl );
		_player.OnPlayerStart();

		// create basket net
		Rim.CreateNet();

		// fill the carts
		foreach ( Cart3PShootoutBehaviour cart in Carts )
		{
			// Deleting before creating keeps a repeated reset from duplicating balls.
			cart.DeleteBalls();
			cart.CreateBalls();
		}

		// variables reset
		_bGameCancelled = false;
		_bGamePaused = false;
		_bGameFinished = false;
		_bGameExited = false;
		// -1 makes the loop in PickNextBall advance to cart 0 and place the player there.
		_nCurrentCart = -1;
		_fPickBallTimer = 0f;
		_nBallsInAir = 0;
		_nConsecutive = 0;
		_fTimeLeft = RoundDuration;
		// This base difficulty is scaled again by the player's Shoot stat in GetShotDifficulty.
		_currentDifficulty = ShotDifficulty.Default * ShotEasyness;
		_resultStats = new ResultStats();

		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Game);
		}

		// sound FX enabled
		GlobalParams.EnableSoundFXChannels( true );
		GlobalParams.EnableMusicChannels( true );

		// Needs the carts filled and _nCurrentCart at -1, both done above.
		PickNextBall();
	}

	public override void GameEnd()
	{
		if ( _player != null )
		{
			// Undoes GameReset's player setup; clearing _player stops the per-frame player calls.
			_playerController.RemoveInputDelegates( InputShootControl );
			_player.OnPlayerEnd();
			Object.Destroy( _player.GetPlayerGameObject() );
			_player = null;
		}

		RemovePlayers();

		// destroy basket net
		Rim.DestroyNet();

		foreach ( Cart3PShootoutBehaviour cart in Carts )
			cart.DeleteBalls();

		// stop all sound channels
		GlobalParams.StopAllSoundChannels(false, true);

		_bInGame = false;

		// clean up textures
		Resources.UnloadUnusedAssets();
	}

	public override BasketballGame.GameMode GetGameMode()
	{
		return _eGameMode;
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
		_nBallsInAir++;
	}

	public override void OnShotResult( BasketballPlayer player, RimBehaviour rim, BallBehaviour ball, BallBehaviour.ShotResult shotResult )
	{
		_nBallsInAir--;

		// BallID is 1-based, so the money ball is the one whose ID equals TOTAL_BALLS_BY_CART,
		// which is 5.
		bool bMoneyBall = ball.BallID == TOTAL_BALLS_BY_CART;
		bool bClean = shotResult._shotType == BallBehaviour.ShotType.Success_Clean;
		// Misses are recorded as Fail in the cart table.
		BasketballGame.ShotResult result = BasketballGame.ShotResult.Fail;

		_resultStats._nShotsAttempted++;
		if ( shotResult.IsSuccess() )
		{
			if ( bMoneyBall )
				result = bClean ? BasketballGame.ShotResult.SuccessSpecialClean : BasketballGame.ShotResult.SuccessSpecial;
			else
				result = bClean ? BasketballGame.ShotResult.SuccessNormalClean : BasketballGame.ShotResult.SuccessNormal;

			_nConsecutive++;
			_resultStats._nMaxConsecutive = Mathf.Max( _nConsecutive, _resultStats._nMaxConsecutive );
			_resultStats._nShotsSuccess++;
			_resultStats._nShotsClean += bClean ? 1 : 0;
			_resultStats._nFinalPoints += GetPoints(result);
		}
		else
		{
			_nConsecutive = 0;
		}

		// Converts the 1-based IDs to indices, so cart 3 ball 5 goes to [2][4].
		_resultStats._listCartResults[ ball.CartID - 1 ][ ball.BallID - 1 ] = result;
	}

	public override ShotDifficulty GetShotDifficulty( BasketballPlayer player )
	{
		// Mathf.Lerp clamps its last argument to 0–1, so a Shoot of 80 gives a factor of 0.8 and a
		// Shoot of 120 gives 1.
		return _currentDifficulty * Mathf.Lerp( 0f, 1f, player.GetPlayerDesc().Shoot / 100f );
	}

	/// <summary>
	/// Blocks, passes and interceptions have no effect in this mode.
	/// </summary>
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

	public override void TogglePauseGame()
	{
		// Pausing disables sound, music and the rim cloth, stops time and logs a stats event;
		// resuming restores the first three.
		_bGamePaused = !_bGamePaused;
		if (_bGamePaused)
		{
			GlobalParams.EnableSoundFXChannels( false );
			GlobalParams.EnableMusicChannels( false );
			Rim.EnableCloth( false );

			SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), "Juegos pausados", "Total", 1);
		}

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
		_bGameFinished = true;
		_bGameExited = true;

		// Unpausing first restores the sound channels and the rim cloth.
		if ( _bGamePaused )
			TogglePauseGame();

		Time.timeScale = 1.0f;

		// final score and credits: points, and time left as bonus
		_resultStats._nTimeBonus = bCancelled ? 0 : Mathf.FloorToInt( _fTimeLeft ) * SCORE_BY_SECOND_LEFT;
		_resultStats._nFinalScore = _resultStats._nFinalPoints * SCORE_BY_POINT + _resultStats._nTimeBonus;
		_resultStats._nFinalCredits = bCancelled ? 0 : _resultStats._nFinalScore / SCORE_BY_CREDIT;
		_resultStats.UpdateStrings();

		SingletonComponent<AppStatsManager>.Instance.NewEvent(GetStatsManagerGameName(), bCancelled ? "Juegos cancelados" : "Juegos no cancelados", "Total", 1);

		if(SingletonComponent<CameraManager>.Instance != null)
		{
			SingletonComponent<CameraManager>.Instance.SetGUIMode(CameraManager.GUIMode.Disabled);
		}

		// In the base class this raises the HUD's exit flag, and the HUD changes screen on its
		// next Update.
		GotoResults( bCancelled );
	}

	public override RimBehaviour GetRim()
	{
		return Rim;
	}

	public override bool IsPlayerCurrentlyInShotMode( BasketballPlayerShoot player )
	{
		// Turns false as soon as the round finishes, even while balls are still in the air.
		return player == _player && !_bGameFinished;
	}

	public ResultStats GetFinalResultStats(float t, bool bIsFirstCall, bool bIsLastCall)
	{
		// Returns the live stats object that ExitGame has filled, not a copy.
		return _resultStats;
	}

	/*
	 * What the head-tracked shootout does its own way
	 */
	protected virtual bool IsReadyToStart()
	{
		// Always ready in the base class; a subclass can hold the pending start back.
		return true;
	}

	protected virtual BasketballPlayerDesc GetPlayerDesc()
	{
		return PersistenceManager.Instance.GetSelectedPlayerDesc();
	}

	protected virtual Team GetPlayerTeam()
	{
		return TeamsData.Instance.getTeam( PersistenceManager.Instance.GetSelectedTeam() );
	}

	protected virtual BasketballPlayerShoot CreatePlayer( GameObject player, BasketballPlayerController3PShootout playerController, BasketballPlayerDesc playerDesc )
	{
		BasketballPlayer3PShootout player3P = new BasketballPlayer3PShootout( player, playerController, playerDesc, this, BasketballTeamSide.Own );
		player3P.SetAnimPickBallSpeed( PickBallAnimSpeed );
		return player3P;
	}

	protected virtual void GotoResults( bool bCancelled )
	{
		HudBehaviour.OnExitToMainMenu( bCancelled );
	}

	/*
	 * Utilities
	 */
	// Takes the front ball of the current cart, or goes to the next cart when it is empty
	private void PickNextBall()
	{
		// Advances while no cart is selected or the current one is empty. Each new cart moves the
		// player to its shot spot, turns it to the rim and passes its CartID to the controller.
		// Running past the last cart finishes the round instead of handing over a ball.
		while ( _nCurrentCart < 0 || Carts[ _nCurrentCart ].GetFrontBall() == null )
		{
			if ( ++_nCurrentCart == Carts.Length )
			{
				FinishRound();
				return;
			}
			_player.Position = CartShotPositions[ _nCurrentCart ].position;
			_player.LookAt( Rim.transform.position );
			_playerController.SetCurrentCart( Carts[ _nCurrentCart ].CartID );
		}

		GameObject goBall = Carts[ _nCurrentCart ].GetFrontBall();
		// The ball leaves the cart before it is attached, so the next GetFrontBall returns the
		// following ball.
		Carts[ _nCurrentCart ].RemoveFrontBall();
		_player.AttachBallToHand( goBall );
		// Clears the drag and strength input so the new shot starts from zero.
		_playerController.SetIsDragReleased( false );
		_playerController.ResetCurrentStrengthValue();
	}

	private void FinishRound()
	{
		_bGameFinished = true;
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndEndHorn, GlobalParams._sndChannelGameFX, false, null);
	}

	public static int GetPoints( BasketballGame.ShotResult result )
	{
		// Clean and normal makes score the same; Fail and any other value score 0.
		if ( result == BasketballGame.ShotResult.SuccessSpecial || result == BasketballGame.ShotResult.SuccessSpecialClean )
			return POINTS_MONEY_BALL;
		if ( result == BasketballGame.ShotResult.SuccessNormal || result == BasketballGame.ShotResult.SuccessNormalClean )
			return POINTS_NORMAL_BALL;
		return 0;
	}

	private string GetStatsManagerGameName()
	{
		// Multiplayer takes precedence over tutorial when naming the stats category.
		if ( PersistenceManager.Instance.Multiplayer )
			return "Juego triples multiplayer";
		else if ( _eGameMode == GameMode.Tutorial )
			return "Juego triples tutorial";
		return "Juego triples";
	}

	/// <summary>
	/// Holds the round's numbers plus display strings; call UpdateStrings after changing the
	/// numbers so the strings match.
	/// </summary>
	public class ResultStats : IResultStats
	{
		public int							_nFinalPoints;				// 1 by ball, 2 by money ball
		public int							_nShotsAttempted;
		public int							_nShotsSuccess;
		public int							_nShotsClean;
		public int							_nMaxConsecutive;
		public int							_nTimeBonus;
		public int							_nFinalScore;
		public int							_nFinalCredits;
		public float						_fTimePlayed;
		public string						_strMaxConsecutiveShots;
		public string						_strTimeBonus;
		public string						_strFinalScore;
		public string						_strFinalCredits;
		public float						_fSpecialShotIconAlpha;		// the special shot is not taken in this round
		public string						_strSpecialShotPoints;
		/// <summary>
		/// Indexed [cart][ball] with 5 × 5 entries; a ball not yet played keeps the enum's zero
		/// value.
		/// </summary>
		public BasketballGame.ShotResult[][] _listCartResults;
		public string[]						_listCartPoints;

		public ResultStats()
		{
			_listCartResults = new BasketballGame.ShotResult[TOTAL_CARTS][];
			for ( int i = 0; i < TOTAL_CARTS; ++i )
				_listCartResults[i] = new BasketballGame.ShotResult[TOTAL_BALLS_BY_CART];
			_listCartPoints = new string[TOTAL_CARTS];
			UpdateStrings();
		}

		public void UpdateStrings()
		{
			_strMaxConsecutiveShots = _nMaxConsecutive.ToString();
			_strTimeBonus = _nTimeBonus.ToString();
			_strFinalScore = _nFinalScore.ToString();
			_strFinalCredits = _nFinalCredits.ToString();
			// Always "0".
			_strSpecialShotPoints = "0";
			for ( int i = 0; i < TOTAL_CARTS; ++i )
			{
				int nPoints = 0;
				// A cart with four normal makes and a made money ball gives 4 + 2 = 6, shown as
				// "6".
				foreach ( BasketballGame.ShotResult result in _listCartResults[i] )
					nPoints += GetPoints( result );
				_listCartPoints[i] = nPoints.ToString();
			}
		}

		public JSONClass serialize()
		{
			JSONArray jsonCarts = new JSONArray();
			foreach ( BasketballGame.ShotResult[] cart in _listCartResults )
			{
				JSONArray jsonCart = new JSONArray();
				foreach ( BasketballGame.ShotResult ballResult in cart )
					jsonCart.Add( new JSONData( ((int)ballResult).ToString() ) );
				jsonCarts.Add( jsonCart );
			}

			JSONClass result = new JSONClass();
			result.Add("Points",	new JSONData(this._nFinalPoints.ToString()));
			result.Add("ShotsAttempted",	new JSONData(this._nShotsAttempted.ToString()));
			result.Add("ShotsSuccess",	new JSONData(this._nShotsSuccess.ToString()));
			result.Add("ShotsClean",	new JSONData(this._nShotsClean.ToString()));
			result.Add("MaxConsecutiveShots",	new JSONData(this._nMaxConsecutive.ToString()));
			result.Add("TimeBonus",	new JSONData(this._nTimeBonus.ToString()));
			result.Add("FinalCredits",	new JSONData(this._nFinalCredits.ToString()));
			result.Add("TimePlayed",	new JSONData(this._fTimePlayed.ToString()));
			result.Add("Carts",	jsonCarts);
			result.Add("FinalScore",	new JSONData(this._nFinalScore.ToString()));
			result.Add("Game",	new JSONData("triples"));

			return result;
		}

		public void deserialize(JSONClass obj)
		{
			this._nFinalPoints = obj["Points"].AsInt;
			this._nShotsAttempted = obj["ShotsAttempted"].AsInt;
			this._nShotsSuccess = obj["ShotsSuccess"].AsInt;
			this._nShotsClean = obj["ShotsClean"].AsInt;
			this._nMaxConsecutive = obj["MaxConsecutiveShots"].AsInt;
			this._nTimeBonus = obj["TimeBonus"].AsInt;
			this._nFinalCredits = obj["FinalCredits"].AsInt;
			this._fTimePlayed = obj["TimePlayed"].AsFloat;
			this._nFinalScore = obj["FinalScore"].AsInt;

			JSONArray jsonCarts = obj["Carts"].AsArray;
			// Entries beyond 5 × 5 are ignored, and missing entries keep their current values in
			// the table the constructor allocated.
			for ( int i = 0; i < TOTAL_CARTS && i < jsonCarts.Count; ++i )
				for ( int j = 0; j < TOTAL_BALLS_BY_CART && j < jsonCarts[i].Count; ++j )
					_listCartResults[i][j] = (BasketballGame.ShotResult)jsonCarts[i][j].AsInt;

			// Rebuilds the display strings from the loaded numbers.
			UpdateStrings();
		}
	}
}
}
