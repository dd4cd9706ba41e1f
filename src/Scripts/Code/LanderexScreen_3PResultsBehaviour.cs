/*
 * Drives the results screen of the 3P shootout variant. SetupScreen reads final stats from the
 * current game and parents the player model under an anchor with a score-based animation. It then
 * fills the labels and cart rows, hides the result panel and starts the ball feedback animation
 * with a rating. Input runs as a staged flow: Update sets _Ready_For once the ball animation
 * finishes. The first release of either input then reveals the panel and stamps the time. Two
 * seconds later, a release of left retries the game, while a release of right goes to team
 * selection. OnEnable switches the menu music, and OnDisable destroys the player model.
 */
using UnityEngine;
using RalreVio;
using Framework.GUI;
using Framework.Utils;
using Framework.Audio;

public class LanderexScreen_3PResultsBehaviour : LanderexScreenBehaviour
{
	#region CARTS
	/// <summary>
	/// These constants set the default sizes of the serialized arrays. SetResults walks
	/// _cartObjects.Length and indexes the stats lists by the same index, so the stats need at
	/// least that many carts.
	/// </summary>
	private const int TotalCarts = 5, TotalBallsByCart = 5;

	[SerializeField]
	private CartObject[] _cartObjects = new CartObject[TotalCarts];
	#endregion
	
	[SerializeField]
	private GameObject _resultObject;
	[SerializeField]
	private Transform _playerPosition;

	[SerializeField]
	private Results_BallBehaviour _resultBallBehaviour;

	[SerializeField]
	private UISprite _valbezaShotSprite;
	[SerializeField]
	private UILabel _valbezaShotScoreLabel;
	[SerializeField]
	private UILabel _timeScoreLabel;
	[SerializeField]
	private UILabel _totalScoreLabel;
	[SerializeField]
	private UILabel _streakScoreLabel;

	private BasketballGame3PShootoutLanderex.ResultStats _statsResults;
	private GameObject _currentPlayerObject;

	/// <summary>
	/// This holds the Time.time of the reveal and starts at -1 in SetScreen. The second-stage
	/// inputs compare against it.
	/// </summary>
	private float _Time;

	/// <summary>
	/// All three flags are reset in SetScreen. _Ready_For becomes true after the ball animation,
	/// _showResult and _Exit become true at the reveal.
	/// </summary>
	public bool _showResult;
	public bool _Ready_For;
	public bool _Exit;

	#region MonoBahaviour
	public override void SetupScreen ()
	{
		base.SetupScreen ();
		SetScreen ();
	}

	public override void Update()
	{
		base.Update ();

		// This fires once, and only while the panel is still hidden, so input stays ignored until
		// the ball animation finishes.
		if (!_showResult &&  _resultBallBehaviour.IsFinishAnimation && !_Ready_For) {
			_Ready_For = true;				
		}
	}

	public override void OnEnable ()
	{
		base.OnEnable ();

		// The music channel is stopped before the results track starts on that same channel.
		AudioManager.Instance.StopChannel (GlobalParams._sndChannelMenuMusic, false);
		AudioManager.Instance.CreateAudioAndPlay (GlobalParams._sndMenuMusicResults,GlobalParams._sndChannelMenuMusic,false,null,true);
	}

	#endregion
	
	public override void OnDisable ()
	{
		base.OnDisable ();

		// The player model was reparented under _playerPosition, so it is destroyed along with the
		// screen's disabling.
		if (_currentPlayerObject != null) 
		{
			Destroy(_currentPlayerObject);
		}
	}

	protected override void OnLeftInput (bool isDown)
	{
		// In stage one, the base handler sees both the press and the release, but the reveal
		// happens only on release (isDown false).
		if (_Ready_For && !_Exit) {
			base.OnLeftInput (isDown);		
			if(!isDown) 
			{
				ShowResult();
				_Time = Time.time;
				_Exit = true;
			}
		} else {
			// For example, with the reveal at Time.time 10.0, this branch ignores every input
			// until 12.0.
			if(_Ready_For && _Exit && Time.time >= _Time + 2.0f)
			{
				base.OnLeftInput (isDown );
				if(!isDown)
				{
					LaunchRetryGame();
				}
			}
		}
	}

