/*
 * Pause menu that closes over the running basketball game, resumes it or restarts it, and routes
 * to the quit, options and help screens. ShowDialog pushes it on top of the screen stack.
 * Continuing or going back closes it, plays a menu sound and toggles the game's pause state.
 * OnEnable resets the button states each time the screen is shown, and Update then keeps the retry
 * button in line with the game mode. RetryButtonEnabled gates whether retry may be turned on at
 * all.
 */
using UnityEngine;
using RalreVio;
using Framework.Utils;
using Framework.GUI.ScreenActions;
using Framework.GUI;
using Framework.Audio;

public class Screen_Pause : ScreenBehaviour	
{
	[SerializeField]	private UIAnchor _helpAnchor;		
	[SerializeField]	private UIButton _continueButton;	
	[SerializeField]	private UIButton _retryButton;	
	[SerializeField]	private UIButton _exitButton;	
	
	/// <summary>
	/// Caller-controlled permission for retry. OnEnable and Update only turn the retry button on
	/// while this is true; Update can still turn it off.
	/// </summary>
	private bool _retryEnabled = true;
	
	public bool RetryButtonEnabled
	{
		set
		{
			_retryEnabled = value;
		}
	}
		
	/// <summary>
	/// Activates the screen object after the base setup so that OnEnable runs and resets the button
	/// states.
	/// </summary>
	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}
	
	public override void Awake()
	{
		base.Awake();
	
		// Continue has no registration here, so OnClickContinue is reached only by another route.
		RegisterOnClickEvent("Btn_MainMenu", OnClickExitButton);
		RegisterOnClickEvent("Btn_Retry", OnClickRetryButton);
		RegisterOnClickEvent("Btn_Options", OnClickOptionsButton);
		RegisterOnClickEvent("Btn_Help", OnClickHelpButton);
	}

	public void OnClickContinue()
	{
		
		// Close, sound, then unpause. The retry and exit buttons are disabled afterwards, which
		// blocks a second click during the closing transition; OnEnable re-enables them the next
		// time the screen is shown.
		GameScreenManager.Instance.CloseScreen(gameObject);
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK,GlobalParams._sndChannelMenuFX);
		BasketballGame.GetCurrentGame().TogglePauseGame();
		
		_retryButton.isEnabled = false;
		_exitButton.isEnabled = false;
		// Asks the HUD matching the current game type to refresh its information now that play
		// resumes.
		updateHUD();
	}
	
	public override void OnEnable()
	{
		_helpAnchor.enabled = true;
		_continueButton.isEnabled = true;
		_exitButton.isEnabled = true;
		// Retry comes back only if the caller allowed it. Update may switch it off again in the
		// same frame.
		_retryButton.isEnabled = _retryEnabled;
	}

	
	public override void Update()
	{
		base.Update();
		BasketballGame game = BasketballGame.GetCurrentGame();
		// Checked every frame. An enabled retry button is switched off in multiplayer or during a
		// last-possession game. A disabled one is switched back on only when retry is allowed and
		// neither condition holds. For example, a multiplayer match keeps retry off even with
		// _retryEnabled set to true.
		if(_retryButton.isEnabled)
		{
			if(PersistenceManager.Instance.Multiplayer || game.GetType() == typeof(BasketballGameLastPossession))
			{
				_retryButton.isEnabled = false;
			}
		}
		else if(_retryEnabled && !PersistenceManager.Instance.Multiplayer && game.GetType() != typeof(BasketballGameLastPossession))
		{
			_retryButton.isEnabled = true;
		}
	}
	
	public static void ShowDialog()
	{
		// Pushes the pause screen over the current screens, so the game screen below stays on the
		// stack.
		GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Pause, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, (int)ScreenAction.ScreenActionID.Transition_Center);
	}

	protected override void Back()
	{
		// Same close, sound and unpause sequence as continue, but with the back sound and without
		// touching the button states.
		GameScreenManager.Instance.CloseScreen(gameObject);
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack,GlobalParams._sndChannelMenuFX);
		BasketballGame.GetCurrentGame().TogglePauseGame();
	}
	
	public void OnClickExitButton(GameObject go)
	{
		// Disables retry and continue first, so neither can fire while the quit screen replaces
		// every screen on the stack.
		_retryButton.isEnabled = false;
		_continueButton.isEnabled = false;
		GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.QuitGame, 3, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, (int)ScreenAction.ScreenActionID.Transition_Center);
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK,GlobalParams._sndChannelMenuFX);
	}
	
	private void OnClickOptionsButton(GameObject go)
	{
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK,GlobalParams._sndChannelMenuFX);
		GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Options, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, (int)ScreenAction.ScreenActionID.Transition_Center);
	}
	
	private void OnClickHelpButton(GameObject go)
	{
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK,GlobalParams._sndChannelMenuFX);
		
		// The value returned by GotoScreen is only written to the log. The help screen is pushed
		// on top like options.
		Debug.Log("help ->" + GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.Help, 3, GotoScreenInfo.GotoScreenMode.PUSH_Top, (int)ScreenAction.ScreenActionID.Transition_Center));
	}
	
	private void OnClickRetryButton(GameObject go)
	{
		// Multiplayer games cannot be restarted. An error popup replaces this screen and the game
		// is left as it is.
		if (PersistenceManager.Instance.Multiplayer)
	        {
				Screen_PopUp.ShowPopup("_ERROR", "_ERROR_RETRY", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
				return;
			}
	
		updateHUD();
		// If the screen manager refuses to close the pause screen, nothing is restarted.
		if(!GameScreenManager.Instance.CloseScreen(gameObject))
		{
			return;
		}
	
		_continueButton.isEnabled = false;
		_exitButton.isEnabled = false;
		
		BasketballGame game = BasketballGame.GetCurrentGame();
		// The mode is read before GameEnd so that the same mode can be started again.
		BasketballGame.GameMode gamemode = game.GetGameMode();
		
		// The game is unpaused before it is ended and restarted, so the new game does not begin in
		// the paused state.
		if(game.IsGamePaused())
		{
			game.TogglePauseGame();			
		}
			
		game.GameEnd();
		game.GameStart(gamemode);
		
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK,GlobalParams._sndChannelMenuFX);
	}

	/// <summary>
	/// Picks the HUD screen by the exact runtime type of the current game. Any other game type gets
	/// no HUD refresh.
	/// </summary>
	private void updateHUD()
	{
		if(BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGame21))	
		{
			GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.HUD21).GetComponent<Screen_21HUDBehaviour>().updateHUDInformation();
		}
		else if(BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGameLastPossession))
		{
			GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.HUDLastPossession).GetComponent<Screen_LastPossessionHUDBehaviour>().updateHUDInformation();
		}
		else if(BasketballGame.GetCurrentGame().GetType() == typeof(BasketballGame3PShootout))
		{
			GameScreenManager.Instance.GetScreen((int)GameScreenManager.ScreenID.HUD3P).GetComponent<Screen_HUDBehaviour>().updateHUDInformation();
		}
	}
}
