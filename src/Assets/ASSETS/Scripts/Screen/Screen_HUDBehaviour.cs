/*
 * Shows the in-game HUD of the shootout (timer, points, strength bar and the result of every cart
 * ball) and handles pause and exit. The running game pushes values into the setters and into
 * updateBalls on each frame. OnExitToMainMenu only raises a flag, and Update then pushes the
 * results screen and closes the game screen. The pause button, the back key and losing app focus
 * all go through the current game's TogglePauseGame, and the pause dialog opens whenever the game
 * ends up paused.
 */
using UnityEngine;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;

namespace RalreVio
{
public class Screen_HUDBehaviour : ScreenBehaviour
{
	[SerializeField] private UILabel _time;
	[SerializeField] private UILabel _points;
	[SerializeField] private UISprite _strengthBar;
	/// <summary>
	/// Ball j of cart i is read at index i * ballsPerCart + j, so this array needs at least carts ×
	/// balls entries.
	/// </summary>
	[SerializeField] private UISprite[] _ballUISprites;		// the balls of each cart, cart after cart
	[SerializeField] private UIAnchor _anchorBottom;
	/// <summary>
	/// Stays true until GotoScreen reports success, so the switch to the results screen is retried
	/// on each Update.
	/// </summary>
	private bool _exit;

	public float ChronometerTime
	{
		// For example, 7.5 is formatted as "07.50" and shown as "07:50".
		set { _time.text = string.Format("{0:00.00}", value).Replace('.', ':'); }
	}

	public int Points
	{
		set { _points.text = value.ToString(); }
	}

	public float Strength
	{
		set { _strengthBar.fillAmount = value; }
	}

	public override void SetupScreen()
	{
		base.SetupScreen ();
		this.gameObject.SetActive (true);
	}

	public override void OnEnable()
	{
		updateHUDInformation();
	}

	public override void Update()
	{
		base.Update ();

		if(_exit){
			// If GotoScreen returns false, _exit stays set and the next frame tries again;
			// CloseScreen runs on each frame that has _exit set.
			if(SingletonComponent<GameScreenManager>.Instance.GotoScreen( (int)GameScreenManager.ScreenID.IndResult, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1, GotoScreenInfo.ModalMode.None, -1 ))
				_exit = false;

			SingletonComponent<GameScreenManager>.Instance.CloseScreen( SingletonComponent<GameScreenManager>.Instance.GetScreen( (int)GameScreenManager.ScreenID.TripleGame ), 1 );
		}
	}

	public void updateHUDInformation()
	{
		_anchorBottom.enabled = true;

		// Moves the bottom anchor horizontally, to relative offset 0.9 for left-handed players and
		// 0.1 otherwise.
		if (PersistenceManager.Instance.LeftHanded)
			_anchorBottom.relativeOffset = new Vector2(0.9f, 0f);
		else
			_anchorBottom.relativeOffset = new Vector2(0.1f, 0f);
	}

	public void updateBalls(BasketballGame.ShotResult[][] carts)
	{
		for(int i = 0; i < carts.Length; i++)
		{
			for(int j = 0; j < carts[i].Length; j++)
			{
				// With 5 balls per cart, cart index 1 and ball index 2 use sprite 7.
				ScreenUtils.SetTextureSpriteByName(_ballUISprites[i * carts[i].Length + j], ScreenUtils.GetTextureName.ByShotResult(carts[i][j]));
			}
		}
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// Pauses only when focus is lost and the game is not already paused, so focus loss never
		// resumes a paused game.
		if (!(BasketballGame.GetCurrentGame().IsGamePaused()) && !focusStatus)
		{
			BasketballGame.GetCurrentGame().TogglePauseGame();
			Screen_Pause.ShowDialog();
		}
	}

	public void OnTogglePauseButton()
	{
		// The same button both pauses and resumes; the dialog opens only when the toggle leaves
		// the game paused.
		BasketballGame.GetCurrentGame().TogglePauseGame();

		if (BasketballGame.GetCurrentGame().IsGamePaused())
		{
			Screen_Pause.ShowDialog();
		}
	}

	public void OnExitToMainMenu(bool bGameCancelled)
	{
		_exit = true;

		// A cancelled exit from a paused game resumes it first, so the pause state does not carry
		// into the results screen.
		if (bGameCancelled && BasketballGame.GetCurrentGame().IsGamePaused())
		{
			BasketballGame.GetCurrentGame().TogglePauseGame();
		}
	}

	protected override void Back()
	{
		// The back key acts as the pause toggle.
		OnTogglePauseButton();
	}
}
}