	protected override void OnRightInput (bool isDown)
	{
		// This mirrors OnLeftInput, except that the second stage opens team selection instead of
		// retrying.
		if (_Ready_For && !_Exit) {
			base.OnRightInput (isDown);		
			if(!isDown)
			{
			ShowResult();
				_Time = Time.time;
				_Exit = true;
			}	
		} else {
			if(_Ready_For && _Exit && Time.time >= _Time + 2.0f)
			{
				base.OnRightInput (isDown );
				if(!isDown)
				{
					LaunchSelectTeam();
				}
			}
		}
	}

	private void SetScreen()
	{
		// The as-cast requires the current game to be a BasketballGame3PShootoutLanderex, because
		// game is dereferenced right away.
		BasketballGame3PShootoutLanderex game = BasketballGame.GetCurrentGame () as BasketballGame3PShootoutLanderex;
		
		_statsResults = game.GetFinalResultStats (1, true, false);
		SetPlayerPosition (game.GetPlayer3PShootout (), game.GetAnimationStateByScore ());
		_showResult = false;
		_Exit = false;
		_Ready_For = false;
		// Resetting here means a reused screen starts again at the first stage each time it is set
		// up.
		_Time = -1.0f;
		
		SetResults ();
		// The result panel stays hidden until the first input after the ball animation.
		ScreenUtils.ShowGameObject (_resultObject, false);

		LaunchBallResult ();
	}

	private void SetPlayerPosition(BasketballPlayer3PShootoutLanderex basketBallPlayer, BasketballPlayerShoot.AnimationState animationState)
	{
		_currentPlayerObject = basketBallPlayer.GetPlayerGameObject ();
		
		Transform transformPlayerObject = _currentPlayerObject.transform;
		// A local position and rotation of zero place the player exactly on the anchor and facing
		// its direction.
		transformPlayerObject.parent = _playerPosition;
		transformPlayerObject.localPosition = Vector3.zero;
		transformPlayerObject.localEulerAngles = Vector3.zero;

		basketBallPlayer.ChangeAnimationState (animationState);
	}

	private void SetResults()
	{
		ScreenUtils.SetLabelText (_streakScoreLabel, _statsResults._strMaxConsecutiveShots);
		ScreenUtils.SetLabelText (_timeScoreLabel, _statsResults._strTimeBonus);
		ScreenUtils.SetLabelText (_totalScoreLabel, _statsResults._strFinalScore);

		SetValbezaShotSlot ();

		for (int i = 0; i < _cartObjects.Length; i++) 
		{
			// Each cart gets the shot-result array and the points string at its own index.
			_cartObjects[i].SetCartObject(_statsResults._listCartResults[i], _statsResults._listCartPoints[i]);
		}
	}

	private void SetValbezaShotSlot()
	{
		// Set special shot slot sprite alpha (if has already shoot or not)
		ScreenUtils.SetTextureSpriteAlpha (_valbezaShotSprite, _statsResults._fSpecialShotIconAlpha);
		ScreenUtils.SetLabelText (_valbezaShotScoreLabel, _statsResults._strSpecialShotPoints);
	}

	#region Results Mechanics
	private void LaunchBallResult()
	{
		// The rating thresholds are read from the IndResult screen's Screen_ResultsBehaviour, so
		// that screen must be registered and carry that component.
		Screen_ResultsBehaviour resultScreen = GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.IndResult).GetComponent<Screen_ResultsBehaviour>();
		_resultBallBehaviour.gameObject.SetActive(true);

		Results_BallBehaviour._ResultFeedback Result;
		
