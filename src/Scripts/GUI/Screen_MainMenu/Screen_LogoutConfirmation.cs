/*
 * Confirmation popup for logging out. Accepting logs the player out, requests a new guest user,
 * resets persisted data and asks for the main menu, closing the popup once that request succeeds.
 * If the main menu is refused, a flag makes Update retry every frame until it is accepted. Both
 * the back button and Back close the popup with the back sound.
 */
using UnityEngine;
using Framework;
using Framework.Utils;
using RalreVio;
using Framework.GUI.ScreenActions;
using Framework.Audio;

public class Screen_LogoutConfirmation : Framework.GUI.ScreenBehaviour
{
	[SerializeField]
	private UILabel _popupText;
	
	/// <summary>
	/// Set only when the accept handler's ShowDialog call returns false; Update polls it each
	/// frame.
	/// </summary>
	private bool _exit = false;			
	
	#region Public
	public override void SetupScreen()
	{		
		base.SetupScreen();
		
		gameObject.SetActive(true);
	}
	#endregion

	#region Unity cycle
	public override void Awake()
	{
		base.Awake();
		
		RegisterOnClickEvent("Btn_Button", OnClickAcceptButton);
		RegisterOnClickEvent("Btn_Back", OnClickBackButton);
	}

	public override void OnEnable()
	{		
		// Basic popup initialization - Set current language
		_popupText.text = Localization.Get("_LOGOUT_CONFIRMATION");	
	}
	
	public override void Update()
	{
		base.Update();
		
		if(_exit)
		{
			//retry going back to mainMenuScreen
			if(Screen_MainMenu3DBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_All,
							ScreenAction.ScreenActionID.Transition_Center))
			{
				// Cleared before closing so no further frame retries the dialog.
				_exit = false;
				
				SingletonComponent<GameScreenManager>.Instance.CloseScreen(gameObject, 1);
			}
		}
	}
	#endregion
	
	#region Protected
	protected override void Back()
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(gameObject, 1);
				
		// Play sound	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX); 						
	}	
	#endregion
	
	#region Private
	private void OnClickAcceptButton(GameObject go)
	{
		// Log out and start a guest session
		SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.LogOut();
		SingletonComponent<Framework.PlatformNetwork.ApplicationNetwork>.Instance.Cmd_NewGuestUser();
		
		// Runs after the logout and the guest request, so the reset follows the account switch.
		PersistenceManager.Reset();
		
		//show mainMenuScreen
		if(!Screen_MainMenu3DBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_All,
						ScreenAction.ScreenActionID.Transition_Center))
		{
			// The popup stays open until Update's retry succeeds and closes it.
			_exit = true;
		}
		else
		{
			SingletonComponent<GameScreenManager>.Instance.CloseScreen(gameObject, 1);
		}
				
		// Play sound	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX); 
	}
	
	/// <summary>
	/// Does the same as Back, including the back sound.
	/// </summary>
	private void OnClickBackButton(GameObject go)
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(gameObject, 1);
				
		// Play sound	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX); 						
	}
	#endregion
}	