		// The perfect check comes first, so a streak equal to ShotsPerfect gives Perfecto whatever
		// the score. Otherwise, a score at or below PointsForMessage1 gives Regular, at or below
		// PointsForMessage2 gives Bien, and anything above gives Muy_Bien. Both strings must parse
		// as integers, or int.Parse throws.
		if (int.Parse(_statsResults._strMaxConsecutiveShots) == resultScreen.ShotsPerfect)
		{
			Result = Results_BallBehaviour._ResultFeedback.Perfecto;
		} else if ( int.Parse(_statsResults._strFinalScore) <= resultScreen.PointsForMessage1){
			Result = Results_BallBehaviour._ResultFeedback.Regular;
		} else if ( int.Parse(_statsResults._strFinalScore) <= resultScreen.PointsForMessage2){
			Result = Results_BallBehaviour._ResultFeedback.Bien;
		} else {
			Result = Results_BallBehaviour._ResultFeedback.Muy_Bien;
		}
		// SendMessage invokes a method named SetLabel on the components of the ball's GameObject,
		// passing the chosen rating.
		_resultBallBehaviour.SendMessage ("SetLabel", Result );

		// This clears the tutorial flag at index 4 and saves the player right away, each time
		// results are set up.
		PersistenceManager.Instance.TutorialEnabled [4] = false;
		PersistenceManager.Instance.storePlayer ();
	}
	
	private void ShowResult()
	{
		// Setting _showResult blocks Update's ready check from firing again.
		_resultBallBehaviour.Skip_Res ();
		_showResult = true;
		ScreenUtils.ShowGameObject (_resultObject, true);
	}
	#endregion


	#region On Button Functions
	private void LaunchRetryGame()
	{
		// The game screen goes on channel 2 (GameBoard) and clears that channel. Only when that
		// push succeeds is the player reapplied from the game screen's own team and index, and the
		// HUD pushed on channel 0 (Screens).
		if (GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame,2,Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_All,1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None,-1)) 
		{	
			LanderexScreen_3PGameBehaviour screenGame = GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame).GetComponent<LanderexScreen_3PGameBehaviour>();
			screenGame.SetPlayer(screenGame.PlayerTeam,screenGame.PlayerIndex);
			
			// Instantiate HUD
			GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_3PGame_HUD, 0, Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None, -1);

			AudioManager.Instance.StopChannel(GlobalParams._sndChannelMenuMusic,false);
		}
	}
	
	private void LaunchSelectTeam()
	{
		// The push on channel 0 (Screens) replaces the current screen. Its result is not checked,
		// so the music switches either way.
		GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_SelectTeam,0,Framework.GUI.ScreenActions.GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,1, Framework.GUI.ScreenActions.GotoScreenInfo.ModalMode.None,-1);
		AudioManager.Instance.StopChannel(GlobalParams._sndChannelMenuMusic,false);
		AudioManager.Instance.CreateAudioAndPlay (GlobalParams._sndMenuMusicLoop01,GlobalParams._sndChannelMenuMusic,false,null,true);
	}
	#endregion

	[System.Serializable]
	private class CartObject
	{
		[SerializeField]
		private UILabel _cartScore;

		[SerializeField]
		private UISprite[] _ballSprites = new UISprite[TotalBallsByCart];

		/// <summary>
		/// Each shot sets its ball sprite by result, and the sprite's first child is shown only for
		/// a clean success, normal or special. shotResults may be no longer than _ballSprites, or
		/// the indexing goes out of range.
		/// </summary>
		public void SetCartObject(BasketballGame.ShotResult[] shotResults, string cartScore)
		{
			for (int i = 0; i < shotResults.Length; i++) 
			{
				BasketballGame.ShotResult result = shotResults[i];

				ScreenUtils.SetTextureSpriteByName (_ballSprites[i], ScreenUtils.GetTextureName.ByShotResult (result));

				bool isClean = result == BasketballGame.ShotResult.SuccessNormalClean || BasketballGame.ShotResult.SuccessSpecialClean == result;
				_ballSprites[i].transform.GetChild(0).gameObject.SetActive(isClean);
			}

			ScreenUtils.SetLabelText (_cartScore, cartScore);
		}
	}
}
